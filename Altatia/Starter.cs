/*
 * Starts the desktop program on a thread named for the logger, records the version, OS and .NET
 * framework from the entry assembly and registry, and enables TLS 1.0 to 1.2 for outgoing
 * connections. A profile folder beside the executable is created and handed to the logger and to
 * Application. A named mutex detects a running instance, whose window is brought to the front
 * instead; a new Application is constructed only when focusing it fails. Any exception is passed
 * to ExceptionHandler, and "Terminated" is logged in every case.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Altatia.Frontend;
using Altatia.Frontend.ErrorReport;
using Altatia.GUI;
using Altatia.Logging;

namespace Altatia
{
    public static class Starter
    {
        private const String THREAD_NAME = "User Interface"; //For internal logger
        private const String MUTEX_NAME = "Sample Studio.Altatia";
        private const String RELEASE_PROFILE_FOLDER = "Altatia";
        private const String PORTABLE_PROFILE_FOLDER = "Profile";
        private const String WINDOWS_VERSION_REGISTRY_KEY = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
        private const String FRAMEWORK_VERSION_REGISTRY_KEY = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full";

        [DllImport("user32.dll")]
        private static extern Boolean SetForegroundWindow(IntPtr hWnd);

        [STAThread]
        public static void Main()
        {
            //Configure startup settings
            Thread.CurrentThread.Name = THREAD_NAME;

            //Log basic diagnostic information
            Logger.Info("Started");
            Logger.Info("Version: Altatia {}", FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly()
                .Location).ProductVersion);
            // Falls back to "Windows" when the ProductName value is absent; the bitness is the
            // operating system's, not this process's.
            Logger.Info("OS: {} ({}bit)", Registry.GetValue(WINDOWS_VERSION_REGISTRY_KEY, "ProductName", null)
                ?? "Windows", Environment.Is64BitOperatingSystem ? 64 : 32);
            Logger.Info("Framework: .NET {}", Registry.GetValue(FRAMEWORK_VERSION_REGISTRY_KEY, "Version", null));

            //Configure connection
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 |
                SecurityProtocolType.Tls12;

            String profileDirectory = GetProfileDirectory();

            // The profile directory has to exist before the logger is initialised with it, so
            // GetProfileDirectory runs first.
            Logger.Init(profileDirectory);
            var toolkit = new Toolkit();

            try
            {
                Boolean createdNew;

                // createdNew comes back false when a mutex with this name already exists, meaning
                // another instance holds it.
                var mutex = new Mutex(true, MUTEX_NAME, out createdNew);

                // A second instance still starts when no existing window can be focused.
                if (createdNew || !BringToForeground())
                    new Application(toolkit, profileDirectory);

                // Keeps the mutex reachable until Application returns, so garbage collection
                // cannot release the name early.
                GC.KeepAlive(mutex);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(toolkit, null).Report(ex);
            }
            finally
            {
                Logger.Info("Terminated");
            }
        }

        private static String GetProfileDirectory()
        {
            String profileDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()
                .Location), PORTABLE_PROFILE_FOLDER);

            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(profileDirectory);
            return profileDirectory;
        }

        private static Boolean BringToForeground()
        {
            Logger.Info("Altatia is already running");

            Process current = Process.GetCurrentProcess();

            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                try
                {
                    // Matching by process name alone could catch other programs, so the executable
                    // path must match too; reading another process's MainModule can throw
                    // Win32Exception, which skips that process.
                    if (process.Id != current.Id)
                        if (process.MainModule.FileName == current.MainModule.FileName)
                            if (SetForegroundWindow(process.MainWindowHandle))
                                return true;
                }
                catch (Win32Exception)
                {
                    //Ignore
                }
            }

            // Returning false lets Main construct a new Application.
            return false;
        }
    }
}
