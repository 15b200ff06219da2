/*
 * Draws two vertical bars.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The pause button: two bars.
    /// </summary>
    internal sealed class PauseButtonRenderer : AbstractColorRenderer<PauseButtonRenderer> {
        public PauseButtonRenderer(uint color) : base(color) { }

        public override void Render(IDrawing drawing) {
            double w = drawing.Width, h = drawing.Height;
            // Each bar is 0.2 of the width wide, starting at 0.2 and 0.6, leaving a 0.2 gap; both
            // run from 0.1 to 0.9 of the height.
            foreach (double x in new[] { 0.2, 0.6 }) {
                PaintRectangle(drawing, color, w * x, h * 0.1, w * 0.2, h * 0.8);
            }
        }
    }
}
