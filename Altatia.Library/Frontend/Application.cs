/*
 * Builds the main window, wires backend events to UI updates, restores saved playback and opens
 * the window, all inside the constructor. Backend callbacks reach the UI only through SafeInvoke,
 * which runs them on the window's thread and drops them while the application is not alive. The
 * View and Overlay setters swap the central panes and dispose the ones they replace. Layout places
 * the header, navigation, progress bar and panes on each size change. Once Open returns or
 * construction throws, the finally block saves the playback position and shuts down the backend.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Altatia.Backend;
using Altatia.Commons;
using Altatia.Frontend.ErrorReport;
using Altatia.GUI;
using Altatia.Logging;
using Altatia.Model;

using Version = Altatia.Commons.Version;

namespace Altatia.Frontend
{
	public sealed class Application
	{
		private readonly IWindow window;
		private readonly Header header;
		private readonly Navigation navigation;
		private readonly IProgressBar loadingProgress;
		private readonly PlayerThumbnail thumbnail;
		private readonly IExceptionHandler handler;
		private readonly BackendService backend;
		private readonly LoadingListener listener;
		private readonly bool alive;
		private string currentSong;
		private Views.IView content;
		private Views.IView overlay;

		public Application(IToolkit toolkit, string profile)
		{
			try
			{
				Stopwatch watch = Stopwatch.StartNew();

				window = toolkit.CreateWindow();
				window.Title = "Altatia";
				window.MinimumWidth = Sizes.WindowMinimumWidth;
				window.MinimumHeight = Sizes.WindowMinimumHeight;
				// Adds a quarter of the spare screen space to the minimum size. For example, a
				// minimum of 800 and an available 1600 gives 800 + 200 = 1000. A screen smaller
				// than the minimum gives a negative quotient, which Max clamps to zero.
				window.Width = Sizes.WindowMinimumWidth + Math.Max(0, (toolkit.AvailableWidth - Sizes.WindowMinimumWidth) / 4);
				window.Height = Sizes.WindowMinimumHeight + Math.Max(0, (toolkit.AvailableHeight - Sizes.WindowMinimumHeight) / 4);
				window.FontSize = Sizes.FontSize;
				window.ForegroundColor = Colors.Text;
				window.BackgroundColor = Colors.Background;
				window.SizeChanged += Layout;

				handler = new ExceptionHandler(toolkit, window);
				backend = new BackendService(handler);
				// Both starting and finishing a load set progress to zero, so the bar is empty
				// while idle.
				backend.FileSystem.StartedLoading += () => SafeInvoke(() => UpdateProgress(0));
				backend.FileSystem.Proceeded += (progress) => SafeInvoke(() => UpdateProgress(progress));
				backend.FileSystem.FinishedLoading += () => SafeInvoke(() => UpdateProgress(0));
				// Only the current song is kept; the previous and next songs are ignored.
				backend.PlayQueue.SongChanged += (previous, current, next) => SafeInvoke(() => currentSong = current);

				listener = new LoadingListener(profile, backend, SafeInvoke);

				header = new Header(this);
				navigation = new Navigation(this);
				loadingProgress = window.CreateProgressBar();
				loadingProgress.Color = Colors.ColorfulBackground;
				thumbnail = new PlayerThumbnail(this);

				// Set only after every part exists, so any SafeInvoke call made earlier in the
				// constructor is dropped.
				alive = true;

				// A null collection skips the playback restore and the folder check.
				if (MusicCollection != null)
				{
					if (listener.Playback?.CurrentFile != null)
					{
						backend.PlayQueue.Pause();
						backend.PlayQueue.Restore(listener.Playback.Files, listener.Playback.CurrentFile, listener.Playback.CurrentPosition);
					}

					if (Directory.Exists(MusicCollection.Path))
					{
						SafeInvoke(listener.CheckForModifications);
					}
					else
					{
						Language language = new Language("Start");
						window.ShowWarning(language["Warning"], language.Format("FolderMissing", MusicCollection.Path));
					}
				}

				// An update that is not newer than the running version is cleared. IsOutDated also
				// deletes its downloaded installer.
				if (IsOutDated(Settings.Update))
				{
					Settings.Update = null;
				}

				SafeInvoke(() => backend.Updater.CheckLatestVersion(Settings.Update, Settings.AutoUpdating));
				// Registered before Open, so the update prompt can appear when the window closes.
				window.Closed += CheckUpdates;
				window.Open();
			}
			finally
			{
				// The finally block also runs when construction throws, which is why listener and
				// backend are null-checked.
				alive = false;
				listener?.SavePlaybackPosition();
				backend?.Shutdown();
			}
		}

		internal bool IsAlive { get { return alive; } }
		internal IWindow Window { get { return window; } }
		internal Settings Settings { get { return listener.Settings; } }
		internal MusicCollection MusicCollection { get { return listener.MusicCollection; } }
		internal BackendService Backend { get { return backend; } }
		internal string CurrentSong { get { return currentSong; } }

		internal Views.IView View
		{
			get
			{
				return content;
			}
			set
			{
				// Assigning the current view does nothing. Otherwise the old content and any
				// overlay are disposed.
				if (content != value)
				{
					content?.Dispose();
					if (overlay != null)
					{
						overlay.Dispose();
						overlay = null;
					}

					content = value;
					// Resizing is skipped while not alive, both during construction and after
					// shutdown.
					if (alive) content.Resize(Sizes.NavigationWidth, Sizes.HeaderHeight, window.ClientWidth - Sizes.NavigationWidth, window.ClientHeight - Sizes.HeaderHeight);
				}
			}
		}

		internal Views.IView Overlay
		{
			get
			{
				return overlay;
			}
			set
			{
				if (overlay != value)
				{
					if (overlay != null)
					{
						overlay.Dispose();
						overlay = null;
					}

					overlay = value;

					// Clearing the overlay shows the content again. A content view must already be
					// set before Overlay is assigned.
					if (overlay == null)
					{
						content.IsVisible = true;
					}
					else
					{
						content.IsVisible = false;
						if (alive) overlay.Resize(Sizes.NavigationWidth, Sizes.HeaderHeight, window.ClientWidth - Sizes.NavigationWidth, window.ClientHeight - Sizes.HeaderHeight);
					}
				}
			}
		}

		internal MusicCollection ReplaceMusicCollection(string path)
		{
			MusicCollection value = listener.ReplaceMusicCollection(path);
			header.RegisterMusicCollection();
			navigation.RegisterMusicCollection();
			// Passes true when no collection was loaded for the path.
			navigation.Update(value == null);
			return value;
		}

		internal void Report(Exception exception)
		{
			handler?.Report(exception);
		}

		internal void Layout()
		{
			loadingProgress.Left = 0;
			loadingProgress.Top = Sizes.HeaderHeight - Sizes.ProgressBarHeight;
			loadingProgress.Width = window.ClientWidth;
			loadingProgress.Height = Sizes.ProgressBarHeight;

			header.Resize(0, 0, window.ClientWidth, Sizes.HeaderHeight);
			navigation.Resize(0, Sizes.HeaderHeight, Sizes.NavigationWidth + navigation.OverflowSpace, window.ClientHeight - Sizes.HeaderHeight);

			// Navigation always gets room for its overflow, but content shifts right only when it
			// overflows. For example, a width of 200 and overflow of 20 with HasOverflow gives an
			// offset of 220.
			int offset = Sizes.NavigationWidth + (navigation.HasOverflow ? navigation.OverflowSpace : 0);
			content.Resize(offset, Sizes.HeaderHeight, window.ClientWidth - offset, window.ClientHeight - Sizes.HeaderHeight);
			overlay?.Resize(offset, Sizes.HeaderHeight, window.ClientWidth - offset, window.ClientHeight - Sizes.HeaderHeight);
		}

		private void UpdateProgress(double value)
		{
			loadingProgress.Progress = value;
			window.Progress = value;
		}

		/// <summary>
		/// Returns true when the running product version is at least the update's version, and
		/// false for a null update.
		/// </summary>
		private bool IsOutDated(UpdateFile update)
		{
			if (update == null) return false;

			string current = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
			string remote = update.Version;

			if (new Version(current) >= new Version(remote))
			{
				if (update.Path != null)
				{
					if (File.Exists(update.Path))
					{
						try
						{
							File.Delete(update.Path);
							Logger.Info("Deleted updater {}: \"{}\"", remote, update.Path);
						}
						catch (IOException)
						{
							// A failed deletion is only logged, and the update still counts as
							// outdated.
							Logger.Error("Failed to delete \"{}\"", update.Path);
						}
					}
				}

				return true;
			}

			return false;
		}

		private void CheckUpdates()
		{
			if (Settings.AutoUpdating)
			{
				UpdateFile update = Settings.Update;
				if (update?.Path != null)
				{
					FileInfo info = new FileInfo(update.Path);
					// An installer is offered only when the file exists and its length equals the
					// recorded Size.
					if (info.Exists && info.Length == update.Size)
					{
						Language language = new Language("Update");
						if (window.ShowConfirmation(language["UpdateAvailable"], language.Format("ConfirmUpdate", update.Version)))
						{
							Logger.Info("Install Update");
							// Passes the entry assembly's directory after a /D= switch.
							Process.Start(update.Path, "/D=" + Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks alive both before queuing and again on the window thread, because shutdown can
		/// happen in between. Exceptions are reported rather than propagated.
		/// </summary>
		private void SafeInvoke(Action action)
		{
			if (alive)
			{
				window.Invoke(() =>
				{
					if (alive)
					{
						try
						{
							action();
						}
						catch (Exception exception)
						{
							Report(exception);
						}
					}
				});
			}
		}
	}
}
