/*
 * Runs a parameterless action whenever a FrameworkElement gains focus: Map adapts the action to a
 * RoutedEventHandler that ignores its arguments, and Add and Remove subscribe and unsubscribe it
 * on GotFocus.
 */
using System;
using System.Windows;

namespace Altatia.GUI.Events
{
	internal sealed class FocusGainedEventHandlerAdapter : AbstractEventHandlerAdapter<FrameworkElement, RoutedEventHandler, Action>
	{
		internal FocusGainedEventHandlerAdapter(FrameworkElement element) : base(element)
		{
			// intentionally left blank
		}

		protected override RoutedEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(FrameworkElement element, RoutedEventHandler handler)
		{
			element.GotFocus += handler;
		}

		protected override void Remove(FrameworkElement element, RoutedEventHandler handler)
		{
			element.GotFocus -= handler;
		}
	}
}
