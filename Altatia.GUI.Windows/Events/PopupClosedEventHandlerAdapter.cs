/*
 * Runs a parameterless action when a WPF Popup closes: Map wraps it in a plain EventHandler that
 * ignores sender and arguments, and Add and Remove attach and detach that handler on Closed.
 */
using System;
using System.Windows.Controls.Primitives;

namespace Altatia.GUI.Events
{
	using Popup = System.Windows.Controls.Primitives.Popup;
	internal sealed class PopupClosedEventHandlerAdapter : AbstractEventHandlerAdapter<Popup, EventHandler, Action>
	{
		internal PopupClosedEventHandlerAdapter(Popup popup) : base(popup)
		{
			// intentionally left blank
		}

		protected override EventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(Popup popup, EventHandler handler)
		{
			popup.Closed += handler;
		}

		protected override void Remove(Popup popup, EventHandler handler)
		{
			popup.Closed -= handler;
		}
	}
}
