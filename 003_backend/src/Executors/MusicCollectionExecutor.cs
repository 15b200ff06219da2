using System;
using System.Collections.Generic;
using Altatia.Backend.Runnables;
using Altatia.Model;

namespace Altatia.Backend.Executors
{
    /// <summary>
    ///     Executor for performing loading and I/O operations wit hmusic collection.
    /// </summary>
    public sealed class MusicCollectionExecutor : AbstractExecutor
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
        ///     Creates new instance of <see cref="MusicCollectionExecutor" />.
        /// </summary>
        public MusicCollectionExecutor()
            : base("Audio Files IO")
        {
            unwrittenChanges = new List<SongData>();
        }

        /// <summary>
        ///     Event which is invoked when loading is started.
        /// </summary>
        public event Action Started;

        /// <summary>
        ///     Event which is invoked when loading is proceeking.
        /// </summary>
        public event Action<double> Proceeded;

        /// <summary>
        ///     Event which is invoked when client should update something with known songs.
        /// </summary>
        public event Action<ICollection<SongData>> Updated;

        /// <summary>
        ///     Event which is invoked when client should delete song with specified local files.
        /// </summary>
        public event Action<ICollection<string>> Deleted;

        /// <summary>
        ///     Event which is invoked when loading is finished. Invoked even in case of failure.
        /// </summary>
        public event Action Finished;

        /// <summary>
        ///     Checks if collection loading.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
        }

        /// <summary>
        ///     Loads music collection from specified absolute path.
        /// </summary>
        /// <param name="path">Path to load from.</param>
        public void Load(string path)
        {
            Shedule(new MusicCollectionLoader(this, path));
        }

        /// <summary>
        ///     Updates music collection from specified absolute path aggregating with currently loaded collection.
        /// </summary>
        /// <param name="path">Path to load from.</param>
        public void Update(string path, ICollection<SongData> existing)
        {
            Shedule(new MusicCollectionUpdater(this, path, existing));
        }

        /// <summary>
        ///     Saves music collection.
        /// </summary>
        /// <param name="data">Data for writing.</param>
        public void Save(ICollection<SongData> data)
        {
            Shedule(new MusicCollectionWriter(this, data));
        }

        /// <summary>
        ///     Adds song which was modified but not written to list of failed to write songs.
        /// </summary>
        /// <param name="song">Modified song.</param>
        internal void AddFailedSong(SongData song)
        {
            lock (unwrittenChanges)
            {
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
            lock (unwrittenChanges)
            {
                if (unwrittenChanges.Count > 0)
                {
                    Shedule(
                        new DelayedRunnable(
                            new MusicCollectionWriter(this, new List<SongData>(unwrittenChanges))));
                }
            }

            base.Shutdown();
        }

        /// <summary>
        ///     Fires <see cref="Started" /> event.
        /// </summary>
        internal void FireStarted()
        {
            isLoading = true;

            var anyListener = Started;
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
        ///     Fires <see cref="Updated" /> event.
        /// </summary>
        internal void FireUpdated(ICollection<SongData> data)
        {
            var anyListener = Updated;
            if (anyListener != null)
            {
                anyListener(data);
            }
        }

        /// <summary>
        ///     Invokes <see cref="Deleted" /> event.
        /// </summary>
        /// <param name="files">List of song local paths which are removed.</param>
        internal void FireDeleted(ICollection<string> files)
        {
            Action<ICollection<string>> anyListener = Deleted;
            if (anyListener != null)
            {
                anyListener(files);
            }
        }

        /// <summary>
        ///     Fires <see cref="Finished" /> event.
        /// </summary>
        internal void FireFinished()
        {
            isLoading = false;

            var anyListener = Finished;
            if (anyListener != null)
            {
                anyListener();
            }
        }
    }
}
