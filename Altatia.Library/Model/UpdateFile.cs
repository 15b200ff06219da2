/*
 * Immutable record of an update with a version, a size and a file path; Settings keeps one as its
 * Update value, where null means none.
 */
using System;

namespace Altatia.Model
{
    public sealed class UpdateFile
    {
        private readonly string version;
        private readonly long size;
        private readonly string path;

        public UpdateFile(string version, long size, string path)
        {
            this.version = version;
            this.size = size;
            this.path = path;
        }

        public string Version
        {
            get { return version; }
        }

        public long Size
        {
            get { return size; }
        }

        public string Path
        {
            get { return path; }
        }
    }
}
