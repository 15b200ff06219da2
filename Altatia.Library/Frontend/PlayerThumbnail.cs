/*
 * Drives a preview panel that shows the playing song's cover, title, artists, progress and elapsed
 * time, with backwards, play/pause and forwards buttons that control the play queue. Play-queue
 * events reach it through SafeInvoke, so all work runs on the window. The preview and its controls
 * are created when a song becomes current and disposed when none is; every other update checks for
 * a missing preview. The paused flag follows both queue events and the play button, so a newly
 * built preview shows the right button image.
 */
using System;
using System.Drawing;
using Altatia.Frontend.Renderers.Preview;
using Altatia.Frontend.Util;
using Altatia.GUI;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend
{
	internal sealed class PlayerThumbnail
	{
		private readonly Application application;

		private IPreview preview;
		private IImage coverImage;
		private ILabel titleLabel;
		private ILabel artistLabel;

		private IProgressBar playingProgress;
		private ILabel durationLabel;

		private IPreviewButton backwardsButton;
		private IPreviewButton playButton;
		private IPreviewButton forwardsButton;

		private Song currentSong;
		private bool paused;

		internal PlayerThumbnail(Application application)
		{
			this.application = application;

			application.Backend.PlayQueue.SongChanged += (previous, current, next) => SafeInvoke(
				() => Update(previous, current, next));

			application.Backend.PlayQueue.Paused += paused => SafeInvoke(
				() => Update(paused));

			application.Backend.PlayQueue.PositionChanged += position => SafeInvoke(
				() => Update(position));
		}

		private void Layout()
		{
			// Layout is skipped while the preview has no size. The cover takes a quarter of the
			// width and keeps the bitmap's aspect ratio: a 200-pixel-wide preview with a 300×300
			// bitmap gives a 50×50 cover. A source that is not a Bitmap gives a height of 0.
			if(preview.Width > 0 && preview.Height > 0)
			{
				int coverRight = 0;

				if(coverImage.IsVisible)
				{
					var cover = coverImage.Source as Bitmap;

					coverImage.Left = 8;
					coverImage.Top = 8;
					coverImage.Width = preview.Width / 4;
					coverImage.Height = cover == null ? 0 : cover.Height * coverImage.Width / cover.Width;

					coverRight = coverImage.Right;
				}

				// The labels start 8 pixels right of the cover, or of the edge when the cover is
				// hidden, and their width leaves room for the margins and the cover.
				titleLabel.Left = coverRight + 8;
				titleLabel.Top = 8;
				titleLabel.MaximumWidth = preview.Width - 16 - coverRight;

				artistLabel.Left = coverRight + 8;
				artistLabel.Top = titleLabel.Bottom;
				artistLabel.MaximumWidth = preview.Width - 16 - coverRight;

				playingProgress.Left = 8;
				playingProgress.Bottom = preview.Height - 8;
				playingProgress.Width = preview.Width - 16;

				durationLabel.Right = preview.Width - 8;
				durationLabel.Bottom = playingProgress.Top - 8;

				preview.Update();
			}
		}

		private void BackwardsButton()
		{
			Logger.Info("Pressed preview backwards button");
			application.Backend.PlayQueue.Backwards();
		}

		private void ForwardsButton()
		{
			Logger.Info("Pressed preview forwards button");
			application.Backend.PlayQueue.Forwards();
		}

		private void TogglePlayButton()
		{
			// Sets the new image before telling the queue, so the button reflects the new state
			// immediately.
			if(paused)
			{
				Logger.Info("Pressed preview play button");
				playButton.ImageSource = new PreviewPlayButtonRenderer();
				application.Backend.PlayQueue.Continue();
				paused = false;
			}
			else
			{
				Logger.Info("Pressed preview pause button");
				playButton.ImageSource = new PreviewPauseButtonRenderer();
				application.Backend.PlayQueue.Pause();
				paused = true;
			}
		}

		private void Update(string previous, string current, string next)
		{
			var song = current == null ? null : application.MusicCollection?.FindSong(current);
			Update(song);

			// The buttons exist only while a song is shown. Each is disabled when there is no
			// neighbour, and is otherwise labelled with that song's title, or with null if the
			// song is not in the collection.
			if(song != null)
			{
				if(previous == null)
				{
					backwardsButton.IsEnabled = false;
					backwardsButton.Text = null;
				}
				else
				{
					backwardsButton.IsEnabled = true;
					backwardsButton.Text = application.MusicCollection.FindSong(previous)?.Title;
				}

				if(next == null)
				{
					forwardsButton.IsEnabled = false;
					forwardsButton.Text = null;
				}
				else
				{
					forwardsButton.IsEnabled = true;
					forwardsButton.Text = application.MusicCollection.FindSong(next)?.Title;
				}
			}
		}

		private void Update(Song song)
		{
			// Without a song, the preview is disposed and set to null. The control fields keep
			// their old objects, but every later update is guarded by the null preview.
			if(song == null)
			{
				if(preview != null)
				{
					preview.SizeChanged -= Layout;
					preview.Dispose();
					preview = null;
				}
			}
			else
			{
				if(preview == null)
				{
					preview = application.Window.GetOrCreatePreview();
					preview.BackgroundColor = Colors.GrayLight;
					preview.SizeChanged += Layout;

					backwardsButton = preview.CreatePreviewButton();
					backwardsButton.ImageSource = new PreviewBackwardButtonRenderer();
					backwardsButton.Clicked += BackwardsButton;

					playButton = preview.CreatePreviewButton();

					// A preview created while paused must start with the matching image, since
					// Update(bool) only reacts to state changes.
					if(paused)
						playButton.ImageSource = new PreviewPauseButtonRenderer();
					else
						playButton.ImageSource = new PreviewPlayButtonRenderer();

					playButton.Clicked += TogglePlayButton;

					forwardsButton = preview.CreatePreviewButton();
					forwardsButton.ImageSource = new PreviewForwardButtonRenderer();
					forwardsButton.Clicked += ForwardsButton;

					coverImage = preview.CreateImage();

					titleLabel = preview.CreateLabel();
					titleLabel.Bold = true;
					titleLabel.Color = Colors.Text;

					artistLabel = preview.CreateLabel();
					artistLabel.Color = Colors.GrayDark;

					playingProgress = preview.CreateProgressBar();
					playingProgress.Color = Colors.Text;
					playingProgress.Height = Sizes.ProgressBarHeight;

					durationLabel = preview.CreateLabel();
					durationLabel.Color = Colors.Text;
				}

				var cover = song.Album?.Cover;

				if(cover == null)
				{
					coverImage.IsVisible = false;
				}
				else
				{
					coverImage.Source = cover;
					coverImage.IsVisible = true;
				}

				titleLabel.Text = song.Title;
				artistLabel.Text = Formatter.Combine(song.Artists);

				// Progress resets only when a different song object becomes current, not when the
				// same song is refreshed.
				if(!ReferenceEquals(currentSong, song))
				{
					playingProgress.Progress = 0;
					durationLabel.Text = "0:00";
				}

				Layout();
			}

			// Recorded even when null, so the next song always counts as new.
			currentSong = song;
		}

		private void Update(bool paused)
		{
			if(preview != null && paused != this.paused)
			{
				if(paused)
					playButton.ImageSource = new PreviewPauseButtonRenderer();
				else
					playButton.ImageSource = new PreviewPlayButtonRenderer();
			}

			// Stored even without a preview, so a preview built later starts with the right image.
			this.paused = paused;
		}

		private void Update(TimeSpan position)
		{
			if(preview != null)
			{
				// The progress is the fraction of the song played: 90 s into a 180 s song gives
				// 0.5.
				playingProgress.Progress = position.TotalMilliseconds / currentSong.Duration.TotalMilliseconds;
				durationLabel.Text = Formatter.Format(position);
				preview.Update();
			}
		}

		private void SafeInvoke(Action action)
		{
			// IsAlive is checked before queuing and again inside the queued call, because the
			// application can shut down in between. Exceptions go to Report instead of propagating
			// out of the window's invoke.
			if(application.IsAlive)
			{
				application.Window.Invoke(
					() =>
					{
						if(application.IsAlive)
						{
							try
							{
								action();
							}
							catch(Exception e)
							{
								application.Report(e);
							}
						}
					});
			}
		}
	}
}
