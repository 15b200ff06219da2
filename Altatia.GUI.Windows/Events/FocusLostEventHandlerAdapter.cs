/*
 * Runs a parameterless action whenever a FrameworkElement loses focus: Map adapts the action to a
 * RoutedEventHandler that ignores its arguments, and Add and Remove subscribe and unsubscribe it
 * on LostFocus.
 */
using System;
using System.Windows;

namespace Altatia.GUI.Events
{
	internal sealed class FocusLostEventHandlerAdapter : AbstractEventHandlerAdapter<FrameworkElement, RoutedEventHandler, Action>
	{
		internal FocusLostEventHandlerAdapter(FrameworkElement element) : base(element)
		{
			// intentionally left blank
		}

		protected override RoutedEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(FrameworkElement element, RoutedEventHandler handler)
		{
			element.LostFocus += handler;
		}

		protected override void Remove(FrameworkElement element, RoutedEventHandler handler)
		{
			element.LostFocus -= handler;
		}
	}
}
