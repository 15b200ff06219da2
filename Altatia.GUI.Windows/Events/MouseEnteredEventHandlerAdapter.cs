/*
 * Runs a parameterless action when the mouse pointer enters a FrameworkElement: Map wraps the
 * action in a MouseEventHandler that ignores its arguments, and Add and Remove subscribe and
 * unsubscribe it on MouseEnter.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Altatia.GUI.Events
{
	internal sealed class MouseEnteredEventHandlerAdapter : AbstractEventHandlerAdapter<FrameworkElement, MouseEventHandler, Action>
	{
		internal MouseEnteredEventHandlerAdapter(FrameworkElement element) : base(element)
		{
			// intentionally left blank
		}

		protected override MouseEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(FrameworkElement element, MouseEventHandler handler)
		{
			element.MouseEnter += handler;
		}

		protected override void Remove(FrameworkElement element, MouseEventHandler handler)
		{
			element.MouseEnter -= handler;
		}
	}
}
