/*
 * Edits album name, artists, genres and cover for a group of songs, writing each text edit
 * straight into SongsChangesStorage for every song index. When the panel opens, Load fills each
 * box with the value all songs share, or with the localized "Various" placeholder in colour
 * 0x6e6e6eff when they differ. The focus handlers clear that placeholder while a box is edited and
 * put it back if nothing was typed. A cover can come from a file dialog, from dropped files, or
 * from a dropped URL fetched by a Downloader whose callbacks are handed to Window.Invoke. Cover
 * exposes the chosen CoverData, which is null after removal.
 */
using System;
using System.Collections.Generic;
using Altatia.Backend;
using Altatia.Backend.IO;
using Altatia.Backend.Util;
using Altatia.Frontend.Renderers;
using Altatia.GUI;
using Altatia.GUI.Graphics;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend.Editor.Tabs {
	internal sealed class AlbumTab : AbstractTabComposite {
		/// <summary>
		/// Shown in the cover slot whenever there is no cover bitmap.
		/// </summary>
		private static readonly IRenderer defaultCoverRenderer = new DefaultCoverRenderer(0x6e6e6eff, 0xdfdfdfff);
		/// <summary>
		/// Shown in the cover slot while a drag is over the window, as the drop target.
		/// </summary>
		private static readonly IRedyeableRenderer dropBoxRenderer = new DropBoxRenderer(0xcfcfcfff, 9, 3);

		private readonly Album album;
		private readonly SongsChangesStorage songs;

		private readonly ILabel albumLabel;
		private readonly ITextBox albumText;
		private readonly ILabel artistLabel;
		private readonly ITextBox artistText;
		private readonly ILabel genreLabel;
		private readonly ITextBox genreText;
		private readonly ILabel coverLabel;
		private readonly IImage coverImage;
		private readonly ILoadingRing coverLoader;
		private readonly IButton selectCoverButton;
		private readonly IButton removeCoverButton;

		/// <summary>
		/// Starts as the album's cover, is replaced by LoadCover and becomes null after
		/// RemoveCover; Cover returns it.
		/// </summary>
		private CoverData cover;

		/// <summary>
		/// Set only while a dropped URL is being fetched; the loading ring is shown instead of the
		/// image while it is non-null.
		/// </summary>
		private Downloader downloader;
		/// <summary>
		/// The text box that currently has focus, or null; Update uses it to tell whether the
		/// edited box is the one flagged by hasMultipleValues.
		/// </summary>
		private ITextBox focusedText;
		/// <summary>
		/// Raised while this class sets Text itself, so TextChanged does not push placeholder or
		/// loaded text into every song.
		/// </summary>
		private bool disableUpdates;
		/// <summary>
		/// True while the focused box was showing the placeholder and has not been edited yet.
		/// </summary>
		private bool hasMultipleValues;
		/// <summary>
		/// Cleared when the window closes; the download callbacks read it before and inside
		/// Window.Invoke.
		/// </summary>
		private volatile bool alive;

		internal AlbumTab(Language language, IWindow window, ITabControl parent, Album album, SongsChangesStorage songs) : base(language, window, parent, RemoveColon(language["Album"])) {
			this.album = album;
			this.cover = album.CoverData;
			this.songs = songs;

			this.albumLabel = this.Panel.CreateLabel();
			this.albumLabel.Text = language["Album"];
			this.albumText = this.Panel.CreateTextBox();
			this.albumText.FocusGained += () => this.FocusGained(this.albumText);
			this.albumText.FocusLost += () => this.FocusLost(this.albumText);
			// The Update overload is picked by the setter's signature: album takes a single
			// string, while artists and genres take a list.
			this.albumText.TextChanged += () => this.Update(this.albumText, songs.SetAlbum);

			this.artistLabel = this.Panel.CreateLabel();
			this.artistLabel.Text = language["Artist"];
			this.artistText = this.Panel.CreateTextBox();
			this.artistText.FocusGained += () => this.FocusGained(this.artistText);
			this.artistText.FocusLost += () => this.FocusLost(this.artistText);
			this.artistText.TextChanged += () => this.Update(this.artistText, songs.SetArtists);

			this.genreLabel = this.Panel.CreateLabel();
			this.genreLabel.Text = language["Genre"];
			this.genreText = this.Panel.CreateTextBox();
			this.genreText.FocusGained += () => this.FocusGained(this.genreText);
			this.genreText.FocusLost += () => this.FocusLost(this.genreText);
			this.genreText.TextChanged += () => this.Update(this.genreText, songs.SetGenres);

			this.coverLabel = this.Panel.CreateLabel();
			this.coverLabel.Text = language["Cover"];
			this.coverImage = this.Panel.CreateImage();
			// The cast to object lets ?? choose between a bitmap and a renderer, which have
			// different types.
			this.coverImage.Source = (object) this.cover?.Bitmap ?? defaultCoverRenderer;

			this.coverLoader = this.Panel.CreateLoadingRing();
			this.coverLoader.IsVisible = false;
			this.coverLoader.Color = 0x6e6e6eff;
			this.coverLoader.Thickness = Sizes.LoadingRingThickness;
			this.coverLoader.Duration = Durations.LoadingRingRotation;

			this.selectCoverButton = this.Panel.CreateButton();
			this.selectCoverButton.Text = language["ChangeButton"];
			this.selectCoverButton.Clicked += this.SelectCover;
			this.removeCoverButton = this.Panel.CreateButton();
			this.removeCoverButton.Text = language["RemoveButton"];
			this.removeCoverButton.IsVisible = this.cover?.Bitmap != null;
			this.removeCoverButton.Clicked += this.RemoveCover;

			// Load runs on every Opened, so the boxes are refilled from the storage each time the
			// panel opens.
			this.Panel.Opened += this.Load;
			// Drag and drop handlers are attached on Opened and detached on Hidden, so the window
			// routes drops here only while this panel is shown.
			this.Panel.Opened += this.ActivateDragAndDrop;
			this.Panel.Hidden += this.DeactivateDragAndDrop;

			this.Window.Closed += () => this.alive = false;
			this.Window.Closed += this.DisposeDownloader;
			this.alive = true;
		}

		internal CoverData Cover => this.cover;

		/// <summary>
		/// Stacks rows 8 pixels apart, with all labels in one column as wide as the widest label
		/// and the text boxes stretched to 8 pixels short of the panel edge. For example, with a
		/// widest label of 50 the boxes start at 8 + 50 + 8 = 66.
		/// </summary>
		protected override void Layout() {
			int top = 8;
			int labelWidth = MaxWidth(this.albumLabel, this.artistLabel, this.genreLabel, this.coverLabel);
			int textHeight = MaxHeight(this.albumText, this.artistText, this.genreText);

			this.albumLabel.Left = 8;
			// Centres the label within a row as tall as the tallest box: a box height of 24 and a
			// label height of 16 give an offset of 4.
			this.albumLabel.Top = top + (textHeight - this.albumLabel.Height) / 2;
			this.albumText.Left = 8 + labelWidth + 8;
			this.albumText.Top = top + (textHeight - this.albumText.Height) / 2;
			this.albumText.Width = this.Panel.Width - this.albumText.Left - 8;

			top += textHeight + 8;
			this.artistLabel.Left = 8;
			this.artistLabel.Top = top + (textHeight - this.artistLabel.Height) / 2;
			this.artistText.Left = 8 + labelWidth + 8;
			this.artistText.Top = top + (textHeight - this.artistText.Height) / 2;
			this.artistText.Width = this.Panel.Width - this.artistText.Left - 8;

			top += textHeight + 8;
			this.genreLabel.Left = 8;
			this.genreLabel.Top = top + (textHeight - this.genreLabel.Height) / 2;
			this.genreText.Left = 8 + labelWidth + 8;
			this.genreText.Top = top + (textHeight - this.genreText.Height) / 2;
			this.genreText.Width = this.Panel.Width - this.genreText.Left - 8;

			top += textHeight + 8;
			this.coverLabel.Left = 8;
			this.coverLabel.Top = top + (textHeight - this.coverLabel.Height) / 2;

			const int coverSize = Sizes.CoverSize;
			this.coverImage.Left = 8 + labelWidth + 8;
			this.coverImage.Top = this.genreText.Bottom + 8;
			this.coverImage.Width = coverSize;
			this.coverImage.Height = coverSize;

			this.coverLoader.Left = this.coverImage.Left + 46;
			this.coverLoader.Top = this.coverImage.Top + 46;
			this.coverLoader.Size = Sizes.LoadingRingSize;

			this.selectCoverButton.Left = this.coverImage.Right + 8;
			this.selectCoverButton.Top = this.coverImage.Top;
			// Both buttons share the larger of their own widths, and that width is never below
			// Sizes.CommandButtonWidth.
			this.selectCoverButton.Width = Math.Max(Sizes.CommandButtonWidth, Math.Max(this.selectCoverButton.Width, this.removeCoverButton.Width));

			this.removeCoverButton.Left = this.coverImage.Right + 8;
			this.removeCoverButton.Top = this.selectCoverButton.Bottom + 8;
			this.removeCoverButton.Width = this.selectCoverButton.Width;
		}

		/// <summary>
		/// Concatenates the arrays in order. The first pass sums their lengths, and the second
		/// copies each one at a running offset: lengths 3 and 2 give a 5-element array, with the
		/// second array starting at index 3.
		/// </summary>
		private static T[] Combine<T>(params T[][] arrays) {
			int length = 0;
			foreach (T[] array in arrays) {
				length += array.Length;
			}

			T[] all = new T[length];
			int offset = 0;
			foreach (T[] array in arrays) {
				Array.Copy(array, 0, all, offset, array.Length);
				offset += array.Length;
			}

			return all;
		}

		/// <summary>
		/// Prefixes each pattern with "*", so "x" becomes "*x", and sorts the results with a
		/// culture-invariant, case-insensitive comparison before building the Filter.
		/// </summary>
		private static Filter CreateFilter(string name, params string[] patterns) {
			List<string> list = new List<string>(patterns.Length);
			foreach (string pattern in patterns) {
				list.Add("*" + pattern);
			}
			list.Sort(StringComparer.InvariantCultureIgnoreCase);
			return new Filter(name, list.ToArray());
		}

		/// <summary>
		/// A box in the placeholder colour is showing "Various". It is emptied for typing and
		/// marked in hasMultipleValues so FocusLost can restore it. The update flag keeps the
		/// emptying from writing an empty value to every song.
		/// </summary>
		private void FocusGained(ITextBox text) {
			this.disableUpdates = true;
			try {
				this.focusedText = text;
				if (text.TextColor == 0x6e6e6eff) {
					text.Text = string.Empty;
					text.TextColor = 0x333333ff;
					this.hasMultipleValues = true;
				} else {
					this.hasMultipleValues = false;
				}
			} finally {
				this.disableUpdates = false;
			}
		}

		/// <summary>
		/// Restores "Various" only if this box is still flagged; any TextChanged during the edit
		/// clears the flag through Update, so typed text is kept.
		/// </summary>
		private void FocusLost(ITextBox text) {
			this.disableUpdates = true;
			try {
				if (this.focusedText == text && this.hasMultipleValues) {
					text.Text = this.Language["Various"];
					text.TextColor = 0x6e6e6eff;
				}
				this.focusedText = null;
			} finally {
				this.disableUpdates = false;
			}
		}

		private void Load() {
			this.disableUpdates = true;
			try {
				// A missing album is mapped to the empty string, so songs without an album count
				// as equal to songs with an empty album name.
				String album = this.ExtractCommonValue(index => this.songs.GetAlbum(index) ?? string.Empty);
				if (album == null) {
					this.albumText.Text = this.Language["Various"];
					this.albumText.TextColor = 0x6e6e6eff;
				} else {
					this.albumText.Text = album;
					this.albumText.TextColor = 0x333333ff;
				}

				// Artist lists are joined into one string before comparing, so songs match only
				// when their joined lists are equal.
				String artist = this.ExtractCommonValue(index => AbstractTabComposite.Combine(this.songs.GetArtists(index)));
				if (artist == null) {
					this.artistText.Text = this.Language["Various"];
					this.artistText.TextColor = 0x6e6e6eff;
				} else {
					this.artistText.Text = artist;
					this.artistText.TextColor = 0x333333ff;
				}

				String genre = this.ExtractCommonValue(index => AbstractTabComposite.Combine(this.songs.GetGenres(index)));
				if (genre == null) {
					this.genreText.Text = this.Language["Various"];
					this.genreText.TextColor = 0x6e6e6eff;
				} else {
					this.genreText.Text = genre;
					this.genreText.TextColor = 0x333333ff;
				}
			} finally {
				this.disableUpdates = false;
			}
		}

		private void ActivateDragAndDrop() {
			this.Window.DragEntered += this.DragEntered;
			this.Window.DragLeft += this.DragLeft;
			this.Window.DroppedUrl += this.DroppedUrl;
			this.Window.DroppedFiles += this.DroppedFiles;
		}

		private void DeactivateDragAndDrop() {
			this.Window.DragEntered -= this.DragEntered;
			this.Window.DragLeft -= this.DragLeft;
			this.Window.DroppedUrl -= this.DroppedUrl;
			this.Window.DroppedFiles -= this.DroppedFiles;
		}

		/// <summary>
		/// The drop box replaces the loading ring even while a download is running; DragLeft
		/// restores the view from the downloader state.
		/// </summary>
		private void DragEntered() {
			Logger.Info("Drag entered");
			this.coverImage.Source = dropBoxRenderer;
			this.coverImage.IsVisible = true;
			this.coverLoader.IsVisible = false;
		}

		private void DragLeft() {
			Logger.Info("Drag left");
			this.coverImage.Source = (object) this.cover?.Bitmap ?? defaultCoverRenderer;
			this.coverImage.IsVisible = this.downloader == null;
			this.coverLoader.IsVisible = this.downloader != null;
		}

		/// <summary>
		/// Any earlier download is disposed first, so at most one downloader is referenced by the
		/// tab.
		/// </summary>
		private void DroppedUrl(Uri url) {
			this.DisposeDownloader();

			this.downloader = new Downloader(url);
			this.downloader.Done += this.DownloadDone;
			this.downloader.Failed += this.DownloadFailed;
			this.downloader.Download();

			this.coverImage.IsVisible = false;
			this.coverLoader.IsVisible = true;
		}

		/// <summary>
		/// The first non-null entry that CoverFactory accepts as an image is loaded and the rest
		/// are ignored. If none qualifies, the error names the first entry.
		/// </summary>
		private void DroppedFiles(string[] files) {
			this.DisposeDownloader();

			foreach (String file in files) {
				if (file != null && CoverFactory.IsImageFile(file)) {
					this.LoadCover(file);
					return;
				}
			}
			this.Window.ShowError(this.Language["Error"], this.Language.Format("InvalidCover", files[0]));
		}

		/// <summary>
		/// alive is checked both before and inside the Invoke because the window may close in
		/// between. The null check drops a result that arrives after DisposeDownloader has cleared
		/// the field.
		/// </summary>
		private void DownloadDone(string file) {
			if (this.alive) {
				this.Window.Invoke(() => {
					if (this.alive && this.downloader != null) {
						this.DisposeDownloader();
						this.LoadCover(file);
					}
				});
			}
		}

		private void DownloadFailed(Uri url) {
			if (this.alive) {
				this.Window.Invoke(() => {
					if (this.alive && this.downloader != null) {
						this.DisposeDownloader();
						this.Window.ShowError(this.Language["Error"], this.Language.Format("FailedDownloading", url));
					}
				});
			}
		}

		/// <summary>
		/// Normalizes the text once and writes that same value to every song index. Editing the
		/// focused box clears hasMultipleValues, so FocusLost keeps the new text.
		/// </summary>
		private void Update(ITextBox text, Action<int, String> save) {
			if (!this.disableUpdates) {
				if (this.focusedText == text) {
					this.hasMultipleValues = false;
				}

				String value = Normalize(text.Text);
				for (int i = 0; i < this.songs.Count; i++) {
					save(i, value);
				}
			}
		}

		/// <summary>
		/// Splits the text into a list once and passes that list to the setter for each song index.
		/// </summary>
		private void Update(ITextBox text, Action<int, IList<String>> save) {
			if (!this.disableUpdates) {
				if (this.focusedText == text) {
					this.hasMultipleValues = false;
				}

				IList<String> values = Split(text.Text);
				for (int i = 0; i < this.songs.Count; i++) {
					save(i, values);
				}
			}
		}

		private void SelectCover() {
			this.DisposeDownloader();

			// Filter index 0, the first filter, combines audio and image extensions, so the dialog
			// opens showing both kinds.
			Filter allFilter = CreateFilter(this.Language["AllFiles"], Combine(FileExtensions.AUDIO_EXTENSIONS, FileExtensions.IMAGE_EXTENSIONS));
			Filter audioFilter = CreateFilter(this.Language["AudioFiles"], FileExtensions.AUDIO_EXTENSIONS);
			Filter imageFilter = CreateFilter(this.Language["ImageFiles"], FileExtensions.IMAGE_EXTENSIONS);

			// The dialog starts in the album's common path. A null result means nothing was
			// chosen, and the cover stays as it was.
			String path = this.Window.SelectFile(null, this.album.CommonPath, 0, allFilter, audioFilter, imageFilter);
			if (path != null) {
				this.LoadCover(path);
			}
		}

		/// <summary>
		/// Cancels any pending download, then drops the cover so Cover becomes null and the default
		/// renderer is shown.
		/// </summary>
		private void RemoveCover() {
			Logger.Info("Remove cover \"{}\"", this.cover.Path);

			this.DisposeDownloader();
			this.cover = null;
			this.coverImage.Source = defaultCoverRenderer;
			this.removeCoverButton.IsVisible = false;
		}

		/// <summary>
		/// When CoverFactory returns null, an error is shown and the current cover is left
		/// unchanged.
		/// </summary>
		private void LoadCover(String path) {
			CoverData cover = CoverFactory.Load(path);
			if (cover == null) {
				this.Window.ShowError(this.Language["Error"], this.Language.Format("InvalidCover", path));
			} else {
				Logger.Info("Load cover \"{}\"", cover.Path);

				this.cover = cover;
				this.coverImage.Source = cover.Bitmap;
				this.removeCoverButton.IsVisible = true;
			}
		}

		/// <summary>
		/// Does nothing when no download is pending; otherwise it hides the loading ring and shows
		/// the image again.
		/// </summary>
		private void DisposeDownloader() {
			if (this.downloader != null) {
				this.downloader.Dispose();
				this.downloader = null;
				this.coverImage.IsVisible = true;
				this.coverLoader.IsVisible = false;
			}
		}

		/// <summary>
		/// Returns the mapped value of song 0 if every other song maps to an equal value, otherwise
		/// null, which the callers read as "Various". For example, "A", "A", "B" gives null. The
		/// comparison is object.Equals, so two null results count as equal.
		/// </summary>
		private String ExtractCommonValue(Func<int, String> mapper) {
			String value = mapper(0);
			for (int i = 1; i < this.songs.Count; i++) {
				if (!Equals(mapper(i), value)) {
					return null;
				}
			}

			return value;
		}
	}
}
