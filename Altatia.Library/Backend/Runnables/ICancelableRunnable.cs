/*
 * Describes work that can be invoked, canceled, and queried for whether cancellation happened.
 */
namespace Altatia.Backend.Runnables
{
    interface ICancelableRunnable
    {
        bool IsCanceled { get; }

        void Invoke();

        void Cancel();
    }
}
