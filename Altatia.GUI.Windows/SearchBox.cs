using Altatia.GUI.Events;
using System;
using System.Windows;
using System.Windows.Input;

namespace Altatia.GUI {
    
    /// <summary>
    /// Represents a search box with a text field and an icon.
    /// </summary>
    internal sealed class SearchBox : Control<CustomDrawableCanvas>, ISearchBox {

        private const int IMAGE_PADDING = 4;

        private readonly System.Windows.Controls.TextBox textBox;
        private readonly CustomDrawableCanvas imageCanvas;
        private readonly Image image;

        private readonly TextChangedEventHandlerAdapter textChanged;
        private readonly LeftClickedEventHandlerAdapter iconClicked;
        private readonly KeyPressedEventHandlerAdapter keyPressed;

        /// <summary>
        /// The element is a canvas that overlays an icon canvas on the right side of the text box.
        /// A canvas does not size itself to its children, so UpdateSizes sets its size explicitly.
        /// </summary>
        internal SearchBox (CustomDrawableCanvas parent) : base(parent, new CustomDrawableCanvas(parent.Window)) {
            this.textBox = new System.Windows.Controls.TextBox();
            this.textBox.Foreground = parent.Window.Foreground;
            // Every size change of the text box recomputes the icon and container sizes.
            this.textBox.SizeChanged += new SizeChangedEventHandler(this.UpdateSizes);
            Element.Children.Add(this.textBox);

            this.imageCanvas = new CustomDrawableCanvas(parent.Window);
            // Giving the icon area the text box background lets the icon blend into the field.
            this.imageCanvas.Background = this.textBox.Background;
            Element.Children.Add(this.imageCanvas);

            this.image = new Image(this.imageCanvas);

            // The icon is inset 4 from the top and 5 from the right of the container.
            System.Windows.Controls.Canvas.SetTop(this.imageCanvas, SearchBox.IMAGE_PADDING);
            System.Windows.Controls.Canvas.SetRight(this.imageCanvas, SearchBox.IMAGE_PADDING + 1);

            this.textChanged = new TextChangedEventHandlerAdapter(this.textBox);
            // The click adapter is on the icon canvas, not the image, so the whole icon square
            // takes clicks.
            this.iconClicked = new LeftClickedEventHandlerAdapter(this.imageCanvas);
            this.keyPressed = new KeyPressedEventHandlerAdapter(this.textBox);
        }

        /// <summary>
        /// Triggered whenever the text in the search box is changed.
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
        /// Triggered whenever the icon is clicked.
        /// </summary>
        public event Action IconClicked {
            add {
                this.iconClicked.RegisterSingle(value);
            }
            remove {
                this.iconClicked.UnregisterSingle(value);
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
        /// Gets or sets the width.
        ///
        /// If set, the previously defined width is overwritten.
        /// </summary>
        public override int Width {
            get {
                return Toolkit.ToInt(this.textBox.Width);
            }
            set {
                // Only the text box is resized here. The container follows through UpdateSizes
                // once the size change fires.
                this.textBox.Width = value;
            }
        }

        /// <summary>
        /// Gets the height.
        ///
        /// Setting the height is not supported.
        /// </summary>
        public override int Height {
            get {
                return Toolkit.ToInt(this.textBox.DesiredSize.Height);
            }
            set {
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Gets or sets the font size of the text field.
        /// </summary>
        public int FontSize {
            get {
                return Toolkit.ToInt(this.textBox.FontSize);
            }
            set {
                this.textBox.FontSize = value;
            }
        }

        /// <summary>
        /// Gets or sets text field content.
        /// </summary>
        public string Text {
            get {
                return this.textBox.Text;
            }
            set {
                this.textBox.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the icon source.
        ///
        /// The underlying value can be any kind of data. In WPF, for example, we will interpret this value as the URL of the image to use as icon.
        /// </summary>
        public object IconSource {
            get {
                return this.image.Source;
            }
            set {
                this.image.Source = value;
            }
        }


        /// <summary>
        /// Tries to give focus the control.
        /// </summary>
        public void Focus () {
            this.textBox.Focus();
        }

        //---------- METHODS ----------
        // some weird visual updates
        private void UpdateSizes (object sender, SizeChangedEventArgs e) {
            // The right padding reserves a square as wide as the box is tall, so text never runs
            // under the icon. For example, a desired height of 24 gives a right padding of 25 and
            // a 16 by 16 icon canvas.
            this.textBox.Padding = new Thickness(1, 1, Toolkit.ToInt(this.textBox.DesiredSize.Height) + 1, 1);

            // A desired height below 8 gives a negative size here, which WPF rejects.
            this.imageCanvas.Height = Toolkit.ToInt(this.textBox.DesiredSize.Height) - 2 * SearchBox.IMAGE_PADDING;
            this.imageCanvas.Width = Toolkit.ToInt(this.textBox.DesiredSize.Height) - 2 * SearchBox.IMAGE_PADDING;

            // The canvas is square, so swapping width and height still yields a square image.
            this.image.Width = Toolkit.ToInt(this.imageCanvas.Height);
            this.image.Height = Toolkit.ToInt(this.imageCanvas.Width);

            Element.Width = this.textBox.Width;
            Element.Height = this.textBox.DesiredSize.Height;
        }
    }
}
