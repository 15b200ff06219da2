namespace Altatia.Backend
{
    /// <summary>
    ///     Runnable which is cancateable.
    /// </summary>
    internal interface ICancelableRunnable
    {
        /// <summary>
        ///     Invokes runnable.
        /// </summary>
        void Invoke();

        /// <summary>
        ///     Cancels runnable.
        /// </summary>
        void Cancel();
    }
}
