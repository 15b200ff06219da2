// Stand-in for the maker's update and error-report web services, which cannot be had here.
// GET /updates?version=&flavor= answers XML <update><version/><size/><url/></update> for the newest installer
// in a folder (version from its file name); GET /installers/<file> serves that file; POST /reports stores the
// form fields of an error report (mail, name, message, filename, log) as a file in a folder and answers 200.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace AltatiaServices
{
    /// <summary>
    ///     Answers update queries and receives error reports on http://127.0.0.1:port/.
    /// </summary>
    public sealed class ServiceHost : IDisposable
    {
        private static readonly Regex VERSION = new Regex(@"\d+(\.\d+)+");

        private readonly string installers;
        private readonly string reports;
        private readonly HttpListener listener;
        private readonly Thread thread;
        private int count;

        /// <summary>
        ///     Starts serving.
        /// </summary>
        /// <param name="port">Port on 127.0.0.1.</param>
        /// <param name="installers">Folder with the installers, named with their version (Altatia-1.2.0.exe).</param>
        /// <param name="reports">Folder where the error reports are stored.</param>
        public ServiceHost(int port, string installers, string reports)
        {
            this.installers = installers;
            this.reports = reports;
            this.listener = new HttpListener();
            this.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            this.listener.Start();
            this.thread = new Thread(Run) { Name = "Services", IsBackground = true };
            this.thread.Start();
        }

        /// <summary>
        ///     Stops serving.
        /// </summary>
        public void Dispose()
        {
            listener.Close();
            thread.Join();
        }

        private void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }

                try
                {
                    Answer(context.Request, context.Response);
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && path == "/updates")
            {
                Console.WriteLine("Update query: version {0}, flavor {1}", request.QueryString["version"], request.QueryString["flavor"]);
                Write(response, "text/xml", DescribeNewest("http://" + request.Url.Authority + "/installers/"));
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/installers/"))
            {
                string name = Uri.UnescapeDataString(path.Substring("/installers/".Length));
                string file = Path.Combine(installers, name);
                if (name != Path.GetFileName(name) || !File.Exists(file))
                {
                    response.StatusCode = 404;
                    return;
                }

                Console.WriteLine("Serving {0}", file);
                using (FileStream stream = File.OpenRead(file))
                {
                    response.ContentLength64 = stream.Length;
                    stream.CopyTo(response.OutputStream);
                }
            }
            else if (request.HttpMethod == "POST" && path == "/reports")
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.ASCII))
                    body = reader.ReadToEnd();

                string file = Store(body);
                Console.WriteLine("Error report stored: {0}", file);
                Write(response, "text/plain", "OK");
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private string DescribeNewest(string baseUrl)
        {
            string newest = null;
            Version newestVersion = null;
            foreach (string file in Directory.GetFiles(installers))
            {
                Match match = VERSION.Match(Path.GetFileName(file));
                Version version;
                if (match.Success && Version.TryParse(match.Value, out version) && (newestVersion == null || version > newestVersion))
                {
                    newest = file;
                    newestVersion = version;
                }
            }

            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("update");
                if (newest != null)
                {
                    writer.WriteElementString("version", VERSION.Match(Path.GetFileName(newest)).Value);
                    writer.WriteElementString("size", new FileInfo(newest).Length.ToString());
                    writer.WriteElementString("url", baseUrl + Uri.EscapeDataString(Path.GetFileName(newest)));
                }
                writer.WriteEndElement();
            }

            return xml.ToString();
        }

        private string Store(string form)
        {
            string mail = null, name = null, message = null, filename = null, log = null;
            foreach (string pair in form.Split('&'))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                string value = parts.Length == 2 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
                switch (Uri.UnescapeDataString(parts[0].Replace('+', ' ')))
                {
                    case "mail": mail = value; break;
                    case "name": name = value; break;
                    case "message": message = value; break;
                    case "filename": filename = value; break;
                    case "log": log = value; break;
                }
            }

            string file = Path.Combine(reports, string.Format("report-{0:yyyyMMdd-HHmmss}-{1}.txt", DateTime.Now, Interlocked.Increment(ref count)));
            File.WriteAllText(file, string.Format("Mail: {0}\nName: {1}\nLog file: {2}\n\nMessage:\n{3}\n\nLog:\n{4}\n", mail, name, filename, message, log));
            return file;
        }

        private static void Write(HttpListenerResponse response, string type, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.ContentType = type + "; charset=utf-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
