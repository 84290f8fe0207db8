using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Syromex.SharpUpgrade.Tests
{
    /// <summary>
    /// A plain HTTP server on 127.0.0.1 at a free port that serves byte arrays by path (404 for
    /// unknown ones), one request per connection. It also answers requests sent to it as a proxy
    /// (absolute URLs, whatever the host), which HttpListener refuses. Requests holds each
    /// request's text (request line, headers and body).
    /// </summary>
    public sealed class PackageServer : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        public readonly List<string> Requests = new List<string>();
        /// <summary>Sends bodies in 1 KB pieces, 50 ms apart.</summary>
        public bool Slow;

        public PackageServer()
        {
            listener.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public string Root { get; private set; }

        /// <summary>Serves body at path (e.g. "/a.exe") and returns its full URL.</summary>
        public string Add(string path, byte[] body)
        {
            lock (files) files[path] = body;
            return Root + path;
        }

        public void Dispose()
        {
            listener.Stop();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            // Dispose stops the listener.
            catch (Exception) { }
        }

        void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    client.ReceiveTimeout = client.SendTimeout = 10000;
                    var head = new StringBuilder();
                    for (int b; !head.ToString().EndsWith("\r\n\r\n"); head.Append((char)b))
                        if ((b = stream.ReadByte()) < 0) return;
                    string text = head.ToString();
                    if (text.IndexOf("Expect: 100-continue", StringComparison.OrdinalIgnoreCase) >= 0)
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    int at = text.IndexOf("Content-Length: ", StringComparison.OrdinalIgnoreCase);
                    byte[] body = new BinaryReader(stream).ReadBytes(at < 0 ? 0 : int.Parse(text.Substring(at + 16, text.IndexOf('\r', at) - at - 16)));
                    lock (Requests) Requests.Add(text + Encoding.ASCII.GetString(body));

                    byte[] data;
                    lock (files) files.TryGetValue(new Uri(new Uri(Root), text.Split(' ')[1]).AbsolutePath, out data);
                    string status = data == null ? "404 Not Found" : "200 OK";
                    data = data ?? Encoding.ASCII.GetBytes("not found");
                    Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n"));
                    int piece = Slow ? 1024 : data.Length;
                    for (int sent = 0; sent < data.Length; sent += piece)
                    {
                        if (Slow) Thread.Sleep(50);
                        stream.Write(data, sent, Math.Min(piece, data.Length - sent));
                    }
                }
            }
            // A client that gave up, or a request this server cannot read: the connection closes.
            catch (Exception) { }
        }

        static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
