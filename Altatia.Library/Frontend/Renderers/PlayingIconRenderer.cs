/*
 * Draws four bars of differing heights that all end at 0.9 of the height; Redye gives it in
 * another colour.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The icon of the playing queue: the bars of a level meter.
    /// </summary>
    internal sealed class PlayingIconRenderer : AbstractColorRenderer<PlayingIconRenderer>, IRedyeableRenderer {
        public PlayingIconRenderer(uint color) : base(color) { }

        public IRedyeableRenderer Redye(uint color) {
            return new PlayingIconRenderer(color);
        }

        public override void Render(IDrawing drawing) {
            double w = drawing.Width, h = drawing.Height;
            double[] tops = { 0.5, 0.15, 0.35, 0.25 };
            for (int i = 0; i < tops.Length; i++) {
                // Bars start 0.22 apart and are 0.14 wide, leaving 0.08 gaps; e.g. the second
                // starts at 0.32 and, with top 0.15, is 0.75 tall.
                double x = w * (0.1 + i * 0.22);
                PaintRectangle(drawing, color, x, h * tops[i], w * 0.14, h * (0.9 - tops[i]));
            }
        }
    }
}
