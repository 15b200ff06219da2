/*
 * Describes a filled disc, or a ring when an inner radius has been set. Apply sets the brush
 * through the base class, then builds either a single ellipse or the outer ellipse with the inner
 * one cut out of it.
 */
using System.Windows;
using System.Windows.Media;

namespace Altatia.GUI.Graphics
{
    internal sealed class Circle : Geometry, ICircle
    {
        private double centerX;
        private double centerY;
        private double outerRadius;
        private double innerRadius;

        public Circle(double centerX, double centerY, double radius, uint rgba) : base(rgba)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            this.outerRadius = radius;
        }

        public void Intersection(double radius)
        {
            // Any value at or below zero keeps the full disc, since Apply only cuts a hole when
            // innerRadius is above zero.
            innerRadius = radius;
        }

        internal override void Apply(GeometryDrawing drawing)
        {
            base.Apply(drawing);
            // Exclude removes the inner ellipse from the outer one. For example, outer 10 and
            // inner 4 around the same center leave a ring 6 units wide.
            if (innerRadius > 0)
            {
                var outer = new EllipseGeometry(new Point(centerX, centerY), outerRadius, outerRadius);
                var inner = new EllipseGeometry(new Point(centerX, centerY), innerRadius, innerRadius);
                drawing.Geometry = new CombinedGeometry(GeometryCombineMode.Exclude, outer, inner);
            }
            else
            {
                drawing.Geometry = new EllipseGeometry(new Point(centerX, centerY), outerRadius, outerRadius);
            }
        }
    }
}
