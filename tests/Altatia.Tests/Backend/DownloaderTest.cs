/*
 * Checks Downloader with local file URIs. A file that exists is copied and reported through Done
 * with the copy's path, and a missing one is reported through Failed. Each test waits on an event
 * set in the handler before it disposes the downloader and asserts.
 */
using System;
using System.IO;
using System.Threading;
using Altatia.Backend.IO;
using Xunit;

namespace Altatia.Tests.Backend
{
    public class DownloaderTest : IDisposable
    {
        private readonly TestFiles files = new TestFiles();

        public void Dispose()
        {
            files.Dispose();
        }

        [Fact]
        public void DroppedFileUrlDownloads()
        {
            string source = Path.Combine(files.Root, "cover.png");
            File.WriteAllBytes(source, TestFiles.Png(10, 10, System.Drawing.Color.Red));
            string downloaded = null;
            var done = new ManualResetEventSlim();

            using (var downloader = new Downloader(new Uri(source)))
            {
                downloader.Done += file => { downloaded = file; done.Set(); };
                downloader.Download();
                TestFiles.Wait(done);
            }

            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(downloaded));
            File.Delete(downloaded);
        }

        [Fact]
        public void MissingFileFails()
        {
            var url = new Uri(Path.Combine(files.Root, "missing.png"));
            Uri failed = null;
            var done = new ManualResetEventSlim();

            using (var downloader = new Downloader(url))
            {
                downloader.Failed += uri => { failed = uri; done.Set(); };
                downloader.Download();
                TestFiles.Wait(done);
            }

            // Failed hands back the same URI that was passed to the constructor.
            Assert.Equal(url, failed);
        }
    }
}
