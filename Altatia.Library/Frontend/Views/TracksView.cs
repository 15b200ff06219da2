/*
 * Lists every song in the collection under three cascading category filters for genre, artist and
 * album, with sortable column headers above a scrolling song list. Each filter list receives the
 * result of the one before it, and the album list's result becomes the song set held by the
 * selection manager. Song controls are built lazily as their rows scroll into view. Collection
 * changes rebuild the filter chain and then call Layout. Clicking a column header cycles its sort
 * order and swaps the manager's comparer.
 */
namespace Altatia.Frontend.Views {

  using Backend;
  using Commons.Collections;
  using Composites;
  using GUI;
  using GUI.DragAndDrop;
  using Logging;
  using Model;
  using Selection;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using Util;

  /// <summary>
  /// Represents the view to render all songs.
  /// </summary>
  internal sealed class TracksView : AbstractMediaView {
    private readonly CategorySelectionList genreList;
    private readonly CategorySelectionList artistList;
    private readonly CategorySelectionList albumList;
    private readonly SortedSelectionManager<Song, SongComposite> selectionManager;

    private SortableColumnHeader titleHeader;
    private SortableColumnHeader artistHeader;
    private SortableColumnHeader albumHeader;
    private SortableColumnHeader durationHeader;
    private IScrollPanel songsPanel;

    /// <summary>
    /// Creates a new view for the given application.
    /// </summary>
    /// <param name="application">The associated application.</param>
    internal TracksView(Application application) : base(application) {
      Stopwatch stopwatch = Stopwatch.StartNew();
      Logger.Info("Open titles view");
      this.genreList = new CategorySelectionList(this.Language["AllGenres"], song => song.Genres);
      this.genreList.Update(this.MusicCollection.Songs);
      this.genreList.SelectionChanged += this.SelectionChanged;

      this.artistList = new CategorySelectionList(this.Language["AllArtists"], song => song.Artists);
      this.artistList.Update(this.MusicCollection.Songs);
      this.artistList.SelectionChanged += this.SelectionChanged;

      // Songs without an album yield no names, so they fall under no album category.
      this.albumList = new CategorySelectionList(this.Language["AllAlbums"], song => song.Album == null ? new string[] { } : new string[] { song.Album.Name });
      this.albumList.Update(this.MusicCollection.Songs);
      this.albumList.SelectionChanged += this.SelectionChanged;

      this.selectionManager = new SortedSelectionManager<Song, SongComposite>(this.MusicCollection.Songs, Comparers.AlbumThenSong);
      // The context menu from this view never includes albums, only the selected songs.
      this.selectionManager.SelectionRightClicked += () => this.ShowMenu(new Album[] { }, this.selectionManager.Selection);

      // A left click on the panel clears the song selection.
      this.Panel.LeftClicked += this.selectionManager.ClearSelection;

      Logger.Debug("Titles view initialized in: " + stopwatch.ElapsedMilliseconds + " ms");
    }

    protected override bool IsEmpty {
      get {
        return this.MusicCollection.IsEmpty;
      }
    }

    protected override void ClearSelection() {
      this.selectionManager.ClearSelection();
    }

