/*
 * Connects a parameterless action to a ToggleButton: Map wraps it in a RoutedEventHandler that
 * drops sender and arguments, and Add and Remove hook that handler to the button's Click event
 * rather than to Checked or Unchecked.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Altatia.GUI.Events
{
	internal sealed class CheckedChangedEventHandlerAdapter : AbstractEventHandlerAdapter<ToggleButton, RoutedEventHandler, Action>
	{
		internal CheckedChangedEventHandlerAdapter(ToggleButton button) : base(button)
		{
			// intentionally left blank
		}

		protected override RoutedEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(ToggleButton button, RoutedEventHandler handler)
		{
			button.Click += handler;
		}

		protected override void Remove(ToggleButton button, RoutedEventHandler handler)
		{
			button.Click -= handler;
		}
	}
}
