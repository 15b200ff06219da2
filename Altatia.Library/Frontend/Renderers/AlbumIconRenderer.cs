/*
 * Draws the album icon as a disc centred in the drawing; Redye gives it in another colour.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// The icon of the albums: a disc.
    /// </summary>
    internal sealed class AlbumIconRenderer : AbstractColorRenderer<AlbumIconRenderer>, IRedyeableRenderer {
        public AlbumIconRenderer(uint color) : base(color) { }

        public IRedyeableRenderer Redye(uint color) {
            return new AlbumIconRenderer(color);
        }

        public override void Render(IDrawing drawing) {
            double size = System.Math.Min(drawing.Width, drawing.Height);
            // Sizes come from the smaller side: in a 20 by 30 drawing the radius is 9 and
            // Intersection gets 2.4.
            drawing.CreateCircle(drawing.Width / 2.0, drawing.Height / 2.0, size * 0.45, color).Intersection(size * 0.12);
        }
    }
}
