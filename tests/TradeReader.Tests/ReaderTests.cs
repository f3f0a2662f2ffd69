/*
 * Checks how each trade class turns a raw row into a comma-separated fixed-width record or a null
 * Trade, how a response packet's leading summary record sets the segment counts and the trade
 * list, and how ObvolixApiReader handles a missing server, a non-success reply and a reply with no
 * summary record. Reader builds an NSEFO reader on a loopback port, routes its clMessage texts
 * into the shared Messages list and replaces Variables.noofrecs, so counts from earlier tests do
 * not carry over.
 */
using NseTradeApi;
using OBVOLIX.Obvolix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace OBVOLIX.Tests
{
    /// <summary>The record rules and the error paths of the reader classes.</summary>
    public class ReaderTests : UiTest
    {
        ObvolixApiReader Reader(int port)
        {
            var reader = new ObvolixApiReader("12345", "USER", "PASS", "http://127.0.0.1:" + port, "NSEFO", "15");
            // Messages are added under a lock on the list itself.
            reader.clMessage += m => { lock (Messages) Messages.Add(m); };
            Variables.noofrecs = new Dictionary<string, segmentrecs>();
            return reader;
        }

        [Fact]
        public void FoRowsConvertAndFilter()
        {
            // Field 23 set to NIFTY becomes the symbol column padded to ten characters and starts
            // the contract name with the expiry, strike and option type after it.
            var t = new Trades(Row(1, (23, "NIFTY"))).Trade.Split(',');
            Assert.Equal(new[] { "00000000000000123", "11", "OPTIDX", "NIFTY     ", "12MAY2024", "     22000", "CE", "NIFTY2451222000CE        " }, t.Take(8));
            Assert.Equal(new[] { "50       ", "    12345.67" }, t.Skip(14).Take(2));
            Assert.Equal("12 MAY 2024 16:53:20", t[21]);
            // A FUTIDX row leaves the strike and option columns blank and names the contract with
            // MAY and FUT; field 15 "27" adds an X to the first column and makes t[14] "-50.00".
            t = new Trades(Row(2, (15, "27"), (16, "5440"), (23, "NIFTY"), (25, "FUTIDX"), (26, "1401500000"), (27, "-1"), (28, "XX"))).Trade.Split(',');
            Assert.Equal(new[] { "00000000000000123X        ", "12", "FUTIDX", "NIFTY     ", "30MAY2024", "          ", "  ", "NIFTY24MAYFUT            " }, t.Take(8));
            Assert.Equal("-50.00   ", t[14]);
            // These rows are filtered to a null Trade, yet seqNo is still read, 5 for the short
            // instrument type.
            Assert.Null(new Trades(Row(3, (22, "99999"))).Trade);
            Assert.Null(new Trades(Row(4, (15, "3"))).Trade);
            var shortType = new Trades(Row(5, (25, "OP")));
            Assert.Null(shortType.Trade);
            Assert.Equal(5, shortType.seqNo);
        }

        [Fact]
        public void CmRowsConvert()
        {
            var t = new Tradescm(Row(1, (22, "99999"))).Trade.Split(',');
            Assert.Equal(new[] { "123             ", "11", "1400000000", "2200000", "CE                       ", "0 ", "2 ", "2 " }, t.Take(8));
            Assert.Equal(new[] { "    12345.67", "N", "0   ", "1 " }, new[] { t[12], t[16], t[17], t[18] });
            Assert.Equal("150", t.Last());
            // Field 15 "27" again adds an X to the first column and a negative quantity; field 29
            // "BE" fills the fourth column.
            t = new Tradescm(Row(2, (15, "27"), (16, "5440"), (27, "T0"), (29, "BE"), (18, "7"), (7, "1"), (20, "M"))).Trade.Split(',');
            Assert.Equal(new[] { "123X", "12", "1400000000", "BE" }, new[] { t[0].Trim(), t[1], t[2], t[3] });
            Assert.Equal(new[] { "4 ", "-50.00   ", "        0.00", "0", "1 " }, new[] { t[7], t[11], t[12], t[16], t[18] });
            // A short value in field 2 gives a null Trade.
            Assert.Null(new Tradescm(Row(3, (2, "SHORT"))).Trade);
        }

        [Fact]
        public void CdAndComRowsConvertAndFilter()
        {
            // A machine whose culture writes a decimal comma writes the same columns.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Runs under de-DE so the columns are checked with a culture whose decimal separator
            // is a comma; the old culture is restored below.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // Field 6 12345000000 becomes 1234.5000 in t[15], and field 27 2215000 becomes 221.5
            // in t[5], both with a decimal point.
            var t = new Tradescd(Row(1, (6, "12345000000"), (27, "2215000"))).Trade.Split(',');
            Assert.Equal(new[] { "      221.5", "  1234.5000", "12345", "01 JAN 1980 03:25:45" }, new[] { t[5], t[15], t[24].Trim(), t[25] });
            // Field 22 "99999" drops a CD row, but the same row with field 15 "27" is kept.
            Assert.Null(new Tradescd(Row(2, (22, "99999"))).Trade);
            Assert.NotNull(new Tradescd(Row(3, (22, "99999"), (15, "27"))).Trade);
            System.Globalization.CultureInfo.CurrentCulture = culture;
            // For COM, field 6 12345000 becomes 1234.5000 and field 28 "XX" shows as "NIl" in
            // t[24].
            t = new Tradescom(Row(1, (6, "12345000"), (28, "XX"))).Trade.Split(',');
            Assert.Equal(new[] { "GOLD      ", "  ", "  1234.5000", "NIl  ", "12 MAY 2024 16:53:20" }, new[] { t[3], t[6], t[15], t[24], t[25] });
            Assert.Null(new Tradescom(Row(2, (17, "99999"))).Trade);
            Assert.NotNull(new Tradescom(Row(3, (17, "99999"), (15, "27"))).Trade);
        }

        [Fact]
        public void TheSummaryRecordLeadsThePacket()
        {
            Variables.noofrecs = new Dictionary<string, segmentrecs> { ["NSECD"] = new segmentrecs(4) };
            // The first '^' part is the summary: its fifth field, 77, becomes maxSeqNo, the next
            // two rows fill TradesCd, and nofrecs grows from 4 to 6.
            var packet = new TradeInquiryResponsePacket("1,20240512,,,77,2^" + Row(76) + "^" + Row(77), "NSECD");
            Assert.Equal(77, packet.sysinfoResData.maxSeqNo);
            Assert.Equal(6, Variables.noofrecs["NSECD"].nofrecs);
            Assert.Equal(new long[] { 76, 77 }, Variables.TradesCd.Select(x => x.seqNo));
            Assert.Equal(Row(77), Variables.TradesCd[1].rTrade);
            // A summary with no rows gives maxSeqNo 0, empties TradesCd and leaves nofrecs at 6.
            packet = new TradeInquiryResponsePacket("1,20240512,,,,", "NSECD");
            Assert.Equal(0, packet.sysinfoResData.maxSeqNo);
            Assert.Empty(Variables.TradesCd);
            Assert.Equal(6, Variables.noofrecs["NSECD"].nofrecs);
        }

        [Fact]
        public void LoginWithNoServerListeningEnds()
        {
            // Nothing listens on a free port, so login fails with one error message and IsLogin
            // stays false.
            var reader = Reader(FreePort());
            reader.GetLogin();
            Assert.False(reader.IsLogin);
            Assert.StartsWith("Login NSEFO Error ", Messages.Single());
        }

        [Fact]
        public void AReplyThatIsNotSuccessLogsInAgain()
        {
            File.WriteAllText("trades.in", "");
            int port = FreePort();
            using (var api = new TradeApiServer(port, "trades.in", "USER", "PASS"))
            {
                var reader = Reader(port);
                reader.GetLogin();
                // A stale token gets a failure reply; the reader logs in again, making a second
                // token request and taking a new token.
                reader.nLogin.access_token = "stale";
                reader.DownloadTrade();
                Assert.StartsWith("Downloaded NSEFO {\"status\":\"failure\"", Messages[2]);
                Assert.Equal(2, api.TokenRequests);
                Assert.True(reader.IsLogin);
                Assert.NotEqual("stale", reader.nLogin.access_token);
            }
        }

        [Fact]
        public void AReplyWithoutTheSummaryRecordIsAnErrorAndLogsInAgain()
        {
            // A hand-made HttpListener answers /token with token T and any other path with a
            // success body whose rows lack a summary record.
            int port = FreePort(), tokens = 0;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        // The && only increments tokens on /token requests, and the count is
                        // always above zero after the increment, so token stays true there.
                        bool token = ctx.Request.Url.AbsolutePath == "/token" && ++tokens > 0;
                        var body = Encoding.UTF8.GetBytes(token ? "{\"access_token\":\"T\"}"
                            : "{\"status\":\"success\",\"data\":{\"tradesInquiry\":\"" + Row(1) + "^" + Row(2) + "\"}}");
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            var reader = Reader(port);
            reader.GetLogin();
            reader.DownloadTrade();
            listener.Close();
            // The download error is the fourth message, and the reader logs in twice.
            Assert.StartsWith("Download NSEFO Error ", Messages[3]);
            Assert.Equal(2, tokens);
        }
    }
}
