/*
 * Wraps a WPF check box whose caption is a TextBlock and exposes its text, font size, check state
 * and change event through ICheckBox. Its size comes from measured layout and cannot be set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Altatia.GUI.Events;

namespace Altatia.GUI
{
  sealed class CheckBox : Control<System.Windows.Controls.CheckBox>, ICheckBox
  {
    private readonly CheckedChangedEventHandlerAdapter changed;

    internal CheckBox( CustomDrawableCanvas parent )
      : base( parent, new System.Windows.Controls.CheckBox() )
    {
      changed = new CheckedChangedEventHandlerAdapter( Element );

      TextBlock label = new TextBlock();
      // Nudges the caption up one pixel and the box down three pixels, and keeps the original left
      // and right margins.
      label.Margin = new Thickness( label.Margin.Left, label.Margin.Top - 1, label.Margin.Right, label.Margin.Bottom );

      Element.Margin = new Thickness( Element.Margin.Left, Element.Margin.Top + 3, Element.Margin.Right, Element.Margin.Bottom );
      Element.Content = label;
      Element.Foreground = parent.Window.Foreground;
    }

    public event Action Changed
    {
      add => changed.Register( value );
      remove => changed.Unregister( value );
    }

    /// <summary>
    /// DesiredSize is zero until WPF has measured the control, so reading Width right after
    /// creation gives 0.
    /// </summary>
    public override int Width
    {
      set => throw new NotSupportedException();
      get => Toolkit.ToInt( Element.DesiredSize.Width );
    }

    public override int Height
    {
      set => throw new NotSupportedException();
      get => Toolkit.ToInt( Element.DesiredSize.Height );
    }

    public int FontSize
    {
      set => Element.FontSize = value;
      get => Toolkit.ToInt( Element.FontSize );
    }

    public string Text
    {
      // Relies on the constructor having set Content to a TextBlock; replacing Content elsewhere
      // would make this cast throw.
      set => ( (TextBlock)Element.Content ).Text = value;
      get => ( (TextBlock)Element.Content ).Text;
    }

    public bool IsChecked
    {
      set => Element.IsChecked = value;
      // The indeterminate state (null) reads as unchecked.
      get { return Element.IsChecked == true; }
    }

    public void Focus()
    {
      Element.Focus();
    }
  }
}
