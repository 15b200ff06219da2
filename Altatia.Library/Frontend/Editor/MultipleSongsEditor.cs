namespace Altatia.Frontend.Editor
{
    using System.Collections.Generic;
    using Altatia.Backend;
    using Altatia.Frontend.Editor.Tabs;
    using Altatia.GUI;
    using Altatia.Model;

    /// <summary>
    /// Represents the editor dialog for multiple songs.
    /// </summary>
    internal sealed class MultipleSongsEditor : AbstractEditor
    {
        /// <summary>Default window width.</summary>
        private const int WINDOW_WIDTH = 800;

        /// <summary>Default window height.</summary>
        private const int WINDOW_HEIGHT = 500;

        /// <summary>The meta data composite.</summary>
        private readonly SongsMetaDataTab metaDataComposite;

        /// <summary>The info composite.</summary>
        private readonly MultiInfoTab infoComposite;

        /// <summary>The changes.</summary>
        private readonly SongsChangesStorage storage;

        /// <summary>
        /// Creates a new multiple songs editor.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <param name="collection">The music collection.</param>
        /// <param name="backend">The backend service.</param>
        /// <param name="songs">The songs to edit.</param>
        internal MultipleSongsEditor(IWindow parent, MusicCollection collection, BackendService backend, IList<Song> songs)
            : base(parent, collection, backend)
        {
            // The title shows how many songs are being edited, not any single song's name.
            this.Window.Title = this.Language.Format("CountSongs", songs.Count);
            this.Window.Width = WINDOW_WIDTH;
            this.Window.Height = WINDOW_HEIGHT;
            // The minimum size equals the default size, so the window cannot be shrunk below its
            // opening size.
            this.Window.MinimumWidth = WINDOW_WIDTH;
            this.Window.MinimumHeight = WINDOW_HEIGHT;

            // The storage must exist before the metadata tab, which takes it as an argument.
            this.storage = new SongsChangesStorage(songs);
            this.metaDataComposite = new SongsMetaDataTab(this.Language, this.Window, this.TabControl, this.storage, backend);
            // The info tab is given the song list directly, not the change storage.
            this.infoComposite = new MultiInfoTab(this.Language, this.Window, this.TabControl, songs);
        }

        /// <summary>
        /// Saves the data.
        /// </summary>
        /// <returns><c>true</c> if data was saved; otherwise <c>false</c>.</returns>
        protected override bool Save()
        {
            IList<SongData> data = this.storage.Changes;

            // An empty change list skips both the save and the collection update. The method still
            // returns true, so the dialog counts it as saved.
            if (data.Count > 0)
            {
                this.Save(data);
                // The collection receives the same list that was passed to Save, after Save has
                // run.
                this.MusicCollection.Update(data);
            }

            return true;
        }
    }
}
