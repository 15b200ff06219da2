/*
 * A button sized to its icon plus label and aligned by its right edge. Layout fixes the icon at
 * the panel's top-left and centers the label on it. It grows the panel to fit both plus four
 * pixels, places it one icon size from the top, and then refreshes the selection look.
 */
using Altatia.GUI;
using Altatia.Frontend.Renderers;

namespace Altatia.Frontend.Composites
{
    internal sealed class PresentationButton : AbstractButton
    {
        internal PresentationButton(IContainerControl parent, IRedyeableRenderer icon, string text) : base(parent, icon, text) { }

        internal int Left => Panel.Left;

        internal void Layout(int right)
        {
            Image.Width = Sizes.IconSize;
            Image.Height = Sizes.IconSize;
            Image.Left = 0;
            Image.Top = 0;
            Label.Top = Image.Top + (Image.Height - Label.Height) / 2 - 1;
            Label.Left = Image.Right + Sizes.InnerGap;
            Panel.Width = Image.Width + Sizes.InnerGap + Label.Width + 4;
            Panel.Height = Sizes.IconSize;
            Panel.Right = right;
            Panel.Top = Sizes.IconSize;
            UpdateSelection();
        }
    }
}
