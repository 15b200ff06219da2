/*
 * Runs a parameterless action when the right mouse button goes down over a FrameworkElement, with
 * Add and Remove hooking MouseRightButtonDown.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Altatia.GUI.Events
{
	internal sealed class RightClickedEventHandlerAdapter : AbstractEventHandlerAdapter<FrameworkElement, MouseButtonEventHandler, Action>
	{
		internal RightClickedEventHandlerAdapter(FrameworkElement element) : base(element)
		{
			// intentionally left blank
		}

		protected override MouseButtonEventHandler Map(Action action)
		{
			return (sender, e) =>
			{
				action();
				// Marking the event handled after the action keeps it from routing on to parent
				// elements.
				e.Handled = true;
			};
		}

		protected override void Add(FrameworkElement element, MouseButtonEventHandler handler)
		{
			element.MouseRightButtonDown += handler;
		}

		protected override void Remove(FrameworkElement element, MouseButtonEventHandler handler)
		{
			element.MouseRightButtonDown -= handler;
		}
	}
}
