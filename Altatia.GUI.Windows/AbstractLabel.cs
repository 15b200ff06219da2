namespace Altatia.GUI {
    using System.Windows;
    using System.Windows.Media;

    using Point = System.Windows.Point;

    internal abstract class AbstractLabel : Drawable {

        /// <summary>
        /// Ratio of 96 to 72. It sets the fallback line height when the text measures zero high:
        /// size 12 gives 16.
        /// </summary>
        protected const double FONT_SIZE_FACTOR = (96.0 / 72.0);

        private bool bold;
        private bool italic;

        private uint rgba;
        private double fontSize;

        private string text;

        internal AbstractLabel(CustomDrawableCanvas parent)
            : base(parent) {
            bold = false;
            italic = false;

            // The window's foreground must be a SolidColorBrush, or the cast here yields null.
            rgba = (parent.Window.Foreground as SolidColorBrush).Color.ToRGBA();
            fontSize = parent.Window.FontSize;
        }

        /// <summary>
        /// The getter returns a whole number while the stored size can stay fractional when taken
        /// from the window. RealFontSize exposes the unrounded value.
        /// </summary>
        public int FontSize {
            get {
                return fontSize.ToInt();
            }
            set {
                // Each setter invalidates only on an actual change, so assigning the same value
                // again causes no rebuild.
                if (value != fontSize) {
                    fontSize = value;
                    InvalidateAll();
                }
            }
        }

        public bool Bold {
            get {
                return bold;
            }
            set {
                if (value != bold) {
                    bold = value;
                    InvalidateAll();
                }
            }
        }

        public bool Italic {
            get {
                return italic;
            }
            set {
                if (value != italic) {
                    italic = value;
                    InvalidateAll();
                }
            }
        }

        public uint Color {
            get {
                return rgba;
            }
            set {
                if (value != rgba) {
                    rgba = value;
                    InvalidateAll();
                }
            }
        }

        public string Text {
            get {
                return text;
            }
            set {
                // String inequality compares contents, so setting equal text does not invalidate.
                if (value != text) {
                    text = value;
                    InvalidateAll();
                }
            }
        }

        protected double RealFontSize {
            get {
                return fontSize;
            } 
        }
    }

    /// <summary>
    /// A width of zero or less means natural width with no wrapping. A positive width wraps the
    /// text at that width.
    /// </summary>
    internal sealed class MultilineLabel : AbstractLabel, IMultilineLabel {

        private int x;
        private int y;
        private int width;
        private int height;

        private Point position;
        private System.Windows.Media.FormattedText formattedText;

        private int realWidth;

        internal MultilineLabel(CustomDrawableCanvas parent)
            : base(parent) {
            x = 0;
            y = 0;
            width = 0;
            height = 0;

            position = new Point(x, y);
        }

        public int Left {
            get {
                return x;
            }
            set {
                if (value != x) {
                    x = value;
                    // The position is kept in sync here, so a move only invalidates the location
                    // and the text is not rebuilt.
                    position.X = x;
                    InvalidateLocation();
                }
            }
        }

        public int Top {
            get {
                return y;
            }
            set {
                if (value != y) {
                    y = value;
                    position.Y = y;
                    InvalidateLocation();
                }
            }
        }

        public int Right {
            get {
                return Left + Width;
            }
            set {
                // This moves the label so its right edge lands on the value. It never resizes.
                Left = value - Width;
            }
        }

        public int Bottom {
            get {
                return Top + Height;
            }
            set {
                Top = value - Height;
            }
        }

        public int Width {
            get {
                // With no fixed width, the width is measured, so the text is built first if it is
                // stale.
                if (width <= 0) {
                    CreateIfDirty();
                    return realWidth;
                }
                return width;
            }
            set {
                width = value;
                InvalidateAll();
            }
        }

        public int Height {
            get {
                // The height is always measured and has no setter.
                CreateIfDirty();
                return height;
            }
        }

        protected override void VisibilityChanged() {
            // do nothing since this is not a control
        }

        protected override void Draw(DrawingContext context) {
            if (width <= 0) {
                context.DrawText(formattedText, position);
            } else {
                // The wrap width is restored in finally, so the object keeps its own MaxTextWidth
                // between calls even if drawing throws.
                var originalWidth = formattedText.MaxTextWidth;
                try {
                    formattedText.MaxTextWidth = width;
                    context.DrawText(formattedText, position);
                } finally {
                    formattedText.MaxTextWidth = originalWidth;
                }
            }
        }

        protected override void Create() {
            formattedText = ResourceManager.GetFormattedText(Text ?? string.Empty, Bold, Italic, RealFontSize, ResourceManager.GetBrush(Color), false);
            if (width <= 0) {
                realWidth = formattedText.Width.ToInt();
                // Empty text measures zero high. Falling back to one line keeps the label a line
                // tall.
                height = (formattedText.Height == 0 ? (RealFontSize * FONT_SIZE_FACTOR) : formattedText.Height).ToInt();
            } else {
                var originalWidth = formattedText.MaxTextWidth;
                try {
                    formattedText.MaxTextWidth = width;
                    height = (formattedText.Height == 0 ? (RealFontSize * FONT_SIZE_FACTOR) : formattedText.Height).ToInt();
                } finally {
                    formattedText.MaxTextWidth = originalWidth;
                }
            }
        }
    }
}
