/*
 * Generic base for views tied to one container panel: it lays the view out again when the panel is
 * resized and gives short access to the application's window, settings, collection, backend, view
 * and overlay. SafeInvoke runs work on the window's thread and drops it once the window has
 * closed.
 */
using Altatia.GUI;
using Altatia.Model;
using System;

namespace Altatia.Frontend.Views
{
	internal abstract partial class AbstractView<T> where T : IContainerControl
	{
		private readonly Application application;
		private readonly T panel;

		/// <summary>
		/// Volatile so that the false written by Deactivate is seen by any thread calling
		/// SafeInvoke.
		/// </summary>
		private volatile bool alive;

		protected AbstractView(Application application, T panel)
		{
			this.application = application;
			this.panel = panel;
			alive = true;
			application.Window.Closed += Deactivate;
			panel.SizeChanged += Layout;
		}

		internal bool HasOverflow => panel is IScrollPanel scrollPanel && scrollPanel.ContentHeight > scrollPanel.Height;

		internal int OverflowSpace => panel is IScrollPanel ? ((IScrollPanel)panel).ScrollBarWidth : 0;

		protected Application Application => application;

		protected IWindow Window => application.Window;

		protected T Panel => panel;

		protected Settings Settings => application.Settings;

		protected MusicCollection MusicCollection => application.MusicCollection;

		protected Backend.BackendService Backend => application.Backend;

		protected IView View
		{
			get => application.View;
			set => application.View = value;
		}

		protected IView Overlay
		{
			get => application.Overlay;
			set => application.Overlay = value;
		}

		protected abstract void Layout();

		public void Focus()
		{
			panel.Focus();
		}

		/// <summary>
		/// The alive flag is checked before queuing and again when the action runs, since the
		/// window may close in between. Exceptions are reported to the application instead of
		/// escaping the window's invoke.
		/// </summary>
		protected void SafeInvoke(Action action)
		{
			if (alive)
				Window.Invoke(() =>
				{
					if (alive)
						try
						{
							action.Invoke();
						}
						catch (Exception exc)
						{
							Application.Report(exc);
						}
				});
		}

		private void Deactivate()
		{
			alive = false;
		}
	}
}
