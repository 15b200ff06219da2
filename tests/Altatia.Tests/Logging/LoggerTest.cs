/*
 * Initialises the global logger on a fresh temporary profile that already holds six old log files,
 * then logs one message with placeholders. It checks where the file goes, how arguments are
 * formatted and which old files survive. The profile folder is deleted when the test instance is
 * disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Altatia.Logging;
using Xunit;

namespace Altatia.Tests.Logging
{
    /// <summary>Logger is static: Logger.Init changes the one global log file, so every test that calls it belongs here.</summary>
    [Collection("Logger")]
    public class LoggerTest : IDisposable
    {
        readonly string profile = Path.Combine(Path.GetTempPath(), "altatia-logger-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(profile, true);
        }

        [Fact]
        public void WritesItsFileInTheLogsFolderAndKeepsTheNewest()
        {
            string logs = Path.Combine(profile, "Logs");
            Directory.CreateDirectory(logs);
            for (int day = 1; day <= 6; day++)
                File.WriteAllText(Path.Combine(logs, "2000-01-0" + day + " 10-00-00.log"), "old");

            Logger.Init(profile);
            // Each {} takes the next argument in turn, and the array argument is joined with a
            // comma and a space.
            Logger.Info("Play {} from {}", new[] { "a.mp3", "b.mp3" }, "queue");

            Assert.Equal(logs, Path.GetDirectoryName(Logger.File));
            string text = null;
            // The text is polled up to 50 times at 100 ms, because it can reach the file after
            // Info returns. ReadWrite sharing lets the file be read while the logger still has it
            // open for writing.
            for (int i = 0; i < 50 && (text == null || !text.Contains("Play a.mp3, b.mp3 from queue")); i++)
            {
                Thread.Sleep(100);
                using (var reader = new StreamReader(new FileStream(Logger.File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    text = reader.ReadToEnd();
            }
            Assert.Contains("Play a.mp3, b.mp3 from queue", text);
            // Ordinal order of these names is their age order; the two oldest of the six are gone,
            // leaving four beside the new file.
            var kept = Directory.GetFiles(logs).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { "2000-01-03 10-00-00.log", "2000-01-04 10-00-00.log", "2000-01-05 10-00-00.log",
                "2000-01-06 10-00-00.log", Path.GetFileName(Logger.File) }, kept);
        }
    }
}
