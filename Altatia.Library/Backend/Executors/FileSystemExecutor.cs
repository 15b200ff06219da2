using System;
using System.Collections.Generic;
using System.Drawing;
using Altatia.Backend.Runnables;
using Altatia.Model;

namespace Altatia.Backend.Executors
{
    /// <summary>
    ///     Executor for performing loading and I/O operations wit hmusic collection and covers.
    /// </summary>
    public sealed class FileSystemExecutor : AbstractExecutor
    {
        /// <summary>
        ///     List of songs which are updates but not written to file yet.
        /// </summary>
        private readonly IList<SongData> unwrittenChanges;

        /// <summary>
        ///     Whether loading is proceeking or not.
        /// </summary>
        private volatile bool isLoading;

        /// <summary>
        ///     Creates new instance of <see cref="FileSystemExecutor" />.
        /// </summary>
        /// <param name="handler">Receives the exceptions of the runnables.</param>
        public FileSystemExecutor(IExceptionHandler handler)
            : base("Audio Files IO", handler)
        {
            // Every access locks the list itself, so AddFailedSong and Shutdown can be called from
            // different threads.
            unwrittenChanges = new List<SongData>();
        }

        /// <summary>
        ///     Event which is invoked when loading is started.
        /// </summary>
        public event Action StartedLoading;

        /// <summary>
        ///     Event which is invoked when loading is proceeking.
        /// </summary>
        public event Action<double> Proceeded;

        /// <summary>
        ///     Event which is invoked when client should update something with known songs.
        /// </summary>
        public event Action<ICollection<SongData>> SongUpdates;

        /// <summary>
        ///     Event which is invoked when client should delete song with specified local files.
        /// </summary>
        public event Action<ICollection<string>> DeletedSongs;

        /// <summary>
        ///     Event which is invoked when loading is finished. Invoked even in case of failure.
        /// </summary>
        public event Action FinishedLoading;

        /// <summary>
        ///     This event is invoked when cover is found.
        /// </summary>
        public event Action<Album, CoverData> CoverUpdate;

        /// <summary>
        ///     Checks if collection loading.
        /// </summary>
        public bool IsLoading
        {
            // FireStarted and FireFinished set this, and any thread may read it. Because the field
            // is volatile, the latest write is visible without a lock.
            get { return isLoading; }
        }

        /// <summary>
        ///     Loads music collection from specified absolute path.
        /// </summary>
        /// <param name="path">Path to load from.</param>
        public void LoadMusicCollection(string path)
        {
            Schedule(new MusicCollectionLoader(this, path));
        }

        /// <summary>
        ///     Updates music collection from specified absolute path aggregating with currently loaded collection.
        /// </summary>
        /// <param name="path">Path to load from.</param>
        public void RefreshMusicCollection(string path, ICollection<SongData> existing)
        {
            Schedule(new MusicCollectionUpdater(this, path, existing));
        }

        /// <summary>
        ///     Saves music collection.
        /// </summary>
        /// <param name="data">Data for writing.</param>
        public void Save(ICollection<SongData> data)
        {
            Schedule(new MusicCollectionWriter(this, data));
        }

        /// <summary>
        ///     Writes data to target file, keeping the previous file as backup.
        /// </summary>
        /// <param name="target">File to write.</param>
        /// <param name="backup">Backup of the previous file.</param>
        /// <param name="data">Data for writing.</param>
        public void WriteData(string target, string backup, byte[] data)
        {
            Schedule(new FileWriter(target, backup, data));
        }

        /// <summary>
        ///     Restores target file from its backup.
        /// </summary>
        /// <param name="target">File to restore.</param>
        /// <param name="backup">Backup to restore from.</param>
        internal void RestoreData(string target, string backup)
        {
            Schedule(new FileRestorer(target, backup));
        }

        /// <summary>
        ///     Loads cover for specified album, aggregating with specified paths.
        /// </summary>
        /// <param name="album">Album to load cover.</param>
        /// <param name="paths">List of absolute paths where to search.</param>
        /// <param name="size">Size limit to search.</param>
        public void LoadCover(Album album, IList<string> paths, int size)
        {
            Schedule(new CoverLoader(this, album, paths, size));
        }

