/*
 * Immutable record of an update reachable at a URL, with a version and a size that may be unknown,
 * unlike the fixed size in UpdateFile.
 */
using System;

namespace Altatia.Model
{
    public sealed class UpdateUrl
    {
        private readonly string version;
        private readonly long? size;
        private readonly string url;

        public UpdateUrl(string version, long? size, string url)
        {
            this.version = version;
            this.size = size;
            this.url = url;
        }

        public string Version
        {
            get { return version; }
        }

        public long? Size
        {
            get { return size; }
        }

        public string URL
        {
            get { return url; }
        }
    }
}
