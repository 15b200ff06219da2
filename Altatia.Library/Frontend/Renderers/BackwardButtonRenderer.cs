/*
 * Draws two left-pointing triangles side by side.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The backward button: two triangles pointing left.
    /// </summary>
    internal sealed class BackwardButtonRenderer : AbstractColorRenderer<BackwardButtonRenderer> {
        public BackwardButtonRenderer(uint color) : base(color) { }

        public override void Render(IDrawing drawing) {
            double w = drawing.Width, h = drawing.Height;
            // x is each triangle's left tip, so they span 0.05 to 0.5 and 0.5 to 0.95 of the width
            // and touch in the middle.
            foreach (double x in new[] { 0.05, 0.5 }) {
                drawing.CreatePath(color).Add(w * (x + 0.45), h * 0.15).Add(w * x, h * 0.5).Add(w * (x + 0.45), h * 0.85);
            }
        }
    }
}
