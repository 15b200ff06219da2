/*
 * Draws a dashed border around the whole drawing area in one color: four corner pieces, then
 * straight segments along the top and bottom edges and along the left and right edges. The field
 * height is the border thickness, and width is the length of each dash and each gap. Dashes are
 * centered on each edge, so both ends of an edge match.
 */
using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    internal sealed class DropBoxRenderer: IRedyeableRenderer {
        private readonly uint color;
        private readonly int width;
        private readonly int height;

        public DropBoxRenderer(uint color, int width, int height) {
            this.color = color;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Builds a new instance instead of changing this one, so the sizes carry over and only the
        /// color differs.
        /// </summary>
        public IRedyeableRenderer Redye(uint color) {
            return new DropBoxRenderer(color, width, height);
        }

        public void Render(IDrawing drawing) {
            RenderCorners(drawing);
            RenderHorizontalLines(drawing);
            RenderVerticalLines(drawing);
        }

        /// <summary>
        /// Each corner path stays inside a height-by-height square at its corner, so the edge
        /// segments begin height pixels in from each corner.
        /// </summary>
        private void RenderCorners(IDrawing drawing) {
            drawing.CreatePath(color).Add(0, height).Add(0, 0, height, 0).Add(height, height);
            drawing.CreatePath(color).Add(drawing.Width - height, 0).Add(drawing.Width, 0, drawing.Width, height).Add(drawing.Width - height, height);
            drawing.CreatePath(color).Add(drawing.Width, drawing.Height - height).Add(drawing.Width, drawing.Height,
                                                           drawing.Width - height, drawing.Height).Add(drawing.Width - height, drawing.Height - height);
            drawing.CreatePath(color).Add(height, drawing.Height).Add(0, drawing.Height, 0, drawing.Height - height).Add(height, drawing.Height - height);
        }

        private void RenderHorizontalLines(IDrawing drawing) {
            // Fits n gaps and n-1 dashes in the middle. Example: drawing width 100, width 10,
            // height 5 gives n = 90 / 20 = 4 and centralStart = (100 - 70) / 2 = 15, so the
            // central run spans 15 to 85.
            int centralLineCount = (drawing.Width + width - 4 * height) / (2 * width);
            int centralStart = (drawing.Width - ((centralLineCount * 2) - 1) * width) / 2;
            foreach (int y in new[] { 0, drawing.Height - height }) {
                int x = height;
                // The end segments join each corner to the central run, in the example 5 to 15 and
                // 85 to 95, so both sides are the same length.
                PaintRectangle(drawing, x, y, centralStart - height, height);
                x = centralStart + ((centralLineCount * 2) - 1) * width;
                PaintRectangle(drawing, x, y, drawing.Width - x - height, height);
            }
            // Dashes fill every second slot after the first gap, in the example at 25, 45 and 65.
            for (int x = centralStart + width; x < centralStart + ((centralLineCount * 2) - 1) * width; x += 2 * width) {
                foreach (int y in new[] { 0, drawing.Height - height }) {
                    PaintRectangle(drawing, x, y, width, height);
                }
            }
        }

        private void RenderVerticalLines(IDrawing drawing) {
            int centralLineCount = (drawing.Height + width - 4 * height) / (2 * width);
            int centralStart = (drawing.Height - ((centralLineCount * 2) - 1) * width) / 2;
            foreach (int x in new[] { 0, drawing.Width - height }) {
                int y = height;
                PaintRectangle(drawing, x, y, height, centralStart - height);
                y = centralStart + ((centralLineCount * 2) - 1) * width;
                PaintRectangle(drawing, x, y, height, drawing.Height - y - height);
            }
            for (int y = centralStart + width; y < centralStart + ((centralLineCount * 2) - 1) * width; y += 2 * width) {
                foreach (int x in new[] { 0, drawing.Width - height }) {
                    PaintRectangle(drawing, x, y, height, width);
                }
            }
        }

        /// <summary>
        /// The width and height parameters give the rectangle's size and hide the fields of the
        /// same names.
        /// </summary>
        private void PaintRectangle(IDrawing drawing, int x, int y, int width, int height) {
            drawing.CreatePath(color).Add(x, y).Add(x + width, y).Add(x + width, y + height).Add(x, y + height);
        }
    }
}