    /// <summary>
    /// When the collection is empty, all filter lists, headers and the song panel are disposed. The
    /// song controls are dropped from the manager because they lived on the disposed panel.
    /// </summary>
    protected override void Layout(bool empty) {
      if (empty) {
        this.genreList.Dispose();
        this.artistList.Dispose();
        this.albumList.Dispose();
        this.titleHeader?.Dispose();
        this.artistHeader?.Dispose();
        this.albumHeader?.Dispose();
        this.durationHeader?.Dispose();
        this.titleHeader = this.artistHeader = this.albumHeader = this.durationHeader = null;

        if (this.songsPanel != null) {
          this.songsPanel.Dispose();
          this.songsPanel = null;
          this.selectionManager.ClearAll();
        }
        return;
      }

      // The filter lists take 2/7 of the height left after the 16 px top and bottom margins: at a
      // height of 732 that is 700 * 2 / 7 = 200.
      int categoriesHeight = ((this.Panel.Height - 16 - 16) * 2 / 7);
      int categoriesWidth = (this.Panel.Width - 32) / 3;
      // songsX takes up the remainder of the division by 3, so the lists plus their two 16 px gaps
      // end flush with the right edge. At width 1000, categoriesWidth is 322 and songsX is 1000 -
      // 966 - 32 = 2.
      int songsX = this.Panel.Width - 3 * categoriesWidth - 32;
      this.genreList.Layout(this.Panel, songsX, 16, categoriesWidth, categoriesHeight);
      this.artistList.Layout(this.Panel, songsX + categoriesWidth + 16, 16, categoriesWidth, categoriesHeight);
      this.albumList.Layout(this.Panel, songsX + 2 * categoriesWidth + 32, 16, categoriesWidth, categoriesHeight);

      if (this.songsPanel == null) {
        this.songsPanel = this.Panel.CreateScrollPanel();
        this.songsPanel.Scrolled += this.LayoutSongControls;
      }

      if (this.titleHeader == null) {
        this.titleHeader = new SortableColumnHeader(this.Panel, this.Language["Title"]);
        this.titleHeader.LeftClicked += this.SortByTitle;
      }
      this.titleHeader.Top = 16 + categoriesHeight + 16;

      if (this.artistHeader == null) {
        this.artistHeader = new SortableColumnHeader(this.Panel, this.Language["Artist"]);
        this.artistHeader.LeftClicked += this.SortByArtist;
      }
      this.artistHeader.Top = 16 + categoriesHeight + 16;

      if (this.albumHeader == null) {
        this.albumHeader = new SortableColumnHeader(this.Panel, this.Language["Album"]);
        this.albumHeader.LeftClicked += this.SortByAlbum;
      }
      this.albumHeader.Top = 16 + categoriesHeight + 16;

      if (this.durationHeader == null) {
        this.durationHeader = new SortableColumnHeader(this.Panel, this.Language["Duration"]);
        this.durationHeader.LeftClicked += this.SortByDuration;
      }
      this.durationHeader.Top = 16 + categoriesHeight + 16;

      this.songsPanel.Left = songsX;
      this.songsPanel.Top = this.titleHeader.Bottom + 8;
      this.songsPanel.Height = this.Panel.Height - this.songsPanel.Top;
      this.songsPanel.Width = this.Panel.Width - songsX;

      // This must run before the headers are placed, because it sets ContentHeight, which decides
      // whether a scroll bar appears and so what ContentWidth is.
      this.LayoutSongControls();

      this.titleHeader.Left = this.songsPanel.Left + 12 + 16;
      // Title, artist and album each get a third of 8/9 of the content width: at ContentWidth 900
      // that is 266 px per column, plus an 8 px gap.
      this.artistHeader.Left = this.titleHeader.Left + 8 + this.songsPanel.ContentWidth * 8 / 9 / 3;
      this.albumHeader.Left = this.artistHeader.Left + 8 + this.songsPanel.ContentWidth * 8 / 9 / 3;
      // The duration header is right-aligned to the content edge, 8 px in, so it does not sit
      // under the scroll bar.
      this.durationHeader.Left = this.songsPanel.Left + this.songsPanel.ContentWidth - this.durationHeader.Width - 8;
    }

    /// <summary>
    /// New songs go into the manager without controls; controls are built when their rows are laid
    /// out. The filter chain is rebuilt only once the song panel exists, that is, after a non-empty
    /// layout.
    /// </summary>
    protected override void Add(ICollection<Album> albums, ICollection<Song> songs) {
      foreach (Song song in songs) {
        this.selectionManager.Add(song);
      }

      if (this.songsPanel != null) {
        this.genreList.Update(this.MusicCollection.Songs);
        this.artistList.Update(this.genreList.Result);
        this.albumList.Update(this.artistList.Result);
      }
      this.Layout();
    }

    protected override void Update(ICollection<Album> albums, ICollection<Song> songs) {
      // If the view was empty before, the song panel does not exist yet, so only Layout runs to
      // build it.
      if (this.songsPanel == null) {
        this.Layout();
        return;
      }

      foreach (Song song in songs) {
        this.selectionManager[song]?.Update(song);
      }

      if (this.songsPanel != null) {
        this.genreList.Update(this.MusicCollection.Songs);
        this.artistList.Update(this.genreList.Result);
        this.albumList.Update(this.artistList.Result);
      }
      this.Layout();
    }

    protected override void Delete(ICollection<Album> albums, ICollection<Song> songs) {
      foreach (Song song in songs) {
        this.selectionManager.Remove(song);
      }

      if (this.songsPanel != null) {
        this.genreList.Update(this.MusicCollection.Songs);
        this.artistList.Update(this.genreList.Result);
        this.albumList.Update(this.artistList.Result);
      }
      this.Layout();
    }

    protected override IEnumerable<SongComposite> GetComposites(Song song) {
      SongComposite control = this.selectionManager[song];
      if (control != null) {
        yield return control;
      }
    }

    private void LayoutSongControls() {
      // Every row is 28 px tall, so the content height is the song count times 28 regardless of
      // how many controls exist.
      this.songsPanel.ContentHeight = this.selectionManager.TotalCount * 14 * 2;
      int top = 0;
      bool lightBackground = true;
      foreach (Song song in this.selectionManager.Values) {
        SongComposite control = this.selectionManager[song];
        // A row is visible when it overlaps the window from ScrollPosition to ScrollPosition +
        // Height. Only visible rows get a control created or laid out.
        if (this.songsPanel.ScrollPosition <= top + 28 && this.songsPanel.ScrollPosition + this.songsPanel.Height >= top) {
          if (control == null) {
            control = new SongComposite(this.songsPanel, song, true);
            this.HandleNewSongComposite(control, song);
            control.DragStarted += (IDragObject obj) => this.Drag(song, control, obj);
            this.selectionManager.Add(song, control, () => this.Play(this.selectionManager.Values, song));
          }

          // Backgrounds alternate by position in the current sort order, not by song, so rows are
          // recoloured after every re-sort or scroll.
          control.UpdateBackground(lightBackground ? 0xEFEFEFFF : 0xFFFFFFFF);
          control.Layout(0, top, this.songsPanel.ContentWidth, 28);
        }

        top += 28;
        lightBackground = !lightBackground;
      }
    }

