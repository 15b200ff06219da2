/*
 * Draws one right-pointing triangle.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The play button: a triangle pointing right.
    /// </summary>
    internal sealed class PlayButtonRenderer : AbstractColorRenderer<PlayButtonRenderer> {
        public PlayButtonRenderer(uint color) : base(color) { }

        public override void Render(IDrawing drawing) {
            // The flat side stands at 0.2 of the width from 0.1 to 0.9 of the height, and the tip
            // at 0.85 of the width, vertically centred.
            drawing.CreatePath(color).Add(drawing.Width * 0.2, drawing.Height * 0.1).Add(drawing.Width * 0.85, drawing.Height * 0.5)
                .Add(drawing.Width * 0.2, drawing.Height * 0.9);
        }
    }
}
