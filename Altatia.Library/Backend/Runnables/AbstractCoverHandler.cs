/*
 * Base for cover runnables, holding the album, the candidate paths and the target size they work
 * on. Reload queues a fresh cover load through the executor with those same inputs, and FireFound
 * reports a result for the album through the executor.
 */
using System.Collections.Generic;
using Altatia.Backend.Executors;
using Altatia.Model;

namespace Altatia.Backend.Runnables {
    internal abstract class AbstractCoverHandler : AbstractOptionalRunnable {
        private readonly FileSystemExecutor executor;
        private readonly Album album;
        private readonly IList<string> paths;
        /// <summary>
        /// Target size used when resizing and passed on by Reload.
        /// </summary>
        private readonly int size;

        internal AbstractCoverHandler(FileSystemExecutor executor, Album album, IList<string> paths, int size) {
            this.executor = executor;
            this.album = album;
            this.paths = paths;
            this.size = size;
        }

        protected IList<string> Paths {
            get { return paths; }
        }

        protected int Size {
            get { return size; }
        }

        protected void Reload() {
            executor.LoadCover(album, paths, size);
        }

        protected void FireFound(CoverData cover) {
            executor.FireFoundCover(album, cover);
        }
    }
}
