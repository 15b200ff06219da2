/*
 * Shows a song table on the left and six edit boxes on the right for the rows selected in it. When
 * the selection changes, each box is filled with the value the selected rows share, or with a grey
 * localized "Various" placeholder if they differ. Typing in a box writes the parsed value to every
 * selected row through the storage setters and then refreshes the table. The disableUpdates flag
 * stops text set by code from being saved as a user edit. The focus handlers hide the placeholder
 * while a box is being edited and put it back if nothing was typed.
 */
namespace Altatia.Frontend.Editor.Tabs {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Altatia.Backend;
	using Altatia.Frontend.Composites;
	using Altatia.Frontend.Util;
	using Altatia.GUI;
	using Altatia.Logging;

	/// <summary>
	/// A tab composite for a song list.
	/// </summary>
	internal sealed class SongsMetaDataTab : AbstractTabComposite {
		/// <summary>
		/// Creates a tab composite.
		/// </summary>
		/// <param name="language">A language library.</param>
		/// <param name="window">A root window.</param>
		/// <param name="parent">A parent tab composite.</param>
		/// <param name="songs">A song list.</param>
		/// <param name="backend">A backend service.</param>
		internal SongsMetaDataTab(Language language, IWindow window, ITabControl parent, SongsChangesStorage songs, BackendService backend)
		: base(language, window, parent, language["Songs"]) {
			this.songs = songs;
			this.backend = backend;
			// The selection panel holds the table and the edit panel holds the labels and text
			// boxes. Both are children of the tab panel and are placed by Layout.
			this.selectionPanel = this.Panel.CreatePanel();
			this.editPanel = this.Panel.CreatePanel();

			// TABLE
			var title = new TableColumn(GetTitle("Title"), 3, songs.GetTitle, songs.ChangedTitle);
			var artist = new TableColumn(GetTitle("Artist"), 3, index => Formatter.Combine(songs.GetArtists(index)), songs.ChangedArtists);
			var genre = new TableColumn(GetTitle("Genre"), 3, index => Formatter.Combine(songs.GetGenres(index)), songs.ChangedGenres);
			var album = new TableColumn(GetTitle("Album"), 3, index => songs.GetAlbum(index) ?? string.Empty, songs.ChangedAlbum);
			var disc = new TableColumn(GetTitle("Disc"), 1, index => songs.GetDisc(index)?.ToString() ?? string.Empty, songs.ChangedDisc);
			var track = new TableColumn(GetTitle("Track"), 1, index => songs.GetTrack(index)?.ToString() ?? string.Empty, songs.ChangedTrack);
			var columns = new TableColumn[] {title, artist, genre, album, disc, track};
			// The row count is taken from the storage once, here, and FillContextMenu is called
			// back to fill the table's context menu.
			this.table = new Table(selectionPanel, columns, songs.Count, this.FillContextMenu);
			// A one-element int array holds 0, so the tab starts with the first row selected.
			this.table.Selection = new int[1];
			this.table.SelectionChanged += this.SelectionChanged;

			// TITLE
			this.titleLabel = this.editPanel.CreateLabel();
			this.titleLabel.Text = language["Title"];
			this.titleText = this.editPanel.CreateTextBox();
			// Every box is wired the same way. The Update overload is picked by the signature of
			// the storage setter passed in: text, a string list, or a nullable number.
			this.titleText.FocusGained += () => this.FocusGained(this.titleText);
			this.titleText.FocusLost += () => this.FocusLost(this.titleText);
			this.titleText.TextChanged += () => this.Update(this.titleText, songs.SetTitle);

			// ARTIST
			this.artistLabel = this.editPanel.CreateLabel();
			this.artistLabel.Text = language["Artist"];
			this.artistText = this.editPanel.CreateTextBox();
			this.artistText.FocusGained += () => this.FocusGained(this.artistText);
			this.artistText.FocusLost += () => this.FocusLost(this.artistText);
			// Artists, and genres below, go through the list overload, so the typed text is split
			// before it is saved.
			this.artistText.TextChanged += () => this.Update(this.artistText, songs.SetArtists);

			// GENRE
			this.genreLabel = this.editPanel.CreateLabel();
			this.genreLabel.Text = language["Genre"];
			this.genreText = this.editPanel.CreateTextBox();
			this.genreText.FocusGained += () => this.FocusGained(this.genreText);
			this.genreText.FocusLost += () => this.FocusLost(this.genreText);
			this.genreText.TextChanged += () => this.Update(this.genreText, songs.SetGenres);

			// ALBUM
			this.albumLabel = this.editPanel.CreateLabel();
			this.albumLabel.Text = language["Album"];
			this.albumText = this.editPanel.CreateTextBox();
			this.albumText.FocusGained += () => this.FocusGained(this.albumText);
			this.albumText.FocusLost += () => this.FocusLost(this.albumText);
			this.albumText.TextChanged += () => this.Update(this.albumText, songs.SetAlbum);

			// DISC
			this.discLabel = this.editPanel.CreateLabel();
			this.discLabel.Text = language["Disc"];
			this.discText = this.editPanel.CreateTextBox();
			this.discText.FocusGained += () => this.FocusGained(this.discText);
			this.discText.FocusLost += () => this.FocusLost(this.discText);
			// Disc, and track below, go through the nullable-number overload, so the typed text is
			// parsed as a number.
			this.discText.TextChanged += () => this.Update(this.discText, songs.SetDisc);

			// TRACK
			this.trackLabel = this.editPanel.CreateLabel();
			this.trackLabel.Text = language["Track"];
			this.trackText = this.editPanel.CreateTextBox();
			this.trackText.FocusGained += () => this.FocusGained(this.trackText);
			this.trackText.FocusLost += () => this.FocusLost(this.trackText);
			this.trackText.TextChanged += () => this.Update(this.trackText, songs.SetTrack);

			// INIT
			this.Panel.Opened += this.Load;
		}

