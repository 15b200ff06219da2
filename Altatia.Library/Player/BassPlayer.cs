/*
 * Plays audio files through the BASS library, one stream at a time, and reports playback position
 * and end of file to subscribers. Init loads the native library and its plugins from an x64 or x86
 * folder beside the assembly. Load opens a file as a stream and registers an end sync. Play and
 * Pause wake or idle a background Observer thread, which calls UpdatePosition about every 50 ms to
 * raise PositionChanged. When BASS reports the stream end, FileFinished stops the player and
 * raises Finished, and Shutdown stops playback, ends the observer thread and unloads plugins and
 * the library.
 */
using Altatia.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Un4seen.Bass;

namespace Altatia.Player
{
    /// <summary>
    /// IPlayer mit der BASS library implementiert.
    /// </summary>
    public sealed class BassPlayer : IPlayer
    {
        private const string REGISTRATION_MAIL = "registrant@mail.example";
        private const string REGISTRATION_KEY = "REGISTRATION_KEY_PLACEHOLDER";

        public event Action<TimeSpan>? PositionChanged;
        public event Action? Finished;

        private readonly Observer observer;
        private Dictionary<int, string>? addons;
        private string? path;
        /// <summary>
        /// BASS stream handle, where 0 means no file is loaded; every public member checks this
        /// before calling BASS.
        /// </summary>
        private int stream;
        private float volume;
        /// <summary>
        /// Kept in a field so the delegate handed to native BASS stays referenced by managed code
        /// while the sync is registered, since the garbage collector does not see native
        /// references.
        /// </summary>
        private SYNCPROC? finishedCallback;
        private int finishedHandle;

        /// <summary>
        /// Initialisiert die Instanz von BassPlayer mit Standardeinstellungen.
        /// </summary>
        public BassPlayer()
        {
            observer = new Observer(UpdatePosition);
            addons = null;
            path = null;
            stream = 0;
            // Default volume, applied to each stream that Load creates.
            volume = 0.5f;
            finishedCallback = null;
            finishedHandle = 0;
        }

        /// <summary>
        /// Gibt den aktuellen Status des Players zurück.
        /// </summary>
        public PlayerState State
        {
            get
            {
                if (stream == 0)
                {
                    return PlayerState.Stopped;
                }

                // Any state other than paused or stopped, such as stalled, is reported as Playing.
                switch (Bass.BASS_ChannelIsActive(stream))
                {
                    default:
                        return PlayerState.Playing;
                    case BASSActive.BASS_ACTIVE_PAUSED:
                        return PlayerState.Paused;
                    case BASSActive.BASS_ACTIVE_STOPPED:
                        return PlayerState.Stopped;
                }
            }
        }

        /// <summary>
        /// Gibt die aktuelle Lautstärke des Players zurück.
        /// Kann zwischen 0 und 1 festgelegt werden.
        /// </summary>
        public float Volume
        {
            get => volume;
            set
            {
                // Stored even without a stream so that Load applies it to the next stream.
                volume = value;

                if (stream != 0)
                {
                    Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, value);
                }
            }
        }

        /// <summary>
        /// Gibt die aktuelle Position des Players zurück.
        /// Kann zudem die aktuelle Position neu festsetzen.
        /// </summary>
        public TimeSpan? Position
        {
            get
            {
                if (stream == 0)
                {
                    return null;
                }

                // BASS returns -1 on error, so a negative byte position maps to null.
                long bytes = Bass.BASS_ChannelGetPosition(stream);

                if (bytes < 0)
                {
                    return null;
                }

                double seconds = Bass.BASS_ChannelBytes2Seconds(stream, bytes);

                if (seconds < 0)
                {
                    return null;
                }
                else
                {
                    return TimeSpan.FromSeconds(seconds);
                }
            }
            set
            {
                if (stream != 0 && value != null)
                {
                    // Raises PositionChanged at once, so listeners see the jump without waiting
                    // for the next observer tick, even while paused.
                    _ = Bass.BASS_ChannelSetPosition(stream, ((TimeSpan)value).TotalSeconds);
                    UpdatePosition();
                }
            }
        }

        /// <summary>
        /// Initialisiert den Player.
        /// </summary>
        public void Init()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            BassNet.Registration(REGISTRATION_MAIL, REGISTRATION_KEY);

