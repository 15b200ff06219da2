/*
 * Runs a parameterless action after a WPF window has closed: Map wraps it in a plain EventHandler
 * ignoring its arguments, and Add and Remove attach and detach it on Closed.
 */
using System;
using System.Windows;

namespace Altatia.GUI.Events
{
	using Window = System.Windows.Window;
	internal sealed class WindowClosedEventHandlerAdapter : AbstractEventHandlerAdapter<Window, EventHandler, Action>
	{
		internal WindowClosedEventHandlerAdapter(Window window) : base(window)
		{
			// intentionally left blank
		}

		protected override EventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(Window window, EventHandler handler)
		{
			window.Closed += handler;
		}

		protected override void Remove(Window window, EventHandler handler)
		{
			window.Closed -= handler;
		}
	}
}
