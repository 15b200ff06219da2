/*
 * Groups the music collection into named categories supplied by a subclass and shows them in two
 * panes: a left scroll panel of category buttons, and a right scroll panel with the selected
 * category's albums as tiles and its album-less songs in columns. The constructor builds the
 * sorted category set and the per-category groupings. Add, Update and Delete keep these current
 * and call Update(string) to create, refresh or drop categories. Select fills the two selection
 * managers from the groupings, and the layout methods create buttons and composites lazily as they
 * scroll into view. Layout must run before any selection, because Select needs both panels and the
 * category's button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Altatia.Commons.Collections;
using Altatia.Frontend.Composites;
using Altatia.Frontend.Selection;
using Altatia.Frontend.Util;
using Altatia.GUI;
using Altatia.GUI.DragAndDrop;
using Altatia.Model;

namespace Altatia.Frontend.Views
{
    internal abstract class AbstractCategoryView : AbstractMediaView
    {
        /// <summary>
        /// Sorted alphabetically, so it sets the order of the buttons and which category is
        /// selected first. A category enters it once it has an album or song, and leaves it in
        /// Update(string) when both groupings are empty while buttons exist.
        /// </summary>
        private readonly ISet<string> categories;

        /// <summary>
        /// Maps each category to its items. An album is filed under every category GetCategories
        /// returns for it. A song is filed only when it has no album, so a song on an album is
        /// reached through that album.
        /// </summary>
        private readonly IMultiValueDictionary<string, Album> groupedAlbums;
        private readonly IMultiValueDictionary<string, Song> groupedSongs;

        /// <summary>
        /// Hold only the selected category's items and the composites created for them so far. A
        /// value whose composite was not built yet gives null from the indexer.
        /// </summary>
        private readonly SortedSelectionManager<Album, AlbumComposite> albumsManager;
        private readonly SortedSelectionManager<Song, SongComposite> songsManager;

        /// <summary>
        /// Null until Layout selects the first category. Reset when the view empties or when the
        /// selected category loses its last item.
        /// </summary>
        private string selectedCategory;
        private CategoryButton selectedButton;

        /// <summary>
        /// Created on demand in Layout and disposed when the view becomes empty. selectButtons is
        /// keyed by category and filled lazily by LayoutSelectPanel.
        /// </summary>
        private IScrollPanel selectPanel;
        private IDictionary<string, CategoryButton> selectButtons;
        private IScrollPanel mediaPanel;
        private ILoadingRing loadingRing;

        internal AbstractCategoryView(Application application) : base(application)
        {
            this.categories = new SortedSet<string>(Comparers.AlphabeticalTexts);

            this.groupedAlbums = new SortedMultiValueDictionary<string, Album>(Comparers.AlphabeticalAlbums);
            foreach (var album in this.MusicCollection.Albums)
            {
                foreach (var category in this.GetCategories(album))
                {
                    this.categories.Add(category);
                    this.groupedAlbums.Insert(category, album);
                }
            }

            this.groupedSongs = new SortedMultiValueDictionary<string, Song>(Comparers.AlphabeticalSongs);
            foreach (var song in this.MusicCollection.Songs)
            {
                // Songs that belong to an album are skipped here and in every later handler, so
                // they never appear as loose songs.
                if (song.Album == null)
                {
                    foreach (var category in this.GetCategories(song))
                    {
                        this.categories.Add(category);
                        this.groupedSongs.Insert(category, song);
                    }
                }
            }

            this.albumsManager = new SortedSelectionManager<Album, AlbumComposite>(Comparers.AlphabeticalAlbums);
            this.songsManager = new SortedSelectionManager<Song, SongComposite>(Comparers.AlphabeticalSongs);

            // The managers are connected to each other in both directions. A right click in either
            // one opens a single menu built from both selections.
            this.albumsManager.Connect(this.songsManager);
            this.songsManager.Connect(this.albumsManager);

            this.albumsManager.SelectionRightClicked += () => this.ShowMenu(this.albumsManager.Selection, this.songsManager.Selection);
            this.songsManager.SelectionRightClicked += () => this.ShowMenu(this.albumsManager.Selection, this.songsManager.Selection);
        }

        #region AbstractMediaView

        protected override bool IsEmpty => this.categories.Count == 0;

        protected override void ClearSelection()
        {
            this.albumsManager.ClearSelection();
            this.songsManager.ClearSelection();
        }

        protected override void Layout(bool empty)
        {
            if (empty)
            {
                // dispose stuff when empty (otherwise scrollbars are displayed on empty panel)
                if (this.selectPanel != null)
                {
                    this.selectPanel.Dispose();
                    this.selectPanel = null;
                    this.selectButtons = null;
                }
                if (this.mediaPanel != null)
                {
                    this.mediaPanel.Dispose();
                    this.mediaPanel = null;
                    this.loadingRing = null;
                }

                // Cleared so that the next non-empty layout picks the first category again.
                this.selectedCategory = null;
                this.selectedButton = null;
            }
            else
            {
                if (this.selectPanel == null)
                {
                    this.selectPanel = this.Panel.CreateScrollPanel();
                    this.selectPanel.Scrolled += this.LayoutSelectPanel;
                    this.selectButtons = new Dictionary<string, CategoryButton>();
                }
                // This runs before the first selection because Select looks the button up in
                // selectButtons. The first category sits at y = 16 while maxY is still 0, so its
                // button is always created here.
                this.LayoutSelectPanel();

                // The media panel must exist before Select, which resets its scroll position and
                // lays it out.
                if (this.mediaPanel == null)
                {
                    this.mediaPanel = this.Panel.CreateScrollPanel();
                    // A left click on the panel background clears both selections.
                    this.mediaPanel.LeftClicked += () =>
                    {
                        this.albumsManager.ClearSelection();
                        this.songsManager.ClearSelection();
                    };
                    this.mediaPanel.Scrolled += this.LayoutMediaPanel;
                }

                // On the first layout, or after the selected category has vanished, the
                // alphabetically first category is selected and Select lays out the media panel.
                // Otherwise the media panel is laid out directly.
                if (this.selectedCategory == null)
                {
                    var enumerator = this.categories.GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        var first = enumerator.Current;
                        this.Select(this.selectButtons[first], first);
                    }
                }
                else this.LayoutMediaPanel();
            }
        }

        /// <summary>
        /// Inserts each new album under each of its categories, and each album-less song likewise.
        /// Update(string) registers a new category or refreshes its button's counts. Items of the
        /// selected category also go straight into the matching manager, so they appear without
        /// reselecting. The closing Layout() redoes the layout after all changes.
        /// </summary>
        protected override void Add(ICollection<Album> albums, ICollection<Song> songs)
        {
            foreach (var album in albums)
            {
                foreach (var category in this.GetCategories(album))
                {
                    this.groupedAlbums.Insert(category, album);
                    this.Update(category);

                    if (category.Equals(this.selectedCategory))
                    {
                        this.albumsManager.Add(album);
                    }
                }
            }

            foreach (var song in songs)
            {
                if (song.Album == null)
                {
                    foreach (var category in this.GetCategories(song))
                    {
                        this.groupedSongs.Insert(category, song);
                        this.Update(category);

                        if (category.Equals(this.selectedCategory))
                        {
                            this.songsManager.Add(song);
                        }
                    }
                }
            }

            this.Layout();
        }

        /// <summary>
        /// Re-files each changed item. Its old categories are read from the grouping before
        /// removal, and each old category it no longer has is refreshed, so a category left empty
        /// is dropped. The item is taken out of its manager and re-added only if a new category is
        /// the selected one. Example: an album moving from artists A and B to B and C refreshes A
        /// once, then B and C after reinsertion, and stays shown only if B or C is selected.
        /// </summary>
        protected override void Update(ICollection<Album> albums, ICollection<Song> songs)
        {
            foreach (var album in albums)
            {
                var oldCategories = this.groupedAlbums[album];
                this.groupedAlbums.Remove(album);

                foreach (var category in oldCategories)
                {
                    if (!this.GetCategories(album).Contains(category))
                    {
                        this.Update(category);
                    }
                }

                this.albumsManager.Remove(album);

                foreach (var category in this.GetCategories(album))
                {
                    this.groupedAlbums.Insert(category, album);
                    this.Update(category);

                    if (category.Equals(this.selectedCategory))
                    {
                        this.albumsManager.Add(album);
                    }
                }
            }

            foreach (var song in songs)
            {
                var oldCategories = this.groupedSongs[song];
                this.groupedSongs.Remove(song);

                foreach (var category in oldCategories)
                {
                    // A song that has gained an album leaves the loose-song grouping entirely, so
                    // all of its old categories are refreshed, not just the ones it lost.
                    if (song.Album != null || !this.GetCategories(song).Contains(category))
                    {
                        this.Update(category);
                    }
                }

                this.songsManager.Remove(song);

                if (song.Album == null)
                {
                    foreach (var category in this.GetCategories(song))
                    {
                        this.groupedSongs.Insert(category, song);
                        this.Update(category);

                        if (category.Equals(this.selectedCategory))
                        {
                            this.songsManager.Add(song);
                        }
                    }
                }
            }

            this.Layout();
        }

        /// <summary>
        /// Removes deleted items from the grouping first, so the counts read by Update(string)
        /// already exclude them. The categories come from the item itself, so they are its current
        /// ones. Songs with an album were never grouped and are skipped.
        /// </summary>
        protected override void Delete(ICollection<Album> albums, ICollection<Song> songs)
        {
            foreach (var album in albums)
            {
                this.groupedAlbums.Remove(album);

                foreach (var category in this.GetCategories(album))
                {
                    if (category.Equals(this.selectedCategory))
                    {
                        this.albumsManager.Remove(album);
                    }
                    this.Update(category);
                }
            }

            foreach (var song in songs)
            {
                if (song.Album == null)
                {
                    this.groupedSongs.Remove(song);

                    foreach (var category in this.GetCategories(song))
                    {
                        if (category.Equals(this.selectedCategory))
                        {
                            this.songsManager.Remove(song);
                        }
                        this.Update(category);
                    }
                }
            }

            this.Layout();
        }

        /// <summary>
        /// After the base view starts playback, starting an album clears the song selection and
        /// starting songs clears the album selection.
        /// </summary>
        protected override void Play(Album album)
        {
            base.Play(album);
            this.songsManager.ClearSelection();
        }

        protected override void Play(IList<Song> songs, int start)
        {
            base.Play(songs, start);
            this.albumsManager.ClearSelection();
        }

        /// <summary>
        /// Composites are created only when scrolled into view, so a song in the selected category
        /// may yield nothing. A song outside that category always yields nothing.
        /// </summary>
        protected override IEnumerable<SongComposite> GetComposites(Song song)
        {
            var composite = this.songsManager[song];
            if (composite != null)
            {
                yield return composite;
            }
        }

        #endregion

        /// <summary>
        /// The category names an item is filed under. An item may have several categories, or none,
        /// in which case it is not shown.
        /// </summary>
        protected abstract ICollection<string> GetCategories(Album album);
        protected abstract ICollection<string> GetCategories(Song song);

        /// <summary>
        /// Hook called just before a new category is shown. It is not called when the already
        /// selected button is clicked again.
        /// </summary>
        protected abstract void Selected(string category);

        /// <summary>
        /// Does nothing if the button is already selected. Otherwise it moves the selected flag
        /// from the previous button and scrolls the media panel back to the top. It then replaces
        /// both managers' contents with the category's groupings and lays out the media panel,
        /// which builds composites for the visible part.
        /// </summary>
        private void Select(CategoryButton button, string category)
        {
            if (!button.IsSelected)
            {
                this.Selected(category);

                if (this.selectedButton != null)
                {
                    this.selectedButton.IsSelected = false;
                }
                this.selectedCategory = category;
                button.IsSelected = true;
                this.selectedButton = button;

                this.mediaPanel.ScrollPosition = 0;

                this.albumsManager.Replace(this.groupedAlbums[category]);
                this.songsManager.Replace(this.groupedSongs[category]);

                this.LayoutMediaPanel();
            }
        }

        /// <summary>
        /// Context menu for a category button. Play and Enqueue take copies of the category's
        /// albums and songs at click time.
        /// </summary>
        private void ShowCategoryMenu(CategoryButton button, string category)
        {
            var menu = this.selectPanel.CreateContextMenu();

            menu.AddItem(Language["Open"], () => this.Select(button, category), true);
            menu.AddSeparator();
            menu.AddItem(Language["Play"], () => this.Play(new List<Album>(this.groupedAlbums[category]), new List<Song>(this.groupedSongs[category])));
            menu.AddItem(Language["Enqueue"], () => this.Enqueue(new List<Album>(this.groupedAlbums[category]), new List<Song>(this.groupedSongs[category])));

            menu.Open();
        }

        /// <summary>
        /// Sizes the left panel and stacks the category buttons 16 px apart, starting at y = 16,
        /// passing 24 to each button's layout. The width grows by a sixteenth of the window's
        /// excess over its minimum width: a window 320 px wider than the minimum adds 20 px. This
        /// reruns on every scroll, so buttons get created as they come near the visible range.
        /// </summary>
        private void LayoutSelectPanel()
        {
            this.selectPanel.Left = 0;
            this.selectPanel.Top = 0;
            this.selectPanel.Width = Sizes.SidePanelWidth + ((this.Window.Width - Sizes.WindowMinimumWidth) / 16) + this.selectPanel.ScrollBarWidth;
            this.selectPanel.Height = this.Panel.Height;

            var cw = this.selectPanel.ContentWidth;
            var diffX = this.selectPanel.Width - cw;

            var maxY = 0;
            var y = 16;
            foreach (var category in this.categories)
            {
                CategoryButton button;
                this.selectButtons.TryGetValue(category, out button);
                if (button != null)
                {
                    maxY = button.Layout(y, cw, 24);
                }
                else
                {
                    // A missing button is created only when it is the first one measured (maxY is
                    // 0), or when its top lies between twice the last button height above the
                    // viewport and the viewport's bottom. Skipped buttons still advance y by the
                    // last measured height, so the content height is an estimate until they are
                    // built.
                    if (maxY == 0 || (this.selectPanel.ScrollPosition <= y + (maxY * 2) && this.selectPanel.ScrollPosition + this.selectPanel.Height >= y))
                    {
                        button = new CategoryButton(this.selectPanel, category, this.groupedAlbums.CountValues(category), this.groupedSongs.CountValues(category));
                        button.LeftClicked += () => this.Select(button, category);
                        button.RightClicked += () => this.ShowCategoryMenu(button, category);
                        this.selectButtons.Add(category, button);

                        maxY = button.Layout(y, cw, 24);
                    }
                }
                y += maxY + 16;
            }
            this.selectPanel.ContentHeight = y;

            // If a scrollbar appeared or disappeared, the content width changed and the layout
            // repeats with the new width. It stops once the width difference matches the one
            // measured at the start.
            var dw = this.selectPanel.Width - this.selectPanel.ContentWidth;
            if (diffX != dw)
            {
                this.LayoutSelectPanel();
            }
        }

        /// <summary>
        /// Fills the space to the right of the select panel and shows or removes the loading ring
        /// according to IsLoading. Album tiles are stacked above song columns with 16 px margins.
        /// Like the select panel, it reruns itself when a scrollbar change alters the content
        /// width.
        /// </summary>
        private void LayoutMediaPanel()
        {
            var selectPanelRight = this.selectPanel.Right;

            this.mediaPanel.Left = selectPanelRight;
            this.mediaPanel.Top = 0;
            this.mediaPanel.Width = this.Panel.Width - selectPanelRight;
            this.mediaPanel.Height = this.Panel.Height;

            var cw = this.mediaPanel.ContentWidth;
            var diffX = this.mediaPanel.Width - cw;

            // loading ring
            if (this.IsLoading)
            {
                if (this.loadingRing == null)
                {
                    this.loadingRing = AbstractMediaView.CreateLoadingRing(this.mediaPanel);
                }
            }
            else if (this.loadingRing != null)
            {
                this.loadingRing.Dispose();
                this.loadingRing = null;
            }

            int y;

            // albums

            y = this.LayoutAlbumControls(16, cw);

            // songs

            if (this.songsManager.TotalCount > 0)
            {
                // LayoutAlbumControls returns 16 unchanged when there are no albums, so the extra
                // gap is added only after a row of albums.
                if (y != 16)
                    y += 16;
                y = this.LayoutSongControls(y, cw);
            }

            // content height

            this.mediaPanel.ContentHeight = y + 16;

            var dw = this.mediaPanel.Width - this.mediaPanel.ContentWidth;
            if (diffX != dw)
            {
                this.LayoutMediaPanel();
            }
        }

        /// <summary>
        /// Places album tiles 156 px wide in rows, one per 180 px of content width after a 24 px
        /// allowance, with equal margins between and around them. For a content width of 924 that
        /// gives (924 - 24) / 180 = 5 per line and a margin of (924 - 5 * 156) / 6 = 24. Each row
        /// is as tall as its tallest tile. Tiles far from the viewport stay uncreated, using the
        /// same test as the buttons. Returns the y below the last row plus 16, or the input y if
        /// there are no albums.
        /// </summary>
        private int LayoutAlbumControls(int y, int contentWidth)
        {
            var albumsPerLine = (contentWidth - 24) / 180;
            var marginX = (contentWidth - (albumsPerLine * 156)) / (albumsPerLine + 1);

            var maxY = 0;
            var x = marginX;
            foreach (var album in this.albumsManager.Values)
            {
                if (x + 156 + marginX > contentWidth)
                {
                    x = marginX;
                    y += maxY + 16;
                    maxY = 0;
                }

                var control = this.albumsManager[album];
                if (control != null)
                {
                    maxY = Math.Max(control.Layout(x, y), maxY);
                }
                else
                {
                    if (maxY == 0 || (this.mediaPanel.ScrollPosition <= y + (maxY * 2) && this.mediaPanel.ScrollPosition + this.mediaPanel.Height >= y))
                    {
                        control = new AlbumComposite(this.mediaPanel, album);
                        control.DragStarted += obj => this.Drag(album, control, obj);
                        maxY = Math.Max(control.Layout(x, y), maxY);

                        // Registered with the manager together with a play action, so later
                        // layouts find the control through the indexer instead of creating it
                        // again.
                        this.albumsManager.Add(album, control, () => this.Play(album));
                    }
                }

                x += 156 + marginX;
            }

            if (this.albumsManager.TotalCount > 0)
            {
                // loading ring
                if (this.loadingRing != null)
                {
                    // The ring takes the slot after the last album, wrapping to a new row when
                    // that slot would overflow, and is inset 46 px into it.
                    if (x + 156 + marginX > contentWidth)
                    {
                        x = marginX;
                        y += maxY + 16;
                    }
                    this.loadingRing.Left = x + 46;
                    this.loadingRing.Top = y + 46;
                }

                y += maxY + 16;
            }

            return y;
        }

        /// <summary>
        /// Lays out songs in columns from top to bottom, 28 px per row. There is one column per 516
        /// px, at least one, capped at (total + 2) / 3 so no column is planned with fewer than
        /// three songs. The column width is computed before the cap. With 10 songs and three
        /// columns, column col gets 10 / 3 songs plus one if 10 % 3 &gt; col, so 4, 3 and 3.
        /// </summary>
        private int LayoutSongControls(int y, int contentWidth)
        {
            var colCountMax = Math.Max(1, contentWidth / 516);
            var colCount = colCountMax;

            var x = 24;
            var colWidth = (contentWidth - (colCount * 2 * 24)) / colCount;
            var yTmp = 0;
            var yMax = 0;

            var songCountTotal = this.songsManager.TotalCount;
            // upper limit
            var songRowCountTarget = Math.Max(1, (songCountTotal + 2) / 3);
            if (colCount > songRowCountTarget)
            {
                colCount = songRowCountTarget;
            }

            var songCountCur = 0;
            var col = 0;
            foreach (var song in this.songsManager.Values)
            {
                var control = this.songsManager[song];
                // Only rows whose top lies between 28 px above the viewport and its bottom get a
                // composite, created on first sight. Rows outside that range hide any composite
                // they already have.
                if (this.mediaPanel.ScrollPosition <= y + yTmp + 28 && this.mediaPanel.ScrollPosition + this.mediaPanel.Height >= y + yTmp)
                {
                    if (control == null)
                    {
                        control = new SongComposite(this.mediaPanel, song, false);
                        control.DragStarted += obj => this.Drag(song, control, obj);
                        this.HandleNewSongComposite(control, song);

                        this.songsManager.Add(song, control, () => this.Play(this.songsManager.Values, song));
                    }

                    // The stripes restart in each column, because songCountCur is reset at every
                    // column break.
                    control.UpdateBackground(songCountCur % 2 == 0 ? 0xEFEFEFFF : 0xFFFFFFFF);

                    control.Layout(x, y + yTmp, colWidth, 28);
                    control.IsVisible = true;
                }
                else
                {
                    if (control != null)
                        control.IsVisible = false;
                }

                yTmp += 28;
                ++songCountCur;
                // A column closes only after at least three songs and once it has reached its
                // share. x then moves by the column width plus 48 px of gaps.
                if (songCountCur >= 3)
                {
                    if (songCountCur >= (songCountTotal / colCount + (songCountTotal % colCount > col ? 1 : 0)))
                    {
                        if (yTmp > yMax)
                            yMax = yTmp;

                        yTmp = 0;
                        songCountCur = 0;
                        ++col;

                        x = x + colWidth + (6 * 8);
                    }
                }
            }
            // The song area's height is that of the tallest column, including the last column,
            // which never closes explicitly.
            y += Math.Max(yTmp, yMax);

            // loading ring

            if (this.loadingRing != null && this.albumsManager.TotalCount == 0)
            {
                // Without albums the ring has no tile slot, so it is centred horizontally below
                // the songs and 156 px is reserved for it.
                this.loadingRing.Left = (contentWidth - 64) / 2;
                this.loadingRing.Top = y + 46;
                y += 156;
            }

            return y;
        }

        /// <summary>
        /// Reconciles one category with its groupings after items changed. A known category that
        /// still has items gets its button's counts refreshed. One left with none loses its button
        /// and its set entry, and if it was selected the selection is cleared so the next Layout
        /// picks the first category. An unknown category with items is only added to the set, and
        /// the next LayoutSelectPanel builds its button. While no buttons exist, known categories
        /// are left untouched.
        /// </summary>
        private void Update(string category)
        {
            var countAlbums = this.groupedAlbums.CountValues(category);
            var countSongs = this.groupedSongs.CountValues(category);
            if (this.categories.Contains(category))
            {
                if (this.selectButtons != null)
                {
                    if (countAlbums > 0 || countSongs > 0)
                    {
                        CategoryButton button;
                        if (this.selectButtons.TryGetValue(category, out button))
                        {
                            button.UpdateInfo(this.groupedAlbums.CountValues(category), this.groupedSongs.CountValues(category));
                        }
                    }
                    else
                    {
                        if (category.Equals(selectedCategory))
                        {
                            this.selectedCategory = null;
                            this.selectedButton = null;
                        }

                        CategoryButton button;
                        if (this.selectButtons.TryGetValue(category, out button))
                        {
                            button.Dispose();
                            this.selectButtons.Remove(category);

                            if (this.selectedButton == button)
                            {
                                this.selectedCategory = null;
                                this.selectedButton = null;
                            }
                        }

                        this.categories.Remove(category);
                    }
                }
            }
            else
            {
                if (countAlbums > 0 || countSongs > 0)
                {
                    this.categories.Add(category);
                }
            }
        }

        /// <summary>
        /// Selects the dragged album first if it is not already selected. It then fills the drag
        /// object with both selections combined, albums first, plus files and a hint built from
        /// them. The song overload below does the same for a dragged song.
        /// </summary>
        private void Drag(Album album, AlbumComposite control, IDragObject obj)
        {
            if (!control.IsSelected)
            {
                this.albumsManager.Select(album, control);
            }

            var dragObjs = new List<object>();
            dragObjs.AddRange(this.albumsManager.Selection);
            dragObjs.AddRange(this.songsManager.Selection);

            obj.Data = dragObjs;
            obj.Files = AbstractMediaView.ExtractFiles(this.albumsManager.Selection, this.songsManager.Selection);
            obj.Hint = GenerateDragHint(this.albumsManager.Selection, this.songsManager.Selection);
        }

        private void Drag(Song song, SongComposite control, IDragObject obj)
        {
            if (!control.IsSelected)
            {
                this.songsManager.Select(song, control);
            }

            var dragObjs = new List<object>();
            dragObjs.AddRange(this.albumsManager.Selection);
            dragObjs.AddRange(this.songsManager.Selection);

            obj.Data = dragObjs;
            obj.Files = AbstractMediaView.ExtractFiles(this.albumsManager.Selection, this.songsManager.Selection);
            obj.Hint = GenerateDragHint(this.albumsManager.Selection, this.songsManager.Selection);
        }
    }
}
