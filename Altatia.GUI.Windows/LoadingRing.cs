/*
 * Draws a loading ring as a vector image and rotates it forever with a WPF storyboard. Size, color
 * and thickness are kept in fields, and changing any of them builds a new drawing from all three.
 * Width, Height and Size all set the same square size and move the rotation centre with it, so the
 * ring spins in place. The storyboard starts in the constructor, before any size or color is
 * given, so the image has no source until one of those setters runs.
 */
namespace Altatia.GUI {
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    internal sealed class LoadingRing : Control<System.Windows.Controls.Image>, ILoadingRing {

        private readonly RotateTransform transform;
        private readonly Storyboard storyboard;
        private readonly DoubleAnimation animation;

        /// <summary>
        /// Written by Width, Height and Size alike, so setting Width also changes Height to the
        /// same value.
        /// </summary>
        private int size;

        private uint color;
        private int thickness;

        internal LoadingRing(CustomDrawableCanvas parent)
            : base(parent, new System.Windows.Controls.Image()) {
            transform = new RotateTransform();
            Element.RenderTransform = transform;

            // Turns the angle from 0 to 360 degrees; the duration starts as Forever and is
            // replaced when Duration is set.
            animation = new DoubleAnimation(0, 360, System.Windows.Duration.Forever);
            Storyboard.SetTarget(animation, Element);
            // Targets Angle on the RotateTransform assigned above, so RenderTransform must stay
            // that RotateTransform for the animation to apply.
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));

            storyboard = new Storyboard();
            // Repeats each full turn without end.
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Children.Add(animation);

            storyboard.Begin();
        }

        public override int Width {
            get {
                return Element.Width.ToInt();
            }
            set {
                UpdateSize(value);
                UpdateSource();
            }
        }

        public override int Height {
            get {
                return Element.Height.ToInt();
            }
            set {
                UpdateSize(value);
                UpdateSource();
            }
        }

        public int Size {
            get {
                return size;
            }
            set {
                UpdateSize(value);
                UpdateSource();
            }
        }

        public uint Color {
            get {
                return color;
            }
            set {
                color = value;
                UpdateSource();
            }
        }

        public int Thickness {
            get {
                return thickness;
            }
            set {
                thickness = value;
                UpdateSource();
            }
        }

        public TimeSpan Duration {
            get {
                // While the duration is still Forever, Duration.TimeSpan throws
                // InvalidOperationException, so this must not be read before Duration has been
                // set.
                return animation.Duration.TimeSpan;
            }
            set {
                animation.Duration = new System.Windows.Duration(value);
                // Begin restarts the storyboard, so the new duration takes effect and the rotation
                // starts again from 0 degrees.
                storyboard.Begin();
            }
        }

        private void UpdateSize(int value) {
            size = value;

            Element.Width = value;
            Element.Height = value;

            // Rotating about the middle keeps the ring in place; a size of 32 gives a centre of
            // (16, 16).
            transform.CenterX = value / 2.0;
            transform.CenterY = value / 2.0;
        }

        /// <summary>
        /// Builds the ring as the outer disc minus the union of the inner disc and a wedge, which
        /// leaves a ring of the given thickness with a gap in it. With size 40 and thickness 4, the
        /// radii are 20 and 16 around (20, 20), and the wedge runs from the centre through (20, 0),
        /// (40, 0) and (40, 10), removing about 63 degrees clockwise from twelve o'clock.
        /// </summary>
        private void UpdateSource() {
            var drawing = new DrawingGroup();
            var outer = new EllipseGeometry(new Point(size / 2.0, size / 2.0), size / 2.0, size / 2.0);
            var inner = new EllipseGeometry(new Point(size / 2.0, size / 2.0), size / 2.0 - thickness, size / 2.0 - thickness);
            var cut = new PathGeometry();
            var path = new PathFigure();
            path.StartPoint = new Point(size / 2.0, size / 2.0);
            path.Segments.Add(new LineSegment(new Point(size / 2.0, 0), false));
            path.Segments.Add(new LineSegment(new Point(size, 0), false));
            path.Segments.Add(new LineSegment(new Point(size, size / 4.0), false));
            // Closing the figure joins (size, size/4) back to the centre; the segments are not
            // stroked because only their area is used.
            path.IsClosed = true;
            cut.Figures.Add(path);
            var geometry = new GeometryDrawing();
            geometry.Geometry = new CombinedGeometry(GeometryCombineMode.Exclude, outer, new CombinedGeometry(GeometryCombineMode.Union, inner, cut));
            geometry.Brush = ResourceManager.GetBrush(color);
            drawing.Children.Add(geometry);
            var source = new DrawingImage(drawing);
            // A frozen image can no longer be changed, so every update builds and assigns a new
            // one.
            source.Freeze();
            Element.Source = source;
        }
    }
}
