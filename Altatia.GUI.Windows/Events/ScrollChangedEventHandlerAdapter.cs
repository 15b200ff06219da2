/*
 * Runs a parameterless action whenever a ScrollViewer's scroll state changes: Map wraps it in a
 * ScrollChangedEventHandler that ignores the change details, and Add and Remove subscribe and
 * unsubscribe it on ScrollChanged.
 */
using System;
using System.Windows.Controls;

namespace Altatia.GUI.Events
{
	internal sealed class ScrollChangedEventHandlerAdapter : AbstractEventHandlerAdapter<ScrollViewer, ScrollChangedEventHandler, Action>
	{
		internal ScrollChangedEventHandlerAdapter(ScrollViewer viewer) : base(viewer)
		{
			// intentionally left blank
		}

		protected override ScrollChangedEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(ScrollViewer viewer, ScrollChangedEventHandler handler)
		{
			viewer.ScrollChanged += handler;
		}

		protected override void Remove(ScrollViewer viewer, ScrollChangedEventHandler handler)
		{
			viewer.ScrollChanged -= handler;
		}
	}
}
