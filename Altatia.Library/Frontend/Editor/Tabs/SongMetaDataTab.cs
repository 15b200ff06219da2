/*
 * Edits title, artists, genres, album, disc and track for a single song. The boxes are filled from
 * the song when the tab is built. The caller is expected to call Validate before reading
 * ChangedSongs, which parses the boxes and yields a new SongData only when a value differs from
 * the song. Layout places each field in its own row, except disc and track, which share the last
 * row.
 */
using System;
using System.Collections.Generic;
using Altatia.Backend;
using Altatia.Commons.Collections;
using Altatia.Frontend.Editor.Tabs;
using Altatia.GUI;
using Altatia.Model;

namespace Altatia.Frontend.Editor.Tabs {
	internal sealed class SongMetaDataTab : AbstractTabComposite {
		private readonly Song song;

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

		internal SongMetaDataTab(Language language, IWindow window, ITabControl parent, Song song) : base(language, window, parent, language["Song"]) {
			this.song = song;

			this.titleLabel = this.Panel.CreateLabel();
			this.titleLabel.Text = language["Title"];
			this.titleText = this.Panel.CreateTextBox();
			this.titleText.Text = song.Title;

			this.artistLabel = this.Panel.CreateLabel();
			this.artistLabel.Text = language["Artist"];
			this.artistText = this.Panel.CreateTextBox();
			// Artist and genre lists are joined into one string; ChangedSongs splits them back for
			// comparison.
			this.artistText.Text = Combine(song.Artists);

			this.genreLabel = this.Panel.CreateLabel();
			this.genreLabel.Text = language["Genre"];
			this.genreText = this.Panel.CreateTextBox();
			this.genreText.Text = Combine(song.Genres);

			this.albumLabel = this.Panel.CreateLabel();
			this.albumLabel.Text = language["Album"];
			this.albumText = this.Panel.CreateTextBox();
			this.albumText.Text = song.Album?.Name;

			this.discLabel = this.Panel.CreateLabel();
			this.discLabel.Text = language["Disc"];
			this.discText = this.Panel.CreateTextBox();
			// Convert.ToString turns a missing number into an empty string.
			this.discText.Text = Convert.ToString(song.Disc?.Number);

			this.trackLabel = this.Panel.CreateLabel();
			this.trackLabel.Text = language["Track"];
			this.trackText = this.Panel.CreateTextBox();
			this.trackText.Text = Convert.ToString(song.Track);
		}

		/// <summary>
		/// Yields at most one SongData, holding the song's path, size, timestamp, duration, codec
		/// and bitrate alongside the edited values. Because this is an iterator, the boxes are read
		/// when the result is enumerated, not when the property is accessed. No element is yielded
		/// when every parsed value equals the song's.
		/// </summary>
		internal IEnumerable<SongData> ChangedSongs {
			get {
				String title = Normalize(this.titleText.Text);

				IList<String> artists = Split(this.artistText.Text);
				IList<String> genres = Split(this.genreText.Text);
				String album = Normalize(this.albumText.Text);
				int? disc = ParseNumber(this.discText.Text);
				int? track = ParseNumber(this.trackText.Text);

				if (title != this.song.Title || !Enumerables.Equals(artists, this.song.Artists) || !Enumerables.Equals(genres, this.song.Genres) ||
					album != this.song.Album?.Name || disc != this.song.Disc?.Number || track != this.song.Track) {
					yield return new SongData(this.song.Path, this.song.Size, this.song.Timestamp, this.song.Duration, this.song.Codec, this.song.Bitrate,
						title, artists, genres, album, disc, track);
				}
			}
		}

		/// <summary>
		/// Disc is checked before track, so only the first failure is reported. On failure the
		/// parent switches to this tab, the error is shown and the bad box gets focus, then false
		/// is returned.
		/// </summary>
		internal bool Validate() {
			if (!ValidateNumber(this.discText.Text, 1)) {
				this.Parent.CurrentTab = this.Panel;
				this.Window.ShowError(this.Language["Error"], this.Language["InvalidDisc"]);
				this.discText.Focus(true);
				return false;
			}
			if (!ValidateNumber(this.trackText.Text, 1)) {
				this.Parent.CurrentTab = this.Panel;
				this.Window.ShowError(this.Language["Error"], this.Language["InvalidTrack"]);
				this.trackText.Focus(true);
				return false;
			}

			return true;
		}

		protected override void Layout() {
			int top = 8;
			int labelWidth = MaxWidth(this.titleLabel, this.artistLabel, this.genreLabel, this.albumLabel);
			int textHeight = MaxHeight(this.titleText, this.artistText, this.genreText, this.albumText, this.discText, this.trackText);

			this.titleLabel.Left = 8;
			this.titleLabel.Top = top + (textHeight - this.titleLabel.Height) / 2;
			this.titleText.Left = 8 + labelWidth + 8;
			this.titleText.Top = top + (textHeight - this.titleText.Height) / 2;
			this.titleText.Width = this.Panel.Width - this.titleText.Left - 8;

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
			this.albumLabel.Left = 8;
			this.albumLabel.Top = top + (textHeight - this.albumLabel.Height) / 2;
			this.albumText.Left = 8 + labelWidth + 8;
			this.albumText.Top = top + (textHeight - this.albumText.Height) / 2;
			this.albumText.Width = this.Panel.Width - this.albumText.Left - 8;

			top += textHeight + 8;
			// Each number box gets a third of the album box width, less half the two labels'
			// combined width. An album box of 300 with labels of 40 and 50 gives 100 − 45 = 55.
			// Disc sits at the album box's left edge and track is aligned to its right edge.
			int numberWidth = this.albumText.Width / 3 - (this.trackLabel.Width + this.discLabel.Width) / 2;
			this.discLabel.Left = this.albumText.Left;
			this.discLabel.Top = top + (textHeight - this.discLabel.Height) / 2;
			this.discText.Left = this.discLabel.Right + 8;
			this.discText.Top = top + (textHeight - this.discText.Height) / 2;
			this.discText.Width = numberWidth;
			this.trackLabel.Left = this.albumText.Right - numberWidth - 8 - this.trackLabel.Width;
			this.trackLabel.Top = top + (textHeight - this.trackLabel.Height) / 2;
			this.trackText.Left = this.albumText.Right - numberWidth;
			this.trackText.Top = top + (textHeight - this.discText.Height) / 2;
			this.trackText.Width = numberWidth;
		}
	}
}
