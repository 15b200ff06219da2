/*
 * Top-level state made of settings, the current music collection and the playback state. It starts
 * with default settings, no collection and an empty playback. ReplaceMusicCollection drops the old
 * collection for a fresh empty one at the given path, or for none when the path is null.
 */
using System;

namespace Altatia.Model
{
    public sealed class Library
    {
        private readonly Settings settings;
        private MusicCollection collection;
        private Playback playback;

        public Library()
        {
            this.settings = new Settings();
            this.playback = new Playback(new string[0], null, TimeSpan.Zero, false);
        }

        public Settings Settings
        {
            get { return settings; }
        }

        public MusicCollection MusicCollection
        {
            get { return collection; }
        }

        public Playback Playback
        {
            get { return playback; }
            set { playback = value; }
        }

        public MusicCollection ReplaceMusicCollection(string path)
        {
            this.collection = path != null ? new MusicCollection(path) : null;
            return collection;
        }
    }
}
