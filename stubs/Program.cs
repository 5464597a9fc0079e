// Stand-ins for the servers the connector talks to, none of which can be reached here: Tally (XML over HTTP),
// the cloud sales API, the update feed with its package, and the log intake. Each binds to 127.0.0.1 only;
// the program reaches them through its settings. Run: mono stubs/bin/StandIns.exe
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace StandIns
{
    public static class Program
    {
        public const int TallyPort = 9000, CloudPort = 9101, UpdatePort = 9102, LogPort = 9103;

        public static string DataDir => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        /// <summary>Starts every stand-in; returns at once, the listeners run on their own threads.</summary>
        public static void StartAll()
        {
            TallyStandIn.Start(TallyPort, DataDir);
            CloudApiStandIn.Start(CloudPort, DataDir);
            UpdateStandIn.Start(UpdatePort, DataDir);
            LogIntakeStandIn.Start(LogPort, DataDir);
        }

        public static void Main()
        {
            StartAll();
            Console.WriteLine("Stand-ins on 127.0.0.1: Tally {0}, cloud API {1}, update feed {2}, log intake {3}",
                TallyPort, CloudPort, UpdatePort, LogPort);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Serves every request to http://127.0.0.1:port/ with handler on a background thread.</summary>
        public static HttpListener Listen(int port, Action<HttpListenerContext> handler)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            // The same address by name: the program's default Tally address is localhost.
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try { handler(context); }
                        catch (Exception ex) { Reply(context, 500, "text/plain", System.Text.Encoding.UTF8.GetBytes(ex.Message)); }
                    });
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        public static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
