// Stands in for the web portal ShareLINK talks to: run as  Portal.exe <port> [dataFolder]  (default 8089 and the
// data folder beside the program); listens on 127.0.0.1 only until the process is stopped.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace Portal
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Portal portal = new Portal(data, ConfigurationManager.AppSettings["Domain"], ConfigurationManager.AppSettings["Key"]);
            portal.Start(port);
            Console.WriteLine("Portal on http://127.0.0.1:{0}/ serving {1}", port, Path.GetFullPath(data));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
