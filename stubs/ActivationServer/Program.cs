// Stand-in for the activation-code server that the programs' CBSerial dialogs ask (CBCodeURL + code):
// it refuses every code. Start: mono ActivationServer.exe [port=8790] and point CBCodeURL at http://127.0.0.1:port/.
using System;
using System.Net;
using System.Text;
using System.Threading;
using LoopbackServer;

namespace ActivationServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new LoopbackHttpServer(args.Length > 0 ? int.Parse(args[0]) : 8790, "/", Answer))
            {
                Console.WriteLine("Refusing activation codes at " + server.Url);
                new ManualResetEvent(false).WaitOne();
            }
        }

        /// <summary>
        /// Answers "false" to every request.
        /// </summary>
        private static void Answer(HttpListenerContext context)
        {
            byte[] body = Encoding.UTF8.GetBytes("false");
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
