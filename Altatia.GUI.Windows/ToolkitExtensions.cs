/*
 * Exposes the double-to-int and color-to-RGBA conversions of Toolkit as extension methods, each
 * forwarding its argument unchanged, so callers can write value.ToInt() or color.ToRGBA().
 */
using System.Windows.Media;

namespace Altatia.GUI
{
    /// <summary>
    /// The conversions of <see cref="Toolkit"/> as extension methods.
    /// </summary>
    internal static class ToolkitExtensions
    {
        internal static int ToInt(this double value)
        {
            return Toolkit.ToInt(value);
        }

        internal static uint ToRGBA(this Color color)
        {
            return Toolkit.ToRGBA(color);
        }

        internal static uint ToRGBA(this SolidColorBrush brush)
        {
            return Toolkit.ToRGBA(brush);
        }
    }
}
