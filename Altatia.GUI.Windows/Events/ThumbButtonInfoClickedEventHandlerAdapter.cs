/*
 * Runs a parameterless action when a taskbar thumbnail button described by a ThumbButtonInfo is
 * clicked: Map wraps it in a plain EventHandler, and Add and Remove attach and detach it on Click.
 */
using System;
using System.Windows.Shell;

namespace Altatia.GUI.Events
{
	internal sealed class ThumbButtonInfoClickedEventHandlerAdapter : AbstractEventHandlerAdapter<ThumbButtonInfo, EventHandler, Action>
	{
		internal ThumbButtonInfoClickedEventHandlerAdapter(ThumbButtonInfo button) : base(button)
		{
			// intentionally left blank
		}

		protected override EventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(ThumbButtonInfo button, EventHandler handler)
		{
			button.Click += handler;
		}

		protected override void Remove(ThumbButtonInfo button, EventHandler handler)
		{
			button.Click -= handler;
		}
	}
}
