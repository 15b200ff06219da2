using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The cover of an album without one: a disc on a plain square.
    /// </summary>
    internal sealed class DefaultCoverRenderer : AbstractColorRenderer<DefaultCoverRenderer> {
        public DefaultCoverRenderer(uint foreground, uint background) : base(foreground, background) { }

        public override void Render(IDrawing drawing) {
            double w = drawing.Width, h = drawing.Height, size = System.Math.Min(w, h);
            // The background is painted first so the disc lies over it. The disc radius is 30% of
            // the shorter side, with an 8% hole.
            PaintRectangle(drawing, background, 0, 0, w, h);
            drawing.CreateCircle(w / 2, h / 2, size * 0.3, color).Intersection(size * 0.08);
        }
    }
}
