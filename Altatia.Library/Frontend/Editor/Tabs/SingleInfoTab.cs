/*
 * Fills the shared info tab's fields from one song, showing an empty string where the codec,
 * bitrate or size is missing.
 */
using System.IO;
using Altatia.GUI;
using Altatia.Model;

namespace Altatia.Frontend.Editor.Tabs {
	internal sealed class SingleInfoTab : AbstractInfoTab {
		private readonly Song song;

		internal SingleInfoTab(Language language, IWindow window, ITabControl parent, Song song) : base(language, window, parent) {
			this.song = song;
			this.Create();
		}

		protected override string Directory => Paths.GetParentPath(this.song.Path);

		protected override int FileCount => 1;

		protected override string FileName => Path.GetFileName(this.song.Path);

		protected override string Format => this.song.Codec ?? string.Empty;

		protected override string Bitrate {
			get {
				if (this.song.Bitrate == null) {
					return string.Empty;
				} else {
					return this.Language.Format("Kbits", this.song.Bitrate);
				}
			}
		}
		protected override string Duration => FormatDuration(this.song.Duration);

		protected override string Size {
			get {
				if (this.song.Size == null) {
					return string.Empty;
				} else {
					return FormatSize(this.song.Size.Value);
				}
			}
		}
	}
}
