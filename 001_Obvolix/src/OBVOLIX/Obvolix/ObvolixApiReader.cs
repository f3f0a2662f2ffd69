/*
 * Polls a trade-inquiry web service for one market segment and turns each reply into formatted
 * trade lines. GetLogin gets a bearer token by posting a client-credentials form to "token", then
 * starts a shared one-second timer. Once timereq passes 15 seconds while logged in, the timer runs
 * a BackgroundWorker that calls DownloadTrade. DownloadTrade posts a JSON payload carrying the
 * last sequence number and hands the '^'-separated CSV reply to TradeInquiryResponsePacket, which
 * refills the shared Variables trade lists and appends them to daily files. Failed downloads and
 * failed logins tear down the timer and token and log in again after 10-second pauses, reporting
 * progress as text through clMessage.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Timers;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Configuration;
using System.Threading;

namespace OBVOLIX.Obvolix
{
    public class ObvolixApiReader
    {
        
         /// <summary>
         /// Runs DownloadTrade off the timer thread; the timer starts it only while it is not busy,
         /// so at most one download per instance runs at a time.
         /// </summary>
         BackgroundWorker mw;
       /// <summary>
       /// Receivers get one status line of text. It is raised from timer, worker and calling
       /// threads, so handlers can run off the UI thread.
       /// </summary>
       public delegate void ClassMessage(string message);
        /// <summary>
        /// False until the first DownloadTrade, which uses it to load the saved last sequence
        /// number exactly once; GetLogin's AggregateException handler retries only once it is true.
        /// </summary>
        private volatile bool start;
        public event ClassMessage clMessage;
        public static List<Trades> ArrayOfTrades;
        /// <summary>
        /// Millisecond counter shared by every instance. The timer adds 1000 per tick, and it is
        /// reset to 0 when a download starts, when a worker is cancelled, or after a relogin from
        /// DownloadTrade.
        /// </summary>
        public static long timereq;

        /// <summary>
        /// requestinterval is read as seconds and stored in milliseconds, with 15000 as the floor.
        /// </summary>
        public ObvolixApiReader(string memberid, string userid, string password, string baseadd, string segment,string requestinterval)
        {
            _MemberId = memberid;
            _UserId = userid;
            _Password = password;
            _BaseAddress = baseadd;
            _Segment = segment;
            start = false;
           
            // The worker is wired before any login, so the timer can start it as soon as SetTimer
            // runs.
            mw = new BackgroundWorker();
            mw.DoWork += Mw_DoWork;
            mw.RunWorkerCompleted += Mw_RunWorkerCompleted;
            mw.WorkerSupportsCancellation = true;
            try
            {
                _requestInterval = 15000;
                // Example: "20" gives 20000; "5" gives 5000, which is below the floor, so 15000 is
                // kept. A non-numeric string throws, and the catch leaves the 15000 set just
                // above.
                if (Convert.ToInt64(requestinterval) * 1000 < 15000)
                {
                    _requestInterval = 15000;
                }
                else
                {
                    _requestInterval = Convert.ToInt64(requestinterval) *1000;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(ex, Segment);
            }
        }

        /// <summary>
        /// Runs when DownloadTrade returns or throws. DownloadTrade handles its own errors, so the
        /// "Trade Downloded" message also appears after a download that failed and was handled
        /// inside it.
        /// </summary>
        private void Mw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            

            if (e.Cancelled)
            {
                if (clMessage != null)
                {
                    clMessage(Segment + " Operation Cancelled At " + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
            else if (e.Error != null)
            {
                if (clMessage != null)
                {
                    clMessage(Segment + " Error while performing background operation At " + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
            else
            {
                if (clMessage != null)
                {
                    clMessage(Segment + " Trade Downloded at " + DateTime.Now.ToString("HH:mm:ss"));
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Any relogin DownloadTrade triggers, with its 10-second
        /// sleeps, also runs here, so the worker stays busy and the timer starts no other download
        /// meanwhile.
        /// </summary>
        private void Mw_DoWork(object sender, DoWorkEventArgs e)
        {
            DownloadTrade();
        }
        private bool _IsLogin;
        private string _Segment;
        private string _MemberId;
        private string _UserId;
        private string _Password;
        private string _BaseAddress;
        private string _AccessToken;
        /// <summary>
        /// Token reply from the last successful login. It is set to null before every relogin, and
        /// DownloadTrade reads its access_token for the Bearer header.
        /// </summary>
        private Login _nLogin;

        private string _version;
        /// <summary>
        /// Incremented once per download request and written as seven digits into msgId; nothing
        /// here resets it during the life of the instance.
        /// </summary>
        private long _SeqNo;
        /// <summary>
        /// Sequence number sent in each inquiry. The first download seeds it from
        /// Variables.noofrecs[Segment].lastreq when that key exists, otherwise it stays 0; each
        /// successful reply then replaces it with the summary record's maxSeqNo.
        /// </summary>
        private long _LastTradno;

        private long _requestInterval;

        /// <summary>
        /// Shared by all instances. Elapsed calls the handler of the instance that created it,
        /// while the counter it advances, timereq, is also static.
        /// </summary>
        private static System.Timers.Timer aTimer;
        /// <summary>
        /// While true, the timer starts no downloads; it is static, so it applies to every instance
        /// at once.
        /// </summary>
        static bool onoff;
        private void SetTimer()
        {
            // The timer is static. An instance that logs in takes it over, so the segment started
            // last polls with its own Elapsed handler.
            if (aTimer != null)
            {
                aTimer.Dispose();
                aTimer = null;
            }
            // Create a timer with a one second interval.
            if (aTimer == null)
            {
               

                aTimer = new System.Timers.Timer(1000);
                // Hook up the Elapsed event for the timer. 
                aTimer.Elapsed += ATimer_Elapsed;
                // AutoReset keeps Elapsed firing every second until the timer is disposed. Elapsed
                // runs on pool threads because no SynchronizingObject is set.
                aTimer.AutoReset = true;
                aTimer.Enabled = true;


            }
        }


        
        /// <summary>
        /// The test is strictly greater than 15000, so starting from 0 the 16th tick (16000) is the
        /// first to launch a download. If the worker is still busy, the counter keeps growing and
        /// the next idle tick starts one at once.
        /// </summary>
        private void ATimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            
            timereq += 1000;
            if (timereq>15000)
            {
                if (IsLogin && !onoff)
                {
                    if (!mw.IsBusy)
                    {
                        mw.RunWorkerAsync();
                        timereq = 0;
                    }
                }
                else if (!IsLogin && mw.IsBusy)
                {
                    mw.CancelAsync();
                    timereq = 0;
                }
            }
        }


        
        public string Version { get => _version; set => _version = value; }
        /// <summary>
        /// Set true only after a reply with a non-empty access token; the timer uses it to decide
        /// whether to start or cancel downloads.
        /// </summary>
        public bool IsLogin { get => _IsLogin; set => _IsLogin = value; }
        public string Segment { get => _Segment; set => _Segment = value; }
       
        public Login nLogin { get => _nLogin; set => _nLogin = value; }
        public string MemberId { get => _MemberId; set => _MemberId = value; }
        public string UserId { get => _UserId; set => _UserId = value; }
        public string Password { get => _Password; set => _Password = value; }

        public string BaseAddress { get => _BaseAddress; set => _BaseAddress = value; }
        public string AccessToken { get => _AccessToken; set => _AccessToken = value; }

        /// <summary>
        /// Blocking login. Every branch except success, and except an AggregateException before the
        /// first download, clears the timer and token, sleeps 10 seconds and calls itself again. So
        /// the call usually returns only after a successful login. When called from DownloadTrade,
        /// all of this happens on the worker thread.
        /// </summary>
        public void GetLogin()
        {

            try
            {
                // This property is process-wide, so it also affects every other
                // ServicePointManager-based request in the application.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                #region Login
                // A fresh client is built on every attempt, so the headers below, including a new
                // nonce, are recomputed on each retry.
                HttpClient _objHttpClient = new HttpClient();
                _objHttpClient.DefaultRequestHeaders.Clear();
                // "token" is a relative URI resolved against this base under standard URI rules. A
                // base without a trailing slash therefore loses its last path segment. A malformed
                // base throws here and lands in the general catch, which retries.
                _objHttpClient.BaseAddress = new Uri(_BaseAddress);
                _objHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                _objHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Basic credentials are built from the current UserId and Password properties, so
                // changing them between retries changes the next attempt.
                _objHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", this.Authorization());
                _objHttpClient.DefaultRequestHeaders.Add("nonce", this.nonce());




                HttpContent content = new FormUrlEncodedContent(new[]
                {
                new KeyValuePair<string,string>("grant_type","client_credentials")    
                });

                // Wait and Result block the calling thread. Network failures from the task come
                // out wrapped in an AggregateException.
                var response = _objHttpClient.PostAsync("token", content);
                response.Wait();
                var result = response.Result;
                if (result.IsSuccessStatusCode)
                {
                    Task<string> readTask = result.Content.ReadAsStringAsync();
                    nLogin = JsonConvert.DeserializeObject<Login>(readTask.Result);
                    // Appends to a per-day log named after the segment in the working directory;
                    // the access token itself is not written there.
                    File.AppendAllText("Log_" + Segment + "_" + DateTime.Now.ToString("ddMMyyyy") + ".log", "token_type " + nLogin.token_type + " expires_in " + nLogin.expires_in + " scope " + nLogin.scope + "\r\n");
                    // A success status is not enough on its own; the token must be both non-null
                    // and non-empty before downloads are allowed.
                    if (nLogin.access_token != null && nLogin.access_token!="")
                    {
                        IsLogin = true;
                        if (clMessage != null)
                            clMessage("Login " + Segment + " Sucessfully " + result.StatusCode + " At " + DateTime.Now.ToString("HH:mm:ss"));
                        // Replaces the shared timer, so polling restarts with this instance's
                        // Elapsed handler.
                        SetTimer();
                    }
                    else
                    {
                        // A success status with an empty token is handled exactly like an HTTP
                        // failure.
                        IsLogin = false;
                        if (clMessage != null)
                            clMessage("Login " + Segment + " Error " + result.StatusCode + " At " + DateTime.Now.ToString("HH:mm:ss"));
                        if (mw.IsBusy)
                        {
                            mw.CancelAsync();
                        }
                        mw.CancelAsync();
                        if (aTimer != null)
                        {
                            aTimer.Dispose();
                            aTimer = null;
                        }
                        nLogin = null;
                        // The 10-second pause blocks whichever thread called GetLogin, the UI
                        // thread included if login started there.
                        System.Threading.Thread.Sleep(10000);
                        GetLogin();
                    }

                }
                else
                {
                    // A non-success status code lands here. The status is reported, and the
                    // recursive retry follows the same teardown as an empty token.
                    IsLogin = false;
                    if (clMessage != null)
                        clMessage("Login " + Segment + " Error " + result.StatusCode + " At " + DateTime.Now.ToString("HH:mm:ss"));
                    if (mw.IsBusy)
                    {
                        mw.CancelAsync();
                    }
                    mw.CancelAsync();
                    if (aTimer != null)
                    {
                        aTimer.Dispose();
                        aTimer = null;
                    }
                    nLogin = null;
                    System.Threading.Thread.Sleep(10000);
                    GetLogin();
                }
                #endregion
            }
            catch (AggregateException ex)
            {
                // Each inner exception of the blocking task is reported separately. A new login
                // after downloads began is tried again after a 10-second pause; a first login ends here.
                foreach (var exception in ex.InnerExceptions)
                {
                    LogWriter.WriteLog(exception);
                    if (clMessage != null)
                        clMessage("Login " + Segment + " Error " + exception.Message + " At " + DateTime.Now.ToString("HH:mm:ss"));
                }
                // A first login that fails this way returns with IsLogin unchanged and no timer,
                // leaving the caller to try again.
                if (start)
                {
                    System.Threading.Thread.Sleep(10000);
                    nLogin = null;
                    GetLogin();
                }
            }
            catch (WebException exw)
            {
                // Teardown and retry mirror the HTTP-failure path, but the sleep happens before
                // the worker is cancelled and the timer disposed.
                LogWriter.WriteLog(exw);
                if (clMessage != null)
                {
                    clMessage("Login " + Segment + " Error " + exw.Message + " At " + DateTime.Now.ToString("HH:mm:ss"));
                }
                LogWriter.WriteLog(exw, Segment);

                LogWriter.WriteLog(exw);
                System.Threading.Thread.Sleep(10000);
                if (mw.IsBusy)
                {
                    mw.CancelAsync();
                }
                mw.CancelAsync();
                if (aTimer != null)
                {
                    aTimer.Dispose();
                    aTimer = null;
                }
                nLogin = null;
                GetLogin();
            }
            catch (Exception ex)
            {
                // Any other failure, such as a bad base address or an unreadable token reply, is
                // reported, logged, and retried after 10 seconds.
                if (clMessage != null)
                {
                    clMessage("Login " + Segment + " Error " + ex.Message + " At " + DateTime.Now.ToString("HH:mm:ss"));
                    LogWriter.WriteLog(ex);
                   
                }
                LogWriter.WriteLog(ex, Segment);
                LogWriter.WriteLog(ex);
                System.Threading.Thread.Sleep(10000);

                if (mw.IsBusy)
                {
                    mw.CancelAsync();
                }
                if (aTimer != null)
                {
                    aTimer.Dispose();
                    aTimer = null;
                }
                nLogin = null;
                 GetLogin();
            }
        }
        /// <summary>
        /// Writes everything needed to repeat the token request by hand to the log, including the
        /// Basic value, a fresh nonce, the user id and the password, in plain text.
        /// </summary>
        public void PostmanText()
        {
            LogWriter.WriteLog("Authorization   " + this.Authorization() +
                "\r\nContent-Type  application/x-www-form-urlencoded"+
                "\r\nnonce  " + this.nonce() + "\r\nhttps://www.connect2nse.com/token" +
                "\r\ngrant_type " +
                "client_credentials\r\nuserid " + _UserId +
                "\r\npass " + this.Password, "");
        }

        /// <summary>
        /// Blocks its caller for 35 seconds and then sends a test message.
        /// </summary>
        public void down()
        {
            System.Threading.Thread.Sleep(35000);
            if (clMessage != null)
                clMessage("Request   Test At  " + DateTime.Now.ToString("HH:mm:ss"));
        }

        /// <summary>
        /// One inquiry round-trip. It needs a prior successful GetLogin because it reads
        /// _nLogin.access_token; with no token the call throws, and the general catch logs in
        /// again. Each failure path ends by calling GetLogin on this same thread and then zeroing
        /// timereq.
        /// </summary>
        public void DownloadTrade()
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                // The URL is BaseAddress, a slash, and the segment path from tradeInquery; an
                // unknown segment leaves just BaseAddress plus "/".
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(BaseAddress +"/"+ tradeInquery);


                httpWebRequest.Headers.Add("Authorization", "Bearer " + _nLogin.access_token);
                httpWebRequest.Headers.Add("nonce", this.nonce());

                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Accept = "application/json";

                // The version comes from the VERSION app setting; a missing key gives null in the
                // JSON.
                RequestDataPayload requestDataPayload = new RequestDataPayload(ConfigurationManager.AppSettings["VERSION"]);
                this._SeqNo++;
                requestDataPayload.data = new rdata();
                // Example: MemberId "M1" and _SeqNo 42 give "M1" followed by today's yyyyMMdd and
                // then "0000042".
                requestDataPayload.data.msgId = _MemberId + DateTime.Now.ToString("yyyyMMdd") + _SeqNo.ToString("0000000");
                requestDataPayload.data.dataFormat = "CSV:CSV";
                TradesInquiry tradesInquiry = new TradesInquiry();
                // Runs only on the first download of the instance, so later downloads continue
                // from the reply-driven _LastTradno rather than the saved value.
                if (!start)
                {
                    if (Variables.noofrecs.ContainsKey(Segment))
                    {
                        _LastTradno = Variables.noofrecs[Segment].lastreq;
                    }
                        
                    start = true;
                }
                    
                tradesInquiry.seqNo = this._LastTradno;
                // Example: seqNo 1200 with no filter set gives "1200,ALL,,", since the two null
                // fill fields concatenate as empty.
                requestDataPayload.data.tradesInquiry = tradesInquiry.Data;

                LogWriter.WriteLog(JsonConvert.SerializeObject(requestDataPayload));
                // Writing the body opens the connection; the "Request" message is sent only after
                // the JSON has been written.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    
                    streamWriter.Write(JsonConvert.SerializeObject(requestDataPayload));
                    if (clMessage != null)
                        clMessage("Request " + Segment + "  At  " + DateTime.Now.ToString("HH:mm:ss"));
                }

                // GetResponse throws WebException for non-success HTTP statuses, so only 2xx
                // replies reach the parsing below.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();


                    TradeInqueryResponse tradeInqueryResponse = JsonConvert.DeserializeObject<TradeInqueryResponse>(result);

                    // The comparison is case-sensitive. Any other status string, or a body that
                    // deserializes without one, takes the relogin branch.
                    if (tradeInqueryResponse.status == "success")
                    {
                        if (clMessage != null)
                            clMessage("Receved " + Segment + "  At  " + DateTime.Now.ToString("HH:mm:ss  ") + tradeInquery);

                       
                        // Building the packet clears and refills all four shared Variables trade
                        // lists and starts the file writes before this line returns.
                        TradeInquiryResponsePacket tradeInquiryResponsePacket = new TradeInquiryResponsePacket(tradeInqueryResponse.data.tradesInquiry,Segment);
                        // If the reply held no six-field summary row, sysinfoResData is null here
                        // and this throws, which the general catch answers with a relogin.
                        _LastTradno = tradeInquiryResponsePacket.sysinfoResData.maxSeqNo;
                        if (clMessage != null)
                            clMessage("Downloaded " + Segment + " " + tradeInquiryResponsePacket.sysinfoResData.noOfRec.ToString() + "  Records  At " + DateTime.Now.ToString("HH:mm:ss"));

                    }
                    else
                    {
                        // The raw reply body is shown and logged, then the session is torn down
                        // and rebuilt. timereq is zeroed only after GetLogin returns with a new
                        // timer.
                        if (clMessage != null)
                            clMessage("Downloaded " + Segment + " " + result + " At " + DateTime.Now.ToString("HH:mm:ss"));

                        LogWriter.WriteLog(result,Segment);

                        if (mw.IsBusy)
                        {
                            mw.CancelAsync();
                        }
                        aTimer.Dispose();
                        aTimer = null;
                        nLogin = null;
                        GetLogin();
                        timereq = 0;
                    }

                }
            }
            catch (WebException exw)
            {
                if (clMessage != null)
                    clMessage("Download " + Segment + " Error " + exw.Message + " At " + DateTime.Now.ToString("HH:mm:ss"));

                // Only a reply whose status is not OK leads to a relogin; the exception has
                // already been reported above either way.
                using (WebResponse response = exw.Response)
                {

                    if (((HttpWebResponse)response).StatusCode != HttpStatusCode.OK)
                    {
                        
                        LogWriter.WriteLog(exw, Segment);
                        if (mw.IsBusy)
                        {
                            mw.CancelAsync();
                        }
                        aTimer.Dispose();
                        aTimer = null;
                        nLogin = null;
                        GetLogin();
                        timereq = 0 ;
                    }
                }
            }
            catch (Exception ex)
            {
                // Parsing failures, a missing token and other errors all end in a full relogin
                // after the message and log entry.
                if (clMessage != null)
                    clMessage("Download " + Segment + " Error " + ex.Message + " At " + DateTime.Now.ToString("HH:mm:ss"));
               
                LogWriter.WriteLog(ex, Segment);

                if (mw.IsBusy)
                {
                    mw.CancelAsync();
                }
                aTimer.Dispose();
                aTimer = null;
                nLogin = null;
                GetLogin();
                timereq = 0 ;
            }

        }

        

        /// <summary>
        /// Standard Basic credential: UTF-8 bytes of "UserId:Password" in Base64. For example,
        /// "u:p" gives "dTpw".
        /// </summary>
        public string Authorization()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(this.UserId + ":" + this.Password));

        }
        /// <summary>
        /// Local time to the millisecond, a colon, and a random value from 0 to 999998, all
        /// Base64-encoded. A new value is made for each request.
        /// </summary>
        public string nonce()
        {
            var random = new Random();
            int value = random.Next(999999);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ":" + value.ToString()));
            

        }

        public string grant_type()
        {
            return "client_credentials";
        }

        /// <summary>
        /// Maps the segment to its service path. The FO segment switches between two paths on
        /// Variables.newfoinquiry being "Y"; other segments map to fixed paths, and anything else
        /// returns an empty string.
        /// </summary>
        public string tradeInquery
        {
            get
            {
                string function = string.Empty;
                if (_Segment == "NSEFO")
                {
                    if (Variables.newfoinquiry == "Y")
                    {
                        function = "inquiry-fo-2" + "/trades-inquiry";
                    }
                    else
                    {
                        function = "inquiry-fo" + "/trades-inquiry";
                    }                                       
                    
                }
                else if (_Segment == "NSECM")
                {
                    function = "obvolix-cm/trades-inquiry";
                }
                else if (_Segment == "NSECD")
                {
                    function = "obvolix-cd/trades-inquiry";
                }
                else if (_Segment == "NSECOM")
                {
                    function = "obvolix-co/trades-inquiry";
                }
                return function;
            }
        }

        

    }

    /// <summary>
    /// Filled by Json.NET from the token reply, matching keys to these property names; expires_in
    /// is kept as text.
    /// </summary>
    public class Login
    {
        public string access_token { get; set; }


        public string token_type { get; set; }


        public string expires_in { get; set; }


        public string scope { get; set; }
    }

    /// <summary>
    /// Serialized by Json.NET as {"version":…,"data":{…}}, using the public property names as
    /// written.
    /// </summary>
    public class RequestDataPayload
    {
        private string _version;

        private rdata _data;

        
        public RequestDataPayload(string ver)
        {
            _version = ver;
        }

        public string version { get => _version; set => _version = value; }
        public rdata data { get => _data; set => _data = value; }
    }
    /// <summary>
    /// tradesInquiry carries the CSV text from TradesInquiry.Data as a string, not a nested object.
    /// </summary>
    public class rdata
    {
        private string _msgId;
        private string _dataFormat;

       

        private string _tradesInquiry;

        public string msgId { get => _msgId; set => _msgId = value; }
        public string dataFormat { get => _dataFormat; set => _dataFormat = value; }
        public string tradesInquiry { get => _tradesInquiry; set => _tradesInquiry = value; }

    }
    /// <summary>
    /// Only the Data string is sent; the other properties feed into it.
    /// </summary>
    public class TradesInquiry
    {
        private long _seqNo;
        private string _srchFilter;
        private string _fill1;
        private string _fill2;

        public long seqNo { get => _seqNo; set => _seqNo = value; }
        public string srchFilter
        {
            get
            {

                // Null or empty gives "ALL"; a whitespace-only filter is returned as it is.
                if (_srchFilter == null || _srchFilter == string.Empty || _srchFilter == "")
                {
                    return "ALL";
                }
                else
                {
                    return _srchFilter;
                }
            }
            set
            {
                _srchFilter = value;
            }
        }

        public string fill1 { get => _fill1; set => _fill1 = value; }
        public string fill2 { get => _fill2; set => _fill2 = value; }

        public string Data
        {
            get
            {
                // Four comma-joined fields: sequence, filter, fill1, fill2; null fill values come
                // out empty.
                return seqNo.ToString() + "," + srchFilter + "," + _fill1 + "," + _fill2;
            }
        }

    }
    /// <summary>
    /// Splits a reply into '^'-separated records. Records with exactly six comma fields are
    /// summaries; other records become trade objects for the given segment.
    /// </summary>
    public class TradeInquiryResponsePacket
    {
        public SystemInfoResponse sysinfoResData;

        public List<Trades> ArrayOfTrades;
        public TradeInquiryResponsePacket(string str,string seg)
        {

            // Records are processed in reply order, so when several six-field records appear, the
            // last one becomes sysinfoResData.
            string[] records = str.Split('^');

            // All four shared lists are cleared on every packet, whatever the segment, so together
            // they hold only the most recent batch from any instance.
            if (Variables.TradesFo == null)
                Variables.TradesFo = new List<Trades>();
            else
            {
                Variables.TradesFo.Clear();
            }

            if (Variables.TradesCm == null)
                Variables.TradesCm = new List<Tradescm>();
            else
            {
                Variables.TradesCm.Clear();
            }

            if (Variables.TradesCd == null)
                Variables.TradesCd = new List<Tradescd>();
            else
            {
                Variables.TradesCd.Clear();
            }

            if (Variables.TradesCom == null)
                Variables.TradesCom = new List<Tradescom>();
            else
            {
                Variables.TradesCom.Clear();
            }

            foreach (var row in records)
            {
                if (row.Split(',').Length == 6)
                {
                    sysinfoResData = new SystemInfoResponse(row);
                    // Each summary adds its noOfRec to the running per-segment total, but only
                    // when the segment key already exists; no key is created here.
                    if (Variables.noofrecs.ContainsKey(seg))
                    {
                        Variables.noofrecs[seg].nofrecs = Variables.noofrecs[seg].nofrecs + sysinfoResData.noOfRec;
                    }
                }
                else
                {
                    // Trades are kept only when the reply has at least two records and the second
                    // is non-empty. Example: a reply of "summary^" gives records[1] == "", so no
                    // trades are added at all.
                    if (records.Length > 1 && records[1] != "")
                    {
                        if (seg == "NSEFO")
                        {
                            Trades trades = new Trades(row);
                            trades.rTrade = row;
                            Variables.TradesFo.Add(trades);
                        }
                        else if (seg == "NSECM")
                        {
                            Tradescm trades = new Tradescm(row);
                            trades.rTrade = row;
                            Variables.TradesCm.Add(trades);
                        }
                        else if (seg == "NSECD")
                        {
                            Tradescd trades = new Tradescd(row);
                            trades.rTrade = row;
                            Variables.TradesCd.Add(trades);
                        }
                        else if (seg == "NSECOM")
                        {
                            Tradescom trades = new Tradescom(row);
                            trades.rTrade = row;
                            Variables.TradesCom.Add(trades);
                        }
                        

                    }
                }
            }

            // WriteFile returns at once; the writing happens on a background task.
            WriteFile(seg);

        }

        /// <summary>
        /// Fire-and-forget: the task is not awaited, so write errors do not reach DownloadTrade. It
        /// runs only when Variables.WriteFile is set, and writes just the list for seg: formatted
        /// Trade lines to .txt and raw rows to .dmp, both in per-day files.
        /// </summary>
        public void WriteFile(string seg)
        {
            Task.Run(() =>
            {
                if (Variables.WriteFile)
                {
                    if (Variables.TradesFo != null && seg == "NSEFO")
                    {
                        File.AppendAllLines("TradeFO_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", Variables.TradesFo.Select(x => x.Trade).ToArray());
                        File.AppendAllLines("TradeFO_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp", Variables.TradesFo.Select(x => x.rTrade).ToArray());

                        // The extra copy goes to a trade subfolder of the current directory, which
                        // must already exist because AppendAllLines does not create folders.
                        if (ConfigurationManager.AppSettings["TRADE"] == "Y")
                            File.AppendAllLines(Directory.GetCurrentDirectory() + "\\trade" + @"\TradeFO_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", Variables.TradesFo.Select(x => x.Trade).ToArray());
                    }
                    else if (Variables.TradesCm != null && seg == "NSECM")
                    {
                        File.AppendAllLines("TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", Variables.TradesCm.Select(x => x.Trade).ToArray());
                        File.AppendAllLines("TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp", Variables.TradesCm.Select(x => x.rTrade).ToArray());

                        if (ConfigurationManager.AppSettings["TRADE"] == "Y")
                            File.AppendAllLines(Directory.GetCurrentDirectory() + "\\trade" + @"\TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", Variables.TradesCm.Select(x => x.Trade).ToArray());
                    }
                    else if (Variables.TradesCd != null && seg == "NSECD")
                    {
                        File.AppendAllLines("TradeCD_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", Variables.TradesCd.Select(x => x.Trade).ToArray());
                        File.AppendAllLines("TradeCD_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp", Variables.TradesCd.Select(x => x.rTrade).ToArray());

                        if (ConfigurationManager.AppSettings["TRADE"] == "Y")
                            File.AppendAllLines(Directory.GetCurrentDirectory() + "\\trade" + @"\TradeCD_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", Variables.TradesCd.Select(x => x.Trade).ToArray());
                    }
                    else if (Variables.TradesCom != null && seg == "NSECOM")
                    {
                        File.AppendAllLines("TradeCOM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", Variables.TradesCom.Select(x => x.Trade).ToArray());
                        File.AppendAllLines("TradeCOM_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp", Variables.TradesCom.Select(x => x.rTrade).ToArray());

                        if (ConfigurationManager.AppSettings["TRADE"] == "Y")
                            File.AppendAllLines(Directory.GetCurrentDirectory() + "\\trade" + @"\TradeCOM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", Variables.TradesCom.Select(x => x.Trade).ToArray());
                    }
                }



            });
           
        }
    }

    /// <summary>
    /// Parses the six-field summary record; the caller only passes rows that split into exactly six
    /// fields.
    /// </summary>
    public class SystemInfoResponse
    {
        private string _mktSts;
        private string _currTrdDate;

        private long _maxSeqNo;
        private int _noOfRec;

        public SystemInfoResponse(string Str)
        {
            string[] row = Str.Split(',');
            this._mktSts = row[0];
            this._currTrdDate = row[1];
            sfill1 = row[2];
            sfill2 = row[3];
            // Empty count fields become 0; a non-numeric value throws FormatException. Example:
            // "a,b,,,1250,30" gives maxSeqNo 1250 and noOfRec 30.
            if (row[4] == null || row[4] == "")
            {
                this._maxSeqNo = 0;
            }
            else
            {
                this._maxSeqNo = Convert.ToInt64(row[4]);
            }

            if (row[5] == null || row[5] == "")
            {
                this._noOfRec = 0;
            }
            else
            {
                this._noOfRec = Convert.ToInt32(row[5]);
            }

        }
        public string mktSts { get => _mktSts; set => _mktSts = value; }
        public string currTrdDate { get => _currTrdDate; set => _currTrdDate = value; }
        public string sfill1 { get; set; }
        public string sfill2 { get; set; }
        public long maxSeqNo { get => _maxSeqNo; set => _maxSeqNo = value; }
        public int noOfRec { get => _noOfRec; set => _noOfRec = value; }

    }
    /// <summary>
    /// Converts one raw CSV trade row into a fixed-layout comma line in Trade. Trade is built only
    /// when field 22 matches Variables.MemberId after trimming and field 15 is "2" or "27";
    /// otherwise only seqNo is set and Trade stays null.
    /// </summary>
    public class Trades
    {
        public Trades(string str)
        {
            provider = System.Globalization.CultureInfo.InvariantCulture;
            // A null or empty row still yields an object, with seqNo 0 and Trade null.
            if (str != null && str != "" && str != string.Empty)
            {
                try
                {
                    string[] row = str.Split(',');
                    this.seqNo = Convert.ToInt64(row[0]);
                    if (row[22].Trim() == Variables.MemberId.Trim())
                    {
                        if (row[15].Trim() == "2" || row[15].Trim() == "27")
                        {
                            StringBuilder trade = new StringBuilder();
                            // When field 16 is "5440", field 2 is followed by "X" plus eight
                            // spaces; otherwise field 2 is padded to nine characters.
                            if (row[16] == "5440")
                            {
                                trade.Append(row[2] + "X".PadRight(9, ' ') + ",");
                            }
                            else
                            {
                                trade.Append(row[2].PadRight(9, ' ') + ",");
                            }
                                

                            //Buy sell indicator
                            if (row[15].Trim() == "27")
                            {
                                // Field 15 value "27" is written as "12"; the other accepted
                                // value, "2", is written as "11".
                                trade.Append("12" + ",");
                            }
                            else
                            {
                                trade.Append("11" + ",");
                            }
                            //Instrument Type
                            trade.Append(row[25] + ",");

                            //underlying symbol
                            trade.Append(row[23].PadRight(10, ' ') + ",");

                            //expiry date
                            trade.Append(Variables.jiffy(row[26], "ddMMMyyyy").ToUpper() + ",");

                            //Strike price
                            if (row[27] == "-1")
                            {
                                // A strike of "-1" becomes ten blanks. Otherwise the value is
                                // divided by 100 with invariant formatting, so "1850000" becomes
                                // "18500", padded left to ten.
                                trade.Append("".PadLeft(10, ' ') + ",");
                            }
                            else
                            {
                                trade.Append((Convert.ToDouble(row[27]) / 100).ToString(provider).PadLeft(10, ' ') + ",");
                            }


                            //Option Type
                            trade.Append(row[28].Replace("XX", "").PadLeft(2, ' ') + ",");



                            // Display Strike
                            string strk = row[23] + Variables.weekly(row[26]);
                            // Substring throws when field 25 is shorter than three characters; the
                            // catch logs the row and Trade stays null. OPT instruments get strike
                            // and option type (with "XX" removed) after the symbol and weekly
                            // part; others get "FUT".
                            if (row[25].Substring(0, 3) == "OPT")
                            {
                                strk = strk + (Convert.ToDouble(row[27]) / 100).ToString(provider) + row[28].Replace("XX", "");
                            }
                            else
                            {
                                strk = strk + "FUT";
                            }
                            trade.Append(strk.PadRight(25, ' ') + ",");
                            //Product Type product level
                            trade.Append(row[18].PadRight(2, ' ') + ",");
                            //open or closed

                            trade.Append("RL ,");


                            // Account Type
                            trade.Append(row[1].PadRight(2, ' ') + ",");

                            //clientcode
                            trade.Append(row[10].PadLeft(5, ' ') + ",");


                            //participant  type
                            trade.Append(row[9].PadRight(3, ' ') + ",");




                            //trade id
                            trade.Append(row[7] + ",");

                            //Quantity
                            if (row[16] == "5440")
                            {
                                // With field 16 "5440", positive quantities are negated and
                                // negative ones kept: "25" and "-25" both become "-25.00". Other
                                // rows copy field 5 as it is, padded to nine.
                                Int32 qty = Convert.ToInt32(row[5]);
                                if (qty > 0)
                                {
                                    trade.Append((qty*-1).ToString("0.00", provider).PadRight(9) + ",");
                                }
                                else
                                {
                                    trade.Append((qty).ToString("0.00", provider).PadRight(9) + ",");
                                }
                            }
                            else
                            {
                                trade.Append(row[5].PadRight(9) + ",");
                            }
                


                            //trade price
                            trade.Append((Convert.ToDouble(row[6]) / 100).ToString("0.00", provider).PadLeft(12, ' ') + ",");

                            //market flag
                            trade.Append(row[11] + ",");

                            //order no
                            trade.Append(row[12].PadRight(10, ' ') + ",");

                            //order qualifier
                            trade.Append(row[13].PadRight(12, ' ') + ",");

                            //status flag
                            trade.Append("OPEN ,UNCOVER,");


                            //trade date time
                            trade.Append(Variables.tradetime(row[3], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");

                            //order date time
                            trade.Append(Variables.tradetime(row[3], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");



                            //exchange order no
                            trade.Append(row[8].PadRight(16, ' ') + ",");

                            //client code
                            trade.Append(row[22].PadRight(5, ' ') + ",");

                            //entity time
                            trade.Append(Variables.jiffy(row[17], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");

                            //group id
                            trade.Append(row[20]);

                            // Set only after every field has formatted. Prices, like strikes, are
                            // divided by 100 with two decimals, so "1234550" becomes "12345.50",
                            // padded left to twelve. Field 3 supplies both the trade time and the
                            // order time.
                            Trade = trade.ToString();

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse errors are logged under the FO segment name for every row type handled
                    // by this class.
                    LogWriter.WriteLog(str + "\r\n" + ex.Message, "NSEFO");
                }
            }

        }

        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator whatever the machine's locale is.
        /// </summary>
        System.Globalization.CultureInfo provider;
        public long seqNo { get; set; }

        /// <summary>
        /// Null unless the member and field-15 filter matched and every field formatted without
        /// error.
        /// </summary>
        public string Trade { get; set; }

        /// <summary>
        /// Raw incoming row, assigned by TradeInquiryResponsePacket after construction and written
        /// to the .dmp file.
        /// </summary>
        public string rTrade { get; set; }


    }

}
