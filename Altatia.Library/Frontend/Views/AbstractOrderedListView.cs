/*
 * Shows a list of songs in rows 28 pixels high that the user can reorder by dragging, for
 * subclasses that supply a header and the song order. Layout builds a scroll panel with a drop
 * container beneath the header, and LayoutSongs creates row controls only for rows that are on
 * screen. Drag records the drag's ID so that only drags started here show a drop marker, and only
 * they trigger a move in Drop. Drop moves the selection in the selection manager, raises Dropped
 * and lays out again.
 */
using System;
using System.Collections.Generic;

using Altatia.Commons.Collections;
using Altatia.Frontend.Composites;
using Altatia.Frontend.Selection;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.Model;

namespace Altatia.Frontend.Views
{
	/// <summary>
	/// Provides some common functionality for views that are simple lists of songs with drag and drop support.
	/// </summary>
	internal abstract class AbstractOrderedListView : AbstractMediaView
	{
		/// <summary>
		/// Holds the songs in their list order and the row control for each position that is
		/// currently on screen.
		/// </summary>
		private readonly OrderedSelectionManager<Song, SongComposite> selectionManager;

		private IScrollPanel scrollPanel;
		private IPanel      dropContainer;
		private IPanel      dropMarker;

		/// <summary>
		/// ID of the last drag started from this view; -1 until one starts.
		/// </summary>
		private long dndId = -1;

		/// <summary>
		/// Create a new <see cref="AbstractOrderedListView"/> with the specified <see cref="Application"/>.
		/// </summary>
		/// <param name="application">The <see cref="Application"/> for the new instance.</param>
		protected AbstractOrderedListView(Application application) : base(application)
		{
			selectionManager = new OrderedSelectionManager<Song, SongComposite>();

			// Clicking empty panel space clears the selection.
			Panel.LeftClicked += selectionManager.ClearSelection;
		}

		/// <inheritdoc/>
		protected override bool IsLoading { get { return false; } }

		/// <inheritdoc/>
		protected override bool IsEmpty { get { return selectionManager.TotalCount == 0; } }

		/// <summary>
		/// Gets the container for all selected items.
		/// </summary>
		protected OrderedSelectionManager<Song, SongComposite> SelectionManager { get { return selectionManager; } }

		/// <summary>
		/// Called when the view was "dropped" (i.e. when the user has reordered the items via drag and drop).
		/// </summary>
		protected event Action Dropped;

		/// <inheritdoc/>
		protected override void ClearSelection()
		{
			selectionManager.ClearSelection();
		}

		/// <inheritdoc/>
		protected override void Layout(bool empty)
		{
			// With no songs, the scroll panel and its children are disposed and the header is
			// drawn straight onto the panel.
			if (empty)
			{
				if (scrollPanel != null)
				{
					scrollPanel.Dispose();
					scrollPanel = null;
					dropContainer = null;
					dropMarker = null;

					selectionManager.ClearAll();
				}

				LayoutHeader(Panel);
			}
			else
			{
				// The scroll panel and drop container are built once and reused until the list
				// becomes empty.
				if (scrollPanel == null)
				{
					scrollPanel = Panel.CreateScrollPanel();
					scrollPanel.LeftClicked += selectionManager.ClearSelection;
					scrollPanel.Scrolled += LayoutSongs;

					dropContainer = scrollPanel.CreatePanel();
					dropContainer.ValidateDrag += ValidateDrag;
					dropContainer.DragLeft += DragLeft;
					dropContainer.Dropped += Drop;
				}

				scrollPanel.Left = 0;
				scrollPanel.Top = 0;
				scrollPanel.Width = Panel.Width;
				scrollPanel.Height = Panel.Height;

				LayoutSongs();
			}
		}

		/// <inheritdoc/>
		protected override IEnumerable<SongComposite> GetComposites(Song song)
		{
			return selectionManager[song];
		}

		/// <summary>
		/// Layout the header for the list. The height of the header must be a multiple of 28.
		/// </summary>
		/// <param name="panel">The parent panel.</param>
		/// <returns>The height of this header.</returns>
		protected abstract int LayoutHeader(IContainerControl panel);