		/// <summary>
		/// Updates the layout of the tab contents.
		/// </summary>
		protected override void Layout() {
			// SELECTION PANEL
			this.selectionPanel.Left = 0;
			this.selectionPanel.Top = 0;
			// Integer math multiplies before dividing. A tab 800 wide gives 800 * 3 / 4 - 8 = 592
			// for the selection panel.
			this.selectionPanel.Width = this.Panel.Width * 3 / 4 - 8;
			this.selectionPanel.Height = this.Panel.Height;
			this.table.Layout(0, 8, this.selectionPanel.Width, this.selectionPanel.Height - 8);

			// EDIT PANEL
			this.editPanel.Left = this.selectionPanel.Right + 8;
			this.editPanel.Top = 0;
			this.editPanel.Width = this.Panel.Width - this.editPanel.Left;
			this.editPanel.Height = this.Panel.Height;
			this.titleLabel.Left = 8;
			this.titleLabel.Top = 8;
			this.titleText.Left = 8;
			this.titleText.Top = this.titleLabel.Bottom + 4;
			// The full-width boxes leave an 8 margin on each side. Each label sits 8 below the
			// previous box and each box 4 below its label, so these lines must keep this order,
			// because each Top reads a Bottom set just before it.
			this.titleText.Width = this.editPanel.Width - 2 * 8;
			this.artistLabel.Left = 8;
			this.artistLabel.Top = this.titleText.Bottom + 8;
			this.artistText.Left = 8;
			this.artistText.Top = this.artistLabel.Bottom + 4;
			this.artistText.Width = this.editPanel.Width - 2 * 8;
			this.genreLabel.Left = 8;
			this.genreLabel.Top = this.artistText.Bottom + 8;
			this.genreText.Left = 8;
			this.genreText.Top = this.genreLabel.Bottom + 4;
			this.genreText.Width = this.editPanel.Width - 2 * 8;
			this.albumLabel.Left = 8;
			this.albumLabel.Top = this.genreText.Bottom + 8;
			this.albumText.Left = 8;
			this.albumText.Top = this.albumLabel.Bottom + 4;
			this.albumText.Width = this.editPanel.Width - 2 * 8;
			this.discLabel.Left = 8;
			this.discLabel.Top = this.albumText.Bottom + 8;
			this.discText.Left = this.discLabel.Left;
			this.discText.Top = this.discLabel.Bottom + 4;
			this.discText.Width = this.albumText.Width / 3;
			// Disc and track share one row, each a third of the album box width. Disc is
			// left-aligned and track right-aligned 8 from the edge. With an edit panel 200 wide,
			// the album box is 184, a third is 61, and track starts at 200 - 61 - 8 = 131 and ends
			// at 192.
			this.trackLabel.Left = this.editPanel.Width - this.albumText.Width / 3 - 8;
			this.trackLabel.Top = this.albumText.Bottom + 8;
			this.trackText.Left = this.trackLabel.Left;
			this.trackText.Top = this.trackLabel.Bottom + 4;
			this.trackText.Width = this.albumText.Width / 3;
		}

