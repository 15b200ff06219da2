/*
 * Shows the albums and songs that match a search query as an overlay, with a header label and a
 * close button above an album grid and a multi-column song list. Two sorted selection managers
 * hold the results and the lazily created controls for them. Library changes arrive through the
 * Add, Update and Delete overrides, which feed the managers and then call Layout. Layout(bool)
 * switches between a bare panel with only the header and a scroll panel that holds everything.
 * LayoutContent then places albums and songs, building controls only near the visible area.
 */
namespace Altatia.Frontend.Views {

  using Backend;
  using Commons.Collections;
  using Composites;
  using GUI;
  using GUI.DragAndDrop;
  using Logging;
  using Model;
  using Renderers;
  using Selection;
  using System;
  using System.Collections.Generic;
  using Util;

  /// <summary>
  /// Represents the view to render the results of a search.
  /// </summary>
  internal sealed class SearchResultView : AbstractMediaView {
    private readonly Language language;
    /// <summary>
    /// Invoked once from Dispose, after the base view has been torn down.
    /// </summary>
    private readonly Action closed;
    private readonly SortedSelectionManager<Album, AlbumComposite> albumsManager;
    private readonly SortedSelectionManager<Song, SongComposite> songsManager;

    /// <summary>
    /// Kept because Add re-runs this query when items are added to the collection, and the header
    /// text is rebuilt from it.
    /// </summary>
    private string query;

    /// <summary>
    /// These controls live either on Panel (empty state) or on scrollPanel (results state);
    /// Layout(bool) moves them between the two by disposing and recreating them.
    /// </summary>
    private ILabel queryInfo;
    private ImageButton close;
    private IScrollPanel scrollPanel;

    /// <summary>
    /// Creates a new view for the given results of a search query.
    /// </summary>
    /// <param name="application">The associated application.</param>
    /// <param name="query">The given search query.</param>
    /// <param name="albums">All found albums.</param>
    /// <param name="songs">All found songs.</param>
    /// <param name="closed">The action to invoke on closing the view.</param>
    internal SearchResultView(Application application, string query, ICollection<Album> albums, ICollection<Song> songs, Action closed) : base(application) {
      Logger.Info("Open search result view");
      this.language = new Language("Search");
      this.query = query;
      this.closed = closed;

      this.albumsManager = new SortedSelectionManager<Album, AlbumComposite>(albums, Comparers.AlphabeticalAlbums);
      this.songsManager = new SortedSelectionManager<Song, SongComposite>(songs, Comparers.AlphabeticalSongs);
      // The two managers are linked in both directions, and either one's right-click shows a menu
      // with both current selections.
      this.albumsManager.Connect(this.songsManager);
      this.songsManager.Connect(this.albumsManager);

      this.albumsManager.SelectionRightClicked += () => this.ShowMenu(this.albumsManager.Selection, this.songsManager.Selection);
      this.songsManager.SelectionRightClicked += () => this.ShowMenu(this.albumsManager.Selection, this.songsManager.Selection);

      // Escape closes the view by clearing the application overlay, just as the close button does.
      this.Panel.KeyPressed += key => {
        if (key == Key.Escape) {
          this.Application.Overlay = null;
        }
      };
    }

    protected override bool IsEmpty {
      get {
        return this.albumsManager.TotalCount == 0 && this.songsManager.TotalCount == 0;
      }
    }

    protected override string EmptyText {
      get {
        return this.language["NothingFound"];
      }
    }

    /// <summary>
    /// The base view is disposed before the closed callback runs, so the callback sees the view
    /// already torn down.
    /// </summary>
    public override void Dispose() {
      Logger.Info("Close search result view");
      base.Dispose();
      this.closed();
    }

