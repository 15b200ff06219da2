/*
 * Asks an update service for the newest version and passes the answer to a callback. The URL
 * template comes from the UpdateUrl app setting or a built-in default, filled with the current
 * product version and the flavor. The download runs asynchronously and DownloadCompleted parses
 * the reply.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Xml;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Backend.Util {
    public static class Updates {
        private static readonly string URL = ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://updates.example/services/updates.php?version={0}&flavor={1}";

        public static string CurrentVersion {
            get {
                // Falls back to this library's assembly when there is no entry assembly.
                string path = (Assembly.GetEntryAssembly() ?? typeof(Updates).Assembly).Location;
                return FileVersionInfo.GetVersionInfo(path).ProductVersion;
            }
        }

        public static void CheckNewestVersion(Action<UpdateUrl> updateReceived) {
            string url = string.Format(URL, CurrentVersion, GetFlavor());
            WebClient client = new WebClient();
            client.DownloadStringCompleted +=
                delegate(object sender, DownloadStringCompletedEventArgs e) { using (client) DownloadCompleted(updateReceived, e); };
            client.DownloadStringAsync(new Uri(url));
        }

        private static void DownloadCompleted(Action<UpdateUrl> updateReceived, DownloadStringCompletedEventArgs e) {
            if (e.Error == null && e.Result != null) {
                string xml = e.Result;
                try {
                    XmlDocument document = new XmlDocument();
                    // With no resolver, external entities and DTDs in the reply are not fetched.
                    document.XmlResolver = null;
                    document.LoadXml(xml);
                    // The root element's name is not checked; version, size and url are read from
                    // its direct children.
                    string version = document.SelectSingleNode("/*/version/text()")?.Value;
                    string size = document.SelectSingleNode("/*/size/text()")?.Value;
                    string url = document.SelectSingleNode("/*/url/text()")?.Value;
                    // The callback runs only when a version is present; download, parse and
                    // missing-version errors are only logged. A size such as abc gives a null
                    // size.
                    if (version != null) {
                        Logger.Info("Latest version: Altatia {}", version);
                        long sizeNumber;
                        if (long.TryParse(size, out sizeNumber)) {
                            updateReceived.Invoke(new UpdateUrl(version, sizeNumber, url));
                        } else {
                            updateReceived.Invoke(new UpdateUrl(version, null, url));
                        }
                    } else {
                        Logger.Error("Version information is missing: {}", xml);
                    }
                } catch (XmlException) {
                    Logger.Error("Failed to parse update information from: {}", xml);
                }
            } else {
                Logger.Error("Download failed: {}", string.Format(URL, CurrentVersion, GetFlavor()));
            }
        }

        private static string GetFlavor() {
            return "portable";
        }
    }
}
