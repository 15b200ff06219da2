/*
 * Tracks a comparer-sorted set of values, each optionally paired with a disposable selectable
 * control, along with which values are selected. Controls are attached later through the
 * four-argument Add, whose handlers send clicks to Select and right-clicks to ShowContextMenu. The
 * sorted order drives shift-range selection, and the last clicked value anchors that range. Remove
 * and ClearAll dispose any attached controls they drop.
 */
using Altatia.GUI;
using System;
using System.Collections.Generic;

namespace Altatia.Frontend.Selection
{
    internal sealed class SelectionManager<V, C>
        where V : class
        where C : class, IDisposable, ISelectable
    {
        /// <summary>
        /// Keys are kept in comparer order, and a value may map to null until a control is
        /// attached.
        /// </summary>
        private readonly SortedList<V, C> controls;
        private readonly ISet<V> selected;

        /// <summary>
        /// Anchor for shift-range selection. It is reset to null when its value is removed or
        /// everything is cleared.
        /// </summary>
        private V last;

        internal SelectionManager(IComparer<V> comparer)
        {
            this.controls = new SortedList<V, C>(comparer);
            this.selected = new HashSet<V>();
        }

        /// <summary>
        /// Values start with null controls. Assigning through the indexer lets duplicate values
        /// collapse into one entry instead of throwing.
        /// </summary>
        internal SelectionManager(ICollection<V> values, IComparer<V> comparer)
        {
            this.controls = new SortedList<V, C>(values.Count, comparer);
            this.selected = new HashSet<V>();

            foreach (var v in values)
                this.controls[v] = null;
        }

        internal event Action<IEnumerable<V>> SelectionChanged;
        internal event Action SelectionRightClicked;

        internal int TotalCount { get { return this.controls.Count; } }
        internal int SelectionCount { get { return this.selected.Count; } }

        /// <summary>
        /// Both properties return copies, so callers can iterate them while the selection changes.
        /// </summary>
        internal IEnumerable<V> Values { get { return new List<V>(this.controls.Keys); } }
        internal IEnumerable<V> Selection { get { return new List<V>(this.selected); } }

        internal C this[V value]
        {
            get
            {
                C control;

                return this.controls.TryGetValue(value, out control) ? control : null;
            }
        }

        internal bool IsSelected(V value)
        {
            return this.selected.Contains(value);
        }



        internal void Add(V value)
        {
            if (!this.controls.ContainsKey(value))
                this.controls.Add(value, null);
        }

        /// <summary>
        /// The lambdas capture this value and control, so the handlers still find the right entry
        /// after ReSort moves it.
        /// </summary>
        internal void Add(V value, C control, Action perform, Action rightClicked)
        {
            this.controls[value] = control;
            control.IsSelected = this.selected.Contains(value);
            control.Select += (modifier) => this.Select(value, control, modifier);
            control.Perform += perform;
            control.ShowContextMenu += () => this.ShowContextMenu(value, control, rightClicked);
        }

        /// <summary>
        /// SortedList.Add throws on a duplicate value here, unlike the single-value Add, which
        /// skips existing keys.
        /// </summary>
        internal void Replace(IEnumerable<V> values)
        {
            this.ClearAll();

            foreach (var value in values)
                this.controls.Add(value, null);
        }

        internal void Remove(V value)
        {
            C control;

            if (this.controls.TryGetValue(value, out control))
            {
                this.controls.Remove(value);

                if (Object.ReferenceEquals(this.last, value))
                    this.last = null;
                if (this.selected.Remove(value))
                    this.SelectionChanged?.Invoke(this.selected);

                if (control != null)
                    control.Dispose();
            }
        }



        /// <summary>
        /// Re-adding every pair recomputes positions with the comparer, for when sort-relevant
        /// state of the values has changed since insertion.
        /// </summary>
        internal void ReSort()
        {
            var clone = new Dictionary<V, C>(this.controls);

            this.controls.Clear();

            foreach (var pair in clone)
                this.controls.Add(pair.Key, pair.Value);
        }

        internal void ClearSelection()
        {
            foreach (var value in this.selected)
            {
                var control = this.controls[value];

                if (control != null)
                    control.IsSelected = false;
            }

            this.selected.Clear();

            this.SelectionChanged?.Invoke(this.selected);
        }

        internal void ClearAll()
        {
            foreach (var control in this.controls.Values)
                if (control != null)
                    control.Dispose();

            this.controls.Clear();
            this.selected.Clear();

            this.last = null;
        }



        private void Select(V value, C control, Modifier modifier)
        {
            // Control toggles only the clicked value and keeps the rest of the selection.
            if (modifier == Modifier.Control)
            {
                if (control.IsSelected)
                {
                    this.selected.Remove(value);

                    control.IsSelected = false;
                }
                else
                {
                    this.selected.Add(value);

                    control.IsSelected = true;
                }
            }
            else if (modifier == Modifier.Shift)
            {
                // With no anchor, the range starts at index 0. For example, an anchor at index 5
                // and a click at 2 are swapped to a=2, b=5. Indices 2 through 5 are then added to
                // the existing selection without clearing it.
                var a = this.last == null ? 0 : this.controls.IndexOfKey(this.last);
                var b = this.controls.IndexOfKey(value);

                if (a > b)
                {
                    a ^= b;
                    b ^= a;
                    a ^= b;
                }

                for (var i = a; i <= b; ++i)
                {
                    this.selected.Add(this.controls.Keys[i]);

                    var c = this.controls.Values[i];

                    if (c != null)
                        c.IsSelected = true;
                }
            }
            else
            {
                // A plain click unhighlights the current selection and leaves only the clicked
                // value selected.
                foreach (var x in this.selected)
                {
                    var c = this.controls[x];

                    if (c != null)
                        c.IsSelected = false;
                }
                control.IsSelected = true;
                this.selected.Clear();
                this.selected.Add(value);
            }

            this.last = value;
            this.SelectionChanged?.Invoke(this.selected);
        }

        /// <summary>
        /// Right-clicking a selected value raises the shared event for the whole selection.
        /// Otherwise the callback passed with that control runs.
        /// </summary>
        private void ShowContextMenu(V value, C control, Action rightClicked)
        {
            if (this.selected.Contains(value))
                this.SelectionRightClicked?.Invoke();
            else
                rightClicked();
        }
    }
}
