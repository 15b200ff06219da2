/*
 * Wraps a WPF ScrollViewer around a canvas of its own, which serves as this container's Canvas for
 * children and click events. Only the vertical scroll bar can appear. Content height is set
 * through the canvas's MinHeight, and reading content size or changing the scroll position forces
 * a layout pass so the values are current at once.
 */
namespace Altatia.GUI {

    using System;
    using System.Windows.Controls;
    using Altatia.GUI.Events;

    internal sealed class ScrollPanel : AbstractContainerControl<ScrollViewer>, IScrollPanel {

        private readonly ScrollChangedEventHandlerAdapter scrolled;

        internal ScrollPanel(CustomDrawableCanvas parent)
            : base(parent, new ScrollViewer()) {
            scrolled = new ScrollChangedEventHandlerAdapter(Element);

            Element.Content = new CustomDrawableCanvas(parent.Window);
            // Starts non-focusable, so the base class makes it focusable and adds its
            // click-to-focus handlers once a click event is subscribed.
            Element.Focusable = false;
            // Hidden, unlike Disabled, still gives the content unlimited width during layout while
            // showing no horizontal bar.
            Element.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            Element.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        public event Action Scrolled {
            add {
                scrolled.Register(value);
            }
            remove {
                scrolled.Unregister(value);
            }
        }

        public int ScrollPosition {
            get {
                return Element.VerticalOffset.ToInt();
            }
            set {
                // Skips the scroll and the layout pass when the rounded offset is already at the
                // requested value.
                if (value != Element.VerticalOffset.ToInt()) {
                    Element.ScrollToVerticalOffset(value);
                    // Runs layout now so VerticalOffset already reports the new position when it
                    // is read straight afterwards.
                    Element.UpdateLayout();
                }
            }
        }

        public int ContentHeight {
            get {
                Element.UpdateLayout();
                return Canvas.RenderSize.Height.ToInt();
            }
            set {
                // Sets only a minimum, so ContentHeight reads the rendered height, which can be
                // larger than the value set.
                Canvas.MinHeight = value;
                // Makes the viewer recompute its scroll extent for the new minimum height.
                Element.InvalidateScrollInfo();
            }
        }

        public int ContentWidth {
            get {
                Element.UpdateLayout();
                return Canvas.RenderSize.Width.ToInt();
            }
        }

        public int ScrollBarWidth {
            get {
                // The system scroll bar width, returned whether or not the bar is currently shown.
                return Convert.ToInt32(System.Windows.SystemParameters.VerticalScrollBarWidth);
            }

        }

        /// <summary>
        /// Cast on every read, so Element.Content must remain the canvas assigned in the
        /// constructor.
        /// </summary>
        protected override CustomDrawableCanvas Canvas {
            get {
                return (CustomDrawableCanvas)Element.Content;
            }
        }
    }
}
