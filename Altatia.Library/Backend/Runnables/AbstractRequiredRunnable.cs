/*
 * Work that ignores cancellation: Cancel does nothing and IsCanceled is always false.
 */
namespace Altatia.Backend.Runnables {
    internal abstract class AbstractRequiredRunnable : ICancelableRunnable {
        public abstract void Invoke();

        public bool IsCanceled {
            get { return false; }
        }

        public void Cancel() { }
    }
}
