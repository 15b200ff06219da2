using System;
using Altatia.Backend.Runnables;
using Altatia.Model;

namespace Altatia.Backend.Executors
{
    /// <summary>
    ///     Executor which looks for a newer version of the program and downloads its installer.
    /// </summary>
    public sealed class UpdateExecutor : AbstractExecutor
    {
        /// <summary>
        ///     Creates new instance of <see cref="UpdateExecutor" />.
        /// </summary>
        public UpdateExecutor(IExceptionHandler handler)
            : base("Updates", handler)
        {
        }

        /// <summary>
        ///     This event is invoked when a newer version is found or its installer is downloaded.
        /// </summary>
        public event Action<UpdateFile> LatestVersion;

        /// <summary>
        ///     Asks for the latest version.
        /// </summary>
        /// <param name="existing">The update known so far, or <c>null</c>.</param>
        /// <param name="downloading">Whether to download the installer of a newer version.</param>
        public void CheckLatestVersion(UpdateFile existing, bool downloading)
        {
            // Work is handed to the scheduler. The result arrives through LatestVersion, not from
            // this call, and possibly on another thread.
            Schedule(new VersionChecker(this, existing, downloading));
        }

        /// <summary>
        ///     Invokes <see cref="LatestVersion" /> event.
        /// </summary>
        internal void FireLatestVersion(UpdateFile update)
        {
            // The delegate is copied first so that a listener removed between the null check and
            // the call cannot cause a NullReferenceException.
            var anyListener = LatestVersion;
            if (anyListener != null)
            {
                anyListener(update);
            }
        }
    }
}
