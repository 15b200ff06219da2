/*
 * Drives the sorted and the ordered selection managers through fake controls and checks plain,
 * Shift and Control clicks. It also checks how the selection follows resorting, moving and
 * removal, and which controls end up disposed. Each Control records its selected state and
 * disposal so the assertions can read them after the manager has acted.
 */
using System;
using System.Linq;
using Altatia.Frontend.Selection;
using Altatia.GUI;
using Xunit;

namespace Altatia.Tests.Frontend
{
    public class SelectionManagerTest
    {
        /// <summary>
        /// Stands in for a list row: Click raises Select with the modifier, so the manager must
        /// have subscribed when the control was added or set.
        /// </summary>
        private sealed class Control : ISelectable, IDisposable
        {
            public event Action<Modifier> Select;
            public event Action Perform;
            public event Action ShowContextMenu;

            public bool IsSelected { get; set; }

            public bool Disposed { get; private set; }

            public void Click(Modifier modifier)
            {
                Select(modifier);
            }

            public void Dispose()
            {
                Disposed = true;
            }
        }

        [Fact]
        public void SortedManagerSelectsRangesInTheComparersOrder()
        {
            var manager = new SortedSelectionManager<string, Control>(new[] { "d", "b", "a", "c", "e" }, StringComparer.Ordinal);
            var other = new SortedSelectionManager<string, Control>(StringComparer.Ordinal);
            // The other manager starts with x selected and ends with none, so selecting in one
            // connected manager clears the other.
            manager.Connect(other);
            var controls = manager.Values.ToDictionary(value => value, value => new Control());
            foreach (var value in controls.Keys)
                manager.Add(value, controls[value], () => { });
            other.Add("x", new Control(), () => { });
            other.Select("x", other["x"]);

            // Values come back in the comparer's order, not in the order given to the constructor.
            Assert.Equal(new[] { "a", "b", "c", "d", "e" }, manager.Values);
            controls["b"].Click(Modifier.None);
            // Shift extends from the last plain click on b to d and takes c in between by sorted
            // order.
            controls["d"].Click(Modifier.Shift);
            Assert.Equal(new[] { "b", "c", "d" }, manager.Selection.OrderBy(value => value));
            Assert.True(controls["c"].IsSelected);
            Assert.Equal(0, other.SelectionCount);

            controls["c"].Click(Modifier.Control);
            Assert.Equal(new[] { "b", "d" }, manager.Selection.OrderBy(value => value));
            Assert.False(controls["c"].IsSelected);

            // Replacing the comparer resorts the values, and afterwards the old control for a is
            // disposed.
            manager.Comparer = new ReverseComparer();
            Assert.Equal(new[] { "e", "d", "c", "b", "a" }, manager.Values);
            Assert.True(controls["a"].Disposed);
        }

        private sealed class ReverseComparer : System.Collections.Generic.IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return string.CompareOrdinal(y, x);
            }
        }

        [Fact]
        public void OrderedManagerKeepsPositionsAndMovesOrRemovesTheSelection()
        {
            var manager = new OrderedSelectionManager<string, Control>();
            // The duplicate a is kept, because entries are identified by position, and a control
            // is set for each index.
            manager.Replace(new[] { "a", "b", "a", "c", "d" });
            var controls = Enumerable.Range(0, 5).Select(index => new Control()).ToArray();
            for (int index = 0; index < controls.Length; index++)
                manager.Set(index, controls[index]);

            controls[2].Click(Modifier.None);
            Assert.False(controls[0].IsSelected);
            // Index 2 holds the second a; Shift to index 4 gives a, c, d, while the a at index 0
            // stays unselected.
            controls[4].Click(Modifier.Shift);
            Assert.Equal(new[] { "a", "c", "d" }, manager.Selection);
            Assert.Equal(3, manager.SelectionCount);

            // Moving the selection to position 0 puts the three selected entries first in their
            // order, followed by the unselected a and b.
            manager.MoveSelection(0);
            Assert.Equal(new[] { "a", "c", "d", "a", "b" }, manager.Values);

            // controls[3] still belongs to c after the move, so this click drops c and
            // RemoveSelection removes the moved a and d. The control of the removed a is disposed,
            // but c's control is not.
            controls[3].Click(Modifier.Control);
            manager.RemoveSelection();
            Assert.Equal(new[] { "c", "a", "b" }, manager.Values);
            Assert.True(controls[2].Disposed);
            Assert.False(controls[3].Disposed);
        }

        [Fact]
        public void OrderedManagerSelectingNothingClearsTheSelectionWhileSomeControlsAreMissing()
        {
            var manager = new OrderedSelectionManager<string, Control>();
            manager.Replace(new[] { "a", "b", "c" });
            var control = new Control();
            manager.Set(1, control);
            control.Click(Modifier.None);

            // Null clears the selection even though indexes 0 and 2 have no control set.
            manager.Select(null);

            Assert.Equal(0, manager.SelectionCount);
            Assert.False(control.IsSelected);
        }
    }
}
