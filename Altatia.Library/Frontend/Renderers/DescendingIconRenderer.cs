using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The mark of a descending sort order: a triangle pointing down.
    /// </summary>
    internal sealed class DescendingIconRenderer : AbstractColorRenderer<DescendingIconRenderer> {
        public DescendingIconRenderer(uint color) : base(color) { }

        public override void Render(IDrawing drawing) {
            // This mirrors the ascending mark: the base runs at 25% height from 10% to 90% of the
            // width, and the point is at the centre, 75% down.
            drawing.CreatePath(color).Add(drawing.Width * 0.1, drawing.Height * 0.25).Add(drawing.Width * 0.9, drawing.Height * 0.25)
                .Add(drawing.Width * 0.5, drawing.Height * 0.75);
        }
    }
}