    /// <summary>
    /// A change in any filter list cascades downward: artists are rebuilt from the genre result and
    /// albums from the artist result. The album result then replaces the songs shown, but only once
    /// the song panel exists.
    /// </summary>
    private void SelectionChanged() {
      this.artistList.Update(this.genreList.Result);
      this.albumList.Update(this.artistList.Result);

      if (this.songsPanel != null) {
        this.selectionManager.Replace(this.albumList.Result);
        this.Layout();
      }
    }

    /// <summary>
    /// Each header click cycles its own order and resets the other three headers to NONE. When the
    /// order returns to NONE, the list goes back to the default album-then-song order.
    /// </summary>
    private void SortByTitle() {
      this.titleHeader.SortOrder = this.GetNextSortOrder(this.titleHeader.SortOrder);
      this.artistHeader.SortOrder = SortOrder.NONE;
      this.albumHeader.SortOrder = SortOrder.NONE;
      this.durationHeader.SortOrder = SortOrder.NONE;
      if (this.titleHeader.SortOrder == SortOrder.ASCENDING) {
        this.selectionManager.Comparer = Comparers.AlphabeticalSongs;
      } else if (this.titleHeader.SortOrder == SortOrder.DESCENDING) {
        this.selectionManager.Comparer = Comparers.Reverse(Comparers.AlphabeticalSongs);
      } else {
        this.selectionManager.Comparer = Comparers.AlbumThenSong;
      }
      this.LayoutSongControls();
    }

    private void SortByArtist() {
      this.titleHeader.SortOrder = SortOrder.NONE;
      this.artistHeader.SortOrder = this.GetNextSortOrder(this.artistHeader.SortOrder);
      this.albumHeader.SortOrder = SortOrder.NONE;
      this.durationHeader.SortOrder = SortOrder.NONE;
      if (this.artistHeader.SortOrder == SortOrder.ASCENDING) {
        this.selectionManager.Comparer = Comparers.ArtistThenAlbumThenSong;
      } else if (this.artistHeader.SortOrder == SortOrder.DESCENDING) {
        this.selectionManager.Comparer = Comparers.Reverse(Comparers.ArtistThenAlbumThenSong);
      } else {
        this.selectionManager.Comparer = Comparers.AlbumThenSong;
      }
      this.LayoutSongControls();
    }

    private void SortByAlbum() {
      this.titleHeader.SortOrder = SortOrder.NONE;
      this.artistHeader.SortOrder = SortOrder.NONE;
      this.albumHeader.SortOrder = this.GetNextSortOrder(this.albumHeader.SortOrder);
      this.durationHeader.SortOrder = SortOrder.NONE;
      if (this.albumHeader.SortOrder == SortOrder.ASCENDING) {
        this.selectionManager.Comparer = Comparers.AlbumThenSong;
      } else if (this.albumHeader.SortOrder == SortOrder.DESCENDING) {
        this.selectionManager.Comparer = Comparers.Reverse(Comparers.AlbumThenSong);
      } else {
        this.selectionManager.Comparer = Comparers.AlbumThenSong;
      }
      this.LayoutSongControls();
    }

    private void SortByDuration() {
      this.titleHeader.SortOrder = SortOrder.NONE;
      this.artistHeader.SortOrder = SortOrder.NONE;
      this.albumHeader.SortOrder = SortOrder.NONE;
      this.durationHeader.SortOrder = this.GetNextSortOrder(this.durationHeader.SortOrder);
      if (this.durationHeader.SortOrder == SortOrder.ASCENDING) {
        this.selectionManager.Comparer = Comparers.DurationThenSong;
      } else if (this.durationHeader.SortOrder == SortOrder.DESCENDING) {
        this.selectionManager.Comparer = Comparers.Reverse(Comparers.DurationThenSong);
      } else {
        this.selectionManager.Comparer = Comparers.AlbumThenSong;
      }
      this.LayoutSongControls();
    }

    /// <summary>
    /// Cycles from NONE to ASCENDING, then DESCENDING, then back to NONE.
    /// </summary>
    private SortOrder GetNextSortOrder(SortOrder sortOrder) {
      if (sortOrder == SortOrder.ASCENDING) {
        return SortOrder.DESCENDING;
      } else if (sortOrder == SortOrder.DESCENDING) {
        return SortOrder.NONE;
      } else {
        return SortOrder.ASCENDING;
      }
    }

    /// <summary>
    /// A dragged song that is not yet selected is selected first. The payload holds only songs,
    /// with an empty album set passed for files and hint.
    /// </summary>
    private void Drag(Song song, SongComposite control, IDragObject obj) {
      if (!control.IsSelected) {
        this.selectionManager.Select(song, control);
      }
      obj.Data = this.selectionManager.Selection;
      obj.Files = ExtractFiles(Enumerables.Empty<Album>(), this.selectionManager.Selection);
      obj.Hint = GenerateDragHint(Enumerables.Empty<Album>(), this.selectionManager.Selection);
    }

  }

}
