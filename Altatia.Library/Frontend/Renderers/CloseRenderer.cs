/*
 * Draws a cross as two diagonal four-point bars.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The close mark: a cross.
    /// </summary>
    internal sealed class CloseRenderer : AbstractColorRenderer<CloseRenderer> {
        public CloseRenderer(uint color) : base(color) { }

        public override void Render(IDrawing drawing) {
            // d is each bar's offset from the corners, a tenth of the smaller side; at 20 by 20, d
            // is 2 and the first bar joins (2,0) and (0,2) to (20,18) and (18,20).
            double w = drawing.Width, h = drawing.Height, d = System.Math.Min(w, h) * 0.1;
            drawing.CreatePath(color).Add(d, 0).Add(w, h - d).Add(w - d, h).Add(0, d);
            drawing.CreatePath(color).Add(w - d, 0).Add(w, d).Add(d, h).Add(0, h - d);
        }
    }
}
