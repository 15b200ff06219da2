/*
 * Tracks which values of a set are selected and keeps any on-screen controls attached to those
 * values in step with that selection. Values can be known before any control exists for them, and
 * controls can be dropped and attached again later. Clicks on a control come back as Select calls:
 * a plain click, a Control-click that toggles, or a Shift-click that adds a range in comparer
 * order. Shift ranges read from a cached sorted list that is cleared whenever the values or the
 * comparer change. A plain click also clears the selection of every connected manager.
 */
using System;
using System.Collections.Generic;
using Altatia.GUI;

namespace Altatia.Frontend.Selection {
    internal sealed class SortedSelectionManager<TValue, TControl>: AbstractSelectionManager where TValue: class where TControl: class, IDisposable, ISelectable {
        /// <summary>
        /// Keys are every known value; the entry is null until a control is attached.
        /// </summary>
        private readonly IDictionary<TValue, TControl> controls;
        private readonly IList<AbstractSelectionManager> connectedSelectionManagers;
        private readonly ISet<TValue> selected;
        private IComparer<TValue> comparer;
        /// <summary>
        /// Null means the cache must be rebuilt from the keys on the next read.
        /// </summary>
        private List<TValue> sorted;
        /// <summary>
        /// Anchor for Shift ranges; cleared when that value is removed.
        /// </summary>
        private TValue last;

        internal SortedSelectionManager(IComparer<TValue> comparer) {
            controls = new Dictionary<TValue, TControl>();
            connectedSelectionManagers = new List<AbstractSelectionManager>();
            selected = new HashSet<TValue>();
            this.comparer = comparer;
        }

        internal SortedSelectionManager(ICollection<TValue> values, IComparer<TValue> comparer) {
            controls = new Dictionary<TValue, TControl>(values.Count);
            connectedSelectionManagers = new List<AbstractSelectionManager>();
            selected = new HashSet<TValue>();
            this.comparer = comparer;
            foreach (TValue value in values) {
                // Using the indexer here means duplicate values collapse into one key instead of
                // throwing.
                controls[value] = null;
            }
        }

        internal event Action<IEnumerable<TValue>> SelectionChanged;
        internal event Action SelectionRightClicked;

        internal override int TotalCount => controls.Count;
        internal override int SelectionCount => selected.Count;

        internal IComparer<TValue> Comparer {
            get => comparer;
            // Disposes every control and leaves its entry null while keeping the values and the
            // selection, so controls must be attached again through Add.
            set {
                comparer = value;
                sorted = null;
                // Loops over a copy of the keys so the entries can be reassigned during the loop.
                foreach (TValue val in new List<TValue>(controls.Keys)) {
                    TControl control = controls[val];
                    if (control == null) {
                        continue;
                    }
                    control.Dispose();
                    controls[val] = null;
                }
            }
        }

        internal IList<TValue> Values => GetSortedElements();
        /// <summary>
        /// Returns a copy, so later changes to the selection do not reach the caller's list.
        /// </summary>
        internal IList<TValue> Selection => new List<TValue>(selected);

        internal TControl this[TValue value] => controls.TryGetValue(value, out TControl control) ? control : null;

        internal bool IsSelected(TValue value) => selected.Contains(value);

        internal void Connect(AbstractSelectionManager selectionManager) {
            connectedSelectionManagers.Add(selectionManager);
        }

        internal void Add(TValue value) {
            if (controls.ContainsKey(value)) {
                return;
            }
            controls.Add(value, null);
            sorted = null;
        }

        /// <summary>
        /// A newly attached control takes its selected state from the current selection, so a value
        /// selected before its control existed shows as selected.
        /// </summary>
        internal void Add(TValue value, TControl control, Action perform) {
            if (!controls.ContainsKey(value)) {
                sorted = null;
            }
            controls[value] = control;
            control.IsSelected = selected.Contains(value);
            control.Select += modifier => Select(value, control, modifier);
            control.Perform += perform;
            control.ShowContextMenu += () => ShowContextMenu(value, control);
        }

