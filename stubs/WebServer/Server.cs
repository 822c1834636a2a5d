// Stand-in for xsp4, Mono's ASP.NET server: Debian's xsp4 (4.2) does not start under Mono 6.8, whose
// Mono.Security no longer has the TLS classes xsp4.exe is built against (TypeLoadException on
// Mono.Security.Protocol.Tls). Same command line: --root DIR --port N --address IP. As xsp4 does, it makes the
// web root's application domain with System.Web.Hosting.ApplicationHost and hands every request to ASP.NET
// (HttpRuntime.ProcessRequest) there; the HTTP side is an HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = ".", address = "127.0.0.1";
            int port = 8080;
            // Options are read only in pairs, and only --root, --port and --address are
            // understood. Any other option, including the further options xsp4 accepts, prints the
            // usage line and ends the program with exit code 2.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--root": root = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--address": address = args[i + 1]; break;
                    default: Console.Error.WriteLine("WebServer --root DIR --port N --address IP"); return 2;
                }
            }
            // The platform settings beside the server, unless PLATFORM_SETTINGS names others.
            string settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform.settings");
            if (Environment.GetEnvironmentVariable("PLATFORM_SETTINGS") == null && File.Exists(settings))
                Environment.SetEnvironmentVariable("PLATFORM_SETTINGS", settings);
            using (Server server = Server.Start(root, address, port))
            {
                Console.WriteLine("Listening on address: {0}, port {1}, root {2}", address, port, server.Root);
                // The server runs until the process is killed. xsp4, unless told otherwise, stops
                // when Return is pressed on standard input.
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }

    /// <summary>Serves a web root on an address and port until disposed.</summary>
    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private AppHost host;

        public string Root { get; private set; }

        public static Server Start(string root, string address, int port)
        {
            var server = new Server { Root = Path.GetFullPath(root) };
            server.host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), "/", server.Root);
            // Only a plain HTTP prefix is registered, so HTTPS is not served, unlike xsp4, which
            // can serve HTTPS when asked to.
            server.listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
            server.listener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            var data = new RequestData
            {
                Verb = request.HttpMethod,
                RawUrl = request.RawUrl,
                Protocol = "HTTP/" + request.ProtocolVersion,
                LocalAddress = request.LocalEndPoint.Address.ToString(),
                LocalPort = request.LocalEndPoint.Port,
                RemoteAddress = request.RemoteEndPoint.Address.ToString(),
                RemotePort = request.RemoteEndPoint.Port,
            };
            foreach (string name in request.Headers.AllKeys)
                data.Headers.Add(new[] { name, request.Headers[name] });
            using (var body = new MemoryStream())
            {
                request.InputStream.CopyTo(body);
                data.Body = body.ToArray();
            }
            ResponseData result;
            try { result = host.Process(data); }
            catch (AppDomainUnloadedException)
            {
                // ASP.NET unloads the application's domain when the web root changes (web.config, bin/): a new one serves.
                lock (listener)
                    host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), "/", Root);
                result = host.Process(data);
            }
            HttpListenerResponse response = context.Response;
            response.StatusCode = result.Status;
            response.StatusDescription = result.StatusDescription ?? "";
            foreach (string[] header in result.Headers)
            {
                if (header[0].Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || header[0].Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
                    || header[0].Equals("Connection", StringComparison.OrdinalIgnoreCase))
                    continue;
                response.AppendHeader(header[0], header[1]);
            }
            response.ContentLength64 = result.Body.Length;
            response.OutputStream.Write(result.Body, 0, result.Body.Length);
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    [Serializable]
    public class RequestData
    {
        public string Verb, RawUrl, Protocol, LocalAddress, RemoteAddress;
        public int LocalPort, RemotePort;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    [Serializable]
    public class ResponseData
    {
        public int Status = 200;
        public string StatusDescription;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    /// <summary>Lives in the web root's application domain and runs ASP.NET on each request.</summary>
    public class AppHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        public ResponseData Process(RequestData request)
        {
            var worker = new WorkerRequest(request);
            HttpRuntime.ProcessRequest(worker);
            worker.Done.WaitOne();
            return worker.Result();
        }
    }

    /// <summary>One request as ASP.NET reads it and its response as ASP.NET writes it.</summary>
    public class WorkerRequest : HttpWorkerRequest
    {
        private static readonly string[] HandlerExtensions = { ".asmx/", ".aspx/", ".ashx/", ".axd/" };
        private readonly RequestData request;
        private readonly ResponseData response = new ResponseData();
        private readonly MemoryStream body = new MemoryStream();
        private readonly string path, query, filePath, pathInfo;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public WorkerRequest(RequestData request)
        {
            this.request = request;
            int q = request.RawUrl.IndexOf('?');
            path = HttpUtility.UrlDecode(q < 0 ? request.RawUrl : request.RawUrl.Substring(0, q));
            query = q < 0 ? "" : request.RawUrl.Substring(q + 1);
            // A handler's path info: /x.asmx/Method is the file /x.asmx with path info /Method.
            filePath = path;
            pathInfo = "";
            foreach (string extension in HandlerExtensions)
            {
                int at = path.IndexOf(extension, StringComparison.OrdinalIgnoreCase);
                if (at >= 0)
                {
                    filePath = path.Substring(0, at + extension.Length - 1);
                    pathInfo = path.Substring(filePath.Length);
                    break;
                }
            }
        }

        public ResponseData Result()
        {
            response.Body = body.ToArray();
            return response;
        }

        public override string GetUriPath() { return path; }
        public override string GetFilePath() { return filePath; }
        public override string GetPathInfo() { return pathInfo; }
        public override string GetQueryString() { return query; }
        public override string GetRawUrl() { return request.RawUrl; }
        public override string GetHttpVerbName() { return request.Verb; }
        public override string GetHttpVersion() { return request.Protocol; }
        public override string GetLocalAddress() { return request.LocalAddress; }
        public override int GetLocalPort() { return request.LocalPort; }
        public override string GetServerName() { return request.LocalAddress; }
        public override string GetRemoteAddress() { return request.RemoteAddress; }
        public override int GetRemotePort() { return request.RemotePort; }
        public override string GetAppPath() { return HttpRuntime.AppDomainAppVirtualPath; }
        public override string GetAppPathTranslated() { return HttpRuntime.AppDomainAppPath; }
        public override string GetFilePathTranslated() { return MapPath(filePath); }

        public override string MapPath(string virtualPath)
        {
            string relative = virtualPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(HttpRuntime.AppDomainAppPath, relative);
        }

        private string Header(string name)
        {
            foreach (string[] header in request.Headers)
                if (header[0].Equals(name, StringComparison.OrdinalIgnoreCase))
                    return header[1];
            return null;
        }

        public override string GetKnownRequestHeader(int index) { return Header(GetKnownRequestHeaderName(index)); }

        public override string GetUnknownRequestHeader(string name) { return Header(name); }

        public override string[][] GetUnknownRequestHeaders()
        {
            return request.Headers.FindAll(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return request.Body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            response.Status = statusCode;
            response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) { response.Headers.Add(new[] { GetKnownResponseHeaderName(index), value }); }
        public override void SendUnknownResponseHeader(string name, string value) { response.Headers.Add(new[] { name, value }); }
        public override void SendResponseFromMemory(byte[] data, int length) { body.Write(data, 0, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
                Copy(file, offset, length);
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (var file = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
                Copy(file, offset, length);
        }

        private void Copy(Stream file, long offset, long length)
        {
            file.Seek(offset, SeekOrigin.Begin);
            byte[] buffer = new byte[length < 0 ? file.Length - offset : length];
            int read, total = 0;
            while (total < buffer.Length && (read = file.Read(buffer, total, buffer.Length - total)) > 0)
                total += read;
            body.Write(buffer, 0, total);
        }

        /// <summary>
        /// Flushes send nothing here. The whole response is buffered and goes out in one piece
        /// after EndOfRequest releases Process, with the length set from the buffer. xsp4, by
        /// contrast, sends flushed output to the client as the page produces it.
        /// </summary>
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { Done.Set(); }
    }
}
