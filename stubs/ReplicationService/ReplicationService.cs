// Stand-in for the parent replication service, which this machine lacks: answers over plain HTTP
// what the client code calls (ACL.SSL, Files.Download, Files.Delete, Logs.Propagate,
// Logs.RetrievePosition, and the PostgreSQL setup download reached through http_proxy), from a
// folder given at start. Propagated log lines are kept in FOLDER/logs/journal-N.log. For HTTPS
// through http_proxy, StartTunnel answers a proxy's CONNECT with TLS on a certificate it is given.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace ReplicationService
{
    public class ReplicationServiceStandIn : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly object _LogsLock = new object();
        private TcpListener _Tunnel;

        public string Folder { get; }
        public int Port { get; }

        public ReplicationServiceStandIn(int port, string folder)
        {
            Port = port;
            Folder = Path.GetFullPath(folder);
            // "*" so that a request sent through the http_proxy setting, whose host is another
            // one, is answered too; Mono then listens on every address, so Answer refuses any
            // client but this machine's loopback.
            _Listener.Prefixes.Add("http://*:" + port + "/");
        }

        public void Start()
        {
            _Listener.Start();
            new Thread(() =>
            {
                while (_Listener.IsListening)
                    try
                    {
                        var context = _Listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Answer(context));
                    }
                    catch (HttpListenerException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                        // Mono keeps IsListening true once closed: a closed listener ends the loop.
                        return;
                    }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _Listener.Close();
            _Tunnel?.Stop();
        }

        /// <summary>
        /// A proxy on loopback port: each CONNECT is answered as the host asked for, in TLS with
        /// certificate, and the requests inside it go to this service.
        /// </summary>
        public void StartTunnel(int port, X509Certificate2 certificate)
        {
            var tunnel = new TcpListener(IPAddress.Loopback, port);
            tunnel.Start();
            _Tunnel = tunnel;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = tunnel.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return; // stopped
                    }
                    ThreadPool.QueueUserWorkItem(_ => Tunnel(client, certificate));
                }
            }) { IsBackground = true }.Start();
        }

        private void Tunnel(TcpClient client, X509Certificate2 certificate)
        {
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    int b;
                    while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
                        head.Append((char)b);
                    if (!head.ToString().StartsWith("CONNECT "))
                        return;
                    var established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                    stream.Write(established, 0, established.Length);
                    using (var tls = new SslStream(stream))
                    using (var service = new TcpClient("127.0.0.1", Port))
                    {
                        tls.AuthenticateAsServer(certificate);
                        var toService = service.GetStream();
                        // The service closes each connection after its answer, which ends the tunnel.
                        new Thread(() =>
                        {
                            try
                            {
                                tls.CopyTo(toService);
                            }
                            catch (Exception)
                            {
                            }
                        }) { IsBackground = true }.Start();
                        toService.CopyTo(tls);
                    }
                }
            }
            catch (Exception exp)
            {
                Console.Error.WriteLine(exp);
            }
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ReplicationService.exe PORT FOLDER");
                Environment.Exit(2);
            }
            var service = new ReplicationServiceStandIn(int.Parse(args[0]), args[1]);
            service.Start();
            Console.WriteLine("Replication service stand-in on http://127.0.0.1:{0}/ serving {1}", service.Port, service.Folder);
            Thread.Sleep(Timeout.Infinite);
        }

        public string JournalFile(int nur)
        {
            return Path.Combine(Folder, "logs", "journal-" + nur + ".log");
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            response.KeepAlive = false;
            try
            {
                var query = request.QueryString;
                if (!IPAddress.IsLoopback(request.RemoteEndPoint.Address))
                    response.StatusCode = 403;
                else
                {
                    switch (request.Url.AbsolutePath)
                    {
                        case "/core/api/ACL.SSL":
                            Reply(context, "");
                            break;
                        case "/core/api/Files.Download":
                            SendFile(context, Path.Combine(Folder, query["file"] ?? ""), false);
                            break;
                        case "/core/api/Files.Delete":
                            var toDelete = Path.Combine(Folder, query["file"] ?? "");
                            if (!File.Exists(toDelete))
                                response.StatusCode = 404;
                            else
                            {
                                File.Delete(toDelete);
                                Reply(context, "");
                            }
                            break;
                        case "/core/api/Logs.Propagate":
                            Reply(context, Store(request));
                            break;
                        case "/core/api/Logs.RetrievePosition":
                            var file = JournalFile(int.Parse(query["NUR"]));
                            string last;
                            lock (_LogsLock)
                                last = File.Exists(file) ? File.ReadLines(file).LastOrDefault() ?? "" : "";
                            Reply(context, last);
                            break;
                        case "/sgbdm.php":
                            var setups = Path.Combine(Folder, "sgbdm", query["get64bits"] == "1" ? "64" : "32");
                            var setup = Directory.Exists(setups) ? Directory.GetFiles(setups).FirstOrDefault() : null;
                            SendFile(context, setup ?? "", true);
                            break;
                        default:
                            response.StatusCode = 404;
                            break;
                    }
                }
            }
            catch (Exception exp)
            {
                response.StatusCode = 500;
                Console.Error.WriteLine(exp);
            }
            response.Close();
        }

        /// <summary>Files each posted line by its journal number (second field), 0 when it has none.</summary>
        private int Store(HttpListenerRequest request)
        {
            string[] lines;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                lines = reader.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l != "").ToArray();
            lock (_LogsLock)
            {
                Directory.CreateDirectory(Path.Combine(Folder, "logs"));
                foreach (var line in lines)
                {
                    var fields = line.Split('|');
                    int nur = fields.Length > 1 && int.TryParse(fields[1], out int n) ? n : 0;
                    File.AppendAllText(JournalFile(nur), line + "\n");
                }
            }
            return lines.Length;
        }

        private static void Reply(HttpListenerContext context, object answer)
        {
            var text = context.Request.QueryString["output"] == "json" ? JsonConvert.SerializeObject(answer) : answer.ToString();
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The file, from the offset of a "Range: bytes=N-" header when there is one.</summary>
        private static void SendFile(HttpListenerContext context, string path, bool named)
        {
            var response = context.Response;
            if (!File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }
            if (named)
                response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(path) + "\"");
            using (var file = File.OpenRead(path))
            {
                var range = context.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes=") && range.EndsWith("-"))
                {
                    long from = long.Parse(range.Substring(6, range.Length - 7));
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + from + "-" + (file.Length - 1) + "/" + file.Length);
                    file.Position = from;
                }
                response.ContentLength64 = file.Length - file.Position;
                file.CopyTo(response.OutputStream);
            }
        }
    }
}
