using System;
using System.Collections.Generic;
using System.Threading;
using Altatia.Logging;

namespace Altatia.Backend.Executors
{
    /// <summary>
    ///     Runs scheduled runnables one after another on a worker thread of its own.
    /// </summary>
    public abstract class AbstractExecutor
    {
        private readonly Queue<Runnables.ICancelableRunnable> queue;
        private readonly IExceptionHandler handler;
        private readonly Thread thread;
        private Runnables.ICancelableRunnable running;
        private bool stopping;

        /// <summary>
        ///     Creates a new executor and starts its thread.
        /// </summary>
        /// <param name="name">Name of the worker thread.</param>
        /// <param name="handler">Receives the exceptions of the runnables.</param>
        protected AbstractExecutor(string name, IExceptionHandler handler)
        {
            this.queue = new Queue<Runnables.ICancelableRunnable>();
            this.handler = handler;
            // A background thread does not keep the process alive. Run reads the fields above, so
            // they are set before Start, since the thread may begin at once.
            this.thread = new Thread(Run) { Name = name, IsBackground = true };
            this.thread.Start();
        }

        /// <summary>
        ///     Queues the runnable behind the ones scheduled before.
        /// </summary>
        internal void Schedule(Runnables.ICancelableRunnable runnable)
        {
            lock (queue)
            {
                queue.Enqueue(runnable);
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        ///     Cancels the queued and the running runnables. Required runnables finish all the same.
        /// </summary>
        public void Abort()
        {
            lock (queue)
            {
                foreach (Runnables.ICancelableRunnable runnable in queue)
                    runnable.Cancel();

                if (running != null)
                    running.Cancel();
            }
        }

        /// <summary>
        ///     Runs what is left in the queue, then stops the thread.
        /// </summary>
        internal virtual void Shutdown()
        {
            lock (queue)
            {
                stopping = true;
                Monitor.Pulse(queue);
            }

            // Skipped on the worker itself, where joining its own thread would never return.
            if (Thread.CurrentThread != thread)
                thread.Join();
        }

        private void Run()
        {
            while (true)
            {
                lock (queue)
                {
                    // Rechecked in a loop, so a wakeup with nothing to do waits again.
                    while (queue.Count == 0 && !stopping)
                        Monitor.Wait(queue);

                    // Returns only when stopping and the queue is drained, so work queued before
                    // Shutdown still runs. A runnable scheduled after this return stays queued and
                    // never runs.
                    if (queue.Count == 0)
                        return;

                    running = queue.Dequeue();
                }

                try
                {
                    // Aborted runnables stay in the queue and are skipped here.
                    if (!running.IsCanceled)
                        running.Invoke();
                }
                catch (Exception e)
                {
                    // An exception ends only the current runnable; the loop goes on with the next.
                    Logger.Error(e);
                    handler.Report(e);
                }

                lock (queue)
                    running = null;
            }
        }
    }
}
