using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The mark of an ascending sort order: a triangle pointing up.
    /// </summary>
    internal sealed class AscendingIconRenderer : AbstractColorRenderer<AscendingIconRenderer> {
        public AscendingIconRenderer(uint color) : base(color) { }

        public override void Render(IDrawing drawing) {
            // The base corners sit at 10% and 90% of the width at 75% height, and the apex is at
            // the top centre, at 25%.
            drawing.CreatePath(color).Add(drawing.Width * 0.1, drawing.Height * 0.75).Add(drawing.Width * 0.5, drawing.Height * 0.25)
                .Add(drawing.Width * 0.9, drawing.Height * 0.75);
        }
    }
}
