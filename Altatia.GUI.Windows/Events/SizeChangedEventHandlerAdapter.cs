/*
 * Runs a parameterless action whenever a FrameworkElement's rendered size changes: Map wraps it in
 * a SizeChangedEventHandler that ignores the old and new sizes, and Add and Remove subscribe and
 * unsubscribe it on SizeChanged.
 */
using System;
using System.Windows;

namespace Altatia.GUI.Events
{
	internal sealed class SizeChangedEventHandlerAdapter : AbstractEventHandlerAdapter<FrameworkElement, SizeChangedEventHandler, Action>
	{
		internal SizeChangedEventHandlerAdapter(FrameworkElement element) : base(element)
		{
			// intentionally left blank
		}

		protected override SizeChangedEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(FrameworkElement element, SizeChangedEventHandler handler)
		{
			element.SizeChanged += handler;
		}

		protected override void Remove(FrameworkElement element, SizeChangedEventHandler handler)
		{
			element.SizeChanged -= handler;
		}
	}
}
