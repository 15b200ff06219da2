/*
 * Checks that the error report's sending page, run in a separate application domain whose
 * ErrorReportUrl points at loopback, ends on "sent" when a ServiceHost listens on that port and on
 * "failed" when nothing does. Each test instance owns a uniquely named temporary folder holding
 * the configuration file, the profile and the reports folder. Dispose unloads the domain before
 * deleting that folder.
 */
using System;
using System.IO;
using AltatiaServices;
using Xunit;

namespace Altatia.Tests.Updates
{
    /// <summary>
    ///     The error report's SendingPage against the stand-in services (stubs/AltatiaServices) on a free loopback port.
    /// </summary>
    public sealed class ErrorReportTest : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "altatia-reports-" + Guid.NewGuid().ToString("N"));
        private readonly string reports;
        private AppDomain domain;

        public ErrorReportTest()
        {
            this.reports = Directory.CreateDirectory(Path.Combine(this.folder, "reports")).FullName;
        }

        public void Dispose()
        {
            if (this.domain != null)
                AppDomain.Unload(this.domain);
            Directory.Delete(this.folder, true);
        }

        private string Send(int port, out string logFile)
        {
            // The domain goes into the field so Dispose can unload it. The logged line contains an
            // ampersand, and the report check below expects it verbatim.
            ErrorReportClient client = ConfiguredDomain.Create<ErrorReportClient>(this.folder, "ErrorReportUrl", "http://127.0.0.1:" + port + "/reports", out this.domain);
            return client.Send(Path.Combine(this.folder, "profile"), "Playing song.mp3 & more", "user@example.org", "Ann User", "It stopped playing", out logFile);
        }

        [Fact]
        public void ReportWithTheLogFileArrivesInTheServersFolder()
        {
            int port = ConfiguredDomain.FreePort();
            string logFile;
            // Send blocks until the page's callback runs or ten seconds pass, so the host stays up
            // for the whole exchange.
            using (new ServiceHost(port, this.folder, this.reports))
                Assert.Equal("sent", this.Send(port, out logFile));

            string report = File.ReadAllText(Assert.Single(Directory.GetFiles(this.reports, "report-*.txt")));
            Assert.Contains("user@example.org", report);
            Assert.Contains("Ann User", report);
            Assert.Contains("It stopped playing", report);
            Assert.Contains(Path.GetFileName(logFile), report);
            Assert.Contains("Playing song.mp3 & more", report);
        }

        [Fact]
        public void StoppedServerLeadsToTheFailedPage()
        {
            string logFile;
            // FreePort has already released its port and nothing is started on it, so the
            // connection fails and the page takes its failed action.
            Assert.Equal("failed", this.Send(ConfiguredDomain.FreePort(), out logFile));
        }
    }
}