    /// <summary>
    /// Replaces the whole result set, for example after a new query. The label may not exist yet if
    /// Layout has never run, so it is only updated when present.
    /// </summary>
    internal void Update(string query, ICollection<Album> albums, ICollection<Song> songs) {
      this.query = query;
      if (this.queryInfo != null) {
        this.queryInfo.Text = this.language.Format("SearchResults", query);
      }
      this.albumsManager.Replace(albums);
      this.songsManager.Replace(songs);
      this.Layout();
    }

    protected override void ClearSelection() {
      this.albumsManager.ClearSelection();
      this.songsManager.ClearSelection();
    }

    /// <summary>
    /// In the empty state only the header and close button are shown, placed straight on Panel. In
    /// the results state they are rebuilt inside the scroll panel so they scroll with the content.
    /// </summary>
    protected override void Layout(bool empty) {
      if (empty) {
        // Leaving the results state drops the scroll panel, and the references to the controls
        // built on it are cleared so they are recreated on Panel below.
        if (this.scrollPanel != null) {
          this.scrollPanel.Dispose();
          this.scrollPanel = null;
          this.queryInfo = null;
          this.close = null;
        }

        if (this.queryInfo == null) {
          this.queryInfo = this.Panel.CreateLabel();
          this.queryInfo.Bold = true;
        }
        this.queryInfo.Text = this.language.Format("SearchResults", this.query);
        this.queryInfo.Left = 24;
        this.queryInfo.Top = 16;
        this.queryInfo.MaximumWidth = this.Panel.Width - 48;

        if (this.close == null) {
          this.close = new ImageButton(this.Panel, new CloseRenderer(0x333333FF), true);
          this.close.SetToolTip(this.Language["Close"]);
          this.close.Clicked += () => this.Application.Overlay = null;
        }
        // Keeps a 24 px right margin for the 16 px button: at a panel width of 800 it sits at x =
        // 760.
        this.close.Layout(this.Panel.Width - 16 - 24, 16, 16);
      } else {
        if (this.scrollPanel == null) {
          // Panel-level controls from the empty state are disposed before being replaced by ones
          // owned by the scroll panel.
          this.queryInfo?.Dispose();
          this.close?.Dispose();

          this.scrollPanel = this.Panel.CreateScrollPanel();
          // A left click on blank space in the scroll panel clears the selection in both managers.
          this.scrollPanel.LeftClicked += () => {
            this.albumsManager.ClearSelection();
            this.songsManager.ClearSelection();
          };
          // Layout runs again on every scroll so that controls coming into view get created.
          this.scrollPanel.Scrolled += this.LayoutContent;

          this.queryInfo = this.scrollPanel.CreateLabel();
          this.queryInfo.Bold = true;
          this.queryInfo.Text = this.language.Format("SearchResults", this.query);

          this.close = new ImageButton(this.scrollPanel, new CloseRenderer(0x333333FF), true);
          this.close.SetToolTip(this.Language["Close"]);
          this.close.Clicked += () => this.Application.Overlay = null;
        }
        this.scrollPanel.Left = 0;
        this.scrollPanel.Top = 0;
        this.scrollPanel.Width = this.Panel.Width;
        this.scrollPanel.Height = this.Panel.Height;

        this.LayoutContent();
      }
    }

    /// <summary>
    /// Runs the stored query again against the whole collection. The view refreshes only if at
    /// least one added album or song is among the new matches, so additions that do not match the
    /// query leave it unchanged.
    /// </summary>
    protected override void Add(ICollection<Album> albums, ICollection<Song> songs) {
      Logger.Info("Refresh search for \"{}\"", this.query);
      ICollection<Album> newAlbums = this.MusicCollection?.SearchAlbums(this.query) ?? new List<Album>();
      ICollection<Song> newSongs = this.MusicCollection?.SearchSongs(this.query) ?? new List<Song>();
      Logger.Info("Found {} album(s) and {} song(s)", newAlbums.Count, newSongs.Count);
      bool update = false;
      foreach (Album album in albums) {
        if (newAlbums.Contains(album)) {
          update = true;
          break;
        }
      }
      if (!update) {
        foreach (Song song in songs) {
          if (newSongs.Contains(song)) {
            update = true;
            break;
          }
        }
      }
      if (update) {
        this.Update(this.query, newAlbums, newSongs);
      }
    }