            // For an assembly in bin on a 64-bit process this gives bin/x64, which holds both the
            // BASS library and its plugins.
            string basePath = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(BassPlayer))!.Location)!, Utils.Is64Bit ? "x64" : "x86");

            // The && chain runs each step only if the previous one succeeded: a 5000 ms playback
            // buffer, then the default device (-1) at 44100 Hz. On any failure addons stays null,
            // which FreeAddOns treats as nothing to free.
            if (Bass.LoadMe(basePath) && Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_BUFFER, 5000) && Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_DEV_DEFAULT, true) && Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero))
            {
                int version = Bass.BASS_GetVersion();
                // The version packs four bytes, high byte first; for example 0x02041100 is logged
                // as 2.4.17.0.
                Logger.Info("BASS version: {}.{}.{}.{}", (version >> 24) & 0xFF, (version >> 16) & 0xFF, (version >> 8) & 0xFF, version & 0xFF);
                // Maps each plugin handle to its file path; FreeAddOns releases the handles.
                addons = Bass.BASS_PluginLoadDirectory(basePath);

                foreach (string addon in addons.Values)
                {
                    Logger.Info("BASS add-on \"{}\" loaded", Path.GetFileName(addon));
                }
            }
            else
            {
                Logger.Error("Failed to initialize BASS");
            }
        }

        /// <summary>
        /// Synchronized locks on the instance, so Load, Stop and FileFinished never run at the same
        /// time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool Load(string path)
        {
            // Frees any previous stream first, so at most one stream exists.
            Stop();
            this.path = path;
            stream = Bass.BASS_StreamCreateFile(path, 0, 0, BASSFlag.BASS_DEFAULT);

            if (stream == 0)
            {
                // Cleared on failure so that Stop does not try to remove a sync.
                finishedCallback = null;
                finishedHandle = 0;

                return false;
            }
            else
            {
                _ = Bass.BASS_ChannelSetAttribute(stream, BASSAttribute.BASS_ATTRIB_VOL, volume);

                finishedCallback = FileFinished;
                // The END sync fires FileFinished when playback reaches the end of the stream; the
                // handle is kept so Stop can remove it.
                finishedHandle = Bass.BASS_ChannelSetSync(stream, BASSSync.BASS_SYNC_END, 0, finishedCallback, IntPtr.Zero);

                return true;
            }
        }

        public bool Play()
        {
            if (stream != 0 && Bass.BASS_ChannelPlay(stream, false))
            {
                // Wakes the observer so position updates start.
                observer.Work();

                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Pause()
        {
            if (stream != 0 && Bass.BASS_ChannelPause(stream))
            {
                // The observer thread keeps looping but skips updates until Work is called again.
                observer.Sleep();
                return true;
            }
            else
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Stop()
        {
            if (stream != 0)
            {
                // Idles the observer before the handle is freed, so position reporting ends with
                // the stream.
                observer.Sleep();

                if (!Bass.BASS_StreamFree(stream))
                {
                    Logger.Error("Failed to stop \"{}\"", path);
                }

                if (finishedCallback != null)
                {
                    _ = Bass.BASS_ChannelRemoveSync(stream, finishedHandle);
                }

                // Resetting to 0 makes State report Stopped and turns Play, Pause and Position
                // into no-ops.
                stream = 0;
                path = null;
            }
        }

        /// <summary>
        /// Shutdown der BASS library.
        /// </summary>
        public void Shutdown()
        {
            Stop();
            observer.Shutdown();

            // Because of ||, BASS_Free is only called when every plugin was freed.
            if (!FreeAddOns() || !Bass.BASS_Free())
            {
                Logger.Error("Failed to shutdown BASS");
            }

            Bass.FreeMe();
        }

        /// <summary>
        /// Returns true when no plugins were loaded. The &amp;= operator does not short-circuit, so
        /// every plugin is freed even after one fails, and a single failure makes the result false.
        /// </summary>
        private bool FreeAddOns()
        {
            bool success = true;

            if (addons == null)
            {
                return success;
            }

            foreach (int addon in addons.Keys)
            {
                success &= Bass.BASS_PluginFree(addon);
            }

            return success;
        }

        private void UpdatePosition()
        {
            // Reads the position only when someone is subscribed.
            if (PositionChanged != null)
            {
                TimeSpan? position = Position;

                if (position != null)
                {
                    PositionChanged((TimeSpan)position);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void FileFinished(int handle, int channel, int data, IntPtr user)
        {
            // Ignores a sync from a stream that is no longer current, for example one replaced by
            // Load.
            if (channel != stream)
            {
                return;
            }

            // Stop runs before Finished, so handlers see State as Stopped and can load the next
            // file.
            Stop();
            Finished?.Invoke();
        }
    }

    /// <summary>
    /// Observiert die BASS library um <see cref="BassPlayer.PositionChanged"/> auszulösen.
    /// </summary>
    internal sealed class Observer
    {
        /// <summary>
        /// Milliseconds between position updates while active.
        /// </summary>
        private const int DEFAULT_SLEEP = 50;

        private readonly Thread thread;
        private readonly Action update;
        /// <summary>
        /// Volatile because the player's threads write these flags and the observer thread reads
        /// them.
        /// </summary>
        private volatile bool active;
        private volatile bool shutdown;

        public Observer(Action update)
        {
            thread = new Thread(Run);
            this.update = update;
            active = false;
            shutdown = false;

            thread.Name = "Player Observer";
            thread.Start();
        }

        public void Work()
        {
            active = true;
            // Interrupts the observer's infinite sleep so it resumes updating at once.
            thread.Interrupt();
        }

        public void Sleep()
        {
            active = false;
        }

        public void Shutdown()
        {
            shutdown = true;
            thread.Interrupt();
        }

        private void Run()
        {
            while (!shutdown)
            {
                try
                {
                    if (active)
                    {
                        // The flag is checked again after the wait so that a Sleep call made
                        // during it skips the update.
                        Thread.Sleep(DEFAULT_SLEEP);

                        if (active)
                        {
                            update();
                        }
                    }
                    else
                    {
                        // Sleeps until Work or Shutdown interrupts it; the exception is caught
                        // below and the loop checks shutdown again.
                        Thread.Sleep(Timeout.Infinite);
                    }
                }
                catch (ThreadInterruptedException)
                {
                }
            }
        }
    }
}
