namespace Altatia.Frontend.Editor.Tabs
{
    using System;
    using Altatia.Commons;
    using Altatia.GUI;

    /// <summary>
    /// Represents an abstract information tab composite.
    /// </summary>
    internal abstract class AbstractInfoTab : AbstractTabComposite
    {
        /// <summary>The directory label.</summary>
        private readonly ILabel directoryLabel;

        /// <summary>The directory data.</summary>
        private readonly ILabel directoryData;

        /// <summary>The file label.</summary>
        private readonly ILabel fileLabel;

        /// <summary>The file data.</summary>
        private readonly ILabel fileData;

        /// <summary>The format label.</summary>
        private readonly ILabel formatLabel;

        /// <summary>The format data.</summary>
        private readonly ILabel formatData;

        /// <summary>The bitrate label.</summary>
        private readonly ILabel bitrateLabel;

        /// <summary>The bitrate data.</summary>
        private readonly ILabel bitrateData;

        /// <summary>The duration label.</summary>
        private readonly ILabel durationLabel;

        /// <summary>The duration data.</summary>
        private readonly ILabel durationData;

        /// <summary>The size label.</summary>
        private readonly ILabel sizeLabel;

        /// <summary>The size data.</summary>
        private readonly ILabel sizeData;

        /// <summary>
        /// Gets the directory.
        /// </summary>
        protected abstract string Directory
        {
            get;
        }

        /// <summary>
        /// Gets the file count.
        /// </summary>
        protected abstract int FileCount
        {
            get;
        }

        /// <summary>
        /// Gets the file name. Only used when the file count is one.
        /// </summary>
        protected abstract string FileName
        {
            get;
        }

        /// <summary>
        /// Gets the format.
        /// </summary>
        protected abstract string Format
        {
            get;
        }

