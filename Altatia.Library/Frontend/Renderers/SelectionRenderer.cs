/*
 * Draws a rounded rectangle over the whole drawing, in the colourful background colour unless
 * another is given; Redye gives a copy in another colour.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// A rounded rectangle filling the drawing: the frame behind a selected or hovered item.
    /// </summary>
    internal sealed class SelectionRenderer : AbstractColorRenderer<SelectionRenderer>, IRedyeableRenderer {
        public SelectionRenderer() : base(Colors.ColorfulBackground) { }

        public SelectionRenderer(uint color) : base(color) { }

        public IRedyeableRenderer Redye(uint color) {
            return new SelectionRenderer(color);
        }

        public override void Render(IDrawing drawing) {
            // The corner radius is 4 but at most half the smaller side, so opposite corners never
            // overlap: a 20 by 6 drawing gets radius 3.
            double r = System.Math.Min(4, System.Math.Min(drawing.Width, drawing.Height) / 2.0);
            double w = drawing.Width, h = drawing.Height;
            drawing.CreatePath(color).Add(r, 0).Add(w - r, 0).Add(w, 0, w, r).Add(w, h - r).Add(w, h, w - r, h)
                .Add(r, h).Add(0, h, 0, h - r).Add(0, r).Add(0, 0, r, 0);
        }
    }
}
