/*
 * Shrinks bitmaps to fit a square size given in 96-DPI units and scaled to the display's DPI,
 * leaving smaller ones untouched.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Altatia.Backend.Util {
    internal static class ImageResizer {
        private const float DEFAULT_DPI = 96;

        internal static Bitmap EnsureSize(Image image, int size, float dpiX, float dpiY) {
            if (image == null) return null;
            if (!(image is Bitmap)) {
                Bitmap copy = new Bitmap(image);
                Bitmap sized = EnsureSize(copy, size, dpiX, dpiY);
                // The temporary copy is disposed unless it is itself the result.
                if (sized != copy) copy.Dispose();
                return sized;
            }
            Bitmap bitmap = (Bitmap) image;
            // The limit in pixels is size times DPI over 96, so size 200 at 144 DPI allows 300
            // pixels; a bitmap within it is returned as the same instance, not a copy.
            if (bitmap.Width <= size * dpiX / DEFAULT_DPI && bitmap.Height <= size * dpiY / DEFAULT_DPI) return bitmap;
            return Resize(bitmap, size, dpiX, dpiY);
        }

        private static Bitmap Resize(Image image, int size, float dpiX, float dpiY) {
            double widthRatio = ((double) size) / image.Width;
            double heightRatio = ((double) size) / image.Height;
            int width;
            int height;
            // Scales by the smaller ratio so the longer side meets the size: 800x400 at size 200
            // and 96 DPI gives widthRatio 0.25, heightRatio 0.5, so 200x100.
            if (heightRatio < widthRatio) {
                width = Convert.ToInt32(image.Width * heightRatio * dpiX / DEFAULT_DPI);
                height = Convert.ToInt32(size * dpiY / DEFAULT_DPI);
            } else {
                width = Convert.ToInt32(size * dpiX / DEFAULT_DPI);
                height = Convert.ToInt32(image.Height * widthRatio * dpiY / DEFAULT_DPI);
            }

            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap)) {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                using (ImageAttributes wrapMode = new ImageAttributes()) {
                    // Mirrored wrapping keeps bicubic sampling from blending transparent pixels
                    // into the edges.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, image.Width, image.Height,
                        GraphicsUnit.Pixel, wrapMode);
                }
            }

            return bitmap;
        }
    }
}
