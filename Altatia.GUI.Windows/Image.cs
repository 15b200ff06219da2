/*
 * Paints a picture from either an IRenderer or a GDI+ bitmap inside a rectangle on the canvas.
 * Changing size or source marks it dirty, so Create rebuilds the image and its bounds on the next
 * render; moving only shifts the cached bounds. Renderer output is centred at its own size, while
 * bitmaps are scaled to fit the box and centred along the axis with spare room.
 */
using Altatia.GUI.Graphics;
using Altatia.Logging;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

namespace Altatia.GUI
{
  sealed class Image : Drawable, IImage
  {
    private int x;
    private int y;
    private int width;
    private int height;
    private object input;
    private ImageSource image;
    /// <summary>
    /// Where the image is drawn, in canvas coordinates; Rect.Empty when nothing is drawn.
    /// </summary>
    private Rect bounds;

    internal Image( CustomDrawableCanvas parent )
      : base( parent )
    {
      x = 0;
      y = 0;
      width = 0;
      height = 0;
    }

    public int Left
    {
      set
      {
        if ( value != x )
        {
          // An empty Rect cannot be modified, so the offset is applied only when bounds hold a
          // real rectangle. The next Create computes bounds from the new x in any case.
          if ( !bounds.IsEmpty )
          {
            bounds.X += value - x;
          }

          x = value;
          InvalidateLocation();
        }
      }
      get => x;
    }

    public int Top
    {
      set
      {
        if ( value != y )
        {
          if ( !bounds.IsEmpty )
          {
            bounds.Y += value - y;
          }

          y = value;
          InvalidateLocation();
        }
      }
      get => y;
    }

    /// <summary>
    /// Derived from Left and Width, e.g. Width 40 and Right 100 set Left to 60.
    /// </summary>
    public int Right
    {
      set => Left = value - Width;
      get => Left + Width;
    }

    public int Bottom
    {
      set => Top = value - Height;
      get => Top + Height;
    }

    public int Width
    {
      set
      {
        if ( value != width )
        {
          width = value;
          InvalidateAll();
        }
      }
      get => width;
    }

    public int Height
    {
      set
      {
        if ( value != height )
        {
          height = value;
          InvalidateAll();
        }
      }
      get => height;
    }

    public object Source
    {
      set
      {
        if ( value != input )
        {
          input = value;
          InvalidateAll();
        }
      }
      get => input;
    }

    protected override void VisibilityChanged()
    {
      // nothing to do
    }

    protected override void Draw( DrawingContext context )
    {
      if ( image != null )
      {
        context.DrawImage( image, bounds );
      }
    }

    protected override void Create()
    {
      // A zero or negative size clears the image so nothing is drawn.
      if ( width > 0 && height > 0 )
      {
        image = null;
        bounds = Rect.Empty;

        if ( input != null )
        {
          if ( input is IRenderer renderer )
          {
            image = ResourceManager.GetDrawingSource( renderer, width, height );
            // Centres the rendered image at its own size: a 60 by 40 result in a 100 by 80 box at
            // (0, 0) lands at (20, 20).
            bounds = new Rect( x + (width - image.Width) / 2d, y + (height - image.Height) / 2d, image.Width, image.Height );
          }
          else if ( input is Bitmap bitmap )
          {
            image = ResourceManager.GetBitmapSource( bitmap, width, height );
            // Compares the bitmap's size to the box on each axis to decide which side fills the
            // box.
            if ( image.Width / width > image.Height / height )
            {
              // Relatively wider than the box, so it fills the width and shrinks the height. A 200
              // by 100 image in a 100 by 100 box gives scale 1 × 0.5 = 0.5, so it is drawn 100 by
              // 50, starting 25 pixels down.
              double scale = image.Height / height * (width / image.Width);
              bounds = new Rect( x, y + (height - height * scale) / 2, width, height * scale );
            }
            else if ( image.Height / height > image.Width / width )
            {
              // Relatively taller than the box, so it fills the height and centres a narrower
              // width the same way.
              double scale = image.Width / width * (height / image.Height);
              bounds = new Rect( x + (width - width * scale) / 2, y, width * scale, height );
            }
            else
            {
              bounds = new Rect( x, y, width, height );
            }
          }
          else
          {
            // Any other source type is logged and leaves nothing drawn.
            Logger.Error( "Unsupported image source type: {}", input.GetType() );
          }
        }
      }
      else
      {
        image = null;
        bounds = Rect.Empty;
      }
    }
  }
}
