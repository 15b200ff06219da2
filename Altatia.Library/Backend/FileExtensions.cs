/*
 * Lowercase, dot-prefixed file extensions; callers test paths against them by case-insensitive
 * suffix, so a path ending in .MP3 also counts as audio.
 */
namespace Altatia.Backend {
    public static class FileExtensions {
        public static readonly string[] AUDIO_EXTENSIONS = {
            ".flac",
            ".m4a",
            ".mp3",
            ".ogg",
            ".wma",
        };

        public static readonly string[] IMAGE_EXTENSIONS = {
            ".bmp",
            ".jpeg",
            ".jpg",
            ".png",
        };
    }
}
