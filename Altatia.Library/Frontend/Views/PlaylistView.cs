/*
 * Shows one playlist as an ordered, editable song list under a header with its name and Play and
 * Enqueue buttons. The list is loaded from the playlist at construction and reloaded when the
 * collection reports playlist changes or deletions. Reordering by drop and removing entries write
 * the list back with Playlist.Replace. A song may appear more than once, so playback starts from
 * the position of the exact control that was clicked.
 */
using System;
using System.Collections.Generic;
using Altatia.Commons.Collections;
using Altatia.Frontend.Composites;
using Altatia.GUI;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend.Views
{
    internal sealed class PlaylistView : AbstractOrderedListView
    {
        private readonly Playlist playlist;

        #region GUI elements

        private IContainer currentContainer;
        private ILabel name;
        private TextButton play;
        private ILabel splitter;
        private TextButton enqueue;

        #endregion

        public PlaylistView(Application application, Playlist playlist) : base(application)
        {
            Logger.Info("Open playlist view for \"{}\"", playlist.Name);

            this.playlist = playlist;

            this.Dropped += this.HandleDropped;
            this.MusicCollection.PlaylistsChanged += this.PlaylistsChanged;
            this.SelectionManager.SelectionRightClicked += this.ShowMenu;

            this.SelectionManager.Replace(playlist.Songs);
        }

        public override void Dispose()
        {
            this.MusicCollection.PlaylistsChanged -= this.PlaylistsChanged;
            base.Dispose();
        }

        /// <summary>
        /// The same song may sit at several positions, so the handler looks for the index whose
        /// control is this composite and starts playback there. Taking the first match could start
        /// at another occurrence. If no index matches, an error is logged and nothing plays.
        /// </summary>
        protected override void HandleNewSongComposite(SongComposite composite, Song song)
        {
            base.HandleNewSongComposite(composite, song);

            // handle performing
            composite.Perform += () =>
            {
                foreach (var i in this.SelectionManager.GetIndicesOf(song))
                {
                    if (this.SelectionManager.GetControlAt(i) == composite)
                    {
                        // played the actual composite
                        this.Play(this.SelectionManager.Values, i);
                        return;
                    }
                }

                Logger.Error("Failed to trigger playing song: Playlist does not contain \"{}\" at the expected position", song);
            };
        }

        protected override int LayoutHeader(IContainerControl panel)
        {
            if (panel != this.currentContainer)
            {
                if (this.currentContainer != null)
                {
                    this.name.Dispose();
                    this.play.Dispose();
                    this.splitter.Dispose();
                    this.enqueue.Dispose();
                }

                this.name = panel.CreateLabel();
                this.name.Bold = true;
                this.name.Text = this.playlist.Name;

                this.play = new TextButton(panel, Language["Play"]);
                // Both buttons act on the whole playlist, with no albums, regardless of the
                // selection.
                this.play.Clicked += () => this.Play(new Album[] { }, this.playlist.Songs);

                this.enqueue = new TextButton(panel, Language["Enqueue"]);
                this.enqueue.Clicked += () => this.Enqueue(new Album[] { }, this.playlist.Songs);

                this.splitter = panel.CreateLabel();
                this.splitter.Text = "|";

                this.currentContainer = panel;
            }

            this.name.Left = 24;
            this.name.Top = 16;
            this.name.MaximumWidth = panel.Width - 48;

            this.play.Layout(this.name.Left, this.name.Bottom + 8);

            this.splitter.Left = this.play.Right + Math.Max(Sizes.InnerGap, Sizes.HorizontalSelection);
            this.splitter.Top = this.name.Bottom + 8;

            this.enqueue.Layout(this.splitter.Right + Math.Max(Sizes.InnerGap, Sizes.HorizontalSelection) + 1, this.name.Bottom + 8);

            return this.play.Bottom;
        }

        protected override void Add(ICollection<Album> albums, ICollection<Song> songs)
        {
            // ignore additions
        }
        /// <summary>
        /// Refreshes existing controls with current song data, then redoes the layout. Controls not
        /// yet created are skipped.
        /// </summary>
        protected override void Update(ICollection<Album> albums, ICollection<Song> songs)
        {
            if (!this.IsEmpty)
            {
                for (var i = 0; i < this.SelectionManager.TotalCount; i++)
                {
                    this.SelectionManager.GetControlAt(i)?.Update(this.SelectionManager.GetValueAt(i));
                }
            }
            this.Layout();
        }
        /// <summary>
        /// A deletion may have removed songs from the playlist, so the list is reloaded from it.
        /// </summary>
        protected override void Delete(ICollection<Album> albums, ICollection<Song> songs)
        {
            this.SelectionManager.Replace(this.playlist.Songs);
            this.Layout();
        }

        /// <summary>
        /// Keeps the header name current. The list is reloaded only when the playlist's song
        /// sequence differs from it, so a change that already matches the shown order, such as one
        /// this view wrote, does not reload it.
        /// </summary>
        private void PlaylistsChanged()
        {
            if (this.name != null)
            {
                this.name.Text = this.playlist.Name;
            }

            if (!Enumerables.Equals(this.SelectionManager.Values, this.playlist.Songs))
            {
                this.SelectionManager.Replace(this.playlist.Songs);
                this.Layout();
            }
        }

        private void HandleDropped()
        {
            this.playlist.Replace(this.SelectionManager.Values);
        }

        private void ShowMenu()
        {
            var menu = this.Panel.CreateContextMenu();
            menu.AddItem(this.Language["Edit"], () => this.Edit(new List<Song>(this.SelectionManager.Selection)));
            menu.AddItem(this.Language["RemoveButton"], this.Remove);
            menu.Open();
        }

        /// <summary>
        /// Removes the selected entries and writes the remaining order back to the playlist.
        /// </summary>
        private void Remove()
        {
            this.SelectionManager.RemoveSelection();
            this.playlist.Replace(this.SelectionManager.Values);
            this.Layout();
        }
    }
}
