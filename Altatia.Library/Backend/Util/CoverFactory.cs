/*
 * Loads cover pictures from image files or from art embedded in audio files, and resizes them for
 * display. Load returns CoverData stamped with the file's write time and the current DPI, Resize
 * builds a new CoverData at the target size, and the extension checks decide which loader a path
 * goes to. Read and decode failures of the caught types are logged and give null instead of
 * throwing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Altatia.Logging;
using Altatia.Model;
using TagLib;

namespace Altatia.Backend.Util {
    public static class CoverFactory {
        /// <summary>
        /// Created once; DpiX and DpiY read its resolution, and those values are stored in each
        /// CoverData so a later DPI change can be detected.
        /// </summary>
        private static readonly Graphics REFERENCE_GRAPHICS = Graphics.FromImage(new Bitmap(1, 1));

        public static float DpiX {
            get { return REFERENCE_GRAPHICS.DpiX; }
        }

        public static float DpiY {
            get { return REFERENCE_GRAPHICS.DpiY; }
        }

        public static bool IsAudioFile(string path) {
            return IsSupportedFile(path, FileExtensions.AUDIO_EXTENSIONS);
        }

        public static bool IsImageFile(string path) {
            return IsSupportedFile(path, FileExtensions.IMAGE_EXTENSIONS);
        }

        public static CoverData Load(string path) {
            DateTime timestamp = System.IO.File.GetLastWriteTimeUtc(path);
            Image image = LoadImage(path);
            if (image == null) return null;
            // Non-bitmap images such as metafiles are copied into a Bitmap, so callers always get
            // a Bitmap.
            Bitmap bitmap = image is Bitmap ? (Bitmap) image : new Bitmap(image);
            return new CoverData(path, timestamp, bitmap, DpiX, DpiY);
        }

        public static CoverData Resize(CoverData cover, int size) {
            Bitmap bitmap = ImageResizer.EnsureSize(cover.Bitmap, size, DpiX, DpiY);
            if (bitmap == null) return null;
            // Path and timestamp carry over, so the resized cover still matches its source file.
            return new CoverData(cover.Path, cover.Timestamp, bitmap, DpiX, DpiY);
        }

        private static bool IsSupportedFile(string path, params string[] extensions) {
            foreach (string extension in extensions) {
                // Suffix match ignoring case: "a.JPG" matches .jpg, "a.jpg.txt" does not.
                if (path.EndsWith(extension, StringComparison.OrdinalIgnoreCase)) return true;
            }

            return false;
        }

        private static Image LoadImage(string path) {
            // Audio extensions go to the tag reader; any other path is tried as an image file.
            if (IsSupportedFile(path, FileExtensions.AUDIO_EXTENSIONS)) return LoadImageFromAudioFile(path);
            return LoadImageFromImageFile(path);
        }

        private static Image LoadImageFromImageFile(string path) {
            try {
                // Bytes are read up front so the file is not held open; GDI+ needs the stream
                // alive as long as the image, so the MemoryStream is not disposed.
                return Image.FromStream(new MemoryStream(System.IO.File.ReadAllBytes(path)));
            } catch (IOException) {
                Logger.Info("Failed to open \"{}\"", path);
                return null;
            } catch (OutOfMemoryException) {
                Logger.Info("Invalid image file: {}", path);
                return null;
            } catch (ArgumentException) {
                Logger.Info("Invalid image file: {}", path);
                return null;
            } catch (ExternalException) {
                Logger.Info("Invalid image file: {}", path);
                return null;
            }
        }

        private static Image LoadImageFromAudioFile(string path) {
            try {
                using (TagLib.File file = TagLib.File.Create(path)) {
                    if (file.Properties == null || file.Properties.MediaTypes != MediaTypes.Audio) {
                        Logger.Error("\"{}\" is not a valid audio file", path);
                        return null;
                    }

                    IPicture[] pictures = file.Tag.Pictures;
                    // Only the first embedded picture is used; a file with no pictures or empty
                    // picture data has no cover.
                    if (pictures == null || pictures.Length == 0) return null;
                    ByteVector bytes = pictures[0].Data;
                    return bytes.Count <= 0 ? null : Image.FromStream(new MemoryStream(bytes.Data));
                }
            } catch (UnsupportedFormatException) {
                Logger.Error("\"{}\" is not supported", path);
                return null;
            } catch (CorruptFileException) {
                Logger.Error("\"{}\" is corrupted", path);
                return null;
            } catch (OutOfMemoryException) {
                Logger.Info("Invalid embedded image in \"{}\"", path);
                return null;
            } catch (ArgumentException) {
                Logger.Info("Invalid embedded image in \"{}\"", path);
                return null;
            } catch (ExternalException) {
                Logger.Info("Invalid embedded image in \"{}\"", path);
                return null;
            } catch (IOException) {
                Logger.Info("Failed to open \"{}\"", path);
                return null;
            }
        }
    }
}
