/*
 * Runs a parameterless action each time a WPF TextBox's text changes, typed or set in code. Map
 * wraps it in a TextChangedEventHandler that ignores the change details, and Add and Remove manage
 * the TextChanged subscription.
 */
using System;
using System.Windows.Controls;

namespace Altatia.GUI.Events
{
	using TextBox = System.Windows.Controls.TextBox;
	internal sealed class TextChangedEventHandlerAdapter : AbstractEventHandlerAdapter<TextBox, TextChangedEventHandler, Action>
	{
		internal TextChangedEventHandlerAdapter(TextBox textBox) : base(textBox)
		{
			// intentionally left blank
		}

		protected override TextChangedEventHandler Map(Action action)
		{
			return (sender, e) => action();
		}

		protected override void Add(TextBox textBox, TextChangedEventHandler handler)
		{
			textBox.TextChanged += handler;
		}

		protected override void Remove(TextBox textBox, TextChangedEventHandler handler)
		{
			textBox.TextChanged -= handler;
		}
	}
}
