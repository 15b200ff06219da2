/*
 * Base for shapes that a CustomDrawableCanvas paints directly rather than as child elements. Each
 * one registers with the canvas when constructed. On each render it rebuilds its content through
 * Create when marked dirty and then draws it, and it skips both while hidden.
 */
using System.Windows;
using System.Windows.Media;

namespace Altatia.GUI
{
  abstract class Drawable
  {
    private readonly CustomDrawableCanvas parent;
    private bool visible;
    private bool dirty;

    public bool IsVisible
    {
      set
      {
        if ( value != visible )
        {
          visible = value;
          VisibilityChanged();
          parent.InvalidateVisual();
        }
      }
      get => visible;
    }

    protected abstract void Create();

    protected abstract void VisibilityChanged();

    protected abstract void Draw( DrawingContext context );

    protected Drawable( CustomDrawableCanvas parent )
    {
      this.parent = parent;
      visible = true;
      // Starts clean, so Create is not called until a subclass calls InvalidateAll.
      dirty = false;

      parent.Add( this );
    }

    public virtual void Dispose()
    {
      parent.Remove( this );
    }

    internal void Render( DrawingContext context )
    {
      // A hidden drawable stays dirty, so the rebuild waits until it is visible again.
      if ( visible )
      {
        CreateIfDirty();
        Draw( context );
      }
    }

    protected void Add( UIElement element )
    {
      parent.Children.Add( element );
    }

    protected void Remove( UIElement element )
    {
      parent.Children.Remove( element );
    }

    protected void CreateIfDirty()
    {
      if ( dirty )
      {
        Create();
        dirty = false;
      }
    }

    protected void InvalidateAll()
    {
      dirty = true;
      parent.InvalidateVisual();
    }

    /// <summary>
    /// Only requests a repaint and reuses the cached content, so subclasses must move that content
    /// themselves.
    /// </summary>
    protected void InvalidateLocation()
    {
      parent.InvalidateVisual();
    }
  }
}
