/*
 * Tests the update check in a separate application domain whose UpdateUrl points at a loopback
 * server. The server is either a ServiceHost serving installer files that Release writes into a
 * temporary folder, or a hand-written HttpListener started by Fake. Versions are built from the
 * program's current version by raising its first component, so they compare as newer. Check waits
 * REPORTED milliseconds when an update is expected and QUIET when none is, and returns null on
 * timeout. Dispose shuts down the client, unloads its domain, stops both servers, and deletes the
 * temporary folder and the Profile folder where downloads land.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using AltatiaServices;
using Xunit;

namespace Altatia.Tests.Updates
{
    /// <summary>
    ///     CheckLatestVersion against the stand-in services (stubs/AltatiaServices) on a free loopback port.
    /// </summary>
    public sealed class UpdateExecutorTest : IDisposable
    {
        /// <summary>
        /// This is an upper bound: Check returns as soon as a report arrives, so the full wait is
        /// only spent when a test is failing.
        /// </summary>
        private const int REPORTED = 10000;
        /// <summary>
        /// This is how long to wait before concluding that nothing will be reported; a report
        /// arriving later than this goes unnoticed.
        /// </summary>
        private const int QUIET = 1000;

        private readonly string folder = Path.Combine(Path.GetTempPath(), "altatia-updates-" + Guid.NewGuid().ToString("N"));
        private readonly string installers;
        /// <summary>
        /// Downloads land under the base directory, which every test shares, rather than in the
        /// per-test folder, so Dispose must remove them.
        /// </summary>
        private readonly string profileUpdates = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profile", "Updates");
        /// <summary>
        /// The ServiceHost is started on this port in the constructor; FreePort only shows that the
        /// port was free when it was probed.
        /// </summary>
        private readonly int port = ConfiguredDomain.FreePort();
        private readonly ServiceHost services;
        private HttpListener fake;
        private int answered;
        private AppDomain domain;
        private UpdateClient client;

        public UpdateExecutorTest()
        {
            this.installers = Directory.CreateDirectory(Path.Combine(this.folder, "installers")).FullName;
            this.services = new ServiceHost(this.port, this.installers, Directory.CreateDirectory(Path.Combine(this.folder, "reports")).FullName);
        }

        public void Dispose()
        {
            if (this.client != null) // not client?.Shutdown(): its plain call skips the proxy under Mono
            {
                this.client.Shutdown();
                AppDomain.Unload(this.domain);
            }
            this.services.Dispose();
            this.fake?.Close();
            Directory.Delete(this.folder, true);
            // GetDirectoryName gives the Profile folder, which is removed whole.
            if (Directory.Exists(Path.GetDirectoryName(this.profileUpdates)))
                Directory.Delete(Path.GetDirectoryName(this.profileUpdates), true);
        }

        private static string Current
        {
            get { return Altatia.Backend.Util.Updates.CurrentVersion; }
        }

        /// <summary>
        /// Raises only the major component. With a current version of 1.4.2, Newer(1) is 2.4.2 and
        /// Newer(2) is 3.4.2. int.Parse throws if that component is not an integer.
        /// </summary>
        private static string Newer(int step)
        {
            string[] parts = Current.Split('.');
            parts[0] = (int.Parse(parts[0]) + step).ToString();
            return string.Join(".", parts);
        }

        /// <summary>
        /// Seeding Random with the size makes the content repeatable for a given size. The bytes
        /// are returned so a test can compare them with the downloaded file.
        /// </summary>
        private byte[] Release(string version, int size)
        {
            byte[] data = new byte[size];
            new Random(size).NextBytes(data);
            File.WriteAllBytes(Path.Combine(this.installers, "Altatia-" + version + ".exe"), data);
            return data;
        }

        /// <summary>Starts the executor in a domain whose appSettings point the update URL at the port.</summary>
        private UpdateClient Connect(int port)
        {
            // The {0} and {1} placeholders stay in the configured value for the executor to format
            // with version and flavor.
            this.client = ConfiguredDomain.Create<UpdateClient>(this.folder, "UpdateUrl", "http://127.0.0.1:" + port
                + "/updates?version={0}&flavor={1}", out this.domain);
            return this.client;
        }

        /// <summary>A server that answers every request with the given action; counts the answers.</summary>
        private int Fake(Action<HttpListenerContext> answer)
        {
            int fakePort = ConfiguredDomain.FreePort();
            this.fake = new HttpListener();
            this.fake.Prefixes.Add("http://127.0.0.1:" + fakePort + "/");
            this.fake.Start();
            // Requests are answered one at a time. The answered count rises only after the action
            // returns, so tests can wait for it. Closing the listener in Dispose makes GetContext
            // throw, which ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = this.fake.GetContext();
                        answer(context);
                        Interlocked.Increment(ref this.answered);
                    }
                }
                catch (Exception)
                {
                    // closed
                }
            }) { IsBackground = true }.Start();
            return fakePort;
        }

        private static void Answer(HttpListenerResponse response, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.OutputStream.Write(data, 0, data.Length);
            // Closing the response sends it; no status is set, so the listener's default of 200 is
            // used.
            response.Close();
        }

        [Fact]
        public void NothingIsReportedWhenTheServerHasNoNewerVersion()
        {
            // The server offers only the current version, which is not newer, so nothing arrives
            // within QUIET. Releasing a newer version then shows that the same client does report.
            this.Release(Current, 100);
            UpdateClient updates = this.Connect(this.port);

            Assert.Null(updates.Check(null, true, QUIET));

            this.Release(Newer(1), 100);
            Assert.Equal(Newer(1), updates.Check(null, false, REPORTED).Item1);
        }

        [Fact]
        public void NewerVersionIsReportedWithoutDownloading()
        {
            this.Release(Newer(1), 2345);

            Tuple<string, long, string> update = this.Connect(this.port).Check(null, false, REPORTED);

            Assert.Equal(Newer(1), update.Item1);
            // Without downloading, the path stays null and no profile folder is created.
            Assert.Null(update.Item3);
            Assert.False(Directory.Exists(this.profileUpdates));
        }

        [Fact]
        public void InstallerIsDownloadedIntoTheProfileOnce()
        {
            byte[] installer = this.Release(Newer(1), 3456);
            UpdateClient updates = this.Connect(this.port);

            Tuple<string, long, string> update = updates.Check(null, true, REPORTED);

            Assert.Equal(Newer(1), update.Item1);
            Assert.Equal(this.profileUpdates, Path.GetDirectoryName(update.Item3));
            Assert.Equal(3456, update.Item2);
            Assert.Equal(installer, File.ReadAllBytes(update.Item3));

            // Backdating the file and finding the timestamp unchanged shows the second check
            // neither rewrote nor downloaded again the installer passed as existing.
            DateTime written = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(update.Item3, written);
            Assert.Null(updates.Check(update, true, QUIET));
            Assert.Equal(written, File.GetLastWriteTimeUtc(update.Item3));
        }

        [Fact]
        public void NewerReleaseReplacesTheOlderDownload()
        {
            this.Release(Newer(1), 1000);
            UpdateClient updates = this.Connect(this.port);
            Tuple<string, long, string> older = updates.Check(null, true, REPORTED);

            byte[] installer = this.Release(Newer(2), 2000);
            // The older download is passed as the existing update; the test expects its file to be
            // gone once the newer one is reported.
            Tuple<string, long, string> newer = updates.Check(older, true, REPORTED);

            Assert.Equal(Newer(2), newer.Item1);
            Assert.Equal(installer, File.ReadAllBytes(newer.Item3));
            Assert.False(File.Exists(older.Item3));
        }

        [Fact]
        public void AnswerWithoutVersionIsIgnored()
        {
            UpdateClient updates = this.Connect(this.port); // no installers: <update />

            Assert.Null(updates.Check(null, true, QUIET));

            this.Release(Newer(1), 100);
            Assert.Equal(Newer(1), updates.Check(null, false, REPORTED).Item1);
        }

        [Fact]
        public void NonsenseXmlIsIgnored()
        {
            // The version element is never closed, so the answer is not well-formed XML. Waiting
            // for one answer shows the request was made and its answer dropped, rather than never
            // sent.
            UpdateClient updates = this.Connect(this.Fake(context => Answer(context.Response, "<update><version>9.9</update>")));

            Assert.Null(updates.Check(null, true, QUIET));
            Assert.True(SpinWait.SpinUntil(() => this.answered == 1, REPORTED));
        }

        [Fact]
        public void DownloadCutShortLeavesNoInstaller()
        {
            // The variable is initialised so the lambda can capture it. It holds the real port
            // before any request arrives, because requests only start after Connect.
            int fakePort = 0;
            fakePort = this.Fake(context =>
            {
                if (context.Request.Url.AbsolutePath == "/updates")
                {
                    Answer(context.Response, "<update><version>" + Newer(1) + "</version><size>1000</size><url>http://127.0.0.1:"
                        + fakePort + "/installer.exe</url></update>");
                    return;
                }

                // The response announces 1000 bytes, sends 100, then aborts the connection, so the
                // download ends early.
                context.Response.ContentLength64 = 1000;
                context.Response.OutputStream.Write(new byte[100], 0, 100);
                context.Response.Abort();
            });
            UpdateClient updates = this.Connect(fakePort);

            Assert.Null(updates.Check(null, true, QUIET));
            // Two answers means the update XML and the cut-short installer request, so the
            // download was attempted before the folder is checked.
            Assert.True(SpinWait.SpinUntil(() => this.answered == 2, REPORTED));
            updates.Shutdown();

            Assert.False(Directory.Exists(this.profileUpdates));
        }
    }
}
