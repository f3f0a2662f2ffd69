// Stand-in for the licence server that Variables.SendRequest/SendRequestip post licence requests
// to. It issues no licence: every request is answered 403 Refused.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace LicenceServer
{
    public class LicenceServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public int Requests;

        public LicenceServer(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                new StreamReader(ctx.Request.InputStream).ReadToEnd();
                Interlocked.Increment(ref Requests);
                ctx.Response.StatusCode = 403;
                ctx.Response.StatusDescription = "Refused";
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>Argument: port (8089 when none is given).</summary>
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 8089;
            new LicenceServer(port);
            Console.WriteLine("Licence server stand-in on http://127.0.0.1:" + port + "/ (refuses every request)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
