using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>A test's HTTP server on 127.0.0.1: /echo answers the request's body, /missing answers 404, /gateway 504, others 200.</summary>
    public sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public LoopbackServer()
        {
            Port = FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public int Port { get; private set; }

        public string Url(string path)
        {
            return "http://127.0.0.1:" + Port + path;
        }

        /// <summary>
        /// Binds to port 0 so the OS assigns a free port, reads it back and releases it; tests also
        /// use such a port as an address where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener makes GetContextAsync throw, which ends the loop.
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                // The request body is read for every request, although only /echo uses it.
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // The default answer is the method and path with status 200, for example GET
                // /hello.
                string answer = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
                if (context.Request.Url.AbsolutePath == "/echo") answer = body;
                if (context.Request.Url.AbsolutePath == "/missing")
                {
                    context.Response.StatusCode = 404;
                    answer = "not here";
                }
                if (context.Request.Url.AbsolutePath == "/gateway")
                {
                    context.Response.StatusCode = 504;
                    answer = "too slow";
                }
                byte[] data = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
