/*
 * Wraps a WPF popup as a container whose child is its own canvas, so the inherited factory methods
 * and click events work on that canvas and not on the parent's. IsVisible maps to IsOpen, and Left
 * and Top map to the popup's horizontal and vertical offsets, which count relative to its
 * placement target because Placement is Relative.
 */
namespace Altatia.GUI {

    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using Altatia.GUI.Events;

    internal sealed class Popup : AbstractContainerControl<System.Windows.Controls.Primitives.Popup>, IPopup {
        
        private readonly CustomDrawableCanvas canvas;

        private readonly PopupClosedEventHandlerAdapter closed;

        public Popup(CustomDrawableCanvas parent)
            : base(parent, new System.Windows.Controls.Primitives.Popup()) {
            // A separate canvas on the same window; it is returned by Canvas and becomes the
            // popup's content below.
            canvas = new CustomDrawableCanvas(parent.Window);

            closed = new PopupClosedEventHandlerAdapter(Element);

            Element.Placement = PlacementMode.Relative;
            // With StaysOpen false, WPF closes the popup by itself when the user clicks outside
            // it.
            Element.StaysOpen = false;
            Element.Child = canvas;
        }

        public event Action Closed {
            add {
                closed.Register(value);
            }
            remove {
                closed.Unregister(value);
            }
        }

        public override bool IsVisible {
            get {
                return Element.IsOpen;
            }
            set {
                Element.IsOpen = value;
            }
        }

        public uint BackgroundColor {
            get {
                return (canvas.Background as System.Windows.Media.SolidColorBrush).ToRGBA();
            }
            set {
                canvas.Background = ResourceManager.GetBrush(value);
            }
        }

        public override int Left {
            get {
                return Element.HorizontalOffset.ToInt();
            }
            set {
                Element.HorizontalOffset = value;
            }
        }

        public override int Top {
            get {
                return Element.VerticalOffset.ToInt();
            }
            set {
                Element.VerticalOffset = value;
            }
        }

        /// <summary>
        /// The base class builds children and click adapters on this inner canvas.
        /// </summary>
        protected override CustomDrawableCanvas Canvas {
            get {
                return canvas;
            }
        }
    }
}
