using System;
using System.Threading;

namespace Altatia.Frontend.Util
{
	/// <summary>
	/// Executes a task after a delay.
	/// </summary>
	public sealed class DelayedTask
	{
		#region Private Fields

		private readonly ThreadStart action;
		private readonly TimeSpan duration;
		private readonly Object mutex;

		private volatile Thread thread;

		#endregion

		#region Constructors

		/// <summary>
		/// Create a new delayed task.
		/// </summary>
		/// <param name="action">The method to execute.</param>
		/// <param name="duration">The duration to wait.</param>
		public DelayedTask(ThreadStart action, TimeSpan duration)
		{
			this.action = action;
			this.duration = duration;
			mutex = new object();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Executes the delayed task after a duration.
		/// </summary>
		public void Start()
		{
			// Interrupting the sleeping earlier thread means only the latest Start runs the
			// action, a full duration after that call.
			lock (mutex)
			{
				thread?.Interrupt();
				thread = new Thread(Run);
				thread.Start();
			}
		}

		#endregion

		#region Private Methods

		private void Run()
		{
			try
			{
				Thread.Sleep(duration);
				lock (mutex)
				{
					// A thread that was replaced but had already finished sleeping before the
					// interrupt stops here.
					if (thread != Thread.CurrentThread)
					{
						return;
					}
					// Start no longer interrupts this thread: the action runs to its end
					thread = null;
				}
				// The action runs on the worker thread, not on the thread that called Start.
				action.Invoke();
			}
			catch (ThreadInterruptedException)
			{
				// ignore
			}
		}

		#endregion
	}
}