        /// <summary>
        /// Gets the bitrate.
        /// </summary>
        protected abstract string Bitrate
        {
            get;
        }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        protected abstract string Duration
        {
            get;
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        protected abstract string Size
        {
            get;
        }

        /// <summary>
        /// Creates a new abstract information tab composite.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="window">The parent window.</param>
        /// <param name="parent">The parent tab control.</param>
        internal AbstractInfoTab(Language language, IWindow window, ITabControl parent)
            : base(language, window, parent, language["Info"])
        {
            // The label texts are not set here. Create reads the abstract properties, and while
            // this base constructor runs, the derived constructor's body has not run yet.
            this.directoryLabel = this.Panel.CreateLabel();
            this.directoryData = this.Panel.CreateLabel();
            this.fileLabel = this.Panel.CreateLabel();
            this.fileData = this.Panel.CreateLabel();
            this.formatLabel = this.Panel.CreateLabel();
            this.formatData = this.Panel.CreateLabel();
            this.bitrateLabel = this.Panel.CreateLabel();
            this.bitrateData = this.Panel.CreateLabel();
            this.durationLabel = this.Panel.CreateLabel();
            this.durationData = this.Panel.CreateLabel();
            this.sizeLabel = this.Panel.CreateLabel();
            this.sizeData = this.Panel.CreateLabel();
        }

        /// <summary>
        /// Creates the contents.
        /// </summary>
        protected void Create()
        {
            this.directoryLabel.Text = this.Language["Directory"];
            this.directoryData.Text = this.Directory;
            // Only a count of exactly one uses the singular label. Zero and larger counts use the
            // plural label.
            this.fileLabel.Text = this.FileCount == 1 ? this.Language["File"] : this.Language["Files"];
            // With one file the name is shown. Otherwise the count is shown with group separators
            // in the language's culture, e.g. 1234 becomes "1,234" under an English culture.
            this.fileData.Text = this.FileCount == 1 ? this.FileName : string.Format(Language.Culture, "{0:#,##0}", this.FileCount);
            this.formatLabel.Text = this.Language["Format"];
            this.formatData.Text = this.Format;
            this.bitrateLabel.Text = this.Language["Bitrate"];
            this.bitrateData.Text = this.Bitrate;
            this.durationLabel.Text = this.Language["Duration"];
            this.durationData.Text = this.Duration;
            this.sizeLabel.Text = this.Language["Size"];
            this.sizeData.Text = this.Size;
        }

        /// <summary>
        /// Formats the specified size as a readable text.
        /// </summary>
        /// <param name="size">The size to format.</param>
        /// <returns>The formatted size.</returns>
        protected string FormatSize(long size)
        {
            // Each unit starts at 1024 of the one below it. For example, 1536 bytes is passed as
            // 1.5 to "KB". Negative sizes fall into this bytes branch.
            if (size < 1024)
            {
                return this.Language.Format("Bytes", size);
            }

            if (size < 1024 * 1024)
            {
                return this.Language.Format("KB", size / 1024.0);
            }

            // 1024 * 1024 * 1024 is 2^30 and still fits in an int, so this product does not
            // overflow before it is compared with the long.
            if (size < 1024 * 1024 * 1024)
            {
                return this.Language.Format("MB", size / (1024.0 * 1024.0));
            }

            // GB is the largest unit, so very large sizes are still expressed in GB.
            return this.Language.Format("GB", size / (1024.0 * 1024.0 * 1024.0));
        }

        /// <summary>
        /// Formats the specified duration as a readable text.
        /// </summary>
        /// <param name="duration">The duration to format.</param>
        /// <returns>The formatted duration.</returns>
        protected string FormatDuration(TimeSpan duration)
        {
            // The cast drops fractional seconds. For example, 90.7 s gives m = 1 and s = 30.
            int seconds = (int)duration.TotalSeconds;
            int s = seconds % 60;
            int m = seconds / 60;

            if (m < 60)
            {
                return this.Language.Format("Minutes", new Duration(m, s));
            }

            // From one hour up, seconds are dropped and hours and minutes are passed instead. For
            // example, 3725 s gives m = 62, so the values passed are 1 hour and 2 minutes.
            return this.Language.Format("Hours", new Duration(m / 60, m % 60));
        }

        /// <summary>
        /// Lays out the GUI controls.
        /// </summary>
        protected override void Layout()
        {
            // Every row uses the same height h: the tallest of all twelve labels. Rows start 8 px
            // from the top and are spaced h + 8 apart. Each label is centred vertically in its
            // row.
            int y = 8;
            int w = MaxWidth(this.directoryLabel, this.fileLabel, this.formatLabel, this.bitrateLabel, this.durationLabel, this.sizeLabel);
            int h = MaxHeight(this.directoryLabel, this.fileLabel, this.formatLabel, this.bitrateLabel, this.durationLabel, this.sizeLabel, this.directoryData, this.fileData, this.formatData, this.bitrateData, this.durationData, this.sizeData);

            this.directoryLabel.Left = 8;
            this.directoryLabel.Top = y + ((h - this.directoryLabel.Height) / 2);
            // The data column starts after an 8 px margin, the widest caption w and a 24 px gap.
            // For example, w = 60 gives Left = 92.
            this.directoryData.Left = 8 + 16 + w + 8;
            this.directoryData.Top = y + ((h - this.directoryData.Height) / 2);
            // The width is capped to keep an 8 px right margin. For example, a 400 px panel with
            // Left = 92 allows 300 px.
            this.directoryData.MaximumWidth = this.Panel.Width - this.directoryData.Left - 8;

            y += h + 8;

            this.fileLabel.Left = 8;
            this.fileLabel.Top = y + ((h - this.fileLabel.Height) / 2);
            this.fileData.Left = 8 + 16 + w + 8;
            this.fileData.Top = y + ((h - this.fileData.Height) / 2);
            this.fileData.MaximumWidth = this.Panel.Width - this.fileData.Left - 8;

            y += h + 8;

            this.formatLabel.Left = 8;
            this.formatLabel.Top = y + ((h - this.formatLabel.Height) / 2);
            this.formatData.Left = 8 + 16 + w + 8;
            this.formatData.Top = y + ((h - this.formatData.Height) / 2);
            this.formatData.MaximumWidth = this.Panel.Width - this.formatData.Left - 8;

            y += h + 8;

            this.bitrateLabel.Left = 8;
            this.bitrateLabel.Top = y + ((h - this.bitrateLabel.Height) / 2);
            this.bitrateData.Left = 8 + 16 + w + 8;
            this.bitrateData.Top = y + ((h - this.bitrateData.Height) / 2);
            this.bitrateData.MaximumWidth = this.Panel.Width - this.bitrateData.Left - 8;

            y += h + 8;

            this.durationLabel.Left = 8;
            this.durationLabel.Top = y + ((h - this.durationLabel.Height) / 2);
            this.durationData.Left = 8 + 16 + w + 8;
            this.durationData.Top = y + ((h - this.durationData.Height) / 2);
            this.durationData.MaximumWidth = this.Panel.Width - this.durationData.Left - 8;

            y += h + 8;

            this.sizeLabel.Left = 8;
            this.sizeLabel.Top = y + ((h - this.sizeLabel.Height) / 2);
            this.sizeData.Left = 8 + 16 + w + 8;
            this.sizeData.Top = y + ((h - this.sizeData.Height) / 2);
            this.sizeData.MaximumWidth = this.Panel.Width - this.sizeData.Left - 8;
        }
    }
}
