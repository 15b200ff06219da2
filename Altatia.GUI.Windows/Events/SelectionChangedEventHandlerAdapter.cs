/*
 * Runs a parameterless action whenever the selection of any Selector, such as a list or combo box,
 * changes. Map wraps it in a SelectionChangedEventHandler that ignores the added and removed
 * items, and Add and Remove manage the SelectionChanged subscription.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Altatia.GUI.Events
{
	internal sealed class SelectionChangedEventHandlerAdapter : AbstractEventHandlerAdapter<Selector, SelectionChangedEventHandler, Action>
	{
		internal SelectionChangedEventHandlerAdapter(Selector control) : base(control)
		{
			// intentionally left blank
		}

		protected override SelectionChangedEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(Selector control, SelectionChangedEventHandler handler)
		{
			control.SelectionChanged += handler;
		}

		protected override void Remove(Selector control, SelectionChangedEventHandler handler)
		{
			control.SelectionChanged -= handler;
		}
	}
}
