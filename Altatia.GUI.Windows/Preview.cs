/*
 * Gives a window a custom taskbar thumbnail preview drawn from a canvas of its own, on which all
 * child controls are created. Toolkit activates the preview with a callback that runs the
 * size-changed handlers and returns a window hook that is kept for deactivation. Update asks
 * Toolkit to invalidate the thumbnail, and Dispose deactivates the preview, clears the thumbnail
 * buttons and then runs the disposed callback. PreviewButton wraps one thumbnail toolbar button on
 * the window's TaskbarItemInfo, turning renderers or bitmaps into its icon.
 */
namespace Altatia.GUI {

    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Shell;

    using Altatia.Logging;

    using Graphics;
    using Events;

    internal sealed class Preview : IPreview {

        private readonly System.Windows.Window window;
        private readonly CustomDrawableCanvas canvas;

        /// <summary>
        /// Returned when the custom preview is activated and handed back to Toolkit when it is
        /// deactivated in Dispose.
        /// </summary>
        private readonly HwndSourceHook hook;

        /// <summary>
        /// Given by the creator and called at the end of Dispose, after the preview has been
        /// deactivated.
        /// </summary>
        private readonly Action disposed;

        private readonly SizeChangedEventHandlerAdapter sizeChanged;

        internal Preview(System.Windows.Window window, Action disposed) {
            this.window = window;
            this.disposed = disposed;

            canvas = new CustomDrawableCanvas(window);
            // Must be built before the activation call below, because the callback passed there
            // reads sizeChanged.Actions.
            sizeChanged = new SizeChangedEventHandlerAdapter(canvas);

            // Toolkit's callback runs the registered size-changed handlers directly, in addition
            // to whatever the adapter reacts to on the canvas.
            hook = Toolkit.ActivateCustomPreviewThumbnail(window, canvas, FireSizeChangedActions);
        }

        public event Action SizeChanged {
            add {
                sizeChanged.Register(value);
            }
            remove {
                sizeChanged.Unregister(value);
            }
        }

        public int Width {
            get {
                return canvas.Width.ToInt();
            }
        }

        public int Height {
            get {
                return canvas.Height.ToInt();
            }
        }

        public uint BackgroundColor {
            get {
                return (canvas.Background as SolidColorBrush).ToRGBA();
            }
            set {
                canvas.Background = ResourceManager.GetBrush(value);
            }
        }

        public IButton CreateButton() {
            return new Button(canvas);
        }

        public ICheckBox CreateCheckBox() {
            return new CheckBox(canvas);
        }

        public IComboBox<T> CreateComboBox<T>() {
            return new ComboBox<T>(canvas);
        }

        public IContextMenu CreateContextMenu() {
            return new ContextMenu(canvas);
        }

        public IImage CreateImage() {
            return new Image(canvas);
        }

        public ILabel CreateLabel() {
            return new SinglelineLabel(canvas);
        }

        public ILoadingRing CreateLoadingRing() {
            return new LoadingRing(canvas);
        }

        public IMultilineLabel CreateMultilineLabel() {
            return new MultilineLabel(canvas);
        }

        public IPanel CreatePanel() {
            return new Panel(canvas);
        }

        public IPopup CreatePopup() {
            return new Popup(canvas);
        }

        /// <summary>
        /// Built on the window rather than the canvas, because the button sits in the taskbar
        /// thumbnail toolbar and not inside the preview drawing.
        /// </summary>
        public IPreviewButton CreatePreviewButton() {
            return new PreviewButton(window);
        }

        public IProgressBar CreateProgressBar() {
            return new ProgressBar(canvas);
        }

        public IScrollPanel CreateScrollPanel() {
            return new ScrollPanel(canvas);
        }

        public ISearchBox CreateSearchBox() {
            return new SearchBox(canvas);
        }

        public ISlider CreateSlider() {
            return new Slider(canvas);
        }

        public ITabControl CreateTabControl() {
            return new TabControl(canvas);
        }

        public ITextArea CreateTextArea() {
            return new TextArea(canvas);
        }

        public ITextBox CreateTextBox() {
            return new TextBox(canvas);
        }

        public void Update() {
            // Only invalidates the window's custom thumbnail through Toolkit; the canvas itself is
            // not changed.
            Toolkit.InvalidateCustomPreviewThumbnail(window);
        }

        public void Dispose() {
            Toolkit.DeactivateCustomPreviewThumbnail(window, hook);
            // Clears every thumbnail button on the window, including those from
            // CreatePreviewButton, so existing PreviewButton objects are no longer shown.
            window.TaskbarItemInfo.ThumbButtonInfos.Clear();
            disposed();
        }

        private void FireSizeChangedActions() {
            foreach (var action in sizeChanged.Actions) {
                action();
            }
        }
    }

    /// <summary>
    /// Wraps one thumbnail toolbar button; it is added to the window when it is constructed and
    /// removed only when the collection is cleared.
    /// </summary>
    internal sealed class PreviewButton : IPreviewButton {

        /// <summary>
        /// Used only for renderer icons; bitmaps keep their own width and height.
        /// </summary>
        private const int ICON_SIZE = 16;

        private readonly ThumbButtonInfo button;

        private readonly ThumbButtonInfoClickedEventHandlerAdapter clicked;

        /// <summary>
        /// Keeps the object that was set, either a renderer or a bitmap, so the getter returns it
        /// and not the converted image source.
        /// </summary>
        private object imageSource;

        internal PreviewButton(System.Windows.Window window) {
            button = new ThumbButtonInfo();
            // Expects the window to have a TaskbarItemInfo already; otherwise this line throws
            // NullReferenceException.
            window.TaskbarItemInfo.ThumbButtonInfos.Add(button);

            clicked = new ThumbButtonInfoClickedEventHandlerAdapter(button);
        }

        public event Action Clicked {
            add {
                clicked.Register(value);
            }
            remove {
                clicked.Unregister(value);
            }
        }

        public bool IsEnabled {
            get {
                return button.IsEnabled;
            }
            set {
                button.IsEnabled = value;
            }
        }

        public string Text {
            get {
                return button.Description;
            }
            set {
                button.Description = value;
            }
        }

        public object ImageSource {
            get {
                return imageSource;
            }
            set {
                // Null clears both the stored object and the button's icon.
                if (value == null) {
                    imageSource = value;
                    button.ImageSource = null;
                } else if (value is IRenderer) {
                    imageSource = value;
                    button.ImageSource = ResourceManager.GetDrawingSource((IRenderer)imageSource, ICON_SIZE, ICON_SIZE);
                } else if (value is Bitmap) {
                    imageSource = value;
                    var bitmap = (Bitmap)imageSource;
                    button.ImageSource = ResourceManager.GetBitmapSource(bitmap, bitmap.Width, bitmap.Height);
                } else {
                    // For any other type, both the stored object and the icon are left as they
                    // were, and an error is logged.
                    Logger.Error("Unsupported image source type: {}", value.GetType());
                }
            }
        }
    }
}
