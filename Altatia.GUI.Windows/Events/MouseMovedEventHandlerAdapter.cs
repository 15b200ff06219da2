/*
 * Passes the pointer position to an action on each mouse move over a FrameworkElement. The
 * position is measured relative to the base class's Element and converted to int with
 * Toolkit.ToInt, and Add and Remove manage the MouseMove subscription.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Altatia.GUI.Events
{
	internal sealed class MouseMovedEventHandlerAdapter : AbstractEventHandlerAdapter<FrameworkElement, MouseEventHandler, Action<int, int>>
	{
		internal MouseMovedEventHandlerAdapter(FrameworkElement element) : base(element)
		{
			// intentionally left blank
		}

		protected override MouseEventHandler Map(Action<int, int> action)
		{
			return (sender, e) =>
			{
				var position = e.GetPosition(Element);
				action(Toolkit.ToInt(position.X), Toolkit.ToInt(position.Y));
			};
		}

		protected override void Add(FrameworkElement element, MouseEventHandler handler)
		{
			element.MouseMove += handler;
		}

		protected override void Remove(FrameworkElement element, MouseEventHandler handler)
		{
			element.MouseMove -= handler;
		}
	}
}
