/*
 * Runs a parameterless action when the mouse pointer leaves a FrameworkElement: Map wraps the
 * action in a MouseEventHandler that ignores its arguments, and Add and Remove subscribe and
 * unsubscribe it on MouseLeave.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Altatia.GUI.Events
{
	internal sealed class MouseLeftEventHandlerAdapter : AbstractEventHandlerAdapter<FrameworkElement, MouseEventHandler, Action>
	{
		internal MouseLeftEventHandlerAdapter(FrameworkElement element) : base(element)
		{
			// intentionally left blank
		}

		protected override MouseEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(FrameworkElement element, MouseEventHandler handler)
		{
			element.MouseLeave += handler;
		}

		protected override void Remove(FrameworkElement element, MouseEventHandler handler)
		{
			element.MouseLeave -= handler;
		}
	}
}
