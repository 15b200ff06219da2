/*
 * Mutable playback state: the queue of files, the file being played, the position within it and a
 * store flag. Library holds this object and replaces it as a whole. The file list is copied on
 * construction and on every assignment, so later changes to the caller's sequence do not reach it.
 * The Files getter, though, returns the internal list itself, typed as read-only.
 */
using System;
using System.Collections.Generic;

namespace Altatia.Model
{
    public sealed class Playback
    {
        private List<string> files;
        private string currentFile;
        private TimeSpan currentPosition;
        private bool store;

        public Playback(IEnumerable<string> files, string currentFile, TimeSpan currentPosition, bool store)
        {
            this.files = new List<string>(files);
            this.currentFile = currentFile;
            this.currentPosition = currentPosition;
            this.store = store;
        }

        public IReadOnlyList<string> Files
        {
            get { return files; }
            set { this.files = new List<string>(value); }
        }

        public string CurrentFile
        {
            get { return currentFile; }
            set { this.currentFile = value; }
        }

        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set { this.currentPosition = value; }
        }

        public bool Store
        {
            get { return store; }
            set { this.store = value; }
        }
    }
}
