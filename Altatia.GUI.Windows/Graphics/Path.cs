/*
 * Builds a fill-only outline from one or more closed figures with a fluent interface. The first
 * point-only Add after construction or after Intersection starts a new figure at that point. Later
 * Add calls append straight, quadratic or cubic segments to that figure. Apply wraps all figures
 * in one PathGeometry under the base brush.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Altatia.GUI.Graphics
{
    internal sealed class Path : Geometry, IPath
    {
        private readonly IList<PathFigure> figures;
        /// <summary>
        /// Null means no figure is open, so the next point-only Add starts a new figure.
        /// </summary>
        private PathFigure current;

        internal Path(uint rgba) : base(rgba)
        {
            figures = new List<PathFigure>();
        }

        public IPath Intersection()
        {
            // Ends the current figure without adding a segment, so the next point-only Add begins
            // a separate figure. A PathGeometry built from a figure list uses the even-odd fill
            // rule by default, so a figure inside another one is left unfilled.
            current = null;
            return this;
        }

        public IPath Add(double x, double y)
        {
            if (current == null)
            {
                current = new PathFigure();
                // The figure is closed automatically, so the caller does not need to repeat the
                // start point to finish the outline.
                current.IsClosed = true;
                current.StartPoint = new Point(x, y);
                figures.Add(current);
            }
            else
            {
                // The false argument marks the segment as not stroked. Only the brush fill is set
                // by Apply in any case.
                current.Segments.Add(new LineSegment(new Point(x, y), false));
            }
            return this;
        }

        public IPath Add(double controlX, double controlY, double x, double y)
        {
            if (current == null)
            {
                // Curves need a start point, so a curve cannot be the first call of a figure.
                throw new InvalidOperationException("Start point must be set before");
            }
            current.Segments.Add(new QuadraticBezierSegment(new Point(controlX, controlY), new Point(x, y), false));
            return this;
        }

        public IPath Add(double startControlX, double startControlY, double endControlX, double endControlY, double x, double y)
        {
            if (current == null)
            {
                throw new InvalidOperationException("Start point must be set before");
            }
            current.Segments.Add(new BezierSegment(new Point(startControlX, startControlY), new Point(endControlX, endControlY), new Point(x, y), false));
            return this;
        }

        internal override void Apply(GeometryDrawing drawing)
        {
            base.Apply(drawing);
            drawing.Geometry = new PathGeometry(figures);
        }
    }
}
