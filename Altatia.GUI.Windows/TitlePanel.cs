/*
 * Builds a custom title bar for a WPF window on top of WindowChrome, drawing its close, maximize,
 * restore and minimize glyphs as images that are redrawn on hover. StateChanged runs once at
 * construction and again whenever the window state changes; it decides which buttons sit in the
 * panel and whether the chrome is attached, then calls Resized. Resized matches the chrome caption
 * height to the panel and pins the buttons to the right edge, while Layout keeps every child
 * clickable inside the caption area. Double-clicking empty panel space toggles between maximized
 * and normal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;

namespace Altatia.GUI {
    /// <summary>
    /// A title bar panel with the window buttons.
    /// </summary>
    internal sealed class TitlePanel : AbstractPanel, IPanel {

        /// <summary>
        /// Colors handed to ResourceManager.GetBrush; TRANSPARENT is the non-hovered background of
        /// all four buttons, and the two CLOSE values are used only while the close button is
        /// hovered.
        /// </summary>
        private const uint TRANSPARENT = 0;
        private const uint DEFAULT_BACKGROUND = 0xDF_DF_DF_FF;
        private const uint DEFAULT_FOREGROUND = 0x00_00_00_FF;
        private const uint CLOSE_BACKGROUND = 0xE8_11_23_FF;
        private const uint CLOSE_FOREGROUND = 0xFF_FF_FF_FF;

        /// <summary>
        /// Glyph geometry inside each 46 by 28 button image: a BUTTON_SIZE square whose top-left
        /// corner is at (BUTTON_HORIZONTAL, BUTTON_VERTICAL), so for example the close cross spans
        /// from (18, 9) to (28, 19).
        /// </summary>
        private const double BUTTON_SIZE = 10;
        private const double BUTTON_HORIZONTAL = 18;
        private const double BUTTON_VERTICAL = 9;

        private readonly System.Windows.Window window;
        private readonly WindowChrome chrome;
        private readonly System.Windows.Controls.Image closeButton;
        private readonly System.Windows.Controls.Image maximizeButton;
        private readonly System.Windows.Controls.Image restoreButton;
        private readonly System.Windows.Controls.Image minimizeButton;

        internal TitlePanel (CustomDrawableCanvas parent) : base(parent) {
            this.window = parent.Window;
            this.window.StateChanged += this.StateChanged;

            this.chrome = new WindowChrome();
            // Starts at zero; Resized later sets it to the panel height.
            this.chrome.CaptionHeight = 0;
            this.chrome.UseAeroCaptionButtons = false;

            double width = 46;
            double height = 28;

            this.closeButton = new System.Windows.Controls.Image();
            this.closeButton.Source = this.RenderCloseButton(false);
            this.closeButton.Width = width;
            this.closeButton.Height = height;
            this.closeButton.MouseLeftButtonUp += (sender, e) => this.window.Close();
            this.closeButton.MouseEnter += (sender, e) => this.closeButton.Source = this.RenderCloseButton(true);
            this.closeButton.MouseLeave += (sender, e) => this.closeButton.Source = this.RenderCloseButton(false);
            Element.Children.Add(this.closeButton);

            this.maximizeButton = new System.Windows.Controls.Image();
            this.maximizeButton.Source = this.RenderMaximizeButton(false);
            this.maximizeButton.Width = width;
            this.maximizeButton.Height = height;
            this.maximizeButton.MouseEnter += (sender, e) => this.maximizeButton.Source = this.RenderMaximizeButton(true);
            this.maximizeButton.MouseLeave += (sender, e) => this.maximizeButton.Source = this.RenderMaximizeButton(false);
            // Neither maximize nor restore is added to the children here; StateChanged adds
            // whichever one matches the current state.
            this.maximizeButton.MouseLeftButtonUp += (sender, e) => this.window.WindowState = WindowState.Maximized;

            this.restoreButton = new System.Windows.Controls.Image();
            this.restoreButton.Source = this.RenderRestoreButton(false);
            this.restoreButton.Width = width;
            this.restoreButton.Height = height;
            this.restoreButton.MouseEnter += (sender, e) => this.restoreButton.Source = this.RenderRestoreButton(true);
            this.restoreButton.MouseLeave += (sender, e) => this.restoreButton.Source = this.RenderRestoreButton(false);
            this.restoreButton.MouseLeftButtonUp += (sender, e) => this.window.WindowState = WindowState.Normal;

            this.minimizeButton = new System.Windows.Controls.Image();
            this.minimizeButton.Source = this.RenderMinimizeButton(false);
            this.minimizeButton.Width = width;
            this.minimizeButton.Height = height;
            this.minimizeButton.MouseLeftButtonUp += (sender, e) => this.window.WindowState = WindowState.Minimized;
            this.minimizeButton.MouseEnter += (sender, e) => this.minimizeButton.Source = this.RenderMinimizeButton(true);
            this.minimizeButton.MouseLeave += (sender, e) => this.minimizeButton.Source = this.RenderMinimizeButton(false);
            // A window with NoResize gets no minimize button, while CanMinimize and the resizable
            // modes keep it.
            if (this.window.ResizeMode != ResizeMode.NoResize) {
                Element.Children.Add(this.minimizeButton);
            }

            Element.LayoutUpdated += this.Layout;
            Element.SizeChanged += this.Resized;
            Element.MouseDown += this.Clicked;
            // Applies the initial state: attaches or removes the chrome, picks maximize or
            // restore, and positions every button.
            this.StateChanged(null, EventArgs.Empty);
        }

        //---------- IMAGE RENDER ----------
        private ImageSource RenderCloseButton (bool hovered) {
            uint background = hovered ? CLOSE_BACKGROUND : TRANSPARENT;
            uint foreground = hovered ? CLOSE_FOREGROUND : DEFAULT_FOREGROUND;

            double left = BUTTON_HORIZONTAL;
            double top = BUTTON_VERTICAL;
            double size = BUTTON_SIZE;

            // Two diagonals of the glyph square, which together form the cross.
            return this.Render(background, foreground, new LineGeometry(new Point(left, top), new Point(left + size, top + size)), new LineGeometry(new Point(left + size, top), new Point(left, top + size)));
        }

        private ImageSource RenderMaximizeButton (bool hovered) {
            uint background = hovered ? DEFAULT_BACKGROUND : TRANSPARENT;

            // The half-unit offset puts the 1-unit pen on whole pixels, and shrinking the size by
            // 1 keeps the stroked outline at 10 units: the rectangle from 18.5 to 27.5 plus half a
            // pen on each side covers 18 to 28.
            double left = BUTTON_HORIZONTAL + 0.5;
            double top = BUTTON_VERTICAL + 0.5;
            double size = BUTTON_SIZE - 1;

            return this.Render(background, DEFAULT_FOREGROUND, new RectangleGeometry(new Rect(left, top, size, size)));
        }

        private ImageSource RenderRestoreButton (bool hovered) {
            uint background = hovered ? DEFAULT_BACKGROUND : TRANSPARENT;

            double left = BUTTON_HORIZONTAL + 0.5;
            double top = BUTTON_VERTICAL + 0.5;

            // Rounds to 7, so delta is 10 - 1 - 7 = 2; the front square covers x 18.5 to 25.5 and
            // y 11.5 to 18.5.
            double minSize = Math.Round(6.75);

            double delta = BUTTON_SIZE - 1 - minSize;
            // After the front square, four lines trace a second square shifted delta right and up,
            // and each line stops where the front square covers it; for example, the left edge at
            // x 20.5 runs only from y 9 to 12.
            return this.Render(background, DEFAULT_FOREGROUND, new RectangleGeometry(new Rect(left, top + delta, minSize, minSize)), new LineGeometry(new Point(left + delta, top + 0.5 + delta), new Point(left + delta, top - 0.5)), new LineGeometry(new Point(left - 0.5 + delta, top), new Point(left + 0.5 + delta + minSize, top)), new LineGeometry(new Point(left + delta + minSize, top - 0.5), new Point(left + delta + minSize, top + 0.5 + minSize)), new LineGeometry(new Point(left + 0.5 + delta + minSize, top + minSize), new Point(left - 0.5 + minSize, top + minSize)));
        }

        private ImageSource RenderMinimizeButton (bool hovered) {
            uint background = hovered ? DEFAULT_BACKGROUND : TRANSPARENT;

            double left = BUTTON_HORIZONTAL;
            // The dash lies at y = 10.5 + 10 / 2 = 15.5 and runs from x 18 to 28.
            double top = BUTTON_VERTICAL + 1.5;

            double width = BUTTON_SIZE;
            double height = BUTTON_SIZE;

            return this.Render(background, DEFAULT_FOREGROUND, new LineGeometry(new Point(left, top + height / 2), new Point(left + width, top + height / 2)));
        }

        /// <summary>
        /// Fills the full 46 by 28 button area with the background and strokes each geometry with a
        /// 1-unit pen; the frozen result cannot be modified afterwards, and each hover event builds
        /// a fresh image.
        /// </summary>
        private ImageSource Render (uint background, uint foreground, params Geometry[] geometries) {
            var group = new DrawingGroup();

            double width = 46;
            double height = 28;

            var backG = new GeometryDrawing();
            backG.Geometry = new RectangleGeometry(new Rect(0, 0, width, height));
            backG.Brush = ResourceManager.GetBrush(background);
            group.Children.Add(backG);

            foreach (var geometry in geometries) {
                var foreG = new GeometryDrawing();
                foreG.Geometry = geometry;
                foreG.Pen = new Pen(ResourceManager.GetBrush(foreground), 1);
                group.Children.Add(foreG);
            }

            var result = new DrawingImage(group);
            result.Freeze();
            return result;
        }

        //---------- WINDOW BEHAVIOR ----------
        private void StateChanged (object sender, EventArgs e) {
            // Only resizable windows keep a maximize or restore button; a minimized window matches
            // neither inner branch, so only the button positions are refreshed.
            if (this.window.ResizeMode == ResizeMode.CanResize || this.window.ResizeMode == ResizeMode.CanResizeWithGrip) {
                if (this.window.WindowState == WindowState.Maximized) {
                    // While maximized, the chrome is detached and the window drops its system
                    // border.
                    this.window.WindowStyle = WindowStyle.None;
                    WindowChrome.SetWindowChrome(this.window, null);
                    // The Contains check keeps a repeated event from adding a button that is
                    // already present.
                    if (!Element.Children.Contains(this.restoreButton)) {
                        Element.Children.Remove(this.maximizeButton);
                        Element.Children.Add(this.restoreButton);
                    }
                }
                else if (this.window.WindowState == WindowState.Normal) {
                    this.window.WindowStyle = WindowStyle.SingleBorderWindow;
                    WindowChrome.SetWindowChrome(this.window, this.chrome);
                    if (!Element.Children.Contains(this.maximizeButton)) {
                        Element.Children.Remove(this.restoreButton);
                        Element.Children.Add(this.maximizeButton);
                    }
                }
            }
            else {
                // A window that cannot resize is forced back to normal, loses both maximize and
                // restore, and also loses minimize when its mode is NoResize.
                this.window.WindowState = WindowState.Normal;
                this.window.WindowStyle = WindowStyle.SingleBorderWindow;
                WindowChrome.SetWindowChrome(this.window, this.chrome);
                Element.Children.Remove(this.maximizeButton);
                Element.Children.Remove(this.restoreButton);
                if (this.window.ResizeMode == ResizeMode.NoResize) {
                    Element.Children.Remove(this.minimizeButton);
                }
            }
            // Called directly so that caption height and button positions follow every state
            // change.
            this.Resized(null, EventArgs.Empty);
        }

        /// <summary>
        /// WindowChrome treats the caption area as a drag region, so each child must be flagged to
        /// receive clicks; doing this on every layout pass also covers buttons swapped in later.
        /// </summary>
        private void Layout (object sender, EventArgs e) {
            foreach (UIElement element in Element.Children) {
                WindowChrome.SetIsHitTestVisibleInChrome(element, true);
            }
        }

        private void Resized (object sender, EventArgs e) {
            // The caption spans the whole panel height, so dragging any empty part of the panel
            // moves the window.
            this.chrome.CaptionHeight = this.Height;
            double distance = 46;

            // Positions are set for every button, including ones not currently in the panel, so a
            // swapped-in button is already in place.
            System.Windows.Controls.Canvas.SetTop(this.closeButton, 0);
            System.Windows.Controls.Canvas.SetRight(this.closeButton, 0);

            System.Windows.Controls.Canvas.SetTop(this.maximizeButton, 0);
            System.Windows.Controls.Canvas.SetRight(this.maximizeButton, distance);

            System.Windows.Controls.Canvas.SetTop(this.restoreButton, 0);
            System.Windows.Controls.Canvas.SetRight(this.restoreButton, distance);

            System.Windows.Controls.Canvas.SetTop(this.minimizeButton, 0);
            // With CanMinimize there is no maximize slot, so minimize sits next to close at 46; in
            // every other mode it sits two slots over at 92.
            System.Windows.Controls.Canvas.SetRight(this.minimizeButton, this.window.ResizeMode == ResizeMode.CanMinimize ? distance : 2 * distance);
        }

        private void Clicked (object sender, MouseButtonEventArgs e) {
            // Requiring the panel itself as the source keeps double-clicks on the buttons from
            // toggling; a minimized window is left unchanged.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2 && e.Source == Element) {
                if (this.window.WindowState == WindowState.Maximized) {
                    this.window.WindowState = WindowState.Normal;
                }
                else if (this.window.WindowState == WindowState.Normal) {
                    this.window.WindowState = WindowState.Maximized;
                }
            }
        }
    }
}
