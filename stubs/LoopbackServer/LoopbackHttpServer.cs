// Shared by the stand-in servers under stubs/: an HTTP listener on 127.0.0.1 that hands each request to the stand-in.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace LoopbackServer
{
    public sealed class LoopbackHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Action<HttpListenerContext> _answer;

        /// <summary>
        /// Listens at http://127.0.0.1:port/path (a free port when port is 0) and answers each request on a task
        /// of its own.
        /// </summary>
        public LoopbackHttpServer(int port, string path, Action<HttpListenerContext> answer)
        {
            _answer = answer;
            Url = "http://127.0.0.1:" + (port == 0 ? FreePort() : port) + path;
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public void Dispose()
        {
            _listener.Close();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                var _ = Task.Run(() => _answer(context));
            }
        }
    }
}
