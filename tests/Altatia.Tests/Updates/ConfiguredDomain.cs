using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;

namespace Altatia.Tests.Updates
{
    /// <summary>
    ///     Application domains whose configuration file (appSettings, as Altatia.exe.config) points an address of the program
    ///     at a server of the test; the program reads it once into a static field, so each test gets a domain of its own.
    /// </summary>
    internal static class ConfiguredDomain
    {
        /// <summary>A loopback port nothing listens on.</summary>
        internal static int FreePort()
        {
            // Port 0 lets the system pick an unused port. Stopping the listener frees it for the
            // test's own server.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Writes the configuration file into the folder and creates a <typeparamref name="T" /> in a domain that reads it.</summary>
        internal static T Create<T>(string folder, string key, string value, out AppDomain domain) where T : MarshalByRefObject
        {
            string config = Path.Combine(folder, "Altatia.exe.config");
            // The value is XML-escaped because a URL query holds '&'. The key is written as it is.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"" + key + "\" value=\"" + SecurityElement.Escape(value)
                + "\" /></appSettings></configuration>");
            // The domain uses the test folder as its base, so it loads the same assemblies, but
            // reads this configuration file instead of the default one.
            domain = AppDomain.CreateDomain(typeof(T).Name, null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = config
            });
            // T is a MarshalByRefObject, so the caller gets a proxy and its calls run inside the
            // new domain.
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }
    }
}
