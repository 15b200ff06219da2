/*
 * Holds an ordered list of values, which may contain duplicates, with a parallel list of UI
 * controls, a bit array of selection flags and a map from each value to its positions, so position
 * i in all of them describes one entry. Each reordering or removal rebuilds all four together.
 * Controls attached through Set are owned here and disposed when their entry goes away. Their
 * click events are turned into list-style Control, Shift and plain selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Altatia.Commons.Collections;

using Altatia.GUI;

namespace Altatia.Frontend.Selection
{
	internal abstract class AbstractSelectionManager
	{
		internal abstract int TotalCount { get; }
		internal abstract int SelectionCount { get; }

		internal abstract void ClearSelection();

		internal abstract void ClearAll();
	}

	internal class OrderedSelectionManager<TValue, TControl> : AbstractSelectionManager
		where TValue : class
		where TControl : class, IDisposable, ISelectable
	{
		private List<TValue> values;
		/// <summary>
		/// Null where no control has been attached yet or where Delete removed it.
		/// </summary>
		private List<TControl?> controls;
		/// <summary>
		/// Maps a value to every position holding it, and is rebuilt whenever positions change.
		/// </summary>
		private IMultiValueDictionary<TValue, int> dictionary;
		private BitArray selected;
		/// <summary>
		/// Anchor for Shift ranges: the last clicked position, or -1 when there is none.
		/// </summary>
		private int last;

		internal event Action? SelectionRightClicked;

		internal OrderedSelectionManager()
		{
			this.values = new List<TValue>(0);
			this.controls = new List<TControl?>(0);
			this.dictionary = new SortedMultiValueDictionary<TValue, int>(Comparer<int>.Default);
			this.selected = new BitArray(0);
			this.last = -1;
		}

		internal override int TotalCount => this.values.Count;

		internal override int SelectionCount
		{
			get
			{
				int count = 0;
				foreach (object select in this.selected)
				{
					if ((bool)select)
					{
						count++;
					}
				}
				return count;
			}
		}

		internal IList<TValue> Values => this.values.AsReadOnly();

		/// <summary>
		/// Yields selected values in position order, each distinct value once; values A, B, A with
		/// all three selected yield A, B.
		/// </summary>
		internal IEnumerable<TValue> Selection
		{
			get
			{
				HashSet<TValue> included = new();

				for (int i = 0; i < this.values.Count; i++)
				{
					if (this.selected[i])
					{
						TValue value = this.values[i];
						if (!included.Contains(value))
						{
							included.Add(value);
							yield return value;
						}
					}
				}
			}
		}

		internal IEnumerable<TControl> this[TValue value]
		{
			get
			{
				foreach (int index in this.dictionary[value])
				{
					TControl? control = this.controls[index];
					if (control != null)
					{
						yield return control;
					}
				}
			}
		}

		internal TValue GetValueAt(int index) => this.values[index];

		internal TControl? GetControlAt(int index) => this.controls[index];

		internal IEnumerable<int> GetIndicesOf(TValue value) => this.dictionary[value];

		/// <summary>
		/// The handlers capture the value and the control instead of the index, because later
		/// rebuilds shift positions; Find resolves the current index on each event.
		/// </summary>
		internal void Set(int index, TControl control)
		{
			TValue value = this.values[index];

			this.controls[index] = control;
			control.IsSelected = this.selected[index];
			control.Select += (modifier) => this.Select(this.Find(value, control), modifier);
			control.ShowContextMenu += () => this.ShowContextMenu(this.Find(value, control));
		}

		/// <summary>
		/// Disposes the control but keeps the value and its selection flag, so Set can attach a new
		/// control at this position.
		/// </summary>
		internal void Delete(int index)
		{
			TControl? control = this.controls[index];
			if (control != null)
			{
				control.Dispose();
				this.controls[index] = null;
			}
		}

		/// <summary>
		/// Reuses the old control and selection flag for each value already present, one old
		/// position per new entry, and disposes the controls of old positions no new entry reused.
		/// Example: old A, B with B selected and new B, C give B at 0 with its old control, still
		/// selected, C at 1 with no control, and A's control disposed. The anchor follows its entry
		/// or becomes -1.
		/// </summary>
		internal void Replace(IEnumerable<TValue> values)
		{
			List<TControl?> controls = this.controls;
			IMultiValueDictionary<TValue, int> dictionary = this.dictionary;
			BitArray selected = this.selected;
			int last = this.last;

			this.values = new List<TValue>(values);
			this.controls = new List<TControl?>(this.values.Count);
			this.dictionary = new SortedMultiValueDictionary<TValue, int>(Comparer<int>.Default);
			this.selected = new BitArray(this.values.Count);
			this.last = -1;
			foreach (TValue value in this.values)
			{
				IEnumerator<int> enumerator = dictionary[value].GetEnumerator();
				if (enumerator.MoveNext())
				{
					int before = enumerator.Current;
					enumerator.Dispose();

					this.controls.Add(controls[before]);
					this.dictionary.Insert(value, this.controls.Count - 1);
					this.selected[this.controls.Count - 1] = selected[before];
					if (last == before)
					{
						this.last = this.controls.Count - 1;
					}
					// Removing the reused position lets a later duplicate take a different old
					// position and keeps this control out of the disposal loop below.
					dictionary.Remove(before);
				}
				else
				{
					this.controls.Add(null);
					this.dictionary.Insert(value, this.controls.Count - 1);
				}
			}

			foreach (int index in dictionary.Values)
			{
				controls[index]?.Dispose();
			}
		}

		internal void Select(TControl? control)
		{
			for (int i = 0; i < this.controls.Count; i++)
			{
				TControl? sel = this.controls[i];
				if (sel != null && ReferenceEquals(control, sel))
				{
					sel.IsSelected = true;
					this.selected[i] = true;
					this.last = i;
				}
				else
				{
					if (sel != null)
					{
						sel.IsSelected = false;
					}
					this.selected[i] = false;
				}
			}
		}

		/// <summary>
		/// Moves all selected entries, in their current order, to just before old position index
		/// and keeps the rest in order; index equal to TotalCount appends them, which is why the
		/// loop runs one past the end. Example: A, B, C, D with B and D selected and index 1 give
		/// A, B, D, C.
		/// </summary>
		internal void MoveSelection(int index)
		{
			List<TValue> values = this.values;
			List<TControl?> controls = this.controls;
			BitArray selected = this.selected;

			this.values = new List<TValue>(this.values.Count);
			this.controls = new List<TControl?>(this.controls.Count);
			this.dictionary = new SortedMultiValueDictionary<TValue, int>(Comparer<int>.Default);
			this.selected = new BitArray(this.selected.Count);
			for (int i = 0; i <= values.Count; i++)
			{
				if (i == index)
				{
					for (int j = 0; j < values.Count; j++)
					{
						if (selected[j])
						{
							int newIndex = this.values.Count;

							this.values.Add(values[j]);
							this.controls.Add(controls[j]);
							this.dictionary.Insert(values[j], newIndex);
							this.selected[newIndex] = true;
						}
					}
				}

				if (i < values.Count && !selected[i])
				{
					int newIndex = this.values.Count;

					this.values.Add(values[i]);
					this.controls.Add(controls[i]);
					this.dictionary.Insert(values[i], newIndex);
					this.selected[newIndex] = false;
				}
			}
			this.last = -1;
		}

		internal void RemoveSelection()
		{
			int selectionCount = this.SelectionCount;
			List<TValue> values = this.values;
			List<TControl?> controls = this.controls;
			BitArray selected = this.selected;
			int last = this.last;

			this.values = new List<TValue>(values.Count - selectionCount);
			this.controls = new List<TControl?>(values.Count - selectionCount);
			this.dictionary = new SortedMultiValueDictionary<TValue, int>(Comparer<int>.Default);
			this.selected = new BitArray(values.Count - selectionCount);
			this.last = -1;
			for (int i = 0; i < values.Count; i++)
			{
				if (selected[i])
				{
					controls[i]?.Dispose();
					if (i == last)
					{
						this.last = -1;
					}
				}
				else
				{
					int newIndex = this.values.Count;

					this.values.Add(values[i]);
					this.controls.Add(controls[i]);
					this.dictionary.Insert(values[i], newIndex);
					if (i == last)
					{
						this.last = newIndex;
					}
				}
			}
		}

		/// <summary>
		/// The anchor is kept, so a following Shift click still ranges from the previous click.
		/// </summary>
		internal override void ClearSelection()
		{
			for (int i = 0; i < this.values.Count; i++)
			{
				if (this.selected[i])
				{
					TControl? control = this.controls[i];
					if (control != null)
					{
						control.IsSelected = false;
					}
					this.selected[i] = false;
				}
			}
		}

		internal override void ClearAll()
		{
			foreach (TControl? control in this.controls)
			{
				control?.Dispose();
			}

			this.values = new List<TValue>(0);
			this.controls = new List<TControl?>(0);
			this.dictionary = new SortedMultiValueDictionary<TValue, int>(Comparer<int>.Default);
			this.selected = new BitArray(0);
			this.last = -1;
		}

		private int Find(TValue value, TControl control)
		{
			foreach (int index in this.dictionary[value])
			{
				if (ReferenceEquals(control, this.controls[index]))
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Control toggles, Shift extends, and any other modifier selects only the clicked entry;
		/// each branch makes it the new anchor. The clicked position holds the control that raised
		/// the event, so the ! accesses are non-null.
		/// </summary>
		private void Select(int index, Modifier modifier)
		{
			if (modifier == Modifier.Control)
			{
				if (this.selected[index])
				{
					this.selected[index] = false;
					this.controls[index]!.IsSelected = false;
				}
				else
				{
					this.selected[index] = true;
					this.controls[index]!.IsSelected = true;
				}
			}
			else if (modifier == Modifier.Shift)
			{
				// The range is inclusive in either direction and adds to the existing selection:
				// anchor 5 and click 2 select 2 to 5. Without an anchor the range starts at 0.
				int min = this.last == -1 ? 0 : this.last;
				int max = index;
				if (min > max)
				{
					int swap = min;
					min = max;
					max = swap;
				}

				for (int j = min; j <= max; j++)
				{
					this.selected[j] = true;
					TControl? control = this.controls[j];
					if (control != null)
					{
						control.IsSelected = true;
					}
				}
			}
			else
			{
				for (int i = 0; i < this.values.Count; i++)
				{
					TControl? control = this.controls[i];
					if (control != null)
					{
						control.IsSelected = i == index;
					}
					this.selected[i] = i == index;
				}
			}
			this.last = index;
		}

		/// <summary>
		/// Each Select branch leaves an unselected clicked entry selected, so handlers of
		/// SelectionRightClicked always see it in the selection.
		/// </summary>
		private void ShowContextMenu(int index)
		{
			if (!this.selected[index])
			{
				this.Select(index, default);
			}
			this.SelectionRightClicked?.Invoke();
		}
	}
}
