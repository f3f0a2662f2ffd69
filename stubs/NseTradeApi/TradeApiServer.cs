// Stand-in for the exchange's trade-inquiry web API: POST /token (Basic user:password) gives a
// bearer token; POST <path>/trades-inquiry gives the trades after the requested sequence number,
// led by the summary record. Trades come from a file of lines "SEGMENT|row".
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace NseTradeApi
{
    public class TradeApiServer : IDisposable
    {
        static readonly Dictionary<string, string> Segments = new Dictionary<string, string>
        {
            ["/inquiry-fo-2/trades-inquiry"] = "NSEFO",
            ["/inquiry-fo/trades-inquiry"] = "NSEFO",
            ["/obvolix-cm/trades-inquiry"] = "NSECM",
            ["/obvolix-cd/trades-inquiry"] = "NSECD",
            ["/obvolix-co/trades-inquiry"] = "NSECOM",
        };
        readonly HttpListener listener = new HttpListener();
        readonly string basic;
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly ILookup<string, string> trades;
        public int TokenRequests;

        public TradeApiServer(int port, string tradesFile, string user, string password)
        {
            basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            trades = File.ReadAllLines(tradesFile).Where(l => l.Contains("|"))
                .ToLookup(l => l.Split('|')[0], l => l.Substring(l.IndexOf('|') + 1));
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
                try { Answer(ctx); } catch (Exception) { ctx.Response.StatusCode = 500; }
                ctx.Response.Close();
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            string auth = ctx.Request.Headers["Authorization"] ?? "";
            string path = ctx.Request.Url.AbsolutePath;
            if (path == "/token")
            {
                Interlocked.Increment(ref TokenRequests);
                if (auth != basic || !body.Contains("grant_type=client_credentials"))
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                lock (tokens) tokens.Add(token);
                Write(ctx, new { access_token = token, token_type = "bearer", expires_in = "3600", scope = "trades" });
                return;
            }
            string segment;
            if (!Segments.TryGetValue(path, out segment))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            bool known;
            lock (tokens) known = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
            if (!known)
            {
                Write(ctx, new { status = "failure", messages = new { code = "401" } });
                return;
            }
            JObject request = JObject.Parse(body);
            long seqNo = Convert.ToInt64(((string)request["data"]["tradesInquiry"]).Split(',')[0]);
            var rows = trades[segment].Where(r => Convert.ToInt64(r.Split(',')[0]) > seqNo).ToList();
            long maxSeqNo = rows.Select(r => Convert.ToInt64(r.Split(',')[0])).DefaultIfEmpty(seqNo).Max();
            string summary = "1," + DateTime.Now.ToString("yyyyMMdd") + ",,," + maxSeqNo + "," + rows.Count;
            Write(ctx, new
            {
                status = "success",
                messages = new { code = "200" },
                data = new { msgId = (string)request["data"]["msgId"], tradesInquiry = string.Join("^", new[] { summary }.Concat(rows)) }
            });
        }

        static void Write(HttpListenerContext ctx, object reply)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>Arguments: port, trades file, user id, password.</summary>
        static void Main(string[] args)
        {
            new TradeApiServer(Convert.ToInt32(args[0]), args[1], args[2], args[3]);
            Console.WriteLine("Trade API stand-in on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
