/*
 * Draws progress as a filled rectangle whose drawn width is the full width times the progress
 * fraction, clamped between 0 and the full width. The full width is kept in a field, so Width
 * reports the whole bar rather than the filled part, and setting either Width or Progress
 * recomputes the rectangle.
 */
namespace Altatia.GUI {

    using System.Windows.Shapes;

    internal sealed class ProgressBar : Control<Rectangle>, IProgressBar {

        /// <summary>
        /// Holds the raw value as set; values outside 0 to 1 are clamped only when the width is
        /// computed, and the getter returns them unchanged.
        /// </summary>
        private double progress;
        private double width;

        internal ProgressBar(CustomDrawableCanvas parent)
            : base(parent, new Rectangle()) {
            progress = 0;
            width = 0;
        }

        public override int Width {
            get {
                return width.ToInt();
            }
            set {
                width = value;
                // With width 200 and progress 0.25 the rectangle is 50 wide; progress 1.5 gives
                // min(200, 300) = 200; a negative progress, or a negative width, gives 0.
                Element.Width = System.Math.Max(0, System.Math.Min(width, width * progress));
            }
        }

        public override int Height {
            get {
                return Element.Height.ToInt();
            }
            set {
                Element.Height = value;
            }
        }

        public uint Color {
            get {
                return (Element.Fill as System.Windows.Media.SolidColorBrush).ToRGBA();
            }
            set {
                Element.Fill = ResourceManager.GetBrush(value);
            }
        }

        public double Progress {
            get {
                return progress;
            }
            set {
                progress = value;
                Element.Width = System.Math.Max(0, System.Math.Min(width, width * progress));
            }
        }
    }
}
