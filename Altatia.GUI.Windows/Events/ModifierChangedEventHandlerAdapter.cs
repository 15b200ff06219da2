/*
 * Tells an action which modifier is held, Shift, Control or none, but only when that changes. One
 * handler listens to both PreviewKeyDown and PreviewKeyUp on a window, reads the current modifiers
 * and compares them with the modifier field. Add seeds that field so the first key event does not
 * report an unchanged state.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Altatia.GUI.Events
{
	using Window = System.Windows.Window;
	internal sealed class ModifierChangedEventHandlerAdapter : AbstractEventHandlerAdapter<Window, KeyEventHandler, Action<Modifier>>
	{
		private Modifier modifier;

		internal ModifierChangedEventHandlerAdapter(Window window) : base(window)
		{
			// intentionally left blank
		}

		protected override KeyEventHandler Map(Action<Modifier> action)
		{
			return (sender, e) =>
			{
				Modifier newModifier = GetModifier();

				if (newModifier != modifier)
				{
					action(newModifier);

					modifier = newModifier;
				}
			};
		}

		protected override void Add(Window window, KeyEventHandler handler)
		{
			modifier = GetModifier();

			window.PreviewKeyDown += handler;
			window.PreviewKeyUp += handler;
		}

		protected override void Remove(Window window, KeyEventHandler handler)
		{
			window.PreviewKeyDown -= handler;
			window.PreviewKeyUp -= handler;
		}

		/// <summary>
		/// Shift wins when Shift and Control are both held; Alt alone reads as None.
		/// </summary>
		private static Modifier GetModifier()
		{
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
				return Modifier.Shift;
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
				return Modifier.Control;

			return Modifier.None;
		}
	}
}
