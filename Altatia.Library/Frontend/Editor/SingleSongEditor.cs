namespace Altatia.Frontend.Editor
{
    using System.Collections.Generic;
    using Altatia.Backend;
    using Altatia.Frontend.Editor.Tabs;
    using Altatia.GUI;
    using Altatia.Model;

    /// <summary>
    /// Represents the editor dialog for a single song.
    /// </summary>
    internal sealed class SingleSongEditor : AbstractEditor
    {
        /// <summary>Default window width.</summary>
        private const int WINDOW_WIDTH = 400;

        /// <summary>Default window height.</summary>
        private const int WINDOW_HEIGHT = 300;

        /// <summary>The meta data composite.</summary>
        private readonly SongMetaDataTab metaDataComposite;

        /// <summary>The info composite.</summary>
        private readonly SingleInfoTab infoComposite;

        /// <summary>The song.</summary>
        private readonly Song song;

        /// <summary>
        /// Creates a new single song editor.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <param name="collection">The music collection.</param>
        /// <param name="backend">The backend service.</param>
        /// <param name="song">The song to edit.</param>
        internal SingleSongEditor(IWindow parent, MusicCollection collection, BackendService backend, Song song)
            : base(parent, collection, backend)
        {
            this.Window.Title = song.Title;
            this.Window.Width = WINDOW_WIDTH;
            this.Window.Height = WINDOW_HEIGHT;
            this.Window.MinimumWidth = WINDOW_WIDTH;
            this.Window.MinimumHeight = WINDOW_HEIGHT;

            // The metadata tab works on the song itself rather than on a change storage.
            this.metaDataComposite = new SongMetaDataTab(this.Language, this.Window, this.TabControl, song);
            this.infoComposite = new SingleInfoTab(this.Language, this.Window, this.TabControl, song);
            this.song = song;
        }

        /// <summary>
        /// Saves the data.
        /// </summary>
        /// <returns><c>true</c> if data was saved; otherwise <c>false</c>.</returns>
        protected override bool Save()
        {
            // If validation fails, nothing is saved and the collection is not updated. Returning
            // false reports that no save happened.
            if (this.metaDataComposite.Validate())
            {
                // The changed songs are copied into one new list, so Save and Update below both
                // get the same list object.
                List<SongData> data = new List<SongData>(this.metaDataComposite.ChangedSongs);

                this.Save(data);
                // The collection is updated only after Save has been given the data.
                this.MusicCollection.Update(data);
                return true;
            }

            return false;
        }
    }
}
