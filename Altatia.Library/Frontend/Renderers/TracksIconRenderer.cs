/*
 * Draws three horizontal lines; Redye gives the same icon in another colour.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The icon of the tracks: three lines of a list.
    /// </summary>
    internal sealed class TracksIconRenderer : AbstractColorRenderer<TracksIconRenderer>, IRedyeableRenderer {
        public TracksIconRenderer(uint color) : base(color) { }

        public IRedyeableRenderer Redye(uint color) {
            return new TracksIconRenderer(color);
        }

        public override void Render(IDrawing drawing) {
            double w = drawing.Width, h = drawing.Height;
            // Lines are 0.1 tall and start 0.3 apart, leaving 0.2 gaps, and span 0.1 to 0.9 of the
            // width.
            foreach (double y in new[] { 0.15, 0.45, 0.75 }) {
                PaintRectangle(drawing, color, w * 0.1, h * y, w * 0.8, h * 0.1);
            }
        }
    }
}
