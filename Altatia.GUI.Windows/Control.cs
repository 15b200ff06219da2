/*
 * Base for controls that own one WPF element placed by absolute coordinates on a
 * CustomDrawableCanvas. Construction adds the element to the canvas and Dispose removes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altatia.GUI
{
  abstract class Control<T> where T : FrameworkElement
  {
    private readonly CustomDrawableCanvas parent;
    private readonly T element;

    public abstract int Width { set; get; }

    public abstract int Height { set; get; }

    protected Control( CustomDrawableCanvas parent, T element )
    {
      this.parent = parent;
      this.element = element;

      parent.Children.Add( element );
    }

    public virtual bool IsVisible
    {
      // Hidden, unlike Collapsed, keeps the element's space in layout.
      set => element.Visibility = value ? Visibility.Visible : Visibility.Hidden;
      get => element.Visibility == Visibility.Visible;
    }

    public virtual int Left
    {
      set => Canvas.SetLeft( element, value );
      get => Toolkit.ToInt( Canvas.GetLeft( element ) );
    }

    public virtual int Top
    {
      set => Canvas.SetTop( element, value );
      get => Toolkit.ToInt( Canvas.GetTop( element ) );
    }

    /// <summary>
    /// Derived from Left and Width: with Width 50, setting Right to 200 moves Left to 150.
    /// Subclasses whose Width setter throws still work here, since only the getter is read.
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

    protected CustomDrawableCanvas Parent => parent;

    protected T Element => element;

    public virtual void Dispose()
    {
      Parent.Children.Remove( element );
    }
  }
}