		/// <summary>
		/// Updates the selection.
		/// </summary>
		/// <param name="indices">Indices of selected songs.</param>
		private void SelectionChanged(params int[] indices) {
			// While the fields are filled by code, Update ignores any TextChanged raised, so the
			// shown values are not written back to the songs. The finally block clears the flag
			// even if filling throws.
			this.disableUpdates = true;
			try {
				// Kept so Update knows which rows to write to.
				this.selectedRows = indices;
				if (indices.Length != 0) {
					// edit
					this.titleText.IsWritable = true;
					this.artistText.IsWritable = true;
					this.genreText.IsWritable = true;
					this.albumText.IsWritable = true;
					this.discText.IsWritable = true;
					this.trackText.IsWritable = true;

					// values
					string titleValue = this.ExtractCommonValue(indices, this.songs.GetTitle);
					if (titleValue != null) {
						this.titleText.Text = titleValue;
						this.titleText.TextColor = 0x333333FFu;
					}
					else {
						this.titleText.Text = this.Language["Various"];
						this.titleText.TextColor = 0x6E6E6EFFu;
					}
					// Artist and genre lists are joined to one string before comparing, so two
					// rows match only when their joined text is equal.
					string artistValue = this.ExtractCommonValue(indices, index => Combine(this.songs.GetArtists(index)));
					if (artistValue != null) {
						this.artistText.Text = artistValue;
						this.artistText.TextColor = 0x333333FFu;
					}
					else {
						this.artistText.Text = this.Language["Various"];
						this.artistText.TextColor = 0x6E6E6EFFu;
					}
					string genreValue = this.ExtractCommonValue(indices, index => Combine(this.songs.GetGenres(index)));
					if (genreValue != null) {
						this.genreText.Text = genreValue;
						this.genreText.TextColor = 0x333333FFu;
					}
					else {
						this.genreText.Text = this.Language["Various"];
						this.genreText.TextColor = 0x6E6E6EFFu;
					}
					// A missing album maps to an empty string, so rows without an album count as
					// equal and a null result only means values differ. Disc and track do the
					// same.
					string albumValue = this.ExtractCommonValue(indices, index => this.songs.GetAlbum(index) ?? string.Empty);
					if (albumValue != null) {
						this.albumText.Text = albumValue;
						this.albumText.TextColor = 0x333333FFu;
					}
					else {
						this.albumText.Text = this.Language["Various"];
						this.albumText.TextColor = 0x6E6E6EFFu;
					}
					string discValue = this.ExtractCommonValue(indices, index => this.songs.GetDisc(index)?.ToString() ?? string.Empty);
					if (discValue != null) {
						this.discText.Text = discValue;
						this.discText.TextColor = 0x333333FFu;
					}
					else {
						this.discText.Text = this.Language["Various"];
						this.discText.TextColor = 0x6E6E6EFFu;
					}
					string trackValue = this.ExtractCommonValue(indices, index => this.songs.GetTrack(index)?.ToString() ?? string.Empty);
					if (trackValue != null) {
						this.trackText.Text = trackValue;
						this.trackText.TextColor = 0x333333FFu;
					}
					else {
						this.trackText.Text = this.Language["Various"];
						this.trackText.TextColor = 0x6E6E6EFFu;
					}
				}
				else {
					// edit
					this.titleText.IsWritable = false;
					this.artistText.IsWritable = false;
					this.genreText.IsWritable = false;
					this.albumText.IsWritable = false;
					this.discText.IsWritable = false;
					this.trackText.IsWritable = false;

					// values
					this.titleText.Text = string.Empty;
					this.titleText.TextColor = 0x333333FFu;
					this.artistText.Text = string.Empty;
					this.artistText.TextColor = 0x333333FFu;
					this.genreText.Text = string.Empty;
					this.genreText.TextColor = 0x333333FFu;
					this.albumText.Text = string.Empty;
					this.albumText.TextColor = 0x333333FFu;
					this.discText.Text = string.Empty;
					this.discText.TextColor = 0x333333FFu;
					this.trackText.Text = string.Empty;
					this.trackText.TextColor = 0x333333FFu;
				}
			}
			finally {
				this.disableUpdates = false;
			}
		}