        /// <summary>
        /// Dictionary.Add throws if values holds the same value twice; no SelectionChanged is
        /// raised for the cleared selection.
        /// </summary>
        internal void Replace(IEnumerable<TValue> values) {
            ClearAll();
            foreach (TValue value in values) {
                controls.Add(value, null);
            }
            sorted = null;
        }

        /// <summary>
        /// Unknown values are ignored; SelectionChanged fires only when the removed value was
        /// selected.
        /// </summary>
        internal void Remove(TValue value) {
            if (!controls.TryGetValue(value, out TControl control)) {
                return;
            }
            controls.Remove(value);
            if (last == value) {
                last = null;
            }
            if (selected.Remove(value)) {
                SelectionChanged?.Invoke(selected);
            }
            control?.Dispose();
            sorted = null;
        }

        internal void Select(TValue value, TControl control) {
            Select(value, control, Modifier.None);
        }

        internal override void ClearSelection() {
            foreach (TValue val in selected) {
                TControl control = controls[val];
                if (control != null) {
                    control.IsSelected = false;
                }
            }
            selected.Clear();
            SelectionChanged?.Invoke(selected);
        }

        /// <summary>
        /// Disposes all controls and forgets all values without raising SelectionChanged.
        /// </summary>
        internal override void ClearAll() {
            foreach (TControl control in controls.Values) {
                control?.Dispose();
            }
            controls.Clear();
            selected.Clear();
            sorted = null;
            last = null;
        }

        private void Select(TValue value, TControl control, Modifier modifier) {
            // Toggles based on the control's own state, which Add and the other branches keep
            // equal to the selection set.
            if (modifier == Modifier.Control) {
                if (control.IsSelected) {
                    selected.Remove(value);
                    control.IsSelected = false;
                } else {
                    selected.Add(value);
                    control.IsSelected = true;
                }
            } else if (modifier == Modifier.Shift) {
                IList<TValue> elems = GetSortedElements();
                // With no anchor the range starts at the first element. Example: sorted a,b,c,d,e
                // with anchor d and a click on b gives x = 3 and y = 1, which are swapped, so b, c
                // and d are added to the existing selection.
                int x = last == null ? 0 : elems.IndexOf(last);
                int y = elems.IndexOf(value);
                if (x > y) {
                    int swap = x;
                    x = y;
                    y = swap;
                }
                for (int j = x; j <= y; j++) {
                    TValue v = elems[j];
                    selected.Add(v);
                    TControl rangeControl = controls[v];
                    if (rangeControl != null) {
                        rangeControl.IsSelected = true;
                    }
                }
            } else {
                foreach (TValue val in selected) {
                    TControl selectedControl = controls[val];
                    if (selectedControl != null) {
                        selectedControl.IsSelected = false;
                    }
                }
                control.IsSelected = true;
                selected.Clear();
                selected.Add(value);
                foreach (AbstractSelectionManager manager in connectedSelectionManagers) {
                    manager.ClearSelection();
                }
            }
            last = value;
            // Handlers receive the live set, so they see any later changes to it.
            SelectionChanged?.Invoke(selected);
        }

        private void ShowContextMenu(TValue value, TControl control) {
            // A right-click on a value that is already selected keeps a multiple selection;
            // otherwise the clicked value alone becomes selected.
            if (!selected.Contains(value)) {
                Select(value, control, Modifier.None);
            }
            SelectionRightClicked?.Invoke();
        }

        private IList<TValue> GetSortedElements() {
            if (sorted == null) {
                sorted = new List<TValue>(controls.Keys);
                sorted.Sort(comparer);
            } else {
                // Values may have changed since the last sort, so one pass over neighbouring pairs
                // checks the order and re-sorts only if a pair is out of order.
                for (int i = 1; i < sorted.Count; i++) {
                    if (comparer.Compare(sorted[i - 1], sorted[i]) > 0) {
                        sorted.Sort(comparer);
                        break;
                    }
                }
            }
            // Returns the cached list itself, so Values exposes it directly.
            return sorted;
        }
    }
}
