// Stand-in for the activation-code server that the programs' CBSerial dialogs ask (CBCodeURL + code):
// it refuses every code. Start: mono ActivationServer.exe http://127.0.0.1:8790/ and point CBCodeURL there.
using System;
using System.Net;
using System.Text;

namespace ActivationServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var listener = Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8790/"))
            {
                Console.WriteLine("Refusing activation codes at " + string.Join(" ", listener.Prefixes) + "; Enter ends.");
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Listens at the prefix and answers "false" to every request.
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(Answer, listener);
            return listener;
        }

        private static void Answer(IAsyncResult result)
        {
            var listener = (HttpListener)result.AsyncState;
            if (!listener.IsListening)
            {
                return;
            }
            HttpListenerContext context = listener.EndGetContext(result);
            listener.BeginGetContext(Answer, listener);
            byte[] body = Encoding.UTF8.GetBytes("false");
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
