/*
 * Shows all albums alphabetically in a grid inside a scroll panel. A sorted selection manager
 * holds every album and the composites created so far; LayoutAlbums positions the existing ones
 * and builds new ones only near the visible range, running again on scroll. Collection events add,
 * refresh or remove albums and then lay the view out again. Right-clicking opens the shared menu
 * with albums only, and dragging fills the drag object from the selection.
 */
using Altatia.Commons.Collections;
using Altatia.Frontend.Composites;
using Altatia.Frontend.Selection;
using Altatia.Frontend.Util;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.Logging;
using Altatia.Model;
using System;
using System.Collections.Generic;

namespace Altatia.Frontend.Views
{
	internal sealed class AlbumsView : AbstractMediaView
	{
		private readonly SortedSelectionManager<Album, AlbumComposite> selectionManager;

		private IScrollPanel scrollPanel;
		/// <summary>
		/// Separate from the base ring; this one sits in the next grid cell after the last album
		/// while loading continues.
		/// </summary>
		private ILoadingRing loadingRing;

		internal AlbumsView(Application application) : base(application)
		{
			Logger.Info("Open albums view");

			selectionManager = new SortedSelectionManager<Album, AlbumComposite>(MusicCollection.Albums, Comparers.AlphabeticalAlbums);
			selectionManager.SelectionRightClicked += () => ShowMenu(selectionManager.Selection, new Song[0]);
		}

		protected override bool IsEmpty => selectionManager.TotalCount == 0;

		protected override void ClearSelection()
		{
			selectionManager.ClearSelection();
		}

		/// <summary>
		/// The ring lived inside the scroll panel, so only its reference is dropped here.
		/// </summary>
		protected override void Layout(bool empty)
		{
			if (empty)
			{
				if (scrollPanel != null)
				{
					scrollPanel.Dispose();
					scrollPanel = null;
					loadingRing = null;
					selectionManager.ClearAll();
				}
			}
			else
			{
				// The scroll panel is built once and reused, so its click and scroll handlers are
				// attached a single time.
				if (scrollPanel == null)
				{
					scrollPanel = Panel.CreateScrollPanel();
					scrollPanel.LeftClicked += selectionManager.ClearSelection;
					scrollPanel.Scrolled += LayoutAlbums;
				}
				scrollPanel.Left = 0;
				scrollPanel.Top = 0;
				scrollPanel.Width = Panel.Width;
				scrollPanel.Height = Panel.Height;
				LayoutAlbums();
			}
		}

		protected override void Add(ICollection<Album> albums, ICollection<Song> songs)
		{
			foreach (Album album in albums)
				selectionManager.Add(album);
			Layout();
		}

		/// <summary>
		/// Albums without a composite yet return null and are skipped; they are drawn fresh when
		/// laid out.
		/// </summary>
		protected override void Update(ICollection<Album> albums, ICollection<Song> songs)
		{
			if (scrollPanel != null)
				foreach (Album album in albums)
					selectionManager[album]?.Update(album);
			Layout();
		}

		protected override void Delete(ICollection<Album> albums, ICollection<Song> songs)
		{
			if (scrollPanel != null)
				foreach (Album album in albums)
					selectionManager.Remove(album);
			Layout();
		}

		/// <summary>
		/// This view has no song composites, so marking the current song has no effect here.
		/// </summary>
		protected override IEnumerable<SongComposite> GetComposites(Song song)
		{
			return Enumerables.Empty<SongComposite>();
		}

		/// <summary>
		/// With a ContentWidth of 1000 there are (1000 - 24) / 180 = 5 columns and a gap of (1000 -
		/// 5 * 156) / 6 = 36. Cells therefore start at x = 36, 228, 420, 612 and 804. The sixth
		/// would start at 996, and 996 + 156 + 36 &gt; 1000, so it wraps to a new row.
		/// </summary>
		private void LayoutAlbums()
		{
			const int widthInner = 156;
			const int widthOuter = 180;
			const int paddingVerticalInner = 16;
			int width = scrollPanel.ContentWidth;
			int listOverflowWidth = scrollPanel.Width - width;
			int itemColumns = (width - 24) / widthOuter;
			int listPaddingHorizontalInner = (width - itemColumns * widthInner) / (itemColumns + 1);
			int rowHeight = 0;
			int x = listPaddingHorizontalInner;
			int listOffsetY = paddingVerticalInner;
			foreach (Album album in selectionManager.Values)
			{
				if (x + widthInner + listPaddingHorizontalInner > width)
				{
					x = listPaddingHorizontalInner;
					listOffsetY += rowHeight + paddingVerticalInner;
					rowHeight = 0;
				}

				AlbumComposite control = selectionManager[album];
				if (control != null)
				{
					rowHeight = Math.Max(control.Layout(x, listOffsetY), rowHeight);
				}
				else
				{
					// A composite is built when its row still has no height, or when the row lies
					// roughly within the visible scroll range. Other albums keep their grid slot
					// without a composite until scrolling brings them close.
					if (rowHeight == 0 || (scrollPanel.ScrollPosition <= listOffsetY + rowHeight * 2 && scrollPanel.ScrollPosition + scrollPanel.Height >= listOffsetY))
					{
						control = new AlbumComposite(scrollPanel, album);
						control.DragStarted += (obj) => Drag(album, control, obj);
						rowHeight = Math.Max(control.Layout(x, listOffsetY), rowHeight);
						selectionManager.Add(album, control, () => Play(album));
					}
				}

				x += widthInner + listPaddingHorizontalInner;
			}

			// The ring takes the next free cell and is centred in it. For example, (156 - 64) / 2
			// = 46 from the cell's left and top.
			if (IsLoading)
			{
				const int size = 64;
				if (x + widthInner + listPaddingHorizontalInner > width)
				{
					x = listPaddingHorizontalInner;
					listOffsetY += rowHeight + paddingVerticalInner;
				}
				if (loadingRing == null)
					loadingRing = CreateLoadingRing(scrollPanel);
				loadingRing.Left = x + (widthInner - size) / 2;
				loadingRing.Top = listOffsetY + (widthInner - size) / 2;
			}
			else if (loadingRing != null)
			{
				loadingRing.Dispose();
				loadingRing = null;
			}

			// Setting the content height may show or hide the scroll bar and change ContentWidth;
			// layout then runs again with the new width.
			scrollPanel.ContentHeight = listOffsetY + rowHeight + paddingVerticalInner;
			if (listOverflowWidth != scrollPanel.Width - scrollPanel.ContentWidth)
				LayoutAlbums();
		}

		/// <summary>
		/// An album that is not yet selected is selected first, so the drag carries the whole
		/// current selection with its files and hint.
		/// </summary>
		private void Drag(Album album, AlbumComposite control, IDragObject obj)
		{
			if (!control.IsSelected)
				selectionManager.Select(album, control);
			obj.Data = selectionManager.Selection;
			obj.Files = ExtractFiles(selectionManager.Selection, Enumerables.Empty<Song>());
			obj.Hint = GenerateDragHint(selectionManager.Selection, Enumerables.Empty<Song>());
		}
	}
}
