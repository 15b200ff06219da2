/*
 * Cancelable work: Cancel sets a volatile flag, visible to Invoke on another thread, that is never
 * reset.
 */
namespace Altatia.Backend.Runnables {
    internal abstract class AbstractOptionalRunnable : ICancelableRunnable {
        private volatile bool canceled;

        public abstract void Invoke();

        public bool IsCanceled {
            get { return canceled; }
        }

        public void Cancel() {
            canceled = true;
        }
    }
}
