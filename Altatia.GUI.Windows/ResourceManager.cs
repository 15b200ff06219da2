/*
 * Keeps process-wide caches of WPF resources, each keyed by the inputs that produce it: colors,
 * solid brushes, fading overflow brushes, formatted text, bitmaps converted from GDI, and images
 * rendered from IRenderer instances. Each getter looks up its dictionary, and on a miss it builds
 * the resource, freezes it where it is a Freezable, and stores it. No member here removes entries.
 * Rendering creates a Drawing, lets the renderer fill it with shapes, and converts each shape into
 * a GeometryDrawing inside a frozen DrawingImage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32.SafeHandles;

using Bitmap = System.Drawing.Bitmap;
using GeometryDrawing = System.Windows.Media.GeometryDrawing;

using IRenderer = Altatia.GUI.Graphics.IRenderer;

namespace Altatia.GUI
{
    internal static class ResourceManager
    {
        /// <summary>
        /// The \r\n alternative is tried first, so a Windows line break becomes one space rather
        /// than two. For example, "a\r\nb" becomes "a b".
        /// </summary>
        private static readonly Regex specialCharacterRegex = new Regex(@"\r\n|\r|\n|\t");

        private static readonly Typeface normalTypeface = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        /// <summary>
        /// Bold text uses SemiBold rather than Bold.
        /// </summary>
        private static readonly Typeface boldTypeface = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);
        private static readonly Typeface italicTypeface = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Italic, FontWeights.Normal, FontStretches.Normal);
        private static readonly Typeface boldAndItalicTypeface = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Italic, FontWeights.SemiBold, FontStretches.Normal);

        private static readonly IDictionary<uint, Color> colors = new Dictionary<uint, Color>();
        private static readonly IDictionary<uint, SolidColorBrush> solidBrushes = new Dictionary<uint, SolidColorBrush>();
        private static readonly IDictionary<Tuple<uint, int, double>, LinearGradientBrush> overflowBrushes = new Dictionary<Tuple<uint, int, double>, LinearGradientBrush>();

        /// <summary>
        /// Brush is a DependencyObject, whose equality is by reference. Two brushes of the same
        /// color therefore share an entry only if they are the same instance, such as the ones
        /// returned by GetBrush.
        /// </summary>
        private static readonly IDictionary<Tuple<string, bool, bool, double, Brush>, FormattedText> texts = new Dictionary<Tuple<string, bool, bool, double, Brush>, FormattedText>();

        /// <summary>
        /// Keyed by Bitmap instance plus width and height. The conversion below uses the bitmap
        /// itself; the size only separates cache entries.
        /// </summary>
        private static readonly IDictionary<Tuple<Bitmap, int, int>, BitmapSource> bitmaps = new Dictionary<Tuple<Bitmap, int, int>, BitmapSource>();

        /// <summary>
        /// Whether two renderers share an entry depends on the renderer type's own Equals and
        /// GetHashCode.
        /// </summary>
        private static readonly IDictionary<Tuple<IRenderer, int, int>, DrawingImage> drawings = new Dictionary<Tuple<IRenderer, int, int>, DrawingImage>();

        internal static Color GetColor(uint rgba)
        {
            Color color;
            if (!colors.TryGetValue(rgba, out color))
            {
                color = Toolkit.ToColor(rgba);
                colors.Add(rgba, color);
            }
            return color;
        }

        internal static Brush GetBrush(uint rgba)
        {
            SolidColorBrush brush;
            if (!solidBrushes.TryGetValue(rgba, out brush))
            {
                brush = new SolidColorBrush(GetColor(rgba));
                // Freezing makes the brush immutable, so one cached instance can be shared by many
                // elements.
                brush.Freeze();
                solidBrushes.Add(rgba, brush);
            }
            return brush;
        }

        internal static Brush GetOverflowBrush(uint rgba, int width, double offset)
        {
            // The offset is a double inside the key, so only exactly equal offsets reuse a brush.
            var key = Tuple.Create(rgba, width, offset);
            LinearGradientBrush brush;
            if (!overflowBrushes.TryGetValue(key, out brush))
            {
                var color = GetColor(rgba);
                // Clearing the lowest byte, the alpha in rgba packing, yields the same color made
                // fully transparent for the end of the fade.
                var transparent = GetColor(rgba & 0xFFFFFF00);
                // The first stop sits at (width - offset) / width. With width 200 and offset 40
                // that is 0.8, so the color is solid up to x = 160 and fades to transparent at x =
                // 200.
                var stops = new GradientStopCollection(2) { new GradientStop(color, (width - offset) / width), new GradientStop(transparent, 1) };
                stops.Freeze();
                brush = new LinearGradientBrush(stops, 0);
                // Absolute mapping makes StartPoint and EndPoint real units rather than fractions
                // of the painted bounds, so the fade always covers the last offset units of a
                // width-wide area.
                brush.MappingMode = BrushMappingMode.Absolute;
                brush.StartPoint = new Point(0, 0);
                brush.EndPoint = new Point(width, 0);
                brush.Freeze();
                overflowBrushes.Add(key, brush);
            }
            return brush;
        }

        internal static FormattedText GetFormattedText(string text, bool bold, bool italic, double fontSize, Brush brush, bool omitSpecialCharacters)
        {
            // The key uses the text after replacement, so strings that differ only in line breaks
            // or tabs share one cached FormattedText.
            var printable = omitSpecialCharacters ? specialCharacterRegex.Replace(text, " ") : text;
            var key = Tuple.Create(printable, bold, italic, fontSize, brush);
            FormattedText formatted;
            if (!texts.TryGetValue(key, out formatted))
            {
                var typeface = bold ? (italic ? boldAndItalicTypeface : boldTypeface) : (italic ? italicTypeface : normalTypeface);
                // Text is laid out left to right with the installed UI culture, whatever the
                // text's own language.
                formatted = new FormattedText(printable, CultureInfo.InstalledUICulture, FlowDirection.LeftToRight, typeface, fontSize, brush);
                texts.Add(key, formatted);
            }
            return formatted;
        }

        internal static ImageSource GetBitmapSource(Bitmap bitmap, int width, int height)
        {
            var key = Tuple.Create(bitmap, width, height);
            BitmapSource source;
            if (!bitmaps.TryGetValue(key, out source))
            {
                // GetHbitmap creates a GDI bitmap handle. The using block releases it through
                // DeleteObject once the BitmapSource has been created from it.
                using (var handle = new SafeBitmapHandle(bitmap))
                {
                    source = Imaging.CreateBitmapSourceFromHBitmap(handle.DangerousGetHandle(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    source.Freeze();
                }
                bitmaps.Add(key, source);
            }
            return source;
        }

        internal static ImageSource GetDrawingSource(IRenderer renderer, int width, int height)
        {
            // Only renderer types that declare themselves cacheable are stored. Any other renderer
            // is redrawn on every call.
            if (IsCacheable(renderer.GetType()))
            {
                var key = Tuple.Create(renderer, width, height);
                DrawingImage image;
                if (!drawings.TryGetValue(key, out image))
                {
                    image = RenderDrawing(renderer, width, height);
                    drawings.Add(key, image);
                }
                return image;
            }
            else
            {
                return RenderDrawing(renderer, width, height);
            }
        }

        /// <summary>
        /// Returns true only when the type itself implements ICacheable&lt;T&gt; with T equal to
        /// that exact type. For class Foo : ICacheable&lt;Foo&gt;, Foo passes. A subclass Bar of
        /// Foo also lists ICacheable&lt;Foo&gt;, but its argument Foo is not Bar, so Bar is not
        /// cached. Reflection runs on every call.
        /// </summary>
        private static bool IsCacheable(Type type)
        {
            var interfaces = type.GetInterfaces();
            foreach (var i in interfaces)
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(Altatia.GUI.Graphics.ICacheable<>))
                {
                    var t = i.GetGenericArguments();
                    if (t.Length == 1 && t[0] == type)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static DrawingImage RenderDrawing(IRenderer renderer, int width, int height)
        {
            // A fresh Drawing is created on every call, so shapes from earlier renders never mix
            // in.
            var drawing = new Altatia.GUI.Graphics.Drawing(width, height);
            renderer.Render(drawing);
            var group = new DrawingGroup();
            // Children are added in the order the shapes were created, and later children paint
            // over earlier ones.
            foreach (var geo in drawing.Geometries)
            {
                var geo_drawing = new GeometryDrawing();
                geo.Apply(geo_drawing);
                group.Children.Add(geo_drawing);
            }
            var source = new DrawingImage(group);
            // Freezing lets the same image be shared from the cache by several elements.
            source.Freeze();
            return source;
        }

        /// <summary>
        /// Owns a GDI bitmap handle. Passing true to the base marks it owned, so ReleaseHandle runs
        /// DeleteObject on Dispose or finalization.
        /// </summary>
        private sealed class SafeBitmapHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            [System.Security.SecurityCritical]
            internal SafeBitmapHandle(Bitmap bitmap) : base(true)
            {
                SetHandle(bitmap.GetHbitmap());
            }

            protected override bool ReleaseHandle()
            {
                return DeleteObject(this.handle);
            }

            [System.Runtime.InteropServices.DllImport("gdi32.dll")]
            private static extern bool DeleteObject(IntPtr handle);
        }
    }
}
