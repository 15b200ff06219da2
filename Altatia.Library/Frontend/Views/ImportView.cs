/*
 * Builds the import screen, where a music folder is chosen either through a folder dialog or by
 * dropping files and folders on the window. Both routes end in Load, which checks that the path is
 * a folder and asks Application for a replacement collection. It then subscribes a one-shot
 * listener to the backend's FinishedLoading event and only after that starts loading, so the
 * finish event cannot be raised before anything listens. The listener reports an empty result
 * through the window's Invoke.
 */
using System;
using System.IO;

using Altatia.Frontend.Renderers;
using Altatia.GUI;

namespace Altatia.Frontend.Views
{
	internal sealed class ImportView : AbstractView<IPanel>
	{
		private readonly ILabel browseLabel;
		private readonly IButton browseButton;
		private readonly ILabel dropLabel;
		private readonly IImage dropBox;

		private readonly Language language = new Language("Import");
		private readonly IRedyeableRenderer dropBoxRenderer = new DropBoxRenderer(0xcfcfcfff, 9, 3);

		internal ImportView(Application application)
			: base(application, application.Window.CreatePanel())
		{
			Logging.Logger.Info("Open import view");

			this.browseLabel = this.Panel.CreateLabel();
			this.browseLabel.Text = this.language["SelectFolder"];

			this.browseButton = this.Panel.CreateButton();
			this.browseButton.Text = this.language["BrowseButton"];
			this.browseButton.Clicked += this.BrowseButtonClicked;

			this.dropLabel = this.Panel.CreateLabel();
			this.dropLabel.Text = this.language["DropFolder"];

			this.dropBox = this.Panel.CreateImage();
			this.dropBox.Source = this.dropBoxRenderer;

			this.Window.DragEntered += this.DragEntered;
			this.Window.DragLeft += this.DragLeft;
			this.Window.DroppedFiles += this.Dropped;
		}

		/// <summary>
		/// The window's events are detached so that a disposed view stops reacting to drags and
		/// drops.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			this.Window.DragEntered -= this.DragEntered;
			this.Window.DragLeft -= this.DragLeft;
			this.Window.DroppedFiles -= this.Dropped;
		}

		/// <summary>
		/// Margins of 24 and 16 frame the area. The browse row is centred on the quarter-height
		/// line, the drop label on the three-quarter line, and the drop box fills the lower half.
		/// With a 648 by 432 panel, w is 600 and h is 400, so the box spans y 216 to 416.
		/// </summary>
		protected override void Layout()
		{
			const int x = 24;
			const int y = 16;

			int w = this.Panel.Width - x * 2;
			int h = this.Panel.Height - y * 2;

			this.browseLabel.Left = x + (w - this.browseLabel.Width - 8 - this.browseButton.Width) / 2;
			this.browseLabel.Top = y + h / 4 - this.browseLabel.Height / 2;

			this.browseButton.Left = this.browseLabel.Right + 8;
			this.browseButton.Top = this.browseLabel.Top - (this.browseButton.Height - this.browseLabel.Height) / 2 + 1;

			this.dropLabel.Left = x + (w - this.dropLabel.Width) / 2;
			this.dropLabel.Top = y + h - h / 4 - this.dropLabel.Height / 2;

			this.dropBox.Left = x;
			this.dropBox.Top = y + h - h / 2;
			this.dropBox.Width = w;
			this.dropBox.Height = h / 2;
		}

		/// <summary>
		/// Appending the separator keeps sibling names from matching: "/music" becomes "/music/",
		/// which "/musicals/a" does not start with. The comparison is case-sensitive.
		/// </summary>
		private static bool StartWith(string fullPath, string parentPath)
		{
			string separator = new string(Path.DirectorySeparatorChar, 1);
			if (!parentPath.EndsWith(separator, StringComparison.Ordinal))
			{
				parentPath += separator;
			}
			return fullPath.StartsWith(parentPath, StringComparison.Ordinal);
		}

