using System;
using System.Collections.Generic;
using Altatia.Backend.Executors.Queue;
using Altatia.Player;

namespace Altatia.Backend.Executors
{
    /// <summary>
    ///     Runs the song queue and the player off the UI thread.
    /// </summary>
    public sealed class PlayQueueExecutor : AbstractExecutor
    {
        /// <summary>
        /// The queue, the player and paused are touched only inside scheduled commands. Volume,
        /// shuffle and repeat keep the last value set so the getters can return it.
        /// </summary>
        private readonly SongQueue queue;
        private readonly IPlayer player;
        private float volume;
        private bool shuffle;
        private bool repeat;
        private bool paused;

        /// <summary>
        ///     Creates the executor and initializes its player.
        /// </summary>
        /// <param name="handler">Receives the exceptions of the worker thread.</param>
        public PlayQueueExecutor(IExceptionHandler handler)
            : base("Play Queue", handler)
        {
            queue = new SongQueue();
            player = new BassPlayer();
            // Forwarded straight from the player rather than through a command, so position
            // updates do not wait behind queued commands.
            player.PositionChanged += position => PositionChanged?.Invoke(position);
            // The end of a song is scheduled as a command, so the queue advances through the same
            // schedule as every other change.
            player.Finished += () => Schedule(new Command(Finish));
            // Scheduled in the constructor, ahead of every command a caller can schedule
            // afterwards.
            Schedule(new Command(player.Init));
        }

        /// <summary>
        ///     Invoked with the previous, the current and the next song when the current song changes.
        /// </summary>
        public event Action<string, string, string> SongChanged;

        /// <summary>
        ///     Invoked when the playback is paused (<code>true</code>) or continued (<code>false</code>).
        /// </summary>
        public event Action<bool> Paused;

        /// <summary>
        ///     Invoked with the position while the current song plays and when it is set.
        /// </summary>
        public event Action<TimeSpan> PositionChanged;

        /// <summary>
        ///     Invoked with all songs in the queue.
        /// </summary>
        public event Action<IReadOnlyList<string>> EnqueuedChanged;

        /// <summary>
        ///     Invoked with the songs the player could not load; they are skipped.
        /// </summary>
        public event Action<IList<string>> FailedSongs;

        /// <summary>
        ///     Volume between 0 and 1.
        /// </summary>
        public float Volume
        {
            get { return volume; }
            set
            {
                // The field changes at once, so the getter returns the new value before the
                // command runs. The lambda captures value, so each command applies its own
                // setting.
                volume = value;
                Schedule(new Command(() => player.Volume = value));
            }
        }

        /// <summary>
        ///     Whether songs are added to the queue in random order.
        /// </summary>
        public bool Shuffle
        {
            get { return shuffle; }
            set
            {
                shuffle = value;
                Schedule(new Command(() => queue.Shuffle = value));
            }
        }

        /// <summary>
        ///     Whether the queue starts over at its end.
        /// </summary>
        public bool Repeat
        {
            get { return repeat; }
            set
            {
                repeat = value;
                Schedule(new Command(() =>
                {
                    queue.Repeat = value;
                    // Repeat decides whether Next reports the first song of the following round,
                    // so the listeners are told again.
                    SongChanged?.Invoke(queue.Previous, queue.Current, queue.Next);
                }));
            }
        }

        /// <summary>
        ///     Replaces the queue by the files and plays them; an empty list stops the playback.
        /// </summary>
        public void Play(IList<string> files)
        {
            Schedule(new Command(() =>
            {
                // With UNSPECIFIED, shuffle mode can move the first file away from the front, so
                // any file may become the current one.
                queue.Set(files, Order.UNSPECIFIED);
                Continue(true);
            }));
        }

        /// <summary>
        ///     Replaces the queue by the files and plays them, starting with the file at <paramref name="start" />.
        /// </summary>
        public void Play(IList<string> files, int start)
        {
            Schedule(new Command(() =>
            {
                queue.Set(files, start, Order.KEEP_CURRENT);
                Continue(true);
            }));
        }

        /// <summary>
        ///     Replaces the queue by one file and plays it.
        /// </summary>
        public void Play(string file)
        {
            Play(new List<string> { file });
        }

        /// <summary>
        ///     Adds files to the queue; plays them if nothing plays.
        /// </summary>
        public void Append(IList<string> files)
        {
            Schedule(new Command(() =>
            {
                // Read before Add, which makes Current non-null. Only a queue that was empty loads
                // and plays the new files.
                bool idle = queue.Current == null;
                queue.Add(files);
                Start(idle, TimeSpan.Zero);
            }));
        }

