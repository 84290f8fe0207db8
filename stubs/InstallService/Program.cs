// Stand-in for the maker's install service (another program that owns the `port` file):
// `InstallService.exe <port file>` listens on 127.0.0.1 on a free port, writes that port into the
// port file, and for each request (one JSON line {"path": package}) runs the package as a program
// and answers one line with its exit code. It logs to InstallService.log beside the port file and
// runs until killed.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace InstallService
{
    static class Program
    {
        static string logPath;

        static void Main(string[] args)
        {
            string portPath = Path.GetFullPath(args[0]);
            logPath = Path.Combine(Path.GetDirectoryName(portPath), "InstallService.log");
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            File.WriteAllText(portPath, port.ToString());
            Log("listening on 127.0.0.1:" + port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    string path = (string)JObject.Parse(new StreamReader(stream).ReadLine())["path"];
                    int exitCode = Run(path);
                    Log(path + " exit code " + exitCode);
                    StreamWriter writer = new StreamWriter(stream);
                    writer.WriteLine(exitCode);
                    writer.Flush();
                }
            }
        }

        /// <summary>
        /// A managed .exe runs with mono; anything else gets its exec bit first. A package that
        /// cannot start answers -1.
        /// </summary>
        static int Run(string path)
        {
            try
            {
                if (!path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
                }
                ProcessStartInfo info = new ProcessStartInfo(path);
                info.UseShellExecute = true;
                using (Process process = Process.Start(info))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                Log(path + " " + ex.Message);
                return -1;
            }
        }

        static void Log(string line)
        {
            File.AppendAllText(logPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line + Environment.NewLine);
        }
    }
}
