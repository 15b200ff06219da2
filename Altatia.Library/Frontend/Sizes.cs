/*
 * Pixel sizes and font sizes shared by the frontend layout code. Most are used as fixed spacing,
 * margins or control widths. The table, song row and button composites combine InnerGap, the
 * selection pair and the icon sizes in arithmetic, so changing these shifts their computed
 * positions.
 */
namespace Altatia.Frontend
{
    internal static class Sizes
    {
        internal const int FontSize = 14;
        internal const int TitleSize = 21;
        internal const int WindowMinimumWidth = 980;
        internal const int WindowMinimumHeight = 540;

        internal const int HorizontalMargin = 24;
        internal const int VerticalMargin = 16;
        internal const int HorizontalReducedMargin = 16;
        internal const int VerticalReducedMargin = 12;
        /// <summary>
        /// General spacing unit: it pads rows and separates columns and labels, and half of it is
        /// used above and below table text.
        /// </summary>
        internal const int InnerGap = 8;
        internal const int IconSize = 16;
        internal const int CornerRadius = 12;
        /// <summary>
        /// Together with VerticalSelection, this gives the hover highlight's padding and aspect
        /// ratio; TextButton caps the horizontal part at InnerGap.
        /// </summary>
        internal const int HorizontalSelection = 10;
        internal const int VerticalSelection = 6;
        internal const int ProgressBarHeight = 4;
        internal const int LoadingRingSize = 64;
        internal const int LoadingRingThickness = 4;

        internal const int CommandButtonWidth = 92;

        internal const int HeaderHeight = 72;
        internal const int HeaderButtonSize = 40;
        internal const int HeaderInfoWidth = 376;
        internal const int VolumeSliderSize = 120;

        internal const int NavigationWidth = 208;
        internal const int NavigationGroupGap = 12;
        internal const int SidePanelWidth = 208;
        internal const int CoverSize = 156;
        /// <summary>
        /// Used for both the song status icon and its clickable area, which adds one inner gap on
        /// each side.
        /// </summary>
        internal const int SongIconSize = 12;
        internal const int SongColumnWidth = 468;

        internal const int SettingsMaxWidth = 960;
        internal const int LanguageComboBoxWidth = 140;
        internal const int ResumeComboBoxWidth = 420;
    }
}
