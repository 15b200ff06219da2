/*
 * Separates single and double left clicks on a FrameworkElement and runs the matching set of
 * registered actions. Both sets share one MouseLeftButtonUp handler, attached when the first
 * action arrives and detached once both sets are empty. The handler compares the time since the
 * stored previous click with the system double-click time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace Altatia.GUI.Events
{
	internal sealed class LeftClickedEventHandlerAdapter
	{
		private readonly FrameworkElement element;

		private readonly ISet<Action> singleClickActions;
		private readonly ISet<Action> doubleClickActions;

		/// <summary>
		/// Tick stamp of a click that may start a double click; null when none is pending.
		/// </summary>
		private long? lastClick;

		internal LeftClickedEventHandlerAdapter(FrameworkElement element)
		{
			this.element = element;

			singleClickActions = new HashSet<Action>();
			doubleClickActions = new HashSet<Action>();
		}

		internal void RegisterSingle(Action action)
		{
			// Runs before the add so the emptiness check sees the state before this action and
			// attaches the handler only once.
			EnsureHandlerIsRegistered();

			singleClickActions.Add(action);
		}

		internal void UnregisterSingle(Action action)
		{
			singleClickActions.Remove(action);

			UnregisterHandlerIfPossible();
		}

		internal void RegisterDouble(Action action)
		{
			EnsureHandlerIsRegistered();

			doubleClickActions.Add(action);
		}

		internal void UnregisterDouble(Action action)
		{
			doubleClickActions.Remove(action);

			UnregisterHandlerIfPossible();
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// With a 500 ms double-click time the window is 5,000,000 ticks: a release 3,000,000
			// ticks after the stamped one runs the double actions, and clearing lastClick makes a
			// third release count as single again.
			if (lastClick.HasValue && lastClick.Value + TimeSpan.FromMilliseconds(SystemInformation.DoubleClickTime).Ticks >= DateTime.UtcNow.Ticks)
			{
				foreach (Action action in doubleClickActions)
				{
					action();
				}

				lastClick = null;
			}
			else
			{
				foreach (Action action in singleClickActions)
				{
					action();
				}

				// Stamped only when double actions exist, so without them every click stays
				// single; the first click of a pair still runs the single actions.
				lastClick = doubleClickActions.Count > 0 ? (long?) DateTime.UtcNow.Ticks : null;
			}

			e.Handled = true;
		}

		private void EnsureHandlerIsRegistered()
		{
			if (singleClickActions.Count == 0 && doubleClickActions.Count == 0)
			{
				element.MouseLeftButtonUp += OnMouseLeftButtonUp;
			}
		}

		private void UnregisterHandlerIfPossible()
		{
			if (singleClickActions.Count == 0 && doubleClickActions.Count == 0)
			{
				element.MouseLeftButtonUp -= OnMouseLeftButtonUp;
			}
		}
	}
}
