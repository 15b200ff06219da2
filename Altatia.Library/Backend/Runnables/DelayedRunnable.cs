/*
 * Wraps a runnable so it starts after a 500 ms pause on the executing thread; cancel state passes
 * straight through.
 */
using System.Threading;

namespace Altatia.Backend.Runnables {
    internal sealed class DelayedRunnable : ICancelableRunnable {
        private readonly ICancelableRunnable runnable;

        public DelayedRunnable(ICancelableRunnable runnable) {
            this.runnable = runnable;
        }

        public bool IsCanceled {
            get { return runnable.IsCanceled; }
        }

        public void Invoke() {
            // Invoke still runs after the pause even if canceled meanwhile; the wrapped runnable
            // must check IsCanceled.
            Thread.Sleep(500);
            runnable.Invoke();
        }

        public void Cancel() {
            runnable.Cancel();
        }
    }
}
