/*
 * Lets callers subscribe plain actions to a platform event while still being able to detach them
 * later. Register asks the subclass to Map an action to a handler, attaches that handler with Add,
 * and stores it keyed by the action. Unregister looks up that same stored handler and passes it to
 * Remove. The context menu subclass adapts an Action to the menu's Closed routed event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using WPFContextMenu = System.Windows.Controls.ContextMenu;

namespace Altatia.GUI.Events
{
    internal abstract class AbstractEventHandlerAdapter<TElement, THandler, TAction>
    {
        private readonly TElement element;
        /// <summary>
        /// Holds the exact handler instance Map produced for each action. Remove needs that same
        /// delegate, because a freshly mapped lambda would not match and would detach nothing.
        /// </summary>
        private readonly IDictionary<TAction, THandler> actions;

        protected abstract THandler Map(TAction action);

        protected abstract void Add(TElement element, THandler handler);

        protected abstract void Remove(TElement element, THandler handler);

        internal AbstractEventHandlerAdapter(TElement element)
        {
            this.element = element;
            actions = new Dictionary<TAction, THandler>();
        }

        public ICollection<TAction> Actions
        {
            get { return actions.Keys; }
        }

        protected TElement Element
        {
            get { return this.element; }
        }

        public void Register(TAction action)
        {
            // A duplicate action is ignored, so registering it twice attaches only one handler.
            if (!actions.ContainsKey(action))
            {
                var handler = Map(action);
                Add(element, handler);
                actions.Add(action, handler);
            }
        }

        public void Unregister(TAction action)
        {
            THandler handler;
            // Unregistering an action that was never registered does nothing.
            if (actions.TryGetValue(action, out handler))
            {
                Remove(element, handler);
                actions.Remove(action);
            }
        }
    }

    internal sealed class ContextMenuClosedEventHandlerAdapter : AbstractEventHandlerAdapter<WPFContextMenu, RoutedEventHandler, Action>
    {
        internal ContextMenuClosedEventHandlerAdapter(WPFContextMenu menu) : base(menu)
        {

        }

        protected override RoutedEventHandler Map(Action action)
        {
            // The routed event's sender and arguments are dropped; the action only learns that the
            // menu closed.
            return (sender, e) => action();
        }

        protected override void Add(WPFContextMenu menu, RoutedEventHandler handler)
        {
            menu.Closed += handler;
        }

        protected override void Remove(WPFContextMenu menu, RoutedEventHandler handler)
        {
            menu.Closed -= handler;
        }
    }
}
