/*
 * Immutable record of an album cover: the image, the file it came from with that file's timestamp,
 * and its horizontal and vertical resolution. Album exposes the bitmap through Cover and replaces
 * the whole record when the cover changes.
 */
using System;
using System.Drawing;

namespace Altatia.Model
{
    public sealed class CoverData
    {
        private readonly string path;
        private readonly DateTime timestamp;
        private readonly Bitmap bitmap;
        private readonly float dpiX;
        private readonly float dpiY;

        public CoverData(string path, DateTime timestamp, Bitmap bitmap, float dpiX, float dpiY)
        {
            this.path = path;
            this.timestamp = timestamp;
            this.bitmap = bitmap;
            this.dpiX = dpiX;
            this.dpiY = dpiY;
        }

        public string Path
        {
            get { return path; }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public Bitmap Bitmap
        {
            get { return bitmap; }
        }

        public float DpiX
        {
            get { return dpiX; }
        }

        public float DpiY
        {
            get { return dpiY; }
        }
    }
}
