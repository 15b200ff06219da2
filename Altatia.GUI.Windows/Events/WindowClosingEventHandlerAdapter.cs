/*
 * Runs a parameterless action while a WPF window is closing, hooking Closing through Add and
 * Remove.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Altatia.GUI.Events
{
	using Window = System.Windows.Window;
	internal sealed class WindowClosingEventHandlerAdapter : AbstractEventHandlerAdapter<Window, CancelEventHandler, Action>
	{
		internal WindowClosingEventHandlerAdapter(Window window) : base(window)
		{
			// intentionally left blank
		}

		protected override CancelEventHandler Map(Action action)
		{
			// The CancelEventArgs is not passed on, so the action cannot cancel the close through
			// it.
			return (sender, e) => action();
		}

		protected override void Add(Window window, CancelEventHandler handler)
		{
			window.Closing += handler;
		}

		protected override void Remove(Window window, CancelEventHandler handler)
		{
			window.Closing -= handler;
		}
	}
}
