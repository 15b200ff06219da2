/*
 * Runs an action when one particular tab item stops being the selected tab of a TabControl; Map
 * filters the control's SelectionChanged events, and Add and Remove subscribe to that event.
 */
using System;
using System.Windows.Controls;

namespace Altatia.GUI.Events
{
	using TabControl = System.Windows.Controls.TabControl;
	internal sealed class TabHiddenEventHandlerAdapter : AbstractEventHandlerAdapter<TabControl, SelectionChangedEventHandler, Action>
	{
		private readonly TabItem tabItem;

		internal TabHiddenEventHandlerAdapter(TabControl tabControl, TabItem tabItem) : base(tabControl)
		{
			this.tabItem = tabItem;
		}

		protected override SelectionChangedEventHandler Map(Action action)
		{
			return (sender, e) =>
			{
				// Only events that list this tab item among removed items count, so selecting it,
				// or selection changes elsewhere that bubble up, are ignored.
				if (e.RemovedItems.Contains(tabItem))
				{
					action();
				}
			};
		}

		protected override void Add(TabControl tabControl, SelectionChangedEventHandler handler)
		{
			tabControl.SelectionChanged += handler;
		}

		protected override void Remove(TabControl tabControl, SelectionChangedEventHandler handler)
		{
			tabControl.SelectionChanged -= handler;
		}
	}
}
