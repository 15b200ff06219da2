/*
 * Draws two long lines, a short third line and a right-pointing triangle beside it; Redye gives
 * the same icon in another colour.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The icon of a playlist: lines of a list and a play mark.
    /// </summary>
    internal sealed class PlaylistIconRenderer : AbstractColorRenderer<PlaylistIconRenderer>, IRedyeableRenderer {
        public PlaylistIconRenderer(uint color) : base(color) { }

        public IRedyeableRenderer Redye(uint color) {
            return new PlaylistIconRenderer(color);
        }

        public override void Render(IDrawing drawing) {
            double w = drawing.Width, h = drawing.Height;
            foreach (double y in new[] { 0.15, 0.4 }) {
                PaintRectangle(drawing, color, w * 0.1, h * y, w * 0.8, h * 0.1);
            }
            // The third line is only 0.35 wide so that the triangle, from 0.6 to 0.9 of the width,
            // fits beside it at the same height.
            PaintRectangle(drawing, color, w * 0.1, h * 0.65, w * 0.35, h * 0.1);
            drawing.CreatePath(color).Add(w * 0.6, h * 0.6).Add(w * 0.9, h * 0.75).Add(w * 0.6, h * 0.9);
        }
    }
}