    /// <summary>
    /// Refreshes only album controls that already exist; albums without a control are skipped by
    /// the null-conditional.
    /// </summary>
    protected override void Update(ICollection<Album> albums, ICollection<Song> songs) {
      foreach (Album album in albums) {
        albumsManager[album]?.Update(album);
      }
      this.Layout();
    }

    protected override void Delete(ICollection<Album> albums, ICollection<Song> songs) {
      foreach (Album album in albums) {
        this.albumsManager.Remove(album);
      }
      foreach (Song song in songs) {
        this.songsManager.Remove(song);
      }
      this.Layout();
    }

    protected override void Play(Album album) {
      base.Play(album);
      this.songsManager.ClearSelection();
    }

    protected override void Play(IList<Song> songs, int start) {
      base.Play(songs, start);
      this.albumsManager.ClearSelection();
    }

    /// <summary>
    /// Yields nothing when the song has no control yet, which happens when it was never scrolled
    /// near the visible area.
    /// </summary>
    protected override IEnumerable<SongComposite> GetComposites(Song song) {
      SongComposite control = this.songsManager[song];
      if (control != null) {
        yield return control;
      }
    }

    /// <summary>
    /// Lays out the header, then the albums block, then the songs block, each preceded by a 24 px
    /// gap. The total becomes the scroll content height.
    /// </summary>
    private void LayoutContent() {
      int width = this.scrollPanel.ContentWidth;
      int scrollBarWidth = this.scrollPanel.Width - width;
      int y = 16;
      this.queryInfo.Left = 24;
      this.queryInfo.Top = y;
      this.queryInfo.MaximumWidth = width - 48;
      this.close.Layout(width - 16 - 24, 16, 16);
      y += this.queryInfo.Height;

      if (albumsManager.TotalCount > 0) {
        y += 24;
        y = LayoutAlbums(y, width);
      }

      if (songsManager.TotalCount > 0) {
        y += 24;
        y = LayoutSongs(y, width);
      }

      y += 16;
      this.scrollPanel.ContentHeight = y;
      // Setting ContentHeight can show or hide the scroll bar, which changes ContentWidth. In that
      // case layout runs again with the new width; the second pass sees no change and stops.
      if (scrollBarWidth != this.scrollPanel.Width - this.scrollPanel.ContentWidth) {
        this.LayoutContent();
      }
    }

    private int LayoutAlbums(int y, int width) {
      // At width 1000 this gives 976 / 180 = 5 columns of 156 px (150 plus 6) and spacing (1000 -
      // 780) / 6 = 36. Each album advances x by 192, and after five albums x = 996 triggers a
      // wrap.
      int columns = (width - 24) / 180;
      int spacing = (width - columns * (150 + 6)) / (columns + 1);
      int x = spacing;
      int rowHeight = 0;

      foreach (Album album in albumsManager.Values) {
        if (x + 156 + spacing > width) {
          x = spacing;
          y += rowHeight + 16;
          rowHeight = 0;
        }

        AlbumComposite control = albumsManager[album];
        if (control != null) {
          rowHeight = Math.Max(control.Layout(x, y), rowHeight);
        } else {
          // Controls are created lazily: only near the visible scroll window, or when the row has
          // no measured height yet. The rowHeight == 0 case ensures at least one control per row
          // exists to give the row a height.
          if (rowHeight == 0 || (this.scrollPanel.ScrollPosition <= y + rowHeight * 2 && this.scrollPanel.ScrollPosition + this.scrollPanel.Height >= y)) {
            control = new AlbumComposite(this.scrollPanel, album);
            control.DragStarted += (IDragObject obj) => this.Drag(album, control, obj);
            rowHeight = Math.Max(control.Layout(x, y), rowHeight);
            albumsManager.Add(album, control, () => this.Play(album));
          }
        }

        x += 156 + spacing;
      }
      // Returns the bottom of the last row, so LayoutContent can stack the songs block below it.
      return y + rowHeight;
    }

