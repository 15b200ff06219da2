/*
 * Acts as the drawing surface handed to a renderer, with a fixed width and height. Each
 * CreateCircle or CreatePath call builds a shape, appends it to the list and returns it, so the
 * caller can keep configuring it. The list keeps creation order, which is the order the shapes are
 * later applied.
 */
using System.Collections.Generic;

namespace Altatia.GUI.Graphics
{
    internal sealed class Drawing : IDrawing
    {
        private readonly int width;
        private readonly int height;
        private readonly IList<Geometry> geometries;

        internal Drawing(int width, int height)
        {
            this.width = width;
            this.height = height;
            this.geometries = new List<Geometry>();
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// ResourceManager reads this list after rendering to turn each shape into a WPF drawing,
        /// in list order.
        /// </summary>
        internal IList<Geometry> Geometries
        {
            get { return geometries; }
        }

        public ICircle CreateCircle(double centerX, double centerY, double radius, uint rgba)
        {
            var circle = new Circle(centerX, centerY, radius, rgba);
            geometries.Add(circle);
            return circle;
        }

        public IPath CreatePath(uint rgba)
        {
            var path = new Path(rgba);
            geometries.Add(path);
            return path;
        }
    }
}
