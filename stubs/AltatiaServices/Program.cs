// Stand-in for the maker's update and error-report web services (see ServiceHost): starts them on this machine.
using System;
using System.IO;
using System.Threading;

namespace AltatiaServices
{
    public static class Program
    {
        /// <summary>
        ///     Serves until the process is stopped (Ctrl+C).
        ///     Arguments: port, folder with installers, folder for error reports.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: AltatiaServices.exe <port> <installer folder> <report folder>");
                return 1;
            }

            Directory.CreateDirectory(args[2]);
            using (new ServiceHost(int.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine("Serving http://127.0.0.1:{0}/updates and /reports; Ctrl+C stops", args[0]);
                Thread.Sleep(Timeout.Infinite);
            }

            return 0;
        }
    }
}
