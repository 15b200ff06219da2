namespace Altatia.Frontend.Editor
{
    using System.Collections.Generic;
    using Altatia.Backend;
    using Altatia.Backend.Util;
    using Altatia.Frontend.Editor.Tabs;
    using Altatia.GUI;
    using Altatia.Model;

    /// <summary>
    /// Represents the editor dialog for a single album.
    /// </summary>
    internal sealed class SingleAlbumEditor : AbstractEditor
    {
        /// <summary>Default window width.</summary>
        private const int WINDOW_WIDTH = 800;

        /// <summary>Default window height.</summary>
        private const int WINDOW_HEIGHT = 500;

        /// <summary>The album.</summary>
        private readonly Album album;

        /// <summary>The changes.</summary>
        private readonly SongsChangesStorage storage;

        /// <summary>The album composite.</summary>
        private readonly AlbumTab albumComposite;

        /// <summary>The meta data composite.</summary>
        private readonly SongsMetaDataTab metaDataComposite;

        /// <summary>The info composite.</summary>
        private readonly MultiInfoTab infoComposite;

        /// <summary>The backend service.</summary>
        private readonly BackendService backend;

        /// <summary>
        /// Creates a new single album editor.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <param name="collection">The music collection.</param>
        /// <param name="backend">The backend service.</param>
        /// <param name="album">The album to edit.</param>
        internal SingleAlbumEditor(IWindow parent, MusicCollection collection, BackendService backend, Album album)
            : base(parent, collection, backend)
        {
            this.Window.Title = album.Name;
            this.Window.Width = WINDOW_WIDTH;
            this.Window.Height = WINDOW_HEIGHT;
            this.Window.MinimumWidth = WINDOW_WIDTH;
            this.Window.MinimumHeight = WINDOW_HEIGHT;

            this.album = album;
            // Edits are collected here rather than written to the songs directly, so nothing
            // reaches the files until Save runs.
            this.storage = new SongsChangesStorage(album.Songs);
            this.backend = backend;

            this.albumComposite = new AlbumTab(this.Language, this.Window, this.TabControl, album, this.storage);
            this.metaDataComposite = new SongsMetaDataTab(this.Language, this.Window, this.TabControl, this.storage, backend);
            this.infoComposite = new MultiInfoTab(this.Language, this.Window, this.TabControl, album.Songs);
        }

        /// <summary>
        /// Saves the data.
        /// </summary>
        /// <returns><c>true</c> if data was saved; otherwise <c>false</c>.</returns>
        protected override bool Save()
        {
            IList<SongData> data = this.storage.Changes;

            // Files and the collection are touched only when at least one song has a pending
            // change.
            if (data.Count > 0)
            {
                this.Save(data);
                this.MusicCollection.Update(data);
            }

            CoverData cover = this.albumComposite.Cover;

            // The cover is written only when the tab's cover differs from the album's current one
            // and the album has songs to take it from. A null cover means the user removed it, so
            // null thumbnail and bitmap are passed on.
            if (cover != this.album.CoverData && this.album.Songs.Count > 0)
            {
                // The full bitmap goes to the file system while only the thumbnail, resized to
                // Sizes.CoverSize, is kept on the album.
                CoverData thumbnail = cover == null ? null : CoverFactory.Resize(cover, Sizes.CoverSize);

                this.backend.FileSystem.ReplaceCover(this.album, this.album.CommonPath, this.album.CoverData, thumbnail, cover == null ? null : cover.Bitmap);
                this.album.CoverData = thumbnail;
            }

            string common = this.GetCommonAlbumName();

            // When every edited song now names one album other than this one, that album also gets
            // the chosen cover, so songs moved together keep the cover picked here.
            if (common != null && common != this.album.Name)
            {
                Album commonAlbum = this.MusicCollection.FindAlbum(common);

                if (commonAlbum != null)
                {
                    CoverData thumbnail = cover == null ? null : CoverFactory.Resize(cover, Sizes.CoverSize);

                    this.backend.FileSystem.ReplaceCover(commonAlbum, commonAlbum.CommonPath, commonAlbum.CoverData, thumbnail, cover == null ? null : cover.Bitmap);
                    commonAlbum.CoverData = thumbnail;
                }
            }

            // Always true; failures inside the steps above are not turned into a false result.
            return true;
        }

        /// <summary>
        /// Gets the common album name that all songs we're editing belong to,
        /// or <c>null</c> if there is no common album name.
        /// </summary>
        /// <returns>The name.</returns>
        private string GetCommonAlbumName()
        {
            // With no songs the album's own name is returned, so Save sees no change of album.
            if (this.storage.Count == 0)
            {
                return this.album.Name;
            }

            string first = this.storage.GetAlbum(0);

            for (int k = 1; k < this.storage.Count; k++)
            {
                // Ordinal string comparison: names differing only in case count as different
                // albums and yield null.
                if (this.storage.GetAlbum(k) != first)
                {
                    return null;
                }
            }

            return first;
        }
    }
}