        /// <summary>
        ///     Updates cover for specified album.
        /// </summary>
        /// <param name="album">Album to update cover.</param>
        /// <param name="paths">List of absolute paths where to search.</param>
        /// <param name="size">Size limit to search.</param>
        /// <param name="existingCover">Curent cover to replace.</param>
        public void RefreshCover(Album album, IList<string> paths, int size, CoverData existingCover)
        {
            // With no existing cover this is a plain load. An existing cover whose Path is null
            // schedules nothing at all.
            if (existingCover == null)
            {
                Schedule(new CoverLoader(this, album, paths, size));
            }
            else if (existingCover.Path != null)
            {
                Schedule(new CoverUpdater(this, album, paths, size, existingCover));
            }
        }

        /// <summary>
        ///     Replaces cover.
        /// </summary>
        /// <param name="album">Album to update cover.</param>
        /// <param name="rootPath">Albums path.</param>
        /// <param name="oldCover">Existing cover. Deleted after success.</param>
        /// <param name="newCover">Source file.</param>
        /// <param name="originalImage">Image of the source file in full size.</param>
        public void ReplaceCover(Album album, string rootPath, CoverData oldCover, CoverData newCover, Bitmap originalImage)
        {
            Schedule(new CoverReplacer(this, album, rootPath, oldCover, newCover, originalImage));
        }

        /// <summary>
        ///     Adds song which was modified but not written to list of failed to write songs.
        /// </summary>
        /// <param name="song">Modified song.</param>
        internal void AddFailedSong(SongData song)
        {
            lock (unwrittenChanges)
            {
                // Walks backwards so RemoveAt does not shift entries still to be checked. It
                // removes every earlier change to the same file, so the list keeps at most one
                // change per path, the latest.
                for (int i = unwrittenChanges.Count - 1; i >= 0; i--)
                {
                    if (unwrittenChanges[i].Path == song.Path)
                    {
                        unwrittenChanges.RemoveAt(i);
                    }
                }

                unwrittenChanges.Add(song);
            }
        }

        /// <summary>
        ///     Shutdowns executor. Schedules runnables if there are resources which were not wrote.
        /// </summary>
        internal override void Shutdown()
        {
            // Holding the lock keeps AddFailedSong from changing the list while it is copied. The
            // copy is what gets written, so later additions do not alter it.
            lock (unwrittenChanges)
            {
                if (unwrittenChanges.Count > 0)
                {
                    Schedule(
                        new DelayedRunnable(
                            new MusicCollectionWriter(this, new List<SongData>(unwrittenChanges))));
                }
            }

            // Runs after the writer is scheduled, so the unwritten changes are queued before the
            // executor shuts down.
            base.Shutdown();
        }

        /// <summary>
        ///     Fires <see cref="StartedLoading" /> event.
        /// </summary>
        internal void FireStarted()
        {
            // Set before the listeners run, so a handler reading IsLoading already sees true.
            isLoading = true;

            // The delegate is read into a local once. A handler unsubscribing on another thread
            // between the check and the call then cannot turn the call into a null call.
            var anyListener = StartedLoading;
            if (anyListener != null)
            {
                anyListener();
            }
        }

        /// <summary>
        ///     Fires <see cref="Proceeded" /> event.
        /// </summary>
        internal void FireProceeded(double progress)
        {
            var anyListener = Proceeded;
            if (anyListener != null)
            {
                anyListener(progress);
            }
        }

        /// <summary>
        ///     Fires <see cref="SongUpdates" /> event.
        /// </summary>
        internal void FireUpdated(ICollection<SongData> data)
        {
            var anyListener = SongUpdates;
            if (anyListener != null)
            {
                anyListener(data);
            }
        }

        /// <summary>
        ///     Invokes <see cref="DeletedSongs" /> event.
        /// </summary>
        /// <param name="files">List of song local paths which are removed.</param>
        internal void FireDeleted(ICollection<string> files)
        {
            Action<ICollection<string>> anyListener = DeletedSongs;
            if (anyListener != null)
            {
                anyListener(files);
            }
        }

        /// <summary>
        ///     Fires <see cref="FinishedLoading" /> event.
        /// </summary>
        internal void FireFinished()
        {
            // Cleared before the listeners run, so a FinishedLoading handler already sees
            // IsLoading as false.
            isLoading = false;

            var anyListener = FinishedLoading;
            if (anyListener != null)
            {
                anyListener();
            }
        }

        /// <summary>
        ///     Invokes <see cref="CoverUpdate" /> event.
        /// </summary>
        internal void FireFoundCover(Album album, CoverData data)
        {
            var anyListener = CoverUpdate;
            if (anyListener != null)
            {
                anyListener(album, data);
            }
        }
    }
}
