/*
 * Draws one line of text and keeps its measured size in integer fields. Create builds the
 * FormattedText, measures it and, when the text is wider than MaximumWidth, rebuilds it with an
 * overflow brush and adds a transparent rectangle carrying the full text as a tooltip. Width and
 * Height call CreateIfDirty first, so they always report the current text. Moving the label only
 * needs a location update, except a horizontal move of overflowing text, which rebuilds everything
 * because the overflow brush depends on x.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Altatia.GUI
{
    internal sealed class SinglelineLabel : AbstractLabel, ILabel, IControl
    {
        /// <summary>
        /// Position, natural text size and cap. A maxWidth of Int32.MaxValue means no cap.
        /// </summary>
        private int x;
        private int y;
        private int width;
        private int maxWidth;
        private int height;
        /// <summary>
        /// Mirrors x and y as the point where Draw places the text.
        /// </summary>
        private Point position;
        private FormattedText formattedText;
        /// <summary>
        /// Exists only while the text overflows; otherwise it is null, and Left, Top, Dispose and
        /// VisibilityChanged check for that.
        /// </summary>
        private Rectangle toolTipArea;

        internal SinglelineLabel(CustomDrawableCanvas parent) : base(parent)
        {
            this.x = 0;
            this.y = 0;
            this.width = 0;
            this.maxWidth = Int32.MaxValue;
            this.height = 0;
            this.position = new Point(this.x, this.y);
        }

        // ----- INTERFACE -----
        public int Left
        {
            get
            {
                return this.x;
            }

            // The overflow brush is built from x + maxWidth, so moving overflowing text needs a
            // full rebuild; otherwise only the tooltip rectangle and the location are updated.
            set
            {
                if (value != this.x)
                {
                    this.x = value;
                    this.position.X = this.x;

                    if (this.width > this.maxWidth)
                    {
                        this.InvalidateAll();
                    }
                    else
                    {
                        if (this.toolTipArea != null)
                        {
                            System.Windows.Controls.Canvas.SetLeft(this.toolTipArea, this.x);
                        }

                        this.InvalidateLocation();
                    }
                }
            }
        }

        /// <summary>
        /// The overflow brush does not use y, so a vertical move never needs a rebuild.
        /// </summary>
        public int Top
        {
            get
            {
                return this.y;
            }

            set
            {
                if (value != this.y)
                {
                    this.y = value;
                    this.position.Y = this.y;

                    if (this.toolTipArea != null)
                    {
                        System.Windows.Controls.Canvas.SetTop(this.toolTipArea, this.y);
                    }

                    this.InvalidateLocation();
                }
            }
        }

        /// <summary>
        /// Uses the capped Width, so with Width 80, setting Right to 200 sets Left to 120.
        /// </summary>
        public int Right
        {
            get
            {
                return this.Left + this.Width;
            }

            set
            {
                this.Left = value - this.Width;
            }
        }

        public int Bottom
        {
            get
            {
                return this.Top + this.Height;
            }

            set
            {
                this.Top = value - this.Height;
            }
        }

        /// <summary>
        /// Reports the visible width: text measuring 150 with MaximumWidth 100 gives 100.
        /// </summary>
        public int Width
        {
            get
            {
                this.CreateIfDirty();

                return Math.Min(this.width, this.maxWidth);
            }
        }

        /// <summary>
        /// Changing the cap can switch the label between normal and overflow drawing, so everything
        /// is rebuilt.
        /// </summary>
        public int MaximumWidth
        {
            get
            {
                return this.maxWidth;
            }

            set
            {
                if (value != this.maxWidth)
                {
                    this.maxWidth = value;
                    this.InvalidateAll();
                }
            }
        }

        public int Height
        {
            get
            {
                this.CreateIfDirty();

                return this.height;
            }
        }

        // ----- ABSTRACT -----
        public override void Dispose()
        {
            // The tooltip rectangle was added separately, so it is removed before the base
            // disposes the label.
            if (this.toolTipArea != null)
            {
                this.Remove(this.toolTipArea);
            }

            base.Dispose();
        }

        // ----- OVERRIDE -----
        protected override void VisibilityChanged()
        {
            // The tooltip rectangle is its own element and must follow the label's visibility;
            // Hidden keeps it in layout but invisible.
            if (this.toolTipArea != null)
            {
                this.toolTipArea.Visibility = this.IsVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }

        protected override void Draw(DrawingContext context)
        {
            context.DrawText(this.formattedText, this.position);
        }

        /// <summary>
        /// Runs when the label is dirty; a null Text is drawn as an empty string.
        /// </summary>
        protected override void Create()
        {
            this.formattedText = ResourceManager.GetFormattedText(
                this.Text == null ? String.Empty : this.Text,
                this.Bold,
                this.Italic,
                this.RealFontSize,
                ResourceManager.GetBrush(this.Color), true);

            this.width = Toolkit.ToInt(this.formattedText.Width);
            // Text with no measured height still gets a line height of RealFontSize times
            // FONT_SIZE_FACTOR, so Bottom and layout stay usable.
            this.height = Toolkit.ToInt(
                this.formattedText.Height == 0
                ? this.RealFontSize * FONT_SIZE_FACTOR
                : this.formattedText.Height);

            // Example: x 20, maxWidth 100, text measuring 150 gives an overflow brush edge of 120
            // and a 100-wide tooltip rectangle at (20, y).
            if (this.width > this.maxWidth)
            {
                this.formattedText = ResourceManager.GetFormattedText(
                    this.Text == null ? String.Empty : this.Text,
                    this.Bold,
                    this.Italic,
                    this.RealFontSize,
                    ResourceManager.GetOverflowBrush(this.Color,
                        this.x + this.maxWidth, this.height), true);

                // The rectangle is created once and reused across rebuilds while the text keeps
                // overflowing.
                if (this.toolTipArea == null)
                {
                    this.toolTipArea = new Rectangle();
                    this.toolTipArea.Fill = Brushes.Transparent;
                    this.toolTipArea.Visibility = this.IsVisible ? Visibility.Visible : Visibility.Hidden;
                    this.Add(this.toolTipArea);
                }

                this.toolTipArea.ToolTip = this.Text;
                // Covers only the visible part of the text, so the tooltip shows where the text is
                // actually drawn.
                this.toolTipArea.Width = this.maxWidth;
                this.toolTipArea.Height = this.height;

                System.Windows.Controls.Canvas.SetLeft(this.toolTipArea, this.x);
                System.Windows.Controls.Canvas.SetTop(this.toolTipArea, this.y);
            }
            else if (this.toolTipArea != null)
            {
                // Nulled after removal so other members treat the label as no longer overflowing.
                this.Remove(this.toolTipArea);
                this.toolTipArea = null;
            }
        }
    }
}
