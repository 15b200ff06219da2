using Altatia.GUI.Events;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Altatia.GUI {

    /// <summary>
    /// Represents an abstract text input control.
    /// </summary>
    internal abstract class AbstractText : Control<System.Windows.Controls.TextBox> {

        private readonly FocusGainedEventHandlerAdapter focusGained;
        private readonly FocusLostEventHandlerAdapter focusLost;
        private readonly KeyPressedEventHandlerAdapter keyPressed;
        private readonly TextChangedEventHandlerAdapter textChanged;

        /// <summary>
        /// The adapters are bound to the inner TextBox, so the public events report that box's
        /// focus, key and text changes. The text colour starts from the parent window's foreground.
        /// </summary>
        internal AbstractText (CustomDrawableCanvas parent) : base(parent, new System.Windows.Controls.TextBox()) {
            this.focusGained = new FocusGainedEventHandlerAdapter(Element);
            this.focusLost = new FocusLostEventHandlerAdapter(Element);
            this.keyPressed = new KeyPressedEventHandlerAdapter(Element);
            this.textChanged = new TextChangedEventHandlerAdapter(Element);

            Element.Foreground = parent.Window.Foreground;
            Element.Padding = new Thickness(1, 1, 1, 1);
        }

        /// <summary>
        /// Triggered whenever the text field gains focus.
        /// </summary>
        public event Action FocusGained {
            add {
                this.focusGained.Register(value);
            }
            remove {
                this.focusGained.Unregister(value);
            }
        }

        /// <summary>
        /// Triggered whenever the text field loses focus.
        /// </summary>
        public event Action FocusLost {
            add {
                this.focusLost.Register(value);
            }
            remove {
                this.focusLost.Unregister(value);
            }
        }

        /// <summary>
        /// Triggered whenever a key is pressed inside the text field.
        /// </summary>
        public event Action<Key> KeyPressed {
            add {
                this.keyPressed.Register(value);
            }
            remove {
                this.keyPressed.Unregister(value);
            }
        }

        /// <summary>
        /// Triggered whenever the text is changed.
        /// </summary>
        public event Action TextChanged {
            add {
                this.textChanged.Register(value);
            }
            remove {
                this.textChanged.Unregister(value);
            }
        }


        /// <summary>
        /// Gets or sets whether the user can edit the text.
        /// </summary>
        public bool IsWritable {
            get {
                return !Element.IsReadOnly;
            }
            set {
                Element.IsReadOnly = !value;
            }
        }

        /// <summary>
        /// Gets or sets the width.
        ///
        /// If set, the previously defined width is overwritten.
        /// </summary>
        public override int Width {
            get {
                // Element.Width stays NaN until a width is set, so this returns the set width, not
                // the laid-out one.
                return Toolkit.ToInt(Element.Width);
            }
            set {
                Element.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the height.
        ///
        /// If set, the previously defined height is overwritten.
        /// </summary>
        public override int Height {
            get {
                // This reads DesiredSize, which only changes after a measure pass, so it can
                // differ from a height just set until the next layout.
                return Toolkit.ToInt(Element.DesiredSize.Height);
            }
            set {
                Element.Height = value;
            }
        }

        /// <summary>
        /// Gets or sets the font size of the text.
        /// </summary>
        public int FontSize {
            get {
                return Toolkit.ToInt(Element.FontSize);
            }
            set {
                Element.FontSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        public uint TextColor {
            get {
                // If the foreground is not a SolidColorBrush, the cast passes null to ToRGBA.
                return Toolkit.ToRGBA(Element.Foreground as SolidColorBrush);
            }
            set {
                Element.Foreground = ResourceManager.GetBrush(value);
            }
        }

        /// <summary>
        /// Gets or sets the text content.
        /// </summary>
        public string Text {
            get {
                return Element.Text;
            }
            set {
                Element.Text = value;
            }
        }


        /// <summary>
        /// Gives focus to the control and optionally selects the whole text.
        /// </summary>
        /// <param name="selectAll">Whether the whole text should be selected.</param>
        public void Focus (bool selectAll) {
            // The result of Focus() is ignored, so the text is still selected when focus cannot be
            // taken.
            Element.Focus();
            if (selectAll) {
                Element.SelectAll();
            }
        }
    }
}
