using System;
using System.Collections.Concurrent;
using Altatia.Backend;
using Altatia.Backend.Executors;
using Altatia.Model;

namespace Altatia.Tests.Updates
{
    /// <summary>
    ///     Runs the <see cref="BackendService" />'s <see cref="UpdateExecutor" /> in a <see cref="ConfiguredDomain" /> whose
    ///     appSettings point the update URL at a server of the test.
    /// </summary>
    public sealed class UpdateClient : MarshalByRefObject, IExceptionHandler
    {
        private readonly BackendService backend;
        /// <summary>
        /// A BlockingCollection lets Check wait for an update that is reported on another thread.
        /// </summary>
        private readonly BlockingCollection<UpdateFile> updates = new BlockingCollection<UpdateFile>();
        private Exception error;

        public UpdateClient()
        {
            this.backend = new BackendService(this);
            this.backend.Updater.LatestVersion += this.updates.Add;
        }

        public void Report(Exception exception)
        {
            // The error is kept and rethrown from Check as text, because a string always crosses
            // the domain boundary.
            this.error = exception;
        }

        /// <summary>
        ///     Calls <see cref="UpdateExecutor.CheckLatestVersion" /> and gives the first update reported within the time
        ///     (version, size, path), or <c>null</c>.
        /// </summary>
        public Tuple<string, long, string> Check(Tuple<string, long, string> existing, bool downloading, int milliseconds)
        {
            // Passing null means no earlier download is known.
            this.backend.Updater.CheckLatestVersion(existing == null ? null : new UpdateFile(existing.Item1, existing.Item2, existing.Item3), downloading);
            UpdateFile update;
            bool reported = this.updates.TryTake(out update, milliseconds);
            if (this.error != null)
                throw new InvalidOperationException(this.error.ToString());

            // A Tuple of a string, a long and a string is serializable, so it reaches the calling
            // domain by value.
            return reported ? Tuple.Create(update.Version, update.Size, update.Path) : null;
        }

        public void Shutdown()
        {
            this.backend.Shutdown();
        }
    }
}
