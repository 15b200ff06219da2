using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The overlay on a hovered album cover: a veil with a play mark.
    /// </summary>
    internal sealed class OverlayRenderer : AbstractColorRenderer<OverlayRenderer> {
        public OverlayRenderer(uint foreground, uint background) : base(foreground, background) { }

        public override void Render(IDrawing drawing) {
            double w = drawing.Width, h = drawing.Height;
            // The veil in the background colour comes first, so the play mark lies on top of it.
            PaintRectangle(drawing, background, 0, 0, w, h);
            drawing.CreatePath(color).Add(w * 0.4, h * 0.35).Add(w * 0.65, h * 0.5).Add(w * 0.4, h * 0.65);
        }
    }
}
