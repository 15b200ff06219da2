/*
 * Mirrors the backward button: two right-pointing triangles side by side.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The forward button: two triangles pointing right.
    /// </summary>
    internal sealed class ForwardButtonRenderer : AbstractColorRenderer<ForwardButtonRenderer> {
        public ForwardButtonRenderer(uint color) : base(color) { }

        public override void Render(IDrawing drawing) {
            double w = drawing.Width, h = drawing.Height;
            // x is each triangle's flat side and x + 0.45 its tip, so they cover 0.05 to 0.5 and
            // 0.5 to 0.95 of the width.
            foreach (double x in new[] { 0.05, 0.5 }) {
                drawing.CreatePath(color).Add(w * x, h * 0.15).Add(w * (x + 0.45), h * 0.5).Add(w * x, h * 0.85);
            }
        }
    }
}
