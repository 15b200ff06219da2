/*
 * Wraps a clickable panel that holds one label as a selectable row, drawn in the colorful
 * foreground and background pair while selected. Selection is not stored in a field. It is read
 * back from the label color. The original bold flag and the latest non-selected background are
 * therefore kept in fields, so deselecting can restore them. A background update that arrives
 * while the row is selected is stored and shows only after deselection.
 */
using Altatia.GUI;
using System;

namespace Altatia.Frontend.Composites
{
    internal sealed class CategoryRow
    {
        private readonly IPanel panel;
        private readonly ILabel label;
        private bool bold;
        private uint color;

        internal CategoryRow(IContainerControl parent, string text, bool bold)
        {
            panel = parent.CreatePanel();
            label = panel.CreateLabel();
            label.Bold = bold;
            label.Text = text;
            this.bold = bold;
            // Captures the panel's default background, so a deselect before any UpdateBackground
            // call restores it.
            color = panel.BackgroundColor;
        }

        public event System.Action Clicked
        {
            add => panel.LeftClicked += value;
            remove => panel.LeftClicked -= value;
        }

        internal bool IsSelected
        {
            get
            {
                // Anything else that sets the label to this color also makes the row report itself
                // as selected.
                return label.Color == Colors.ColorfulForeground;
            }
            set
            {
                if (value)
                {
                    label.Bold = true;
                    label.Color = Colors.ColorfulForeground;
                    panel.BackgroundColor = Colors.ColorfulBackground;
                }
                else
                {
                    // Restores the bold flag given at construction, because selection forces bold
                    // on.
                    label.Bold = bold;
                    label.Color = Colors.Text;
                    panel.BackgroundColor = color;
                }
            }
        }

        internal void UpdateBackground(uint color)
        {
            if (!IsSelected)
            {
                panel.BackgroundColor = color;
            }

            this.color = color;
        }

        internal void Layout(int x, int y, int width, int height)
        {
            panel.Left = x;
            panel.Top = y;
            panel.Width = width;
            panel.Height = height;

            label.Left = Sizes.InnerGap;
            // Centers the label vertically. For example, height 30 and label height 18 give Top 6.
            label.Top = (height - label.Height) / 2;
            label.MaximumWidth = width - 2 * Sizes.InnerGap;
        }

        internal void Dispose()
        {
            panel.Dispose();
        }
    }
}
