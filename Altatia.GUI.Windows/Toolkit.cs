/*
 * Wraps Win32, DWM and shell calls as static helpers for the WPF windows, and implements IToolkit
 * for screen size, stock icons and new windows. In the custom taskbar preview path,
 * ActivateCustomPreviewThumbnail sets two DWM window attributes and adds a message hook. DWM then
 * sends thumbnail and live-preview requests, which HandleWndProcMessages answers by rendering a
 * canvas through CreateBitmap into a GDI bitmap that is handed to DWM and then deleted.
 * InvalidateCustomPreviewThumbnail asks DWM to request new bitmaps, and
 * DeactivateCustomPreviewThumbnail reverses the activation using the hook that activation
 * returned. The colour helpers pack colours as 0xRRGGBBAA, and ToInt turns WPF doubles into
 * clamped integers.
 */
using Altatia.Logging;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Shell;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace Altatia.GUI
{
    public sealed class Toolkit : IToolkit
    {
        private const int WM_DWMSENDICONICTHUMBNAIL = 0x0323;
        private const int WM_DWMSENDICONICLIVEPREVIEWBITMAP = 0x0326;
        private const int GWL_EXSTYLE = -20;
        private const uint WS_EX_LAYERED = 0x00080000;
        private const uint WS_EX_TRANSPARENT = 0x00000020;

        /// <summary>
        /// With PreserveSig false, the interop layer turns a failing HRESULT into an exception and
        /// returns the out parameter as the bool result.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern bool DwmIsCompositionEnabled();
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd,
            int attr, ref int attrValue, int attrSize);
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern int DwmSetIconicThumbnail(IntPtr hwnd, IntPtr hbitmap, uint flags);
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern int DwmSetIconicLivePreviewBitmap(IntPtr hwnd, IntPtr hbitmap, IntPtr ptClient, uint flags);
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern int DwmInvalidateIconicBitmaps(IntPtr hwnd);
        [DllImport("Shell32.dll")]
        private static extern int SHGetStockIconInfo(SHSTOCKICONID iconId, SHGSI flags, ref SHSTOCKICONINFO iconInfo);
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);
        [DllImport("user32.dll")]
        private static extern bool RegisterShellHookWindow(IntPtr hwnd);
        [DllImport("user32.dll")]
        private static extern bool DeregisterShellHookWindow(IntPtr hwnd);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string name);
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Win32Point pt);
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, uint flags);
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr handle);

        /// <summary>
        /// The system assigns this message id at runtime; shell hook notifications for a window
        /// registered in RegisterMediaKeys arrive under it.
        /// </summary>
        internal static readonly int WM_SHELLHOOK = RegisterWindowMessage("SHELLHOOK");

        /// <summary>
        /// Primary screen size in device-independent units, rounded by ToInt.
        /// </summary>
        public int AvailableWidth
        {
            get
            {
                return Toolkit.ToInt(SystemParameters.PrimaryScreenWidth);
            }
        }

        public int AvailableHeight
        {
            get
            {
                return Toolkit.ToInt(SystemParameters.PrimaryScreenHeight);
            }
        }

        /// <summary>
        /// Version 6.2 is Windows 8, so any 6.x with minor version 2 or higher and any major
        /// version above 6 counts.
        /// </summary>
        internal static bool IsAtLeastWindows8
        {
            get
            {
                Version os = Environment.OSVersion.Version;
                return os.Major > 6 || (os.Major == 6 && os.Minor >= 2);
            }
        }

        internal static bool IsCompositionEnabled
        {
            get
            {
                return Toolkit.DwmIsCompositionEnabled();
            }
        }

        /// <summary>
        /// Cursor position in screen coordinates; the GetCursorPos result is not checked, so a
        /// failed call yields (0, 0).
        /// </summary>
        internal static Point MousePosition
        {
            get
            {
                Win32Point point = new Win32Point();
                GetCursorPos(ref point);
                return new Point(point.X, point.Y);
            }
        }

        /// <summary>
        /// Logs the WPF rendering tier once, when Toolkit is first used; the tier value sits in the
        /// high word, hence the shift by 16.
        /// </summary>
        static Toolkit()
        {
            switch (RenderCapability.Tier >> 16)
            {
                case 0:
                    Logger.Info("Rendering mode: software");
                    break;

                case 1:
                    Logger.Info("Rendering mode: mixed");
                    break;

                case 2:
                    Logger.Info("Rendering mode: graphics card");
                    break;

                default:
                    Logger.Info("Rendering mode: unknown");
                    break;
            }
        }

        public Bitmap CreateErrorIcon()
        {
            return Toolkit.CreateSystemIcon(SHSTOCKICONID.Error);
        }

        public Bitmap CreateWarningIcon()
        {
            return Toolkit.CreateSystemIcon(SHSTOCKICONID.Warning);
        }

        public Bitmap CreateInfoIcon()
        {
            return Toolkit.CreateSystemIcon(SHSTOCKICONID.Info);
        }

        public IWindow CreateWindow()
        {
            return new Window(null);
        }

        /// <summary>
        /// Activation needs the window's HwndSource, which exists only once the window is loaded,
        /// so it is deferred to Loaded when necessary. The returned hook must be passed to
        /// DeactivateCustomPreviewThumbnail to remove it. The hook marks DWM preview messages as
        /// handled and leaves others to WPF.
        /// </summary>
        internal static HwndSourceHook ActivateCustomPreviewThumbnail(System.Windows.Window window, CustomDrawableCanvas previewControl, Action resized)
        {
            HwndSourceHook hook = (IntPtr handle, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                handled = Toolkit.HandleWndProcMessages(handle, msg, lParam, window, previewControl, resized);
                return IntPtr.Zero;
            };

            Action activateHook = () =>
            {
                HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
                int true_value = 0x1;
                Toolkit.DwmSetWindowAttribute(source.Handle, 0x7, ref true_value, 4); // DWMWA_FORCE_ICONIC_REPRESENTATION
                Toolkit.DwmSetWindowAttribute(source.Handle, 0xa, ref true_value, 4); // DWMWA_HAS_ICONIC_BITMAP
                source.AddHook(hook);
            };

            if (window.IsLoaded)
            {
                activateHook();
            }
            else
            {
                window.Loaded += (object sender, RoutedEventArgs e) => activateHook();
            }

            return hook;
        }

        /// <summary>
        /// Deferred to Loaded in the same way as activation, and clears both attributes set there.
        /// </summary>
        internal static void DeactivateCustomPreviewThumbnail(System.Windows.Window window, HwndSourceHook hook)
        {
            Action deactivateHook = () =>
            {
                HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
                int false_value = 0x0;
                Toolkit.DwmSetWindowAttribute(source.Handle, 0x7, ref false_value, 4); // DWMWA_FORCE_ICONIC_REPRESENTATION
                Toolkit.DwmSetWindowAttribute(source.Handle, 0xa, ref false_value, 4); // DWMWA_HAS_ICONIC_BITMAP
                source.RemoveHook(hook);
            };

            if (window.IsLoaded)
            {
                deactivateHook();
            }
            else
            {
                window.Loaded += (object sender, RoutedEventArgs e) => deactivateHook();
            }
        }

        /// <summary>
        /// Does nothing without desktop composition or before the window has an HwndSource, so it
        /// can be called at any time.
        /// </summary>
        internal static void InvalidateCustomPreviewThumbnail(System.Windows.Window window)
        {
            if (Toolkit.DwmIsCompositionEnabled())
            {
                HwndSource source = PresentationSource.FromVisual(window) as HwndSource;

                if (source != null)
                {
                    Toolkit.DwmInvalidateIconicBitmaps(source.Handle);
                }
            }
        }

        /// <summary>
        /// The window must already have an HwndSource. The hook is added before registering so that
        /// no shell message arrives unhooked; UnregisterMediaKeys undoes both steps in reverse
        /// order.
        /// </summary>
        internal static void RegisterMediaKeys(System.Windows.Window window, HwndSourceHook hook)
        {
            HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
            source.AddHook(hook);
            RegisterShellHookWindow(source.Handle);
        }

        internal static void UnregisterMediaKeys(System.Windows.Window window, HwndSourceHook hook)
        {
            HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
            DeregisterShellHookWindow(source.Handle);
            source.RemoveHook(hook);
        }

        /// <summary>
        /// The existing extended style bits are kept and the two flags are ORed in; a layered,
        /// transparent window lets mouse input pass through to what lies beneath.
        /// </summary>
        internal static void MakeLayeredTransparent(System.Windows.Window window)
        {
            HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
            IntPtr hwnd = source.Handle;
            UInt32 exStyle = (uint)GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_LAYERED | WS_EX_TRANSPARENT);
        }

        /// <summary>
        /// Lets callers raise an event field without checking for subscribers first.
        /// </summary>
        internal static void FireEvent(Action handler)
        {
            if (handler != null)
            {
                handler();
            }
        }

        internal static void FireEvent<T>(Action<T> handler, T value)
        {
            if (handler != null)
            {
                handler(value);
            }
        }

        /// <summary>
        /// NaN becomes 0 and out-of-range values, including infinities, clamp to the Int32 limits.
        /// Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        internal static int ToInt(double value)
        {
            if (Double.IsNaN(value))
            {
                return 0;
            }
            else if (value > Int32.MaxValue)
            {
                return Int32.MaxValue;
            }
            else if (value < Int32.MinValue)
            {
                return Int32.MinValue;
            }

            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Reads red from the top byte and alpha from the bottom byte: 0x11223344 gives R 0x11, G
        /// 0x22, B 0x33, A 0x44. ToRGBA is the exact inverse.
        /// </summary>
        internal static Color ToColor(UInt32 rgba)
        {
            return Color.FromArgb((byte)(rgba >> 0), (byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8));
        }

        internal static UInt32 ToRGBA(Color color)
        {
            return (uint)color.R << 24
                | (uint)color.G << 16
                | (uint)color.B << 8
                | color.A;
        }

        /// <summary>
        /// A null brush gives 0, which is fully transparent black.
        /// </summary>
        internal static UInt32 ToRGBA(SolidColorBrush brush)
        {
            return brush != null ? Toolkit.ToRGBA(brush.Color) : 0;
        }

        /// <summary>
        /// Returns true only for the two DWM preview messages, which the hook then marks as
        /// handled.
        /// </summary>
        private static bool HandleWndProcMessages(IntPtr handle, int message, IntPtr lParam, System.Windows.Window window, CustomDrawableCanvas previewControl, Action resized)
        {
            if (message == WM_DWMSENDICONICTHUMBNAIL)
            {
                // DWM packs the requested thumbnail size with width in the high word and height in
                // the low word, so 0x00C80064 gives 200 by 100.
                int width = lParam.ToInt32() >> 16;
                int height = lParam.ToInt32() & 0xFFFF;

                // The preview control is resized and the callback told only when the requested
                // size changes, so the callback can re-lay out its content before rendering.
                if (previewControl.Width != width || previewControl.Height != height)
                {
                    previewControl.Width = width;
                    previewControl.Height = height;
                    resized();
                }

                previewControl.Arrange(new Rect(0, 0, width, height));

                IntPtr image = Toolkit.CreateBitmap(previewControl, width, height);

                try
                {
                    DwmSetIconicThumbnail(handle, image, 0);
                }
                finally
                {
                    // DWM keeps its own copy, so the GDI bitmap from CreateBitmap is always
                    // deleted here, even if the call throws.
                    DeleteObject(image);
                }

                return true;
            }
            else if (message == WM_DWMSENDICONICLIVEPREVIEWBITMAP)
            {
                // The live preview renders the whole window content at its current size, which
                // must be a CustomDrawableCanvas.
                CustomDrawableCanvas canvas = (CustomDrawableCanvas)window.Content;
                IntPtr image = Toolkit.CreateBitmap(canvas, Toolkit.ToInt(canvas.ActualWidth), Toolkit.ToInt(canvas.ActualHeight));

                try
                {
                    uint dwSITFlags = Toolkit.IsAtLeastWindows8 ? (uint)0x0 : 0x1;
                    DwmSetIconicLivePreviewBitmap(handle, image, IntPtr.Zero, dwSITFlags);
                }
                finally
                {
                    DeleteObject(image);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Size must be set before the call, as the shell expects; a failing HRESULT becomes an
        /// exception. Icon.FromHandle does not take ownership of the handle, so it is destroyed
        /// explicitly, and ToBitmap makes an independent copy that stays valid afterwards.
        /// </summary>
        private static Bitmap CreateSystemIcon(SHSTOCKICONID id)
        {
            SHSTOCKICONINFO info = new SHSTOCKICONINFO();
            info.Size = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO));
            Marshal.ThrowExceptionForHR(Toolkit.SHGetStockIconInfo(id, SHGSI.Icon, ref info));

            Icon icon = System.Drawing.Icon.FromHandle(info.Handle);
            Bitmap bitmap = icon.ToBitmap();
            icon.Dispose();

            Toolkit.DestroyIcon(info.Handle);

            return bitmap;
        }

        /// <summary>
        /// Renders at 96 DPI, so one unit maps to one pixel, then passes through a BMP stream to
        /// get a System.Drawing bitmap. The returned HBITMAP is a new GDI object that outlives the
        /// disposed Bitmap and must be freed with DeleteObject by the caller.
        /// </summary>
        private static IntPtr CreateBitmap(CustomDrawableCanvas control, int width, int height)
        {
            RenderTargetBitmap surface = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Pbgra32);

            surface.Render(control);

            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(surface));

            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;

                using (Bitmap bitmap = new Bitmap(stream))
                {
                    return bitmap.GetHbitmap();
                }
            }
        }

        // ----- INTERNAL TYPES -----
        [Flags()]
        private enum SHGSI : uint
        {
            Icon = 0x000000100,
        }

        private enum SHSTOCKICONID : uint
        {
            Error = 80,
            Warning = 78,
            Info = 79,
        }

        /// <summary>
        /// Sequential Unicode layout matching the shell structure; Path is a fixed buffer of 260
        /// characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            internal uint Size;
            internal IntPtr Handle;
            internal int SystemIconIndex;
            internal int PathIconIndex;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            internal string Path;
        }

        /// <summary>
        /// Two 32-bit fields in declaration order, matching the Win32 POINT that GetCursorPos
        /// fills.
        /// </summary>
        private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };
    }
}
