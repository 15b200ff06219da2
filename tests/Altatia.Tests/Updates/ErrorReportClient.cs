using System;
using System.IO;
using System.Threading;
using Altatia.Frontend.ErrorReport;
using Altatia.GUI;
using Altatia.Logging;
using Moq;

namespace Altatia.Tests.Updates
{
    /// <summary>
    ///     Sends an error report through the <see cref="SendingPage" /> in a <see cref="ConfiguredDomain" /> whose appSettings
    ///     point the error report URL at a server of the test; there the <see cref="Logger" /> has its own log file.
    /// </summary>
    public sealed class ErrorReportClient : MarshalByRefObject
    {
        /// <summary>
        ///     Logs the line into a new log file of the profile and creates the page as the <see cref="ErrorDialog" /> does;
        ///     gives the page's action that ran ("sent" or "failed") and the log file.
        /// </summary>
        public string Send(string profile, string line, string mail, string name, string message, out string logFile)
        {
            Logger.Init(profile);
            Logger.Info(line);
            logFile = Logger.File;
            // Waits up to 5 s until the line is in the log file, so the report can include it.
            SpinWait.SpinUntil(() => File.Exists(Logger.File) && Read(Logger.File).Contains(line), 5000);

            Mock<IWindow> window = new Mock<IWindow> { DefaultValue = DefaultValue.Mock };
            // Invoke runs the action at once on the calling thread, in place of the window's UI
            // thread.
            window.Setup(w => w.Invoke(It.IsAny<Action>())).Callback<Action>(action => action());
            // The callbacks append, so both running would give "sentfailed". If neither runs
            // within 10 s, the result is null.
            string result = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            new SendingPage(window.Object, new Altatia.Frontend.Language("Error"), new InvalidOperationException("broken"), new UserData(mail, name, message),
                data => { result += "sent"; done.Set(); }, data => { result += "failed"; done.Set(); });
            done.Wait(10000);
            return result;
        }

        private static string Read(string file)
        {
            // FileShare.ReadWrite lets the file be read while the logger still holds it open for
            // writing.
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }
    }
}
