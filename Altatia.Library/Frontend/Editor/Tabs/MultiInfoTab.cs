/*
 * Fills the shared info tab's fields for a list of songs by aggregating over it. Directory and
 * file name come from the single song when there is one; otherwise the directory is the common
 * path and the file name is null. Format is the one codec, or "Various" when codecs differ
 * case-insensitively. Duration is the sum of all durations, and size is the sum of all sizes, or
 * empty if any size is unknown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Altatia.GUI;
using Altatia.Model;

namespace Altatia.Frontend.Editor.Tabs {
	internal sealed class MultiInfoTab : AbstractInfoTab {
		private readonly IList<Song> songs;

		internal MultiInfoTab(Language language, IWindow window, ITabControl parent, IList<Song> songs) : base(language, window, parent) {
			this.songs = songs;
			this.Create();
		}

		protected override string Directory => this.songs.Count == 1 ? Paths.GetParentPath(this.songs[0].Path) : Paths.GetCommonPath(this.songs, song => song.Path);

		protected override int FileCount => this.songs.Count;

		protected override string FileName => this.songs.Count == 1 ? Path.GetFileName(this.songs[0].Path) : null;

		protected override string Format {
			get {
				SortedSet<String> formats = new SortedSet<String>(StringComparer.CurrentCultureIgnoreCase);
				foreach (Song song in this.songs) {
					formats.Add(song.Codec);
				}

				switch (formats.Count) {
					case 0: return string.Empty;
					case 1: return formats.Min;
					default: return this.Language["Various"];
				}
			}
		}

		/// <summary>
		/// Tracks the lowest and highest known bitrates. Values 128 and 320 give a range, all 192
		/// gives a single value, and no known bitrate leaves min above max, which gives an empty
		/// string.
		/// </summary>
		protected override String Bitrate {
			get {
				int min = int.MaxValue;
				int max = int.MinValue;
				foreach (Song song in this.songs) {
					if (song.Bitrate.HasValue) {
						int bitrate = song.Bitrate.Value;
						if (bitrate < min) {
							min = bitrate;
						}
						if (bitrate > max) {
							max = bitrate;
						}
					}
				}

				if (min == max) {
					return this.Language.Format("Kbits", min);
				} else if (min == int.MaxValue || max == int.MinValue) {
					return string.Empty;
				} else {
					return this.Language.Format("KbitsRange", min, max);
				}
			}
		}

		protected override string Duration {
			get {
				TimeSpan duration = new TimeSpan(0);
				foreach (Song song in this.songs) {
					duration += song.Duration;
				}
				return FormatDuration(duration);
			}
		}

		protected override string Size {
			get {
				long size = 0;
				foreach (Song song in this.songs) {
					if (song.Size == null) {
						return string.Empty;
					} else {
						size += song.Size.Value;
					}
				}
				return FormatSize(size);
			}
		}
	}
}
