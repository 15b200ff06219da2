/*
 * Lets a parameterless action run when a WPF Button is clicked: Map wraps the action in a
 * RoutedEventHandler that ignores sender and arguments, and Add and Remove attach and detach that
 * handler on the button's Click event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Altatia.GUI.Events
{
	using Button = System.Windows.Controls.Button;
	internal sealed class ButtonClickedEventHandlerAdapter : AbstractEventHandlerAdapter<Button, RoutedEventHandler, Action>
	{
		internal ButtonClickedEventHandlerAdapter(Button button) : base(button)
		{
			// intentionally left blank
		}

		protected override RoutedEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(Button button, RoutedEventHandler handler)
		{
			button.Click += handler;
		}

		protected override void Remove(Button button, RoutedEventHandler handler)
		{
			button.Click -= handler;
		}
	}
}
