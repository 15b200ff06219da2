/*
 * A canvas that also paints a set of Drawable objects in its own render pass, beneath its child
 * elements. Adding or removing one invalidates the visual so the next render reflects the change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Altatia.Commons.Collections;

namespace Altatia.GUI
{
  sealed class CustomDrawableCanvas : Canvas
  {
    private readonly System.Windows.Window window;
    private readonly ICollection<Drawable> drawables;

    internal CustomDrawableCanvas( System.Windows.Window window )
    {
      this.window = window;
      drawables = new OrderedSet<Drawable>();

      // A transparent background, unlike a null one, makes the empty canvas hit-testable, so it
      // receives mouse and drag events.
      Background = Brushes.Transparent;
      RenderOptions.SetBitmapScalingMode( this, BitmapScalingMode.HighQuality );
    }

    internal System.Windows.Window Window => window;

    internal void Add( Drawable drawable )
    {
      drawables.Add( drawable );
      InvalidateVisual();
    }

    internal void Remove( Drawable drawable )
    {
      drawables.Remove( drawable );
      InvalidateVisual();
    }

    protected override void OnRender( DrawingContext context )
    {
      base.OnRender( context );

      // Drawables paint in the collection's iteration order, so later ones draw over earlier ones.
      foreach ( Drawable drawable in drawables )
      {
        drawable.Render( context );
      }
    }
  }
}
