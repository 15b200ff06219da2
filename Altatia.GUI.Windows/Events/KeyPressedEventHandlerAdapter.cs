/*
 * Reports key releases on a FrameworkElement to an action as values of the unqualified Key type,
 * limited to a few confirmation and arrow keys. Map builds a KeyEventHandler that translates the
 * WPF key through Convert and calls the action only when a translation exists. Add and Remove
 * attach it to KeyUp, so the action fires on release, not on press.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Altatia.GUI.Events
{
	internal sealed class KeyPressedEventHandlerAdapter : AbstractEventHandlerAdapter<FrameworkElement, KeyEventHandler, Action<Key>>
	{
		internal KeyPressedEventHandlerAdapter(FrameworkElement element) : base(element)
		{
			// intentionally left blank
		}

		protected override KeyEventHandler Map(Action<Key> action)
		{
			return (sender, e) =>
			{
				Key? key = Convert(e.Key);

				if (key.HasValue)
				{
					action(key.Value);
				}
			};
		}

		protected override void Add(FrameworkElement element, KeyEventHandler handler)
		{
			element.KeyUp += handler;
		}

		protected override void Remove(FrameworkElement element, KeyEventHandler handler)
		{
			element.KeyUp -= handler;
		}

		/// <summary>
		/// Any key outside the seven listed returns null, and the mapped handler then drops the
		/// event; WPF Return becomes Enter.
		/// </summary>
		private static Key? Convert(System.Windows.Input.Key key)
		{
			switch (key)
			{
				case System.Windows.Input.Key.Return:
					return Key.Enter;
				case System.Windows.Input.Key.Space:
					return Key.Space;
				case System.Windows.Input.Key.Escape:
					return Key.Escape;
				case System.Windows.Input.Key.Up:
					return Key.Up;
				case System.Windows.Input.Key.Down:
					return Key.Down;
				case System.Windows.Input.Key.Left:
					return Key.Left;
				case System.Windows.Input.Key.Right:
					return Key.Right;
				default:
					return null;
			}
		}
	}
}
