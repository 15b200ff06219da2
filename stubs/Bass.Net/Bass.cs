// Stand-in for the BASS audio library (Un4seen.Bass: Bass.Net with the native bass library), which no registry
// serves here. It is a sound device that makes no sound: a stream opens only for a file that exists and that TagLib
// reads, its length is the file's duration as TagLib reads it, its position runs with the clock while it plays, and
// its end syncs are called when the position reaches the length.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Un4seen.Bass
{
    /// <summary>
    /// The functions of the BASS library that Altatia calls.
    /// </summary>
    public static class Bass
    {
        // Bytes of a decoded second: 44100 Hz, 16 bit, stereo.
        private const long BYTES_PER_SECOND = 44100 * 2 * 2;

        private static readonly object sync = new object();
        private static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        private static readonly Dictionary<BASSConfig, int> config = new Dictionary<BASSConfig, int>();
        private static bool loaded;
        private static bool initialized;
        private static int lastHandle;

        /// <summary>Loads the library from the folder. The stand-in has nothing to load.</summary>
        public static bool LoadMe(string path)
        {
            lock (sync)
            {
                loaded = true;
                return true;
            }
        }

        /// <summary>Unloads the library.</summary>
        public static void FreeMe()
        {
            lock (sync)
                loaded = false;
        }

        public static bool BASS_SetConfig(BASSConfig option, int value)
        {
            lock (sync)
            {
                if (loaded)
                    config[option] = value;
                return loaded;
            }
        }

        public static bool BASS_SetConfig(BASSConfig option, bool value)
        {
            return BASS_SetConfig(option, value ? 1 : 0);
        }

        /// <summary>Opens the output device; fails when the library is not loaded or the device is open already.</summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            lock (sync)
            {
                if (!loaded || initialized)
                    return false;
                initialized = true;
                return true;
            }
        }

        /// <summary>Version of the stand-in, one byte for each part.</summary>
        public static int BASS_GetVersion()
        {
            Version version = typeof(Bass).Assembly.GetName().Version;
            return (version.Major & 0xFF) << 24 | (version.Minor & 0xFF) << 16 | (version.Build & 0xFF) << 8 | version.Revision & 0xFF;
        }

        /// <summary>Loads the add-ons of a folder. The stand-in cannot load add-ons: it loads none.</summary>
        public static Dictionary<int, string> BASS_PluginLoadDirectory(string dir)
        {
            return new Dictionary<int, string>();
        }

        /// <summary>Frees an add-on; no handle is one, as none is ever loaded.</summary>
        public static bool BASS_PluginFree(int handle)
        {
            return false;
        }

        /// <summary>Closes the device and frees all streams.</summary>
        public static bool BASS_Free()
        {
            lock (sync)
            {
                if (!initialized)
                    return false;
                foreach (Channel channel in channels.Values)
                    channel.Timer.Dispose();
                channels.Clear();
                initialized = false;
                return true;
            }
        }

        /// <summary>Opens a stream of a file; returns 0 when the device is not open or TagLib cannot read the file.</summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            if (!File.Exists(file))
                return 0;

            double seconds;
            try
            {
                using (TagLib.File audio = TagLib.File.Create(file))
                    seconds = audio.Properties.Duration.TotalSeconds;
            }
            catch (Exception)
            {
                return 0;
            }

            lock (sync)
            {
                if (!initialized)
                    return 0;
                int handle = ++lastHandle;
                channels[handle] = new Channel(seconds, new Timer(End, handle, Timeout.Infinite, Timeout.Infinite));
                return handle;
            }
        }

        public static bool BASS_StreamFree(int handle)
        {
            lock (sync)
            {
                if (!channels.TryGetValue(handle, out Channel channel))
                    return false;
                channel.Timer.Dispose();
                return channels.Remove(handle);
            }
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            lock (sync)
            {
                if (!channels.TryGetValue(handle, out Channel channel))
                    return false;
                channel.Volume = value;
                return true;
            }
        }

        /// <summary>Sets a sync on a channel; returns its handle, 0 for an unknown channel.</summary>
        public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user)
        {
            lock (sync)
            {
                if (!channels.TryGetValue(handle, out Channel channel))
                    return 0;
                int syncHandle = ++lastHandle;
                channel.Syncs[syncHandle] = new KeyValuePair<SYNCPROC, IntPtr>(proc, user);
                return syncHandle;
            }
        }

        public static bool BASS_ChannelRemoveSync(int handle, int syncHandle)
        {
            lock (sync)
                return channels.TryGetValue(handle, out Channel channel) && channel.Syncs.Remove(syncHandle);
        }

        /// <summary>Starts or resumes a channel, from the start if <paramref name="restart"/> is set.</summary>
        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            lock (sync)
            {
                if (!channels.TryGetValue(handle, out Channel channel))
                    return false;
                if (restart)
                    channel.Offset = 0;
                if (channel.State != BASSActive.BASS_ACTIVE_PLAYING)
                {
                    channel.State = BASSActive.BASS_ACTIVE_PLAYING;
                    channel.Clock.Restart();
                }
                Schedule(channel);
                return true;
            }
        }

        /// <summary>Pauses a playing channel.</summary>
        public static bool BASS_ChannelPause(int handle)
        {
            lock (sync)
            {
                if (!channels.TryGetValue(handle, out Channel channel) || channel.State != BASSActive.BASS_ACTIVE_PLAYING)
                    return false;
                channel.Offset = channel.Position;
                channel.State = BASSActive.BASS_ACTIVE_PAUSED;
                channel.Timer.Change(Timeout.Infinite, Timeout.Infinite);
                return true;
            }
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            lock (sync)
                return channels.TryGetValue(handle, out Channel channel) ? channel.State : BASSActive.BASS_ACTIVE_STOPPED;
        }

        /// <summary>Position of a channel in bytes, -1 for an unknown channel.</summary>
        public static long BASS_ChannelGetPosition(int handle)
        {
            lock (sync)
                return channels.TryGetValue(handle, out Channel channel) ? (long) (channel.Position * BYTES_PER_SECOND) : -1;
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            lock (sync)
                return channels.ContainsKey(handle) && pos >= 0 ? pos / (double) BYTES_PER_SECOND : -1;
        }

        /// <summary>Moves a channel to a position in seconds within its length.</summary>
        public static bool BASS_ChannelSetPosition(int handle, double seconds)
        {
            lock (sync)
            {
                if (!channels.TryGetValue(handle, out Channel channel) || seconds < 0 || seconds > channel.Length)
                    return false;
                channel.Offset = seconds;
                channel.Clock.Restart();
                if (channel.State == BASSActive.BASS_ACTIVE_PLAYING)
                    Schedule(channel);
                return true;
            }
        }

        private static void Schedule(Channel channel)
        {
            channel.Timer.Change((long) Math.Ceiling((channel.Length - channel.Position) * 1000), Timeout.Infinite);
        }

        // Runs on a timer thread when a playing channel should have reached its end.
        private static void End(object state)
        {
            int handle = (int) state;
            List<KeyValuePair<int, KeyValuePair<SYNCPROC, IntPtr>>> reached;

            lock (sync)
            {
                if (!channels.TryGetValue(handle, out Channel channel) || channel.State != BASSActive.BASS_ACTIVE_PLAYING)
                    return;
                if (channel.Position < channel.Length)
                {
                    Schedule(channel);
                    return;
                }
                channel.Offset = channel.Length;
                channel.State = BASSActive.BASS_ACTIVE_STOPPED;
                reached = new List<KeyValuePair<int, KeyValuePair<SYNCPROC, IntPtr>>>(channel.Syncs);
            }

            foreach (KeyValuePair<int, KeyValuePair<SYNCPROC, IntPtr>> entry in reached)
                entry.Value.Key(entry.Key, handle, 0, entry.Value.Value);
        }

        private sealed class Channel
        {
            public readonly double Length;
            public readonly Timer Timer;
            public readonly Stopwatch Clock = new Stopwatch();
            public readonly Dictionary<int, KeyValuePair<SYNCPROC, IntPtr>> Syncs = new Dictionary<int, KeyValuePair<SYNCPROC, IntPtr>>();
            public BASSActive State = BASSActive.BASS_ACTIVE_STOPPED;
            public double Offset;
            public float Volume = 1;

            public Channel(double length, Timer timer)
            {
                Length = length;
                Timer = timer;
            }

            // Seconds played: the offset, plus the time run since the last start or seek while playing.
            public double Position => Math.Min(Length, Offset + (State == BASSActive.BASS_ACTIVE_PLAYING ? Clock.Elapsed.TotalSeconds : 0));
        }
    }
}