		private void BrowseButtonClicked()
		{
			Logging.Logger.Info("Open folder browse dialog");

			string path = this.Window.SelectFolder(this.language["SelectFolderDescription"]);
			if (path == null)
			{
				Logging.Logger.Info("No folder selected");
				return;
			}

			Logging.Logger.Info("Folder selected");
			this.Load(path);
		}

		private void DragEntered()
		{
			Logging.Logger.Info("Drag entered");
			// Retints the drop box while a drag is over the window; DragLeft restores the tint set
			// in the constructor.
			this.dropBox.Source = this.dropBoxRenderer.Redye(0x6e6e6eff);
		}

		private void DragLeft()
		{
			Logging.Logger.Info("Drag left");
			this.dropBox.Source = this.dropBoxRenderer.Redye(0xcfcfcfff);
		}

		private void Dropped(string[] paths)
		{
			Logging.Logger.Info("Dropped {} path(s)", paths.Length);

			switch (paths.Length)
			{
			case 1:
				this.Load(paths[0]);
				break;
			// With several paths, the search starts at the first path's folder, or at its parent
			// if it is a file. It climbs until every other path equals it or lies under it. For
			// /m/a/1.mp3 and /m/b/2.mp3 it climbs from /m/a to /m. Climbing past the root gives
			// null or empty, which ends with the error below.
			case > 1:
				string path = paths[0];
				if (!Directory.Exists(path))
				{
					path = Path.GetDirectoryName(path);
				}

				for (int i = 1; !string.IsNullOrEmpty(path) && i < paths.Length; i++)
				{
					string file = paths[i];
					while (!string.IsNullOrEmpty(path) && !Equals(file, path) && !StartWith(file, path))
					{
						path = Path.GetDirectoryName(path);
					}
				}

				if (string.IsNullOrEmpty(path))
				{
					Logging.Logger.Error("Paths have no common parent path");
					this.Window.ShowError(this.language["Error"], this.language["NoCommonFolder"]);
					return;
				}

				Logging.Logger.Error("Open common folder confirmation dialog");
				if (this.Window.ShowConfirmation(this.language["Confirmation"], this.language.Format("ConfirmLoading", path)))
				{
					Logging.Logger.Info("Common folder \"{}\" confirmed", path);
					this.Load(path);
				}
				else
				{
					Logging.Logger.Info("Common folder \"{}\" declined", path);
				}
				break;
			}
		}

		private void Load(string path)
		{
			if (Directory.Exists(path))
			{
				Logging.Logger.Info("Trigger loading music collection from \"{}\"", path);
				new LoadingListener(this.Application, this.Application.ReplaceMusicCollection(path));

				this.Backend.FileSystem.LoadMusicCollection(path);
			}
			else
			{
				Logging.Logger.Error("\"{}\" is not a folder", path);
				this.Window.ShowError(this.language["Error"], this.language.Format("NoFolder", path));
			}
		}

		private sealed class LoadingListener
		{
			private readonly Application application;
			private readonly Model.MusicCollection collection;

			internal LoadingListener(Application application, Model.MusicCollection collection)
			{
				this.application = application;
				this.collection = collection;

				application.Backend.FileSystem.FinishedLoading += this.SafeLoadingDone;
			}

			/// <summary>
			/// Detaches itself so that it handles a single finish event, then hands the check to
			/// the window's Invoke.
			/// </summary>
			private void SafeLoadingDone()
			{
				this.application.Backend.FileSystem.FinishedLoading -= this.SafeLoadingDone;
				this.application.Window.Invoke(this.LoadingDone);
			}

			private void LoadingDone()
			{
				// Reports only when this collection is still the current one, so a newer
				// replacement made during loading suppresses the message.
				if (ReferenceEquals(this.application.MusicCollection, this.collection) && this.collection.IsEmpty)
				{
					Language language = new("Import");
					this.application.Window.ShowInformation(language["Info"], language["NoAudioFiles"]);
				}
			}
		}
	}
}