		private void LayoutSongs()
		{
			// The header is laid out first because its height sets where the rows start and how
			// tall the content is.
			var headerHeight = LayoutHeader(scrollPanel);

			// 28 pixels per row, plus 16 pixels of padding above and below, plus the header.
			scrollPanel.ContentHeight = selectionManager.TotalCount * 28 + 32 + headerHeight;

			dropContainer.Left = 24;
			dropContainer.Width = scrollPanel.ContentWidth - 48;
			dropContainer.Top = 16 + headerHeight;
			dropContainer.Height = selectionManager.TotalCount * 28;

			for (var i = 0; i < selectionManager.TotalCount; i++)
			{
				// A row gets a control only if it overlaps the visible range; otherwise its
				// control is deleted. For example, with the rows starting at 72, ScrollPosition
				// 100 and Height 200, only rows 0 to 8 are kept.
				if (scrollPanel.ScrollPosition <= dropContainer.Top + i * 28 + 28 && scrollPanel.ScrollPosition + scrollPanel.Height >= dropContainer.Top + i * 28)
				{
					var song = selectionManager.GetValueAt(i);
					var control = selectionManager.GetControlAt(i);

					if (control == null)
					{
						control = new SongComposite(dropContainer, song, true);
						control.DragStarted += (obj) => Drag(control, obj);

						HandleNewSongComposite(control, song);
						selectionManager.Set(i, control);

						// The drop marker is disposed whenever a row is created, and ValidateDrag
						// creates it again on the next drag move.
						DisposeDropMarker();
					}

					control.UpdateBackground(i % 2 == 0 ? 0xEFEFEFFF : 0xFFFFFFFF);
					control.Layout(0, i * 28, dropContainer.Width, 28);
				}
				else
				{
					selectionManager.Delete(i);
				}
			}
		}

		private void Drag(SongComposite control, IDragObject obj)
		{
			// An unselected row is selected before its drag starts, so the payload always includes
			// the dragged row.
			if (!control.IsSelected)
			{
				selectionManager.Select(control);
			}

			obj.Data = selectionManager.Selection;
			obj.Files = ExtractFiles(Enumerables.Empty<Album>(), selectionManager.Selection);
			obj.Hint = GenerateDragHint(Enumerables.Empty<Album>(), selectionManager.Selection);

			dndId = obj.ID;
		}

		private void ValidateDrag(IDropObject obj)
		{
			// Auto-scrolls when the mouse is within 28 pixels of the top edge, faster the further
			// in it is. For example, with scroll 100, top 72 and MouseY 40, the overlap is 16 and
			// the view scrolls up by 64.
			var topOverlap = scrollPanel.ScrollPosition - dropContainer.Top + 28 - obj.MouseY;
			if (topOverlap > 0)
			{
				scrollPanel.ScrollPosition = Math.Max(0, scrollPanel.ScrollPosition - (int) Math.Pow(topOverlap, 1.5));
			}

			var bottomOverlap = obj.MouseY - scrollPanel.ScrollPosition + dropContainer.Top - scrollPanel.Height + 28;
			if (bottomOverlap > 0)
			{
				scrollPanel.ScrollPosition = Math.Min(scrollPanel.ContentHeight, scrollPanel.ScrollPosition + (int) Math.Pow(bottomOverlap, 1.5));
			}

			if (obj.ID == dndId)
			{
				if (dropMarker == null)
				{
					dropMarker = dropContainer.CreatePanel();
					dropMarker.BackgroundColor = 0x6E6E6EFF;

					dropMarker.Left = 0;
					dropMarker.Height = 2;
					dropMarker.Width = dropContainer.Width;
				}

				// Snaps the 2-pixel marker to the nearest row boundary. For example, MouseY 50
				// gives (64 / 28) * 28 = 56, so the marker top is 55.
				dropMarker.Top = (obj.MouseY + 14) / 28 * 28 - dropMarker.Height / 2;
			}
		}

		private void DragLeft(IDropObject obj)
		{
			DisposeDropMarker();
		}

		private void Drop(IDropObject obj)
		{
			DisposeDropMarker();
			if (obj.ID != dndId)
			{
				return;
			}

			// Uses the same rounding as the marker, so MouseY 50 drops at index 2.
			var index = (obj.MouseY + 14) / 28;
			selectionManager.MoveSelection(index);

			Dropped?.Invoke();
			Layout();
		}

		private void DisposeDropMarker()
		{
			if (dropMarker != null)
			{
				dropMarker.Dispose();
				dropMarker = null;
			}
		}
	}
}