        /// <summary>
        ///     Replaces the queue by the files in their order; the current song plays on.
        /// </summary>
        public void Update(IList<string> files)
        {
            Schedule(new Command(() =>
            {
                string current = queue.Current;
                // IndexOf gives -1 when the current song is missing or nothing plays, and Math.Max
                // turns that into 0, the first file. KEEP_ALL keeps the order so the index holds,
                // and the song is reloaded only if Current changed.
                queue.Set(files, Math.Max(0, files.IndexOf(current)), Order.KEEP_ALL);
                Start(queue.Current != current, TimeSpan.Zero);
            }));
        }

        /// <summary>
        ///     Replaces the queue by the files and loads the current file at the position, paused if paused before.
        /// </summary>
        public void Restore(IReadOnlyList<string> files, string currentFile, TimeSpan position)
        {
            Schedule(new Command(() =>
            {
                // Set takes an IList, so the read-only list is copied.
                List<string> list = new List<string>(files);
                queue.Set(list, Math.Max(0, list.IndexOf(currentFile)), Order.KEEP_ALL);
                Start(true, position);

                // The header and the thumbnail take the state and the position for the song they were told of.
                Paused?.Invoke(paused);
                // The position is read back from the player rather than taken from the request.
                // Nothing is sent when the player reports none.
                TimeSpan? restored = player.Position;
                if (restored != null)
                {
                    PositionChanged?.Invoke(restored.Value);
                }
            }));
        }

        /// <summary>
        ///     Fires <see cref="EnqueuedChanged" /> with the songs in the queue.
        /// </summary>
        public void SendEnqueuedSongs()
        {
            Schedule(new Command(() => EnqueuedChanged?.Invoke(queue.Enqueued)));
        }

        /// <summary>
        ///     Continues the playback.
        /// </summary>
        public void Continue()
        {
            Schedule(new Command(() => Continue(false)));
        }

        /// <summary>
        ///     Pauses the playback.
        /// </summary>
        public void Pause()
        {
            Schedule(new Command(() =>
            {
                paused = true;
                player.Pause();
                Paused?.Invoke(true);
            }));
        }

        /// <summary>
        ///     Plays the previous song.
        /// </summary>
        public void Backwards()
        {
            Schedule(new Command(() => Start(queue.Backward(), TimeSpan.Zero)));
        }

        /// <summary>
        ///     Plays the next song.
        /// </summary>
        public void Forwards()
        {
            Schedule(new Command(() => Start(queue.Forward(), TimeSpan.Zero)));
        }

        /// <summary>
        ///     Moves to a position in the current song.
        /// </summary>
        public void Seek(TimeSpan position)
        {
            Schedule(new Command(() => player.Position = position));
        }

        /// <summary>
        ///     Runs what is left, frees the player and stops.
        /// </summary>
        internal override void Shutdown()
        {
            Schedule(new Command(player.Shutdown));
            base.Shutdown();
        }

        private void Continue(bool load)
        {
            // Cleared before Start, which skips Play while paused is set.
            paused = false;

            if (load)
            {
                Start(true, TimeSpan.Zero);
            }
            else
            {
                player.Play();
            }

            Paused?.Invoke(false);
        }

        // The queue moves on when the player finished its song; at the end without repeat, the playback stops.
        private void Finish()
        {
            // At the end without repeat the queue is cleared. Start then finds no current song and
            // stops the player.
            if (!queue.Forward())
            {
                queue.Clear();
            }

            Start(true, TimeSpan.Zero);
        }

        // Loads the current song of the queue if it changed, skipping and reporting the files the player cannot load,
        // then tells what the queue holds.
        private void Start(bool changed, TimeSpan position)
        {
            List<string> failed = new List<string>();

            if (changed)
            {
                string current = queue.Current;

                // A file that fails to load is recorded and the queue moves on. The loop ends when
                // Forward fails or, with repeat, when the queue wraps back to a file that already
                // failed. Without that check, a queue in which every file fails would loop
                // forever.
                while (current != null && !player.Load(current))
                {
                    failed.Add(current);
                    current = queue.Forward() && !failed.Contains(queue.Current) ? queue.Current : null;
                }

                // Nothing loadable is left, so the playback stops and the queue is emptied.
                if (current == null)
                {
                    player.Stop();
                    queue.Clear();
                }
                else
                {
                    // Seeks before playing. While paused, the song stays loaded at that position
                    // without playing.
                    player.Position = position;

                    if (!paused)
                    {
                        player.Play();
                    }
                }
            }

            // Sent even when nothing was reloaded, so listeners learn of appended or reordered
            // songs.
            SongChanged?.Invoke(queue.Previous, queue.Current, queue.Next);
            EnqueuedChanged?.Invoke(queue.Enqueued);

            if (failed.Count > 0)
            {
                FailedSongs?.Invoke(failed);
            }
        }

        /// <summary>
        /// Wraps an action as a runnable for Schedule.
        /// </summary>
        private sealed class Command : Runnables.AbstractOptionalRunnable
        {
            private readonly Action action;

            public Command(Action action)
            {
                this.action = action;
            }

            public override void Invoke()
            {
                action();
            }
        }
    }
}
