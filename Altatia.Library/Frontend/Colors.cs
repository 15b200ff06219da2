/*
 * Shared 32-bit color constants for the frontend; the composites compare against the
 * ColorfulForeground and ColorfulBackground pair to tell whether an item is selected.
 */
namespace Altatia.Frontend
{
    internal static class Colors
    {
        internal const uint Text = 0x333333FF;
        internal const uint Background = 0xFFFFFFFF;
        internal const uint GrayDark = 0x6E6E6EFF;
        internal const uint GrayNormal = 0xCFCFCFFF;
        internal const uint GrayLight = 0xDFDFDFFF;
        internal const uint GraySlight = 0xEFEFEFFF;
        internal const uint ColorfulForeground = 0x375621FF;
        internal const uint ColorfulBackground = 0x79BC49FF;
        internal const uint OverlayBackground = 0xEEEEEEBF;
    }
}
