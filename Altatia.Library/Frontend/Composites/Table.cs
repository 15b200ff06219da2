/*
 * A virtualized table. A header label per column sits above a scroll panel whose content height
 * covers every row, but Row panels are created only for the rows in the visible scroll range.
 * Created rows stay in the rows array until Clear disposes them. Selection is kept in a BitArray
 * for every row, so rows created later take their state from it. Column widths are relative
 * weights scaled to the panel's content width. Scrolling re-runs the inner layout, and a width
 * change or Refresh disposes all rows so they are rebuilt with fresh content.
 */
using Altatia.GUI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Altatia.Frontend.Composites
{
	/// <summary>
	/// A table for displaying many rows that's optimized for performance, requires much less UI elements than ITable.
	/// </summary>
	public sealed class Table
	{
        private readonly TableColumn[] columns;
        private readonly IContainer parent;
        private readonly ILabel[] headers;
        private readonly IScrollPanel panel;
        private readonly Row[] rows;
        private readonly BitArray selection;
        /// <summary>
        /// Anchor for shift-click range selection; it starts at row 0 and moves with every click.
        /// </summary>
        private int lastClicked;

        /// <summary>
        /// Gets called when the selection is changed.
        /// </summary>
        public event System.Action<int[]> SelectionChanged;
        /// <summary>
        /// The getter returns the selected indices in ascending order; an empty selection gives an
        /// empty array.
        /// </summary>
        public int[] Selection
        {
            get
            {
                List<int> selection = new List<int>();

                for (int index = 0; index < rows.Length; index++)
                {
                    if (this.selection[index])
                    {
                        selection.Add(index);
                    }
                }

                return selection.ToArray();
            }
            set
			{
				for (int index = 0; index < rows.Length; index++)
				{
					// Each row is looked up in the whole array, so indices outside the row range
					// are ignored and duplicates have no effect.
					bool selected = Array.IndexOf(value, index) >= 0;
					UpdateSelection(index, selected);
				}
				// Raised once after every row has been updated, even when nothing changed.
				TriggerSelectionChanged();
			}
        }

        /// <summary>
        /// Fully refreshes the content displayed.
        /// </summary>
        public void Refresh()
        {
            // Row content is read from the columns only when a Row is built, so disposing the rows
            // is what makes new content appear; the panel geometry is kept.
            Clear();
            Layout(CalculateTextHeight());
        }

        /// <summary>
        /// Creates a table that requests a context menu when it is right-clicked.
        /// </summary>
        /// <param name="parent">the parent <see cref="IContainer"/></param>
        /// <param name="columns">The columns to display. Bear in mind to calculate the look for the amount of columns given
        /// because this table does not rearrange itself to have more or less columns display.</param>
        /// <param name="rows">The amount of rows this table has</param>
        /// <param name="contextMenuCreator">A <see cref="Action{IContextMenu}"/> that can invoke methods on the context menu.</param>
        public Table(IContainer parent, TableColumn[] columns, int rows, Action<IContextMenu> contextMenuCreator) : this(parent, columns, rows)
        {
            // Every right click creates a new context menu and hands it to the creator to fill.
            panel.RightClicked += delegate
            {
                contextMenuCreator.Invoke(panel.CreateContextMenu());
            };
        }

		public Table(IContainer parent, TableColumn[] columns, int rows)
		{
			this.parent = parent;
			this.columns = columns;
			headers = new ILabel[columns.Length];
			for (int index = 0; index < columns.Length; index++)
			{
				// Headers are created on the parent, not inside the scroll panel, so they stay in
				// place while the content scrolls.
				ILabel header = parent.CreateLabel();
				header.Bold = true;
				header.Text = columns[index].Title;
				header.Top = 0;
				headers[index] = header;
			}
			panel = parent.CreateScrollPanel();
            panel.Scrolled += delegate
            {
                Layout(CalculateTextHeight());
            };
			this.rows = new Row[rows];
			// Every row starts unselected.
			selection = new BitArray(rows);
            lastClicked = 0;
		}

        /// <summary>
        /// Lays out this table.
        /// </summary>
        /// <param name="x">the absolute x coordinate of this table</param>
        /// <param name="y">the absolute y coordinate of this table</param>
        /// <param name="width">the width this table has to be displayed with</param>
        /// <param name="height">the height this tables has to be displayed with</param>
        public void Layout(int x, int y, int width, int height)
        {
            // A width change discards every created row, so the visible ones are rebuilt at the
            // new width.
            if (panel.Width != width)
            {
                Clear();
            }

            int textHeight = CalculateTextHeight();
            panel.Left = x;
            // Leaves room for the headers plus half a gap. For example, y 100, text height 18 and
            // InnerGap 8 give Top 122.
            panel.Top = y + textHeight + Sizes.InnerGap / 2;
            panel.Width = width;
            panel.Height = height - textHeight - Sizes.InnerGap / 2;
            // Each row is the text height plus a full inner gap. For example, 1000 rows at text
            // height 18 give 26000.
            panel.ContentHeight = (textHeight + Sizes.InnerGap) * rows.Length;
            Layout(textHeight);
        }

        private void Layout(int textHeight)
        {
            // Skipped until the scroll panel has a content width, so no rows are built before the
            // first real layout.
            if (panel.ContentWidth > 0)
            {
                double factor = CalculateWidthFactor(panel.ContentWidth);
                double left = Sizes.InnerGap;

                for (int index = 0; index < headers.Length; index++)
                {
                    headers[index].Left = Convert.ToInt32(left);
                    headers[index].Bottom = panel.Top - Sizes.InnerGap / 2;
                    // Headers use the same factor and advance as the cells, so they line up with
                    // their columns.
                    headers[index].MaximumWidth = Convert.ToInt32(columns[index].Width * factor);
                    left += Sizes.InnerGap + columns[index].Width * factor;
                }

                int rowHeight = textHeight + Sizes.InnerGap;
                // Visible range, end exclusive. For example, row height 26, scroll 260 and height
                // 400 give first 10 and last min(rows, 25 + 1) = 26.
                int first = panel.ScrollPosition / rowHeight;
                int last = Math.Min(rows.Length, (panel.ScrollPosition + panel.Height) / rowHeight + 1);

                for (int index = first; index < last; index++)
                {
                    left = Sizes.InnerGap;
                    Row row = rows[index];

                    if (row == null)
                    {
                        // Copies the loop variable so each row's handler captures its own index.
                        int rowIndex = index;
                        row = new Row(panel, columns, index, selection[index]);
                        row.LeftClicked += modifier => LeftClicked(rowIndex, modifier);
                        rows[index] = row;
                    }

                    // Rows are placed in content coordinates, so scrolling does not move them
                    // here.
                    row.Layout(0, rowHeight * index, panel.ContentWidth, rowHeight);

                    for (int column = 0; column < columns.Length; column++)
                    {
                        row.Update(column, Convert.ToInt32(left), Convert.ToInt32(columns[column].Width * factor));
                        left += Sizes.InnerGap + columns[column].Width * factor;
                    }
                }
            }
        }

        private void Clear()
        {
            for (int index = 0; index < rows.Length; index++)
            {
                Row row = rows[index];

                if (row != null)
                {
                    row.Dispose();
                    rows[index] = null;
                }
            }
        }

        private int CalculateTextHeight()
        {
            int height = 0;

            foreach (ILabel header in headers)
            {
                height = Math.Max(height, header.Height);
            }

            return height;
        }

        private double CalculateWidthFactor(int width)
        {
            int total = 0;

            foreach (TableColumn column in columns)
            {
                total += column.Width;
            }

            // Removes one gap per column plus one, then scales. For example, width 800 with
            // weights 2, 1, 1 gives (800 - 32) / 4 = 192, so the columns are 384, 192 and 192.
            return (double)(width - Sizes.InnerGap * (columns.Length + 1)) / total;
        }

        private void LeftClicked(int index, Modifier modifier)
        {
            // Control toggles one row and keeps the rest. Shift adds the inclusive range between
            // the anchor and this row to the existing selection. A plain click selects only this
            // row.
            if (modifier == Modifier.Control)
            {
                UpdateSelection(index, !selection[index]);
            }
            else if (modifier == Modifier.Shift)
            {
                int start = Math.Min(lastClicked, index);
                int end = Math.Max(lastClicked, index);

                for (int row = start; row <= end; row++)
                {
                    UpdateSelection(row, true);
                }
            }
            else
            {
                UpdateSelection(index, true);

                for (int row = 0; row < rows.Length; row++)
                {
                    if (row != index)
                    {
                        UpdateSelection(row, false);
                    }
                }
            }

            // The anchor moves on every click, including control-clicks.
            lastClicked = index;
            TriggerSelectionChanged();
        }

        private void UpdateSelection(int index, bool selected)
        {
            selection[index] = selected;
            Row row = rows[index];

            // Rows outside the visible range have no panel, so only the bit changes and the look
            // is applied when the row is created.
            if (row != null)
            {
                row.IsSelected = selected;
            }
        }

        private void TriggerSelectionChanged()
        {
            SelectionChanged?.Invoke(Selection);
        }

        /// <summary>
        /// One panel per created row, with a label per column. Text and boldness are fetched from
        /// the columns once, in the constructor.
        /// </summary>
        private sealed class Row
        {
            private readonly IPanel panel;
            private readonly ILabel[] labels;
            private readonly uint defaultColor;

            internal Row(IContainer parent, TableColumn[] columns, int row, bool selected)
            {
                panel = parent.CreatePanel();
                labels = new ILabel[columns.Length];
                // Taken before the selected color may be applied, so deselecting restores the
                // panel's own default.
                defaultColor = panel.BackgroundColor;

                if (selected)
                {
                    panel.BackgroundColor = Colors.ColorfulBackground;
                }

                for (int index = 0; index < columns.Length; index++)
                {
                    labels[index] = panel.CreateLabel();
                    labels[index].Bold = columns[index].IsBold(row);
                    labels[index].Text = columns[index].GetContent(row);
                    // Half a gap down, which centers text of the row's text height within the row
                    // height of text height plus one gap.
                    labels[index].Top = Sizes.InnerGap / 2;
                }

                panel.LeftClicked += delegate
                {
                    LeftClicked?.Invoke(panel.ModifierKey);
                };
            }

            internal event System.Action<Modifier> LeftClicked;

            internal bool IsSelected
            {
                // Selection is read back from the background color.
                get => panel.BackgroundColor == Colors.ColorfulBackground;
                set => panel.BackgroundColor = value ? Colors.ColorfulBackground : defaultColor;
            }

            internal void Layout(int x, int y, int width, int height)
            {
                panel.Left = x;
                panel.Top = y;
                panel.Width = width;
                panel.Height = height;
            }

            internal void Update(int column, int left, int width)
            {
                labels[column].Left = left;
                labels[column].MaximumWidth = width;
            }

            internal void Dispose()
            {
                panel.Dispose();
            }
        }
	}
}
