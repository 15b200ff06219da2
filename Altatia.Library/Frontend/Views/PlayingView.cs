/*
 * Shows the play queue as an ordered song list and keeps list and queue in step both ways.
 * EnqueuedChanged rebuilds the list from the queue's file paths, while drops and removals write
 * the list's paths back with PlayQueue.Update. Collection additions and deletions are ignored, and
 * edits only refresh the existing song controls.
 */
using System.Collections.Generic;
using Altatia.GUI;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend.Views
{
    internal sealed class PlayingView : AbstractOrderedListView
    {
        internal PlayingView(Application application) : base(application)
        {
            Logger.Info("Open playing view");

            this.Dropped += this.HandleDropped;
            this.SelectionManager.SelectionRightClicked += this.ShowMenu;

            // Subscribed before asking the queue to send its songs, so a change event raised by
            // that request reaches this view.
            this.Backend.PlayQueue.EnqueuedChanged += this.EnqueuedChanged;
            this.Backend.PlayQueue.SendEnqueuedSongs();
        }

        /// <summary>
        /// Unsubscribes so the queue no longer calls into a disposed view.
        /// </summary>
        public override void Dispose()
        {
            this.Backend.PlayQueue.EnqueuedChanged -= this.EnqueuedChanged;
            base.Dispose();
        }

        protected override int LayoutHeader(IContainerControl panel)
        {
            // no content
            return 0;
        }

        protected override void Add(ICollection<Album> albums, ICollection<Song> songs)
        {
            // ignore additions
        }
        /// <summary>
        /// Refreshes song controls in place. Entries whose control has not been created yet return
        /// null and are skipped.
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
        }
        protected override void Delete(ICollection<Album> albums, ICollection<Song> songs)
        {
            // ignore deletions
        }

        /// <summary>
        /// After a drop has changed the list, the queue is rewritten with every song's path in the
        /// new order.
        /// </summary>
        private void HandleDropped()
        {
            var files = new List<string>();
            foreach (var song in this.SelectionManager.Values)
            {
                files.Add(song.Path);
            }
            this.Backend.PlayQueue.Update(files);
        }

        private void ShowMenu()
        {
            var menu = this.Panel.CreateContextMenu();
            menu.AddItem(this.Language["Edit"], () => this.Edit(new List<Song>(this.SelectionManager.Selection)));
            menu.AddItem(this.Language["RemoveButton"], this.Remove);
            menu.Open();
        }

        /// <summary>
        /// Drops the selected entries, then replaces the queue with the remaining paths in order.
        /// </summary>
        private void Remove()
        {
            this.SelectionManager.RemoveSelection();

            var files = new List<string>();
            foreach (var song in this.SelectionManager.Values)
            {
                files.Add(song.Path);
            }
            this.Backend.PlayQueue.Update(files);

            this.Layout();
        }

        /// <summary>
        /// Rebuilds the list from the queue's paths inside SafeInvoke. Paths with no matching song
        /// in the collection are left out.
        /// </summary>
        private void EnqueuedChanged(System.Collections.Generic.IReadOnlyList<string> files)
        {
            this.SafeInvoke(() =>
            {
                var songs = new List<Song>();
                foreach (var file in files)
                {
                    var song = this.MusicCollection.FindSong(file);
                    if (song != null)
                    {
                        songs.Add(song);
                    }
                }
                this.SelectionManager.Replace(songs);
                this.Layout();
            });
        }
    }
}
