/*
 * Shows a dictionary as a WPF combo box: each entry's string is displayed, and its key is what
 * Value reads and writes. Selection changes reach Changed handlers through the adapter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Altatia.GUI.Events;

namespace Altatia.GUI
{
  sealed class ComboBox<T> : Control<System.Windows.Controls.ComboBox>, IComboBox<T>
  {
    private readonly SelectionChangedEventHandlerAdapter changed;

    internal ComboBox( CustomDrawableCanvas parent )
      : base( parent, new System.Windows.Controls.ComboBox() )
    {
      changed = new SelectionChangedEventHandlerAdapter( Element );
      Element.Foreground = parent.Window.Foreground;
      // Enumerating a dictionary yields key/value pairs, so these paths select by Key and display
      // Value.
      Element.SelectedValuePath = "Key";
      Element.DisplayMemberPath = "Value";
    }

    public event Action Changed
    {
      add => changed.Register( value );
      remove => changed.Unregister( value );
    }

    public override int Width
    {
      set => Element.Width = value;
      get => Toolkit.ToInt( Element.Width );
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

    public IDictionary<T, string> Items
    {
      get => Element.ItemsSource as IDictionary<T, string>;

      set
      {
        // Reapplies the old selected key after the source is swapped, so the same entry stays
        // selected when the new dictionary still contains that key.
        object selected = Element.SelectedValue;
        Element.ItemsSource = value;
        Element.SelectedValue = selected;
      }
    }

    public T Value
    {
      // Returns default(T) when nothing is selected.
      get => Element.SelectedValue is T value ? value : default( T );
      set => Element.SelectedValue = value;
    }

    public void Focus()
    {
      Element.Focus();
    }
  }
}
