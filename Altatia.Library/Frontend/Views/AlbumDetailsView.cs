/*
 * Shows one album as an overlay: a header with cover, name, artists, Play and Enqueue buttons,
 * then the album's songs grouped by disc. A sorted selection manager keeps the song rows and their
 * selection. Add, Update and Delete keep the view in step with library changes and close the
 * overlay when no songs are left. Layout creates the header controls once, and LayoutAlbum
 * positions everything, descending through LayoutDisc and LayoutSongs while a running y offset
 * tracks the vertical position.
 */
using System;
using System.Collections.Generic;

using Altatia.Commons;
using Altatia.Commons.Collections;
using Altatia.Frontend.Composites;
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Selection;
using Altatia.Frontend.Util;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend.Views
{
	internal sealed class AlbumDetailsView : AbstractMediaView
	{
		/// <summary>
		/// Keeps the songs ordered by album, then song, and maps each song to its row control.
		/// </summary>
		private readonly SortedSelectionManager<Song, SongComposite> selectionManager;
		/// <summary>
		/// Bold "Disc n" labels, by disc index; they are only created when the album has more than
		/// one disc.
		/// </summary>
		private readonly IList<ILabel> discs;

		private Album album;

		private IScrollPanel scrollPanel;

		private ImageButton close;
		private IImage      cover;
		private ILabel      name;
		private ILabel      artist;
		private TextButton  play;
		private ILabel      splitter;
		private TextButton  enqueue;

		internal AlbumDetailsView(Application application, Album album) : base(application)
		{
			Logger.Info("Open album details view for \"{}\"", album.Name);

			this.album = album;

			selectionManager = new SortedSelectionManager<Song, SongComposite>(album.Songs, Comparers.AlbumThenSong);
			// Right-clicking the selection opens the context menu for the selected songs only,
			// with no albums.
			selectionManager.SelectionRightClicked += () => ShowMenu(new Album[0], selectionManager.Selection);

			discs = new List<ILabel>();
		}

		/// <inheritdoc/>
		protected override bool IsEmpty { get { return false; } }

		/// <inheritdoc/>
		protected override void ClearSelection()
		{
			selectionManager.ClearSelection();
		}

		/// <inheritdoc/>
		protected override void Layout(bool empty)
		{
			// Header controls are created on the first layout only; later calls just reposition
			// them.
			if (scrollPanel == null)
			{
				scrollPanel = Panel.CreateScrollPanel();
				scrollPanel.LeftClicked += selectionManager.ClearSelection;
				scrollPanel.Scrolled += LayoutAlbum;

				close = new ImageButton(scrollPanel, new CloseRenderer(0x333333FF), true);
				close.SetToolTip(Language["Close"]);
				close.Clicked += () => Application.Overlay = null;

				if (album.Cover != null)
				{
					cover = scrollPanel.CreateImage();
					cover.Width = Sizes.CoverSize;
					// Scales the cover height to keep its aspect ratio. For example, with a cover
					// size of 200, a 600×400 image gets a height of 133.
					cover.Height = Convert.ToInt32(album.Cover.Height * (Sizes.CoverSize / (double) album.Cover.Width));
					cover.Source = album.Cover;
				}

				name = scrollPanel.CreateLabel();
				name.Bold = true;
				name.Text = album.Name;

				if (album.Artists.Count > 0)
				{
					artist = scrollPanel.CreateLabel();
					artist.Color = 0x6E6E6EFF;
					artist.Text = Formatter.Combine(album.Artists);
				}

				play = new TextButton(scrollPanel, Language["Play"]);
				play.Clicked += () => Play(album);

				enqueue = new TextButton(scrollPanel, Language["Enqueue"]);
				enqueue.Clicked += () => Enqueue(album);

				splitter = scrollPanel.CreateLabel();
				splitter.Text = "|";
			}

			scrollPanel.Left = 0;
			scrollPanel.Top = 0;
			scrollPanel.Width = Panel.Width;
			scrollPanel.Height = Panel.Height;

			LayoutAlbum();
		}

		/// <inheritdoc/>
		protected override void Add(ICollection<Album> albums, ICollection<Song> songs)
		{
			// If the shown album has no songs yet and exactly one album with songs arrives, the
			// view switches to that album and takes its songs.
			if (album.Songs.Count == 0 && albums.Count == 1 && albums.GetFirst().Songs.Count > 0)
			{
				album = albums.GetFirst();
				selectionManager.Replace(album.Songs);
			}

			foreach (var song in songs)
			{
				// Only songs belonging to the shown album are added; others are ignored.
				if (song.Album == album)
				{
					selectionManager.Add(song);
				}
			}

			Layout();
		}

		/// <inheritdoc/>
		protected override void Update(ICollection<Album> albums, ICollection<Song> songs)
		{
			foreach (var updatedAlbum in albums)
			{
				// Refreshes the header for the shown album, creating or disposing the cover and
				// artist controls as they appear or vanish.
				if (updatedAlbum == album)
				{
					if (updatedAlbum.Cover != null)
					{
						if (cover == null) { cover = scrollPanel.CreateImage(); cover.Width = Sizes.CoverSize; }

						cover.Height = Convert.ToInt32(updatedAlbum.Cover.Height * (Sizes.CoverSize / (double) updatedAlbum.Cover.Width));
						cover.Source = updatedAlbum.Cover;
					}
					else if (cover != null)
					{
						cover.Dispose();
						cover = null;
					}

					name.Text = updatedAlbum.Name;

					if (updatedAlbum.Artists.Count > 0)
					{
						if (artist == null) { artist = scrollPanel.CreateLabel(); artist.Color = 0x6E6E6EFF; }

						artist.Text = Formatter.Combine(updatedAlbum.Artists);
					}
					else if (artist != null)
					{
						artist.Dispose();
						artist = null;
					}
				}
			}

			foreach (var song in songs)
			{
				if (song.Album == album)
				{
					selectionManager[song]?.Update(song);
				}
				else
				{
					// A song that now belongs to another album is removed from this view.
					selectionManager.Remove(song);
				}
			}

			// The overlay closes once the album has no songs left.
			if (selectionManager.TotalCount == 0)
			{
				Application.Overlay = null;
			}
			else
			{
				Layout();
			}
		}

		/// <inheritdoc/>
		protected override void Delete(ICollection<Album> albums, ICollection<Song> songs)
		{
			foreach (var song in songs)
			{
				selectionManager.Remove(song);
			}

			if (selectionManager.TotalCount == 0)
			{
				Application.Overlay = null;
			}
			else
			{
				Layout();
			}
		}

		/// <inheritdoc/>
		protected override IEnumerable<SongComposite> GetComposites(Song song)
		{
			// Yields nothing when the song has no row control, so callers get an empty sequence
			// rather than null.
			var composite = selectionManager[song];

			if (composite != null)
			{
				yield return composite;
			}
		}

		private void LayoutAlbum()
		{
			var contentWidth = scrollPanel.ContentWidth;
			// The gutter is the width taken by the scroll bar; it is compared at the end to detect
			// a change in content width.
			var gutterWidth = scrollPanel.Width - contentWidth;

			if (album.Discs != discs)
			{
				foreach (var label in discs)
				{
					label.Dispose();
				}

				discs.Clear();
			}

			// The close button sits in the top-right corner, inset 24 pixels from the content
			// edge.
			close.Layout(contentWidth - 16 - 24, 16, 16);

			if (cover == null)
			{
				name.Left = 24;
				name.Top = 16;
				name.MaximumWidth = close.Left - 48;
			}
			else
			{
				cover.Left = 24;
				cover.Top = 16;

				name.Left = cover.Right + 16;
				name.Top = cover.Top;
				// The name spans from the cover's right edge to the close button, with 16 and 24
				// pixels of spacing.
				name.MaximumWidth = close.Left - cover.Right - 16 - 24;
			}

			if (artist == null)
			{
				play.Layout(name.Left, name.Bottom + 16);
			}
			else
			{
				artist.Left = name.Left;
				artist.Top = name.Bottom;
				artist.MaximumWidth = name.MaximumWidth;

				play.Layout(artist.Left, artist.Bottom + 16);
			}

			// Play, a "|" splitter and Enqueue sit in one row, spaced by the larger of the two gap
			// sizes.
			splitter.Left = play.Right + Math.Max(Sizes.InnerGap, Sizes.HorizontalSelection);
			splitter.Top = play.Top;

			enqueue.Layout(splitter.Right + Math.Max(Sizes.InnerGap, Sizes.HorizontalSelection), splitter.Top);

			// Discs start 24 pixels below the taller of the cover and the button row.
			var y = (cover == null ? enqueue.Bottom : Math.Max(cover.Bottom, enqueue.Bottom)) + 24;

			for (var i = 0; i < album.Discs.Count; i++)
			{
				// Each disc returns the y just below its last row, and 24 pixels of spacing are
				// added between discs.
				y = LayoutDisc(i, y, contentWidth) + 24;
			}

			scrollPanel.ContentHeight = y;

			// If the content width is now different, layout again to attempt center the content.
			if (gutterWidth != scrollPanel.Width - scrollPanel.ContentWidth)
			{
				LayoutAlbum();
			}
		}

		private int LayoutDisc(int index, int y, int contentWidth)
		{
			if (album.Discs.Count > 1)
			{
				ILabel label;

				// Existing disc labels are reused by index, and new ones are created and appended
				// only when needed.
				if (discs.Count > index)
				{
					label = discs[index];
				}
				else
				{
					label = scrollPanel.CreateLabel();
					label.Text = Language.Format("Disc", index + 1);
					label.Bold = true;

					discs.Add(label);
				}

				label.Left = 24;
				label.Top = y;

				y = label.Bottom + 16;
			}

			// The disc's songs are copied and sorted so the rows appear in album-then-song order,
			// whatever the disc's own order.
			var songs = new List<Song>(album.Discs[index].Songs);
			songs.Sort(Comparers.AlbumThenSong);

			return LayoutSongs(songs, y, contentWidth);
		}

		private int LayoutSongs(IList<Song> songs, int y, int contentWidth)
		{
			// The stripe pattern restarts for each disc, so every disc's first row is grey.
			var odd = true;

			foreach (var song in songs)
			{
				var control = selectionManager[song];

				if (control == null)
				{
					control = new SongComposite(scrollPanel, song, false);
					control.DragStarted += (obj) => Drag(song, control, obj);

					HandleNewSongComposite(control, song);
					// Registers the new row, and its play action plays every song in the manager
					// starting from this one.
					selectionManager.Add(song, control, () => Play(selectionManager.Values, song));
				}

				control.UpdateBackground(odd ? 0xEFEFEFFF : 0xFFFFFFFF);
				control.Layout(24, y, contentWidth - 24 * 2, 28);

				y += 28;
				odd = !odd;
			}

			return y;
		}

		private void Drag(Song song, SongComposite control, IDragObject obj)
		{
			// A drag and drop is normally initiated with a left-click, which always deselects all elements but the one being clicked.
			// So we don't want to select the song if it was already selected, otherwise all but the one being dragged would be lost.
			if (!control.IsSelected)
			{
				selectionManager.Select(song, control);
			}

			// The drag carries the whole selection as data, together with its files and a hint.
			obj.Data = selectionManager.Selection;
			obj.Files = ExtractFiles(Enumerables.Empty<Album>(), selectionManager.Selection);
			obj.Hint = GenerateDragHint(Enumerables.Empty<Album>(), selectionManager.Selection);
		}
	}
}
