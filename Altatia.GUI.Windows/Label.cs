/*
 * Draws a single line of styled text on a custom drawable canvas. Property setters store position,
 * style and text, then ask for either a full rebuild (InvalidateAll) or only a relocation
 * (InvalidateLocation). Create builds the formatted text and measures it, and Draw paints it at
 * the stored point. When the measured width exceeds MaximumWidth, Create rebuilds the text with an
 * overflow brush and lays a transparent rectangle over the shown area that carries the full text
 * as a tooltip. Create removes that rectangle again once the text fits.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Altatia.GUI
{
    sealed class Label : Drawable, ILabel
    {
        /// <summary>
        /// Gives the fallback height when the formatted text measures zero high. For example, a
        /// font size of 12 gives 16.
        /// </summary>
        const double FONT_SIZE_FACTOR = 4.0 / 3.0;
        int x;
        int y;

        int width;
        /// <summary>
        /// Starts at int.MaxValue, so no overflow handling happens until a smaller limit is set.
        /// </summary>
        int maxWidth;
        int height;

        bool bold;
        bool italic;
        uint rgba;
        double fontSize;
        string text;

        /// <summary>
        /// Holds the same coordinates as x and y in the point type that Draw needs, so both setters
        /// update it along with the field.
        /// </summary>
        System.Windows.Point position;
        FormattedText formattedText;
        Rectangle toolTipArea;

        internal Label(CustomDrawableCanvas parent)
            : base(parent)
        {
            this.x = 0;
            this.y = 0;
            this.width = 0;
            this.maxWidth = int.MaxValue;
            this.height = 0;
            this.position = new System.Windows.Point(this.x, this.y);
            this.bold = false;
            this.italic = false;
            // Takes its starting colour and font size from the window, so the window foreground
            // must be a SolidColorBrush here.
            this.rgba = (parent.Window.Foreground as SolidColorBrush).Color.ToRGBA();
            this.fontSize = parent.Window.FontSize;
        }

        public override void Dispose()
        {
            // The tooltip rectangle exists only while the text overflows, so it may be null here.
            if (this.toolTipArea != null)
            {
                this.Remove(this.toolTipArea);
            }

            base.Dispose();
        }
        #region ILabel

        public int Left
        {
            get
            {
                return this.x;
            }
            set
            {
                if (value != this.x)
                {
                    this.x = value;
                    this.position.X = this.x;
                    // The overflow brush was built using the right edge x + maxWidth, so a
                    // horizontal move while overflowing needs a full rebuild. Otherwise only the
                    // tooltip and drawing position move.
                    if (this.width > this.maxWidth)
                    {
                        this.InvalidateAll();
                    }
                    else
                    {
                        if (this.toolTipArea != null)
                        {
                            Canvas.SetLeft(this.toolTipArea, this.x);
                        }

                        this.InvalidateLocation();
                    }
                }
            }
        }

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
                    // A vertical move does not change the overflow brush, so shifting the tooltip
                    // and relocating is enough.
                    if (this.toolTipArea != null)
                    {
                        Canvas.SetTop(this.toolTipArea, this.y);
                    }

                    this.InvalidateLocation();
                }
            }
        }

        public int Right
        {
            get
            {
                return this.Left + this.Width;
            }
            set
            {
                // Uses the current Width, which may run creation first. With Width 50, setting
                // Right to 200 puts Left at 150.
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

        public int Width
        {
            get
            {
                this.CreateIfDirty();
                // Reports the clipped width. With a measured width of 180 and a maximum of 120, it
                // returns 120.
                return Math.Min(this.width, this.maxWidth);
            }
        }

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
                    // Create makes the overflow decision, so a new limit needs a full rebuild.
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

        public int FontSize
        {
            get
            {
                // The size is kept as a double and rounded through ToInt when read back.
                return this.fontSize.ToInt();
            }
            set
            {
                if (value != this.fontSize)
                {
                    this.fontSize = value;
                    this.InvalidateAll();
                }
            }
        }

        public bool Bold
        {
            get
            {
                return this.bold;
            }
            set
            {
                if (value != this.bold)
                {
                    this.bold = value;
                    this.InvalidateAll();
                }
            }
        }

        public bool Italic
        {
            get
            {
                return this.italic;
            }
            set
            {
                if (value != this.italic)
                {
                    this.italic = value;
                    this.InvalidateAll();
                }
            }
        }

        public uint Color
        {
            get
            {
                return this.rgba;
            }
            set
            {
                if (value != this.rgba)
                {
                    this.rgba = value;
                    this.InvalidateAll();
                }
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                if (value != this.text)
                {
                    this.text = value;
                    this.InvalidateAll();
                }
            }
        }
        #endregion
        protected override void VisibilityChanged()
        {
            if (this.toolTipArea != null)
            {
                // Hidden rather than collapsed, so the rectangle keeps its size and place on the
                // canvas.
                this.toolTipArea.Visibility = this.IsVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        protected override void Draw(System.Windows.Media.DrawingContext context)
        {
            context.DrawText(this.formattedText, this.position);
        }

        protected override void Create()
        {
            // A null text is drawn as an empty string.
            this.formattedText = ResourceManager.GetFormattedText(this.text ?? string.Empty, this.bold, this.italic, this.fontSize, ResourceManager.GetBrush(this.rgba));
            this.width = this.formattedText.Width.ToInt();
            // Empty text can measure zero high, so the fallback derived from the font size keeps
            // the label from having no height.
            this.height = (this.formattedText.Height == 0 ? this.fontSize * FONT_SIZE_FACTOR : this.formattedText.Height).ToInt();
            if (this.width > maxWidth)
            {
                // Rebuilds the same text with a brush given the clip edge (x + maxWidth) and the
                // height, so drawing past the limit is handled by the brush.
                this.formattedText = ResourceManager.GetFormattedText(this.text ?? string.Empty,
                    this.bold, this.italic, this.fontSize,
                    ResourceManager.GetOverflowBrush(this.rgba, this.x + this.maxWidth, this.height));
                // Created once and reused across rebuilds while the text keeps overflowing.
                if (this.toolTipArea == null)
                {
                    this.toolTipArea = new Rectangle();
                    this.toolTipArea.Fill = System.Windows.Media.Brushes.Transparent;
                    this.toolTipArea.Visibility = this.IsVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    this.Add(this.toolTipArea);
                }
                this.toolTipArea.ToolTip = this.text;
                // Covers exactly the visible part, maxWidth by height at (x, y), so hovering over
                // the clipped text shows the full text.
                this.toolTipArea.Width = this.maxWidth;
                this.toolTipArea.Height = this.height;
                Canvas.SetLeft(this.toolTipArea, this.x);
                Canvas.SetTop(this.toolTipArea, this.y);
            }
            else if (this.toolTipArea != null)
            {
                // Clearing the field as well keeps Dispose, VisibilityChanged and the position
                // setters from touching a rectangle that has already been removed.
                this.Remove(this.toolTipArea);
                this.toolTipArea = null;
            }
        }
    }
}