		/// <summary>
		/// Event handling for text box gained focus.
		/// </summary>
		/// <param name="text">A text box.</param>
		private void FocusGained(ITextBox text) {
			// If the box shows the grey placeholder, it is emptied so the user types into a blank
			// box. hasMultipleValues records that this happened. The flag is set first so the
			// emptied text is not saved to every selected row.
			this.disableUpdates = true;
			try {
				this.focusedText = text;
				if (text.TextColor == 0x6E6E6EFFu) {
					text.Text = string.Empty;
					text.TextColor = 0x333333FFu;
					this.hasMultipleValues = true;
				}
				else {
					this.hasMultipleValues = false;
				}
			}
			finally {
				this.disableUpdates = false;
			}
		}

		/// <summary>
		/// Event handling for text box lost focus.
		/// </summary>
		/// <param name="text">A text box.</param>
		private void FocusLost(ITextBox text) {
			this.disableUpdates = true;
			try {
				// The placeholder comes back only if this is the box that got focus and nothing
				// was typed. Update clears hasMultipleValues on the first edit. For example, two
				// songs with different titles show "Various" again after the title box is focused
				// and left unchanged.
				if (this.focusedText == text && this.hasMultipleValues) {
					text.Text = this.Language["Various"];
					text.TextColor = 0x6E6E6EFFu;
				}
				this.focusedText = null;
			}
			finally {
				this.disableUpdates = false;
			}
		}

		/// <summary>
		/// Loads the tab.
		/// </summary>
		private void Load() {
			// The table is refreshed before the edit fields are refilled from the current
			// selection, so both show the storage state, for example after an undo.
			this.table.Refresh();
			this.SelectionChanged(this.table.Selection);
		}

		/// <summary>
		/// Updates a text value for the selected songs.
		/// </summary>
		/// <param name="text">A text box.</param>
		/// <param name="save">A value update delegate.</param>
		private void Update(ITextBox text, Action<int, string> save) {
			// An edit in the focused box clears hasMultipleValues, so FocusLost keeps the typed
			// value instead of restoring the placeholder. The same Normalize result is saved to
			// each selected row.
			if (!this.disableUpdates) {
				if (this.focusedText == text) {
					this.hasMultipleValues = false;
				}
				string value = Normalize(text.Text);
				foreach (int index in this.selectedRows) {
					save(index, value);
				}
				this.table.Refresh();
			}
		}

		/// <summary>
		/// Updates a text value for the selected songs.
		/// </summary>
		/// <param name="text">A text box.</param>
		/// <param name="save">A value update delegate.</param>
		private void Update(ITextBox text, Action<int, IList<string>> save) {
			if (!this.disableUpdates) {
				if (this.focusedText == text) {
					this.hasMultipleValues = false;
				}
				// The text is split once and the result is saved to each selected row before the
				// table is refreshed.
				IList<string> value = Split(text.Text);
				foreach (int index in this.selectedRows) {
					save(index, value);
				}
				this.table.Refresh();
			}
		}

		/// <summary>
		/// Updates a text value for the selected songs.
		/// </summary>
		/// <param name="text">A text box.</param>
		/// <param name="save">A value update delegate.</param>
		private void Update(ITextBox text, Action<int, int?> save) {
			if (!this.disableUpdates) {
				if (this.focusedText == text) {
					this.hasMultipleValues = false;
				}
				// The ParseNumber result, which may be null, is saved to each selected row.
				int? value = ParseNumber(text.Text);
				foreach (int index in this.selectedRows) {
					save(index, value);
				}
				this.table.Refresh();
			}
		}

		/// <summary>
		/// Extends a context menu with tab actions.
		/// </summary>
		/// <param name="menu">A context menu.</param>
		private void FillContextMenu(IContextMenu menu) {
			// With no selection the menu offers only an undo of all rows. Otherwise it offers play
			// and an undo of the selected rows. The menu is opened only after its items are added.
			if (this.table.Selection.Length == 0) {
				menu.AddItem(this.Language["Undo"], this.UndoAll);
			}
			else {
				menu.AddItem(this.Language["Play"], this.PlaySelection);
				menu.AddItem(this.Language["Undo"], this.UndoSelection);
			}
			menu.Open();
		}

