/*
 * Base for drawable shapes: it stores a packed rgba fill color, and Apply sets the cached solid
 * brush, which subclasses call before setting their own geometry.
 */
using System.Windows;
using System.Windows.Media;

namespace Altatia.GUI.Graphics
{
    internal abstract class Geometry
    {
        private readonly uint rgba;

        protected Geometry(uint rgba)
        {
            this.rgba = rgba;
        }

        internal virtual void Apply(GeometryDrawing drawing)
        {
            drawing.Brush = ResourceManager.GetBrush(rgba);
        }
    }
}
