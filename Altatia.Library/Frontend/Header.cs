/*
 * Builds the player's top bar: play controls, a volume control, an info panel for the current song
 * with a progress bar you can click to seek, shuffle and repeat toggles, and a delayed search box
 * that opens or refreshes a search result overlay. Clicks, media keys and slider moves go to
 * Backend.PlayQueue and Settings. Play queue events come back through SafeInvoke into the Update
 * overloads, which change the shown song, the paused state and the position. The handlers share
 * the fields currentSong, paused and seekingPosition. LayoutInfoPanel places widgets according to
 * which ones are visible, so the Update methods set visibility before they call it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Altatia.Frontend.Composites;
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Util;
using Altatia.Frontend.Views;
using Altatia.GUI;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend
{
    /// <summary>
    /// Header view whose panel is created from the application window; the constructor wires every
    /// control and play queue event, so no setup call is needed after construction.
    /// </summary>
    sealed class Header : AbstractView<IPanel>
    {
        private readonly Language language;

        private readonly ImageButton backwardsButton;
        private readonly ImageButton playButton;
        private readonly ImageButton forwardsButton;
        private readonly ISlider volumeMainSlider;
        private readonly ImageToggle volumeToggle;

        private readonly IPopup volumePopup;
        private readonly ISlider volumePopupSlider;

        private readonly IPanel infoPanel;
        private readonly IImage coverImage;
        private readonly ILabel titleLabel;
        private readonly ILabel artistLabel;
        private readonly IProgressBar playingProgress;
        private readonly ILabel durationLabel;

        private readonly ImageToggle shuffleToggle;
        private readonly ImageToggle repeatToggle;

        private readonly ISearchBox searchBox;

        /// <summary>
        /// Song shown in the info panel, or null when idle; Update(Song) compares it by reference
        /// to decide whether progress and the seek tooltip must be reset.
        /// </summary>
        private Song currentSong;
        /// <summary>
        /// Local copy of the pause state; TogglePlayButton flips it at once, the Paused event keeps
        /// it in step, and Layout uses it to shift the play button.
        /// </summary>
        private bool paused;
        /// <summary>
        /// Set when the volume popup closes, so the next toggle event only clears it and keeps the
        /// toggle off; any mouse move over the panel clears it first.
        /// </summary>
        private bool volumeToggleDisabled;
        /// <summary>
        /// Track time under the mouse while it hovers the progress bar, or null elsewhere; Seek
        /// does nothing while it is null.
        /// </summary>
        private TimeSpan? seekingPosition;
        /// <summary>
        /// Cancels the delayed search that is still waiting; null when none is pending.
        /// </summary>
        private CancellationTokenSource searchTokenSource;

        internal Header(Application application) : base(application, application.Window.CreatePanel())
        {
            language = new Language("Player");

            // Media keys reuse the button handlers; Stop has a key but no button.
            Window.RegisterMediaAction(MediaKey.PlayPause, TogglePlayButton);
            Window.RegisterMediaAction(MediaKey.Stop, StopButton);
            Window.RegisterMediaAction(MediaKey.Previous, BackwardsButton);
            Window.RegisterMediaAction(MediaKey.Next, ForwardsButton);

            Panel.BackgroundColor = Colors.GrayNormal;
            Panel.MouseMoved += (x, y) => { volumeToggleDisabled = false; };
            // The &= can only hide the popup, on Enter, and never shows it.
            Panel.KeyPressed += key => { volumePopup.IsVisible &= key != Key.Enter; };

            backwardsButton = new ImageButton(Panel, new BackwardButtonRenderer(Colors.GrayDark), false);
            backwardsButton.Clicked += BackwardsButton;

            playButton = new ImageButton(Panel, new PlayButtonRenderer(Colors.GrayDark), false);
            playButton.Clicked += TogglePlayButton;

            forwardsButton = new ImageButton(Panel, new ForwardButtonRenderer(Colors.GrayDark), false);
            forwardsButton.Clicked += ForwardsButton;

            volumeMainSlider = Panel.CreateSlider();
            volumeMainSlider.ForegroundColor = Colors.GrayDark;
            volumeMainSlider.HighlightColor = Colors.ColorfulBackground;
            volumeMainSlider.BackgroundColor = Colors.GrayLight;
            volumeMainSlider.Minimum = 0;
            volumeMainSlider.Maximum = 100;
            // Settings.Volume is a 0 to 1 fraction while the sliders run 0 to 100, so 0.35 becomes
            // 35.
            volumeMainSlider.Value = Convert.ToInt32(Settings.Volume * 100);
            volumeMainSlider.ValueChanged += ApplyVolume;

            volumePopup = Window.CreatePopup();
            volumePopup.BackgroundColor = Panel.BackgroundColor;

            volumePopupSlider = volumePopup.CreateSlider();
            volumePopupSlider.ForegroundColor = Colors.GrayDark;
            volumePopupSlider.HighlightColor = Colors.ColorfulBackground;
            volumePopupSlider.BackgroundColor = Colors.GrayLight;
            volumePopupSlider.Minimum = 0;
            volumePopupSlider.Maximum = 100;
            volumePopupSlider.Value = Convert.ToInt32(Settings.Volume * 100);
            // Both sliders share ApplyVolume, which copies the value to the other slider.
            volumePopupSlider.ValueChanged += ApplyVolume;

            // Closing the popup by any means turns the toggle off and arms volumeToggleDisabled.
            volumePopup.Closed += ResetVolumeButton;

            volumeToggle = new ImageToggle(Panel, new SvgParser("Volume"), false);
            volumeToggle.SetToolTip(language["Volume"]);
            volumeToggle.Toggled += ToggleVolumeButton;

            infoPanel = Panel.CreatePanel();
            infoPanel.BackgroundColor = Colors.GrayLight;
            infoPanel.Height = Sizes.HeaderHeight;
            // The info panel itself takes the seek input; the mouse position is tested against the
            // progress bar bounds in UpdateSeekingPosition.
            infoPanel.LeftClicked += Seek;
            infoPanel.MouseMoved += UpdateSeekingPosition;
            infoPanel.MouseLeft += ResetSeekingPosition;

            coverImage = infoPanel.CreateImage();
            // The cover, artist, progress and duration widgets stay hidden until a song is shown;
            // playingProgress.IsVisible is later used as the "song shown" flag.
            coverImage.IsVisible = false;

            titleLabel = infoPanel.CreateLabel();
            titleLabel.Text = "Altatia";
            titleLabel.Color = Colors.GrayDark;

            artistLabel = infoPanel.CreateLabel();
            artistLabel.Color = Colors.GrayDark;
            artistLabel.IsVisible = false;

            playingProgress = infoPanel.CreateProgressBar();
            playingProgress.Color = Colors.Text;
            playingProgress.IsVisible = false;

            durationLabel = infoPanel.CreateLabel();
            durationLabel.IsVisible = false;

            shuffleToggle = new ImageToggle(Panel, new SvgParser("Shuffle"), false);
            shuffleToggle.SetToolTip(language["Shuffle"]);
            shuffleToggle.Toggled += ToggleShuffle;

            repeatToggle = new ImageToggle(Panel, new SvgParser("Repeat"), false);
            repeatToggle.SetToolTip(language["Repeat"]);
            repeatToggle.Toggled += ToggleRepeat;

            searchBox = Panel.CreateSearchBox();
            searchBox.IconSource = new SvgParser("Search").Create(Colors.Text);
            searchBox.TextChanged += TriggerSearch;
            searchBox.TextChanged += UpdateSearchIcon;
            searchBox.IconClicked += ResetSearch;
            // Enter clears the text and closes a search overlay, the same as clicking the icon.
            searchBox.KeyPressed += key => { if (key == Key.Enter) ResetSearch(); };

            paused = false;
            volumeToggleDisabled = false;

            Settings.Changed += UpdateTexts;

            // Subscribes only if a collection already exists; each further call adds one more
            // handler.
            RegisterMusicCollection();

            // Every play queue event is wrapped in SafeInvoke before it touches controls.
            Backend.PlayQueue.SongChanged += (previous, current, next) => SafeInvoke(() => Update(previous, current, next));
            Backend.PlayQueue.Paused += paused => SafeInvoke(() => Update(paused));
            Backend.PlayQueue.PositionChanged += position => SafeInvoke(() => Update(position));
            Backend.PlayQueue.FailedSongs += files => SafeInvoke(() => Failed(files));
        }

        internal void RegisterMusicCollection()
        {
            if (MusicCollection != null)
            {
                // Re-runs Update with the same song so title, artists and cover pick up updated
                // collection data; with no current song this only keeps the idle state.
                MusicCollection.Updated += (albums, songs) => Update(currentSong);
            }
        }

        protected override void Layout()
        {
            // Centres the 64 px spaced buttons vertically: back at x 24, play at 88, forward at
            // 152.
            int buttonTop = (Panel.Height - Sizes.HeaderButtonSize) / 2;
            // While playing, the play button is shifted 4 px right.
            int playButtonOffset = paused ? 0 : 4;

            backwardsButton.Layout(24, buttonTop, Sizes.HeaderButtonSize);
            playButton.Layout(24 + 64 + playButtonOffset, buttonTop, Sizes.HeaderButtonSize);
            forwardsButton.Layout(24 + 128, buttonTop, Sizes.HeaderButtonSize);

            // The info panel grows by a third of the width beyond the minimum window width; 300
            // extra pixels add 100, and the panel stays centred.
            infoPanel.Width = Sizes.HeaderInfoWidth + (Panel.Width - Sizes.WindowMinimumWidth) / 3;
            infoPanel.Left = (Panel.Width - infoPanel.Width) / 2;
            infoPanel.Top = 0;

            LayoutInfoPanel();

            // With at least 192 px free between the forward button and the info panel, the inline
            // slider is shown, widened by 1/32 of the extra width and centred in that gap;
            // otherwise a 24 px toggle sits just left of the panel's bottom corner.
            if (infoPanel.Left - forwardsButton.Right >= 192)
            {
                volumeMainSlider.IsVisible = true;
                volumeToggle.IsVisible = false;
                volumeMainSlider.Top = (Panel.Height - volumeMainSlider.Height) / 2;
                volumeMainSlider.Width = Sizes.VolumeSliderSize + (Panel.Width - Sizes.WindowMinimumWidth) / 32;
                volumeMainSlider.Left = forwardsButton.Right + (infoPanel.Left - forwardsButton.Right - volumeMainSlider.Width) / 2;
            }
            else
            {
                volumeMainSlider.IsVisible = false;
                volumeToggle.IsVisible = true;
                volumeToggle.Layout(infoPanel.Left - 8 - 24, infoPanel.Bottom - 24 - 8, 24);
            }

            // Shuffle and repeat sit outside the panel's right edge, top and bottom, with 8 px
            // margins.
            shuffleToggle.Layout(infoPanel.Right + 8, infoPanel.Top + 8, 24);
            repeatToggle.Layout(infoPanel.Right + 8, infoPanel.Bottom - 24 - 8, 24);

            // The search box widens by one eighth of the extra width and is anchored 12 px from
            // the right and 8 px from the bottom.
            searchBox.Width = forwardsButton.Right + (Panel.Width - Sizes.WindowMinimumWidth) / 8;
            searchBox.Right = Panel.Width - 12;
            searchBox.Bottom = Panel.Height - 8;
        }

        private void LayoutInfoPanel()
        {
            // A song is shown: lay out cover, texts and progress bar; else only centre the idle
            // title.
            if (playingProgress.IsVisible)
            {
                int coverWidth;
                if (coverImage.IsVisible)
                {
                    var bitmap = coverImage.Source as Bitmap;
                    coverImage.Left = 0;
                    coverImage.Top = 0;
                    coverImage.Height = infoPanel.Height;
                    // The cover is scaled to the panel height with its aspect ratio kept, so a
                    // 600×300 bitmap at height 64 is 128 wide; a source that is not a Bitmap gets
                    // width 0.
                    coverImage.Width = bitmap == null ? 0 : bitmap.Width * coverImage.Height / bitmap.Height;
                    coverWidth = coverImage.Width;
                }
                else coverWidth = 0;

                // Texts start 12 px right of the cover and keep a 12 px margin on both sides.
                titleLabel.Left = 12 + coverWidth;
                titleLabel.Top = 5;
                titleLabel.MaximumWidth = infoPanel.Width - 24 - coverWidth;

                artistLabel.Left = 12 + coverWidth;
                artistLabel.Top = titleLabel.Bottom;
                artistLabel.MaximumWidth = infoPanel.Width - 24 - coverWidth;

                // The duration label is anchored by its right edge, so its Left depends on the
                // current text width, which the progress bar below relies on.
                durationLabel.Right = infoPanel.Width - 12;
                durationLabel.Bottom = infoPanel.Height - 5;

                playingProgress.Left = 12 + coverWidth;
                // The bar ends 12 px before the duration label, so longer time text shortens it.
                playingProgress.Width = durationLabel.Left - 24 - coverWidth;
                playingProgress.Height = Sizes.ProgressBarHeight;
                // Centres the bar vertically against the duration text.
                playingProgress.Bottom = durationLabel.Bottom - (durationLabel.Height - playingProgress.Height) / 2;
            }
            else
            {
                titleLabel.Left = (infoPanel.Width - titleLabel.Width) / 2;
                titleLabel.Top = (infoPanel.Height - titleLabel.Height) / 2;
            }
        }

        /// <summary>
        /// Re-reads the tooltips from the language table when settings change.
        /// </summary>
        private void UpdateTexts()
        {
            volumeToggle.SetToolTip(language["Volume"]);
            shuffleToggle.SetToolTip(language["Shuffle"]);
            repeatToggle.SetToolTip(language["Repeat"]);
        }

        private void ResetVolumeButton()
        {
            volumeToggle.IsActivated = false;
            volumeToggleDisabled = true;
        }

        /// <summary>
        /// After the popup closes, volumeToggleDisabled makes the next toggle event only reset the
        /// flag and keep the toggle off.
        /// </summary>
        private void ToggleVolumeButton()
        {
            if (volumeToggleDisabled)
            {
                volumeToggleDisabled = false;
                volumeToggle.IsActivated = false;
            }
            else if (volumeToggle.IsActivated)
            {
                // The popup opens under the info panel, lined up with the toggle's x, with 8 px
                // padding around a 180 px slider.
                volumePopupSlider.Left = 8;
                volumePopupSlider.Top = 8;
                volumePopupSlider.Width = 180;
                volumePopup.Left = infoPanel.Left - 8 - 24;
                volumePopup.Top = infoPanel.Bottom;
                volumePopup.Width = volumePopupSlider.Width + 16;
                volumePopup.Height = volumePopupSlider.Height + 16;
                volumePopup.IsVisible = true;
            }
            else
            {
                volumePopup.IsVisible = false;
            }
        }

        /// <summary>
        /// Changes the button and the local state before the queue reports back, so the later
        /// Paused event finds no change and is ignored.
        /// </summary>
        private void TogglePlayButton()
        {
            if (paused)
            {
                Logger.Info("Pressed play button");
                playButton.Update(new PlayButtonRenderer(Colors.GrayDark));
                Backend.PlayQueue.Continue();
                paused = false;
            }
            else
            {
                Logger.Info("Pressed pause button");
                playButton.Update(new PauseButtonRenderer(Colors.GrayDark));
                Backend.PlayQueue.Pause();
                paused = true;
            }
            Layout();
        }

        private void StopButton()
        {
            Logger.Info("Pressed stop button");
            // Stopping is done by playing an empty list.
            Backend.PlayQueue.Play(new List<string>());
        }

        private void BackwardsButton()
        {
            Logger.Info("Pressed backwards button");
            Backend.PlayQueue.Backwards();
        }

        private void ForwardsButton()
        {
            Logger.Info("Pressed forwards button");
            Backend.PlayQueue.Forwards();
        }

        /// <summary>
        /// Each slider's handler is removed while its value is set, so the copy does not call
        /// ApplyVolume again; finally re-adds it even if the setter throws. The value 35 is stored
        /// as 0.35.
        /// </summary>
        private void ApplyVolume(int volume)
        {
            Logger.Info("Set volume to {}%", volume);
            volumeMainSlider.ValueChanged -= ApplyVolume;
            try { volumeMainSlider.Value = volume; } finally { volumeMainSlider.ValueChanged += ApplyVolume; }
            volumePopupSlider.ValueChanged -= ApplyVolume;
            try { volumePopupSlider.Value = volume; } finally { volumePopupSlider.ValueChanged += ApplyVolume; }
            Settings.Volume = volume / 100f;
            Backend.PlayQueue.Volume = Settings.Volume;
        }

        private void ToggleShuffle()
        {
            Logger.Info("Pressed shuffle toogle button");
            Backend.PlayQueue.Shuffle = shuffleToggle.IsActivated;
        }

        private void ToggleRepeat()
        {
            Logger.Info("Pressed repeat toogle button");
            Backend.PlayQueue.Repeat = repeatToggle.IsActivated;
        }

        private void Seek()
        {
            // Seeks only while the mouse is over the bar and a song is shown.
            if (seekingPosition != null && currentSong != null)
            {
                Backend.PlayQueue.Seek(seekingPosition.Value);
            }
        }

        private void UpdateSeekingPosition(int x, int y)
        {
            // The hit area reaches 4 px past the bar's sides and 8 px above and below it.
            const int seekMarginDX = 4;
            const int seekMarginDY = 8;

            if (playingProgress.IsVisible
                    && currentSong != null
                    && x >= playingProgress.Left - seekMarginDX
                    && x <= playingProgress.Right + seekMarginDX
                    && y >= playingProgress.Top - seekMarginDY
                    && y <= playingProgress.Bottom + seekMarginDY)
            {
                // Fraction across the bar, clamped to 0 to 1: Left 100, Width 200, x 150 gives
                // 0.25, so a 4:00 song seeks to 1:00; the side margins clamp to 0 or 1.
                double relative = Math.Min(1, Math.Max(0, x - playingProgress.Left) / (double) playingProgress.Width);
                seekingPosition = new TimeSpan(Convert.ToInt64(currentSong.Duration.Ticks * relative));
                infoPanel.SetToolTip(Formatter.Format(seekingPosition.Value), true);
            }
            else
            {
                ResetSeekingPosition();
            }
        }

        private void ResetSeekingPosition()
        {
            seekingPosition = null;
            infoPanel.SetToolTip(null, true);
        }

        /// <summary>
        /// Delays searching until typing pauses: any pending search is cancelled and a new one is
        /// scheduled 100 ms later.
        /// </summary>
        private void TriggerSearch()
        {
            string query = searchBox.Text.Trim();

            if (searchTokenSource != null)
            {
                searchTokenSource.Cancel();
                searchTokenSource = null;
            }

            // An empty query closes the overlay only if it is a search result view.
            if (query.Length == 0)
            {
                if (Application.Overlay is SearchResultView)
                {
                    Application.Overlay = null;
                }
            }
            else if (MusicCollection != null)
            {
                // Each query gets its own token source captured by the closure; the field holds
                // only the newest one.
                var tokenSource = new CancellationTokenSource();
                // ContinueWith also runs after the delay is cancelled, so the
                // IsCancellationRequested check is what drops outdated queries.
                Task.Delay(TimeSpan.FromMilliseconds(100), tokenSource.Token).ContinueWith(task => SafeInvoke(() =>
                {
                    if (!tokenSource.IsCancellationRequested && MusicCollection != null)
                    {
                        PerformSearch(query);
                    }
                }));
                searchTokenSource = tokenSource;
            }
        }

        private void PerformSearch(string query)
        {
            Logger.Info("Search for \"{}\"", query);
            // A missing collection gives empty results instead of failing.
            var albums = MusicCollection == null ? new List<Album>() : MusicCollection.SearchAlbums(query);
            var songs = MusicCollection == null ? new List<Song>() : MusicCollection.SearchSongs(query);
            Logger.Info("Found {} album(s) and {} song(s)", albums.Count, songs.Count);

            // An existing search view is updated in place; a new one gets a callback that empties
            // the search box.
            if (Application.Overlay is SearchResultView)
            {
                ((SearchResultView) Application.Overlay).Update(query, albums, songs);
            }
            else
            {
                Application.Overlay = new SearchResultView(Application, query, albums, songs, () => searchBox.Text = string.Empty);
            }
        }

        private void UpdateSearchIcon()
        {
            // With text present the icon becomes a close glyph, which clears the search through
            // IconClicked.
            if (searchBox.Text.Length == 0)
            {
                searchBox.IconSource = new SvgParser("Search").Create(Colors.Text);
            }
            else
            {
                searchBox.IconSource = new CloseRenderer(Colors.Text);
            }
        }

        private void ResetSearch()
        {
            searchBox.Text = string.Empty;
            if (Application.Overlay is SearchResultView)
            {
                Application.Overlay = null;
            }
        }

        /// <summary>
        /// The queue reports file identifiers; the current one is resolved to a Song through the
        /// collection, and null only resets the info panel if a song was shown.
        /// </summary>
        private void Update(string previous, string current, string next)
        {
            if (current == null)
            {
                if (currentSong != null)
                {
                    Update((Song) null);
                }
            }
            else
            {
                Update(MusicCollection == null ? null : MusicCollection.FindSong(current));
            }

            // Back and forward tooltips show the neighbouring song titles, or nothing if a file is
            // unknown.
            backwardsButton.SetToolTip(previous == null ? null : (MusicCollection == null ? null : MusicCollection.FindSong(previous))?.Title);
            forwardsButton.SetToolTip(next == null ? null : (MusicCollection == null ? null : MusicCollection.FindSong(next))?.Title);
            // Visibility may have changed, so the whole bar is laid out again.
            Layout();
        }

        private void Update(Song song)
        {
            if (song == null)
            {
                // Resets to the idle look only if a song was shown, using progress visibility as
                // that marker.
                if (playingProgress.IsVisible)
                {
                    titleLabel.Text = "Altatia";
                    titleLabel.Color = Colors.GrayDark;
                    titleLabel.Bold = false;
                    coverImage.IsVisible = false;
                    artistLabel.IsVisible = false;
                    playingProgress.IsVisible = false;
                    durationLabel.IsVisible = false;
                    LayoutInfoPanel();
                }
                Window.Title = "Altatia";
            }
            else
            {
                var cover = song.Album?.Cover;
                coverImage.Source = cover;
                titleLabel.Text = song.Title;
                titleLabel.Color = Colors.Text;
                titleLabel.Bold = true;
                artistLabel.Text = Formatter.Combine(song.Artists);

                // Re-showing the same song keeps its progress; only a new song starts at 0 and
                // "0:00".
                if (currentSong != song)
                {
                    playingProgress.Progress = 0;
                    durationLabel.Text = "0:00";
                }

                coverImage.IsVisible = cover != null;
                artistLabel.IsVisible = true;
                playingProgress.IsVisible = true;
                durationLabel.IsVisible = true;
                LayoutInfoPanel();

                // The window title is "Title - Altatia" without artists, else "Title - Artists -
                // Altatia".
                if (song.Artists.Count == 0)
                {
                    Window.Title = song.Title + " - Altatia";
                }
                else
                {
                    Window.Title = song.Title + " - " + Formatter.Combine(song.Artists) + " - Altatia";
                }
            }

            // A seek time computed from the previous song's duration is dropped when the song
            // changes.
            if (currentSong != song)
            {
                ResetSeekingPosition();
            }

            currentSong = song;
        }

        private void Update(bool paused)
        {
            // Events that match the current state are ignored, which absorbs the echo of
            // TogglePlayButton.
            if (paused != this.paused)
            {
                if (paused)
                {
                    playButton.Update(new PauseButtonRenderer(Colors.GrayDark));
                }
                else
                {
                    playButton.Update(new PlayButtonRenderer(Colors.GrayDark));
                }
                this.paused = paused;
                Layout();
            }
        }

        private void Update(TimeSpan position)
        {
            if (playingProgress.IsVisible && currentSong != null)
            {
                // Progress is the fraction of the duration played, so 90 s of 180 s is 0.5; layout
                // runs again because the new time text can change the duration label width.
                playingProgress.Progress = position.TotalMilliseconds / currentSong.Duration.TotalMilliseconds;
                durationLabel.Text = Formatter.Format(position);
                LayoutInfoPanel();
            }
        }

        private void Failed(IList<string> files)
        {
            // Only the first file's existence picks "Failed" or "Missing" wording for the whole
            // message.
            bool existing = File.Exists(files[0]);
            string message;
            if (files.Count == 1)
            {
                message = language.Format(existing ? "FailedOneFile" : "MissingOneFile", Path.GetFileName(files[0]));
            }
            else if (files.Count == 2)
            {
                message = language.Format(existing ? "FailedTwoFiles" : "MissingTwoFiles", Path.GetFileName(files[0]), Path.GetFileName(files[1]));
            }
            else
            {
                // Three or more files name the first and count the rest, so five files give one
                // name and 4.
                message = language.Format(existing ? "FailedMultipleFiles" : "MissingMultipleFiles", Path.GetFileName(files[0]), files.Count - 1);
            }
            Window.ShowError(language["Error"], message);
        }
    }
}