		/// <summary>
		/// Sends a request to replace the song queue and start the playback with the selected songs.
		/// </summary>
		private void PlaySelection() {
			// Paths are collected in selection order. The log names the first selected song, and
			// the whole list goes to the backend play queue.
			List<string> paths = new List<string>();
			int[] selection = this.table.Selection;
			foreach (int index in selection) {
				paths.Add(this.songs.GetPath(index));
			}
			if (paths.Count == 1) {
				Logger.Info("Start song \"{}\"", this.songs.GetTitle(selection[0]));
			}
			else {
				Logger.Info("Start song \"{}\" within a queue of {} song(s)", this.songs.GetTitle(selection[0]), paths.Count);
			}
			this.backend.PlayQueue.Play(paths);
		}

		/// <summary>
		/// Undos all changes.
		/// </summary>
		private void UndoAll() {
			// Only rows that report changes are undone and counted. Load then refreshes the table
			// and the edit fields.
			int count = 0;
			for (int index = 0; index < this.songs.Count; index++) {
				if (this.songs.IsChanged(index)) {
					this.songs.Undo(index);
					count++;
				}
			}
			Logger.Info("Undid changes of {} song(s)", count);
			this.Load();
		}

		/// <summary>
		/// Undos the changes to the selected songs.
		/// </summary>
		private void UndoSelection() {
			// Same as UndoAll but limited to the table's current selection.
			int count = 0;
			foreach (int index in this.table.Selection) {
				if (this.songs.IsChanged(index)) {
					this.songs.Undo(index);
					count++;
				}
			}
			Logger.Info("Undid changes of {} song(s)", count);
			this.Load();
		}

		/// <summary>
		/// Extracts a plain name from a text ending with a collon.
		/// </summary>
		/// <param name="key">An internalization key.</param>
		/// <returns>A plain name.</returns>
		private string GetTitle(string key) {
			// Column headers reuse the edit-field label strings after RemoveColon is applied.
			return RemoveColon(this.Language[key]);
		}

		/// <summary>
		/// Extracts a common value.
		/// </summary>
		/// <param name="indices">Indices of selected songs.</param>
		/// <param name="mapper">A value mapper.</param>
		/// <returns>A common value or <c>null</c> otherwise.</returns>
		private string ExtractCommonValue(int[] indices, Func<int, string> mapper) {
			// For several rows, each mapped value is compared with the first using object.Equals,
			// which also accepts nulls, and the first mismatch returns null. For example,
			// "A","A","B" gives null and "A","A" gives "A". A single row returns its mapped value
			// unchanged.
			if (indices.Length == 0) {
				return null;
			}
			else if (indices.Length == 1) {
				return mapper(indices[0]);
			}
			else {
				string value = mapper(indices[0]);
				for (int i = 1; i < indices.Length; i++) {
					if (!object.Equals(mapper(indices[i]), value)) {
						return null;
					}
				}
				return value;
			}
		}

		private readonly SongsChangesStorage songs;
		private readonly BackendService backend;
		private readonly IPanel selectionPanel;
		private readonly IPanel editPanel;
		private readonly Table table;

		private readonly ILabel titleLabel;
		private readonly ITextBox titleText;
		private readonly ILabel artistLabel;
		private readonly ITextBox artistText;
		private readonly ILabel genreLabel;
		private readonly ITextBox genreText;
		private readonly ILabel albumLabel;
		private readonly ITextBox albumText;
		private readonly ILabel discLabel;
		private readonly ITextBox discText;
		private readonly ILabel trackLabel;
		private readonly ITextBox trackText;
		/// <summary>
		/// The last selection passed to SelectionChanged; Update writes to these rows.
		/// </summary>
		private int[] selectedRows;
		/// <summary>
		/// The text box that currently has focus, or null after FocusLost.
		/// </summary>
		private ITextBox focusedText;

		/// <summary>
		/// Set while code changes box text, so Update skips saving.
		/// </summary>
		private bool disableUpdates;
		/// <summary>
		/// True while the focused box started with the placeholder and has not yet been edited.
		/// </summary>
		private bool hasMultipleValues;
	}
}
