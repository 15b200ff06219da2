using System;
using System.Collections.Generic;
using Altatia.Backend.Runnables;
using Altatia.Model;

namespace Altatia.Backend.Executors
{
    /// <summary>
    ///     Executor which loads and updates covers for albums.
    /// </summary>
    public sealed class CoverExecutor : AbstractExecutor
    {
        /// <summary>
        ///     Creates new instance of <see cref="CoverExecutor" />.
        /// </summary>
        public CoverExecutor()
            : base("Cover IO")
        {
        }

        /// <summary>
        ///     This event is invoked when cover is found.
        /// </summary>
        public event Action<Album, CoverData> Found;

        /// <summary>
        ///     Loads cover for specified album, aggregating with specified paths.
        /// </summary>
        /// <param name="album">Album to load cover.</param>
        /// <param name="paths">List of absolute paths where to search.</param>
        /// <param name="size">Size limit to search.</param>
        public void Load(Album album, IList<string> paths, int size)
        {
            Shedule(new CoverLoader(this, album, paths, size));
        }

        /// <summary>
        ///     Updates cover for specified album.
        /// </summary>
        /// <param name="album">Album to update cover.</param>
        /// <param name="paths">List of absolute paths where to search.</param>
        /// <param name="size">Size limit to search.</param>
        /// <param name="existingCover">Curent cover to replace.</param>
        public void Update(Album album, IList<string> paths, int size, CoverData existingCover)
        {
            if (existingCover == null)
            {
                Shedule(new CoverLoader(this, album, paths, size));
            }
            else if (existingCover.Path != null)
            {
                Shedule(new CoverUpdater(this, album, paths, size, existingCover));
            }
        }

        /// <summary>
        ///     Invokes <see cref="Found" /> event.
        /// </summary>
        internal void FireFound(Album album, CoverData data)
        {
            var anyListener = Found;
            if (anyListener != null)
            {
                anyListener(album, data);
            }
        }

        /// <summary>
        ///     Replaces cover.
        /// </summary>
        /// <param name="album">Album to update cover.</param>
        /// <param name="rootPath">Albums path.</param>
        /// <param name="oldCover">Existing cover. Deleted after success.</param>
        /// <param name="newCover">Source file.</param>
        public void Replace(Album album, string rootPath, CoverData oldCover, CoverData newCover)
        {
            Shedule(new CoverReplacer(this, album, rootPath, oldCover, newCover));
        }
    }
}
