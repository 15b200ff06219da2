using Altatia.GUI.Events;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Altatia.GUI {
    
    /// <summary>
    /// Represents a slider, which is a control that allows the user to select an integer value in a range.
    /// </summary>
    internal sealed class Slider : Control<System.Windows.Controls.Slider>, ISlider {

        /// <summary>
        /// The name is built from the class namespace, so the embedded Slider.xaml must keep a
        /// matching resource name. If it is missing, the stream is null and loading the style
        /// fails.
        /// </summary>
        private static readonly string PATH_XAML = typeof(Slider).Namespace + ".Slider.xaml";

        private readonly ValueChangedEventHandlerAdapter valueChanged;

        internal Slider (CustomDrawableCanvas parent) : base(parent, new System.Windows.Controls.Slider()) {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Slider.PATH_XAML)) {
                Element.Foreground = parent.Window.Foreground;
                // BorderBrush carries the highlight colour (see HighlightColor) and starts as the
                // window background.
                Element.BorderBrush = parent.Window.Background;
                Element.Background = parent.Window.Background;
                // If the XAML root is not a Style, the cast gives null and the default style
                // stays.
                Element.Style = XamlReader.Load(stream) as Style;
                // These values are in milliseconds: repeat starts after 100 and then fires every 1
                // while a repeat button is held.
                Element.Delay = 100;
                Element.Interval = 1;
                // A step of 1 keeps keyboard and track-click changes on whole numbers.
                Element.SmallChange = 1;
                Element.LargeChange = 1;
                // Measuring once up front makes DesiredSize, and so Height, valid before the first
                // layout.
                Element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                this.valueChanged = new ValueChangedEventHandlerAdapter(Element);
            }
        }

        /// <summary>
        /// Raised when the slider is moved.
        /// </summary>
        public event Action<int> ValueChanged {
            add {
                this.valueChanged.Register(value);
            }
            remove {
                this.valueChanged.Unregister(value);
            }
        }


        /// <summary>
        /// Gets or sets the width.
        ///
        /// If set, the previously defined width is overwritten.
        /// </summary>
        public override int Width {
            get {
                return Toolkit.ToInt(Element.Width);
            }
            set {
                Element.Width = value;
            }
        }

        /// <summary>
        /// Gets the height.
        ///
        /// Setting the height is not supported.
        /// </summary>
        public override int Height {
            get {
                return Toolkit.ToInt(Element.DesiredSize.Height);
            }
            set {
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Gets or sets the minimum value of the slider.
        /// </summary>
        public int Minimum {
            get {
                return Toolkit.ToInt(Element.Minimum);
            }
            set {
                // A Minimum above Maximum makes WPF coerce Maximum and Value up to it.
                Element.Minimum = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum value of the slider.
        /// </summary>
        public int Maximum {
            get {
                return Toolkit.ToInt(Element.Maximum);
            }
            set {
                Element.Maximum = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the slider.
        /// </summary>
        public int Value {
            get {
                // Dragging can leave a fractional value, which ToInt turns into an int.
                return Toolkit.ToInt(Element.Value);
            }
            set {
                Element.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the slider, which is, the color of the bar.
        /// </summary>
        public uint ForegroundColor {
            get {
                return Toolkit.ToRGBA(Element.Foreground as SolidColorBrush);
            }
            set {
                Element.Foreground = ResourceManager.GetBrush(value);
            }
        }

        /// <summary>
        /// Gets or sets the highlight color of the slider, which is, the color when highlighted.
        /// </summary>
        public uint HighlightColor {
            get {
                return Toolkit.ToRGBA(Element.BorderBrush as SolidColorBrush);
            }
            set {
                Element.BorderBrush = ResourceManager.GetBrush(value);
            }
        }

        /// <summary>
        /// Gets or sets the background color of the slider.
        /// </summary>
        public uint BackgroundColor {
            get {
                return Toolkit.ToRGBA(Element.Background as SolidColorBrush);
            }
            set {
                Element.Background = ResourceManager.GetBrush(value);
            }
        }
    }
}
