/*
 * A text-only button: a label inside a panel sized to that label, plus a separate hover highlight
 * image on the parent that shows only while the mouse is over the panel. Layout surrounds the
 * panel with the highlight. The horizontal padding is the smaller of the inner gap and the
 * selection width. The vertical padding is the same amount scaled by the selection's aspect ratio.
 */
using Altatia.Frontend.Renderers;
using Altatia.GUI;

namespace Altatia.Frontend.Composites
{
    internal sealed class TextButton
    {
        private readonly IImage selection;
        private readonly IPanel panel;
        private readonly ILabel label;

        internal TextButton(IContainerControl parent, string text)
        {
            selection = parent.CreateImage();
            selection.Source = new SelectionRenderer(Colors.GraySlight);
            selection.IsVisible = false;
            panel = parent.CreatePanel();
            label = panel.CreateLabel();
            label.Top = 0;
            label.Left = 0;
            label.Text = text;
            panel.MouseEntered += delegate
            {
                selection.IsVisible = true;
            };
            panel.MouseLeft += delegate
            {
                selection.IsVisible = false;
            };
        }

        internal event System.Action Clicked
        {
            add => panel.LeftClicked += value;
            remove => panel.LeftClicked -= value;
        }

        internal int Left => panel.Left;
        internal int Right => panel.Right;
        internal int Top => panel.Top;
        internal int Bottom => panel.Bottom;
        /// <summary>
        /// Width and Height report the label's size, which Layout also gives the panel.
        /// </summary>
        internal int Width => label.Width;
        internal int Height => label.Height;

        internal void Layout(int x, int y)
        {
            int horizontal_selection = System.Math.Min(Sizes.InnerGap, Sizes.HorizontalSelection);
            // Integer math: min(8, 10) = 8 horizontally, then 8 * 6 / 10 = 4 vertically.
            int vertical_selection = horizontal_selection * Sizes.VerticalSelection / Sizes.HorizontalSelection;
            panel.Left = x;
            panel.Top = y;
            panel.Width = label.Width;
            panel.Height = label.Height;
            // The highlight is positioned in the parent's coordinates around the panel, offset by
            // the padding on every side.
            selection.Left = panel.Left - horizontal_selection;
            selection.Top = panel.Top - vertical_selection;
            selection.Width = panel.Width + 2 * horizontal_selection;
            selection.Height = panel.Height + 2 * vertical_selection;
        }

        internal void Dispose()
        {
            // The highlight lives on the parent, not inside the panel, so it has to be disposed
            // separately.
            selection.Dispose();
            panel.Dispose();
        }
    }
}