    private int LayoutSongs(int y, int width) {
      // One column per 750 px, at least one. Columns are then capped at (total + 2) / 3 so each
      // column gets about three songs or more.
      int columns = Math.Max(1, width / 750);
      int songSpacing = 28;
      int columnWidth = (width - columns * 2 * 24) / columns;
      int x = 24;
      int maxSongHeight = 0;
      int songHeight = 0;

      int totalSongs = songsManager.TotalCount;
      int maxColumns = Math.Max(1, (totalSongs + 2) / 3);
      if (columns > maxColumns) {
        columns = maxColumns;
      }
      int row = 0;
      int column = 0;

      foreach (Song song in songsManager.Values) {
        SongComposite control = songsManager[song];
        // A song's control is shown only while its 28 px row overlaps the scroll window. It is
        // created on first sight and hidden, not disposed, when scrolled away.
        if (this.scrollPanel.ScrollPosition <= y + songHeight + songSpacing && this.scrollPanel.ScrollPosition + this.scrollPanel.Height >= y + songHeight) {
          if (control == null) {
            control = new SongComposite(this.scrollPanel, song, true);
            control.DragStarted += (IDragObject obj) => this.Drag(song, control, obj);
            this.HandleNewSongComposite(control, song);
            songsManager.Add(song, control, () => this.Play(songsManager.Values, song));
          }
          control.UpdateBackground(row % 2 == 0 ? 0xEFEFEFFF : 0xFFFFFFFF);
          control.Layout(x, y + songHeight, columnWidth, songSpacing);
          control.IsVisible = true;
        } else if (control != null) {
          control.IsVisible = false;
        }
        songHeight += songSpacing;
        row++;

        if (row >= 3) {
          // Column heights are balanced: with 10 songs in 3 columns, 10 / 3 = 3 with remainder 1,
          // so column 0 gets 4 rows and columns 1 and 2 get 3 each. No column breaks before row 3.
          if (row >= totalSongs / columns + (totalSongs % columns > column ? 1 : 0)) {
            if (songHeight > maxSongHeight) {
              maxSongHeight = songHeight;
            }
            songHeight = 0;
            row = 0;
            column++;
            x += columnWidth + 48;
          }
        }
      }
      // The last column may be shorter than earlier ones, so the block height is the larger of its
      // height and the tallest finished column.
      y += Math.Max(songHeight, maxSongHeight);
      return y;
    }

    /// <summary>
    /// If the dragged album is not selected yet, it is selected first so the payload includes it.
    /// The payload holds both the album and song selections, with their files and a hint built from
    /// them.
    /// </summary>
    private void Drag(Album album, AlbumComposite control, IDragObject obj) {
      if (!control.IsSelected) {
        this.albumsManager.Select(album, control);
      }
      List<object> data = new List<object>();
      data.AddRange(this.albumsManager.Selection);
      data.AddRange(this.songsManager.Selection);
      obj.Data = data;
      obj.Files = ExtractFiles(this.albumsManager.Selection, this.songsManager.Selection);
      obj.Hint = GenerateDragHint(this.albumsManager.Selection, this.songsManager.Selection);
    }

    private void Drag(Song song, SongComposite control, IDragObject obj) {
      if (!control.IsSelected) {
        this.songsManager.Select(song, control);
      }
      List<object> data = new List<object>();
      data.AddRange(this.albumsManager.Selection);
      data.AddRange(this.songsManager.Selection);
      obj.Data = data;
      obj.Files = ExtractFiles(this.albumsManager.Selection, this.songsManager.Selection);
      obj.Hint = GenerateDragHint(this.albumsManager.Selection, this.songsManager.Selection);
    }

  }

}
