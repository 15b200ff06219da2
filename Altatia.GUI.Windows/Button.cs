/*
 * Wraps a WPF button as an IButton, forwarding clicks through an adapter and reporting its size as
 * WPF's measured desired size. A dirty flag is set whenever Text or the minimum width changes, and
 * reading Width or Height measures again only while the flag is set.
 */
namespace Altatia.GUI {

    using System;
    using System.Windows;

    using Events;

    internal sealed class Button : Control<System.Windows.Controls.Button>, IButton {

        private readonly ButtonClickedEventHandlerAdapter clicked;
        /// <summary>
        /// Starts false, so reads before any Text or Width assignment return DesiredSize as it
        /// stands, without measuring.
        /// </summary>
        private bool dirty;

        internal Button(CustomDrawableCanvas parent)
            : base(parent, new System.Windows.Controls.Button()) {

            clicked = new ButtonClickedEventHandlerAdapter(Element);
            Element.Foreground = parent.Window.Foreground;
            Element.Padding = new Thickness(12, 3, 12, 3);
        }

        public event Action Clicked {
            add {
                clicked.Register(value);
            }
            remove {
                clicked.Unregister(value);
            }
        }

        public bool IsDefault {
            get {
                return Element.IsDefault;
            }
            set {
                Element.IsDefault = value;
            }
        }

        public override int Width {
            get {
                EnsureSize();
                return Element.DesiredSize.Width.ToInt();
            }
            set {
                // Sets a minimum, not an exact width, so long text can make the reported Width
                // larger than the value set.
                Element.MinWidth = value;
                dirty = true;
            }
        }

        public override int Height {
            get {
                EnsureSize();
                return Element.DesiredSize.Height.ToInt();
            }
            set {
                throw new NotSupportedException();
            }
        }

        public string Text {
            get {
                return Element.Content as string;
            }
            set {
                Element.Content = value;
                dirty = true;
            }
        }

        private void EnsureSize() {
            if (dirty) {
                // Measuring with unlimited space yields the natural size of the content plus the
                // 12 and 3 unit padding on each side.
                Element.Measure(new Size(double.MaxValue, double.MaxValue));
                dirty = false;
            }
        }
    }
}
