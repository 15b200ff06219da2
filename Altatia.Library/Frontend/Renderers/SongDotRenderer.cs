using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The mark of a song that is neither playing nor hovered: a small dot.
    /// </summary>
    internal sealed class SongDotRenderer : AbstractColorRenderer<SongDotRenderer> {
        public SongDotRenderer(uint color) : base(color) { }

        public override void Render(IDrawing drawing) {
            // The radius is a sixth of the shorter side, so the dot spans a third: 18 gives radius
            // 3.
            drawing.CreateCircle(drawing.Width / 2.0, drawing.Height / 2.0, System.Math.Min(drawing.Width, drawing.Height) / 6.0, color);
        }
    }
}
