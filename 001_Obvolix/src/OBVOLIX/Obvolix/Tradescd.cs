/*
 * Turns one comma-separated feed record into a fixed-layout, comma-separated Trade string, with
 * one class for each of three record layouts; the rest of the file is plain property holders. Each
 * constructor splits the input, stores field 0 as seqNo, and applies a filter on field 15. Records
 * that pass build a padded row. Columns are given fixed widths with PadLeft and PadRight, prices
 * are scaled down by a divisor that differs per class, and dates and times are formatted through
 * Variables helpers. Any conversion or index error is caught and the raw line plus the message are
 * logged under a per-class tag, which leaves Trade null.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Net.Http;
using System.Windows.Forms;

namespace OBVOLIX.Obvolix
{
    public class Tradescd
    {
        /// <summary>
        /// Invariant culture, so the formatted prices always use '.' as the decimal separator,
        /// whatever the machine's regional settings are.
        /// </summary>
        private CultureInfo provider ; 
        /// <summary>
        /// Reads fields up to index 28, so a record needs at least 29 fields or the index error is
        /// logged. seqNo is assigned before the filter, so filtered-out records still carry it
        /// while Trade stays null.
        /// </summary>
        public Tradescd(String str)
        {
            provider = CultureInfo.InvariantCulture;
            // Null or empty input sets nothing: seqNo stays 0 and Trade stays null.
            if (str != null && str != "" && str != String.Empty)
            {
                try
                {
                    String[] ss = str.Split(',');
                    this.seqNo = Convert.ToInt64(ss[0]);
                    // Field 15 "27" is accepted for any member. Field 15 "2" is accepted only when
                    // field 22 matches Variables.MemberId, with both sides trimmed.
                    if ((ss[22].Trim() == Variables.MemberId.Trim() && ss[15].Trim() == "2") || ss[15].Trim() == "27")
                    {
                        StringBuilder sb = new StringBuilder();
                        // For field 16 "5440" the column is field 2 followed by "X" plus eight
                        // spaces, e.g. "ABC" gives "ABCX        ". Otherwise field 2 itself is
                        // padded to 9, e.g. "ABC      ".
                        if (ss[16] == "5440")
                        {
                            sb.Append(ss[2] + "X".PadRight(9, ' ') + ",");
                        }
                        else
                        {
                            sb.Append(ss[2].PadRight(9, ' ') + ",");
                        }
                        // Only "2" and "27" get past the filter, so "11" here always corresponds
                        // to field 15 "2".
                        if (ss[15].Trim() == "27")
                        {
                            sb.Append("12,");
                        }
                        else
                        {
                            sb.Append("11,");
                        }
                        sb.Append(ss[25] + ",");
                        sb.Append(ss[23].PadRight(10,' ') + ",");
                        // Upper-casing makes the month abbreviation produced by the "MMM" pattern
                        // all capitals.
                        sb.Append(Variables.jiffy(ss[26], "ddMMMyyyy").ToUpper() + ",");
                        // "-1" yields eleven blanks, so the column keeps its width with no price.
                        if (ss[27] == "-1")
                        {
                            sb.Append("".PadLeft(11, ' ') + ",");
                        }
                        else
                        {
                            // Field 27 is scaled by 10,000, e.g. 1234500 becomes 123.45. No format
                            // is given, so trailing zeros are dropped, and the invariant culture's
                            // decimal separator is used.
                            sb.Append((Convert.ToDouble(ss[27]) / 10000).ToString(provider).PadLeft(11, ' ') + ",");
                        }
                        // Replacing "XX" with two spaces keeps the field length unchanged.
                        sb.Append((ss[28].Replace("XX", "  ")) + ",");
                        sb.Append("".PadRight(25, ' ') + ",");
                        sb.Append(ss[18].PadRight(2, ' ') + ",");
                        sb.Append("RL ,");
                        sb.Append(ss[1].PadRight(2, ' ') + ",");
                        sb.Append(ss[10] + ",");
                        sb.Append(ss[9].PadRight(3, ' ') + ",");
                        sb.Append(ss[7] + ",");
                        // For "5440" the quantity is forced to be non-positive: "25" and "-25"
                        // both give "-25.00", and "0" gives "0.00". A non-integer value throws,
                        // and the record is only logged.
                        if (ss[16] == "5440")
                        {
                            int i = Convert.ToInt32(ss[5]);
                            if (i > 0)
                            {
                                sb.Append((i * -1).ToString("0.00", provider).PadRight(9) + ",");
                            }
                            else
                            {
                                sb.Append(i.ToString("0.00", provider).PadRight(9) + ",");
                            }
                        }
                        else
                        {
                            sb.Append(ss[5].PadRight(9) + ",");
                        }
                        // Divides by 10,000,000 and rounds to four places, e.g. 123456789 gives
                        // "12.3457", left-padded to 11.
                        sb.Append((Convert.ToDouble(ss[6]) / 10000000).ToString("0.0000", provider).PadLeft(11, ' ') + ",");
                        sb.Append(ss[11] + ",");
                        sb.Append(ss[12].PadRight(10, ' ') + ",");
                        sb.Append(ss[13].PadRight(12, ' ') + ",");
                        sb.Append("OPEN ,UNCOVER,");
                        // The same field-3 time fills two adjacent columns.
                        sb.Append(Variables.tradetime(ss[3], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        sb.Append(Variables.tradetime(ss[3], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        sb.Append(ss[8].PadRight(16, ' ') + ",");
                        sb.Append(ss[22].PadRight(5, ' ') + ",");
                        sb.Append(Variables.jiffy(ss[17], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        sb.Append(ss[20]);
                        this.Trade = sb.ToString();

                    }
                }
                catch (Exception e)
                {
                    // The raw line is logged together with the message, so a failing record can be
                    // located.
                    LogWriter.WriteLog(str+"\r\n"+e.Message, "NSECD");
                }
            }
        }
        public Int64 seqNo { get; set; }
        /// <summary>
        /// Null unless the record passed the filter and every step succeeded.
        /// </summary>
        public String Trade { get; set; }
        public String rTrade { get; set; }
    }
    public class Tradescom
    {
        private CultureInfo provider;
        /// <summary>
        /// Builds the same layout as Tradescd with these differences: the member match uses field
        /// 17, the fourth column comes from field 24, the price divisor is 10,000, the member
        /// column is a fixed literal, and the last-but-one time comes from field 19 through
        /// Variables.Ordertime.
        /// </summary>
        public Tradescom(String str)
        {
            provider = CultureInfo.InvariantCulture;
            if (str != null && str != "" && str != String.Empty)
            {
                try
                {
                    String[] ss = str.Split(',');
                    this.seqNo = Convert.ToInt64(ss[0]);
                    if ((ss[17].Trim() == Variables.MemberId.Trim() && ss[15].Trim() == "2") || ss[15].Trim() == "27")
                    {
                        StringBuilder sb = new StringBuilder();
                        if (ss[16] == "5440")
                        {
                            sb.Append(ss[2] + "X".PadRight(9, ' ') + ",");
                        }
                        else
                        {
                            sb.Append(ss[2].PadRight(9, ' ') + ",");
                        }
                        if (ss[15].Trim() == "27")
                        {
                            sb.Append("12,");
                        }
                        else
                        {
                            sb.Append("11,");
                        }
                        sb.Append(ss[25] + ",");
                        sb.Append(ss[24].PadRight(10, ' ') + ",");
                        sb.Append(Variables.jiffy(ss[26], "ddMMMyyyy").ToUpper() + ",");
                        if (ss[27] == "-1")
                        {
                            sb.Append("".PadLeft(11, ' ') + ",");
                        }
                        else
                        {
                            // Uses the same 10,000 scaling and invariant formatting as the
                            // matching column in Tradescd.
                            sb.Append((Convert.ToDouble(ss[27]) / 10000).ToString(provider).PadLeft(11, ' ') + ",");
                        }
                        sb.Append((ss[28].Replace("XX", "  ")) + ",");
                        sb.Append("".PadRight(25, ' ') + ",");
                        sb.Append(ss[18].PadRight(2, ' ') + ",");
                        sb.Append("RL ,");
                        sb.Append(ss[1].PadRight(2, ' ') + ",");
                        sb.Append(ss[10] + ",");
                        sb.Append(ss[9].PadRight(3, ' ') + ",");
                        sb.Append(ss[7] + ",");
                        if (ss[16] == "5440")
                        {
                            int i = Convert.ToInt32(ss[5]);
                            if (i > 0)
                            {
                                sb.Append((i * -1).ToString("0.00", provider).PadRight(9) + ",");
                            }
                            else
                            {
                                sb.Append(i.ToString("0.00", provider).PadRight(9) + ",");
                            }
                        }
                        else
                        {
                            sb.Append(ss[5].PadRight(9) + ",");
                        }
                        // Divides by 10,000 rather than 10,000,000, e.g. 123456 gives "12.3456".
                        sb.Append((Convert.ToDouble(ss[6]) / 10000).ToString("0.0000", provider).PadLeft(11, ' ') + ",");
                        sb.Append(ss[11] + ",");
                        sb.Append(ss[12].PadRight(10, ' ') + ",");
                        sb.Append(ss[13].PadRight(12, ' ') + ",");
                        sb.Append("OPEN ,UNCOVER,");
                        sb.Append(Variables.tradetime(ss[3], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        sb.Append(Variables.tradetime(ss[3], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        sb.Append(ss[8].PadRight(16, ' ') + ",");
                        // A fixed literal replaces the member id that Tradescd writes in this
                        // column.
                        sb.Append("NIl".PadRight(5, ' ') + ",");
                        sb.Append(Variables.Ordertime(ss[19], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        sb.Append(ss[20]);
                        this.Trade = sb.ToString();

                    }
                }
                catch (Exception e)
                {
                    LogWriter.WriteLog(str + "\r\n" + e.Message, "NSECOM");
                }
            }
        }
        public Int64 seqNo { get; set; }
        public String Trade { get; set; }
        public String rTrade { get; set; }
    }
    public class Tradescm
    {
        private CultureInfo provider;
        /// <summary>
        /// Has no member check, so any record with field 15 "2" or "27" is formatted. Field 29 is
        /// read only when field 27 is "T0".
        /// </summary>
        public Tradescm(String str)
        {
            provider = CultureInfo.InvariantCulture;
            if (str != null && str != "" && str != String.Empty)
            {
                try
                {
                    String[] ss = str.Split(',');
                    this.seqNo = Convert.ToInt64(ss[0]);
                    if (ss[15].Trim() == "2" || ss[15].Trim() == "27")
                    {
                        StringBuilder sb = new StringBuilder();
                        if (ss[16] == "5440")
                        {
                            // Takes the nine characters at index 8 of field 2 and strips leading
                            // zeros, e.g. "ABCDEFGH000012345" gives "12345". A field shorter than
                            // 17 characters throws, and the record is only logged.
                            sb.Append(ss[2].Substring(8, 9).TrimStart('0') + "X".PadRight(16, ' ') + ",");
                        }
                        else
                        {
                            sb.Append(ss[2].Substring(8, 9).TrimStart('0').PadRight(16, ' ') + ",");
                        }
                        if (ss[15].Trim() == "27")
                        {
                            sb.Append("12,");
                        }
                        else
                        {
                            sb.Append("11,");
                        }
                        sb.Append(ss[26] + ",");
                        // When field 27 is "T0", field 29 fills this column instead.
                        if (ss[27] == "T0")
                        {
                            sb.Append(ss[29].PadRight(2, ' ') + ",");
                        }
                        else
                        {
                            sb.Append((ss[27]).PadRight(2, ' ') + ",");
                        }
                        sb.Append((ss[28]).PadRight(25, ' ') + ",");
                        sb.Append("0".PadRight(2, ' ') + ",");
                        sb.Append(ss[18].PadRight(2, ' ') + ",");
                        // Field 18 is written twice. The second copy maps "7" to "4" and keeps
                        // every other value.
                        if (ss[18].Trim() == "7")
                        {
                            sb.Append("4".PadRight(2, ' ') + ",");
                        }
                        else
                        {
                            sb.Append(ss[18].PadRight(2, ' ') + ",");
                        }
                        sb.Append(ss[10].PadRight(5, ' ') + ",");
                        sb.Append(ss[9].PadRight(3, ' ') + ",");
                        sb.Append(ss[7] + ",");
                        if (ss[16] == "5440")
                        {
                            int i = Convert.ToInt32(ss[5]);
                            if (i > 0)
                            {
                                sb.Append((i * -1).ToString("0.00", provider).PadRight(9) + ",");
                            }
                            else
                            {
                                sb.Append(i.ToString("0.00", provider).PadRight(9) + ",");
                            }
                        }
                        else
                        {
                            sb.Append(ss[5].PadRight(9) + ",");
                        }
                        // Field 18 "7" together with field 7 "1" forces a 0.00 price. Otherwise
                        // field 6 is divided by 100, e.g. 12345 gives "123.45", padded to 12.
                        if (ss[18].Trim() == "7" && ss[7].Trim() == "1")
                        {
                            sb.Append("0.00".PadLeft(12, ' ') + ",");
                        }
                        else
                        {
                            sb.Append((Convert.ToDouble(ss[6]) / 100).ToString("0.00", provider).PadLeft(12, ' ') + ",");
                        }
                        sb.Append(ss[11] + ",");
                        sb.Append(ss[12].PadRight(10, ' ') + ",");
                        sb.Append(ss[13].PadRight(12, ' ') + ",");
                        // For "T0" the marker is "0" and field 20 maps N→2, M/Z/B→1 and anything
                        // else→0. Otherwise the marker is "N" and only N→2, with every other value
                        // →1.
                        if (ss[27] == "T0")
                        {
                            sb.Append("0,");
                            if (ss[20] == "N")
                            {
                                sb.Append("0".PadRight(4, ' ') + ",2 ,");
                            }
                            else if (ss[20] == "M" || ss[20] == "Z" || ss[20] == "B")
                            {
                                sb.Append("0".PadRight(4, ' ') + ",1 ,");
                            }
                            else
                            {
                                sb.Append("0".PadRight(4, ' ') + ",0 ,");
                            }
                        }
                        else
                        {
                            sb.Append("N,");
                            if (ss[20] == "N")
                            {
                                sb.Append("0".PadRight(4, ' ') + ",2 ,");
                            }
                            else
                            {
                                sb.Append("0".PadRight(4, ' ') + ",1 ,");
                            }
                        }
                        sb.Append(Variables.tradetime(ss[3], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        sb.Append(Variables.tradetime(ss[3], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        sb.Append(ss[8].PadRight(16, ' ') + ",");
                        sb.Append("Nil".PadRight(5, ' ') + ",");
                        sb.Append(Variables.jiffy(ss[17], "dd MMM yyyy HH:mm:ss").ToUpper() + ",");
                        // Accepts exponent notation, e.g. "1.5E2" gives 150. This parse and the
                        // Append use the current culture, not provider.
                        sb.Append(decimal.Parse(ss[23], System.Globalization.NumberStyles.Float));
                        this.Trade = sb.ToString();

                    }
                }
                catch (Exception e)
                {
                    LogWriter.WriteLog(str + "\r\n" + e.Message, "NSECM");
                }
            }
        }
        public Int64 seqNo { get; set; }
        public String Trade { get; set; }
        public String rTrade { get; set; }
    }
    /// <summary>
    /// Property holders for a status, a message code, and data made of a message id and a
    /// tradesInquiry string.
    /// </summary>
    public class TradeInqueryResponse
    {
        public string status
        {
            get;
            set;
        }
        public InqueryResponse messages
        {
            get;
            set;
        }
        public InqueryData data
        {
            get;
            set;
        }
    }
    public class InqueryResponse
    {
        public string code
        {
            get;
            set;
        }
    }
    public class InqueryData
    {
        public string msgId
        {
            get;
            set;
        }
        public string tradesInquiry
        {
            get;
            set;
        }
    }
    public class Nsecmsymbol
    {
        public int token { get; set; }
        public string Symbol { get; set; }
        public string Series { get; set; }
        public string NAME { get; set; }

        public string Isincode { get; set; }

    }

    /// <summary>
    /// Holds a record count and a last-request value, and lastreq starts at 0. The equality checks
    /// in the setters change nothing observable.
    /// </summary>
    public class segmentrecs
    {
        private Int64 _segmtrecs;
        private Int64 _lastreq;

        public segmentrecs(Int64 nor)
        {
            nofrecs = nor;
            lastreq = 0;
        }
        public Int64 nofrecs
        {
            get
            {
                return _segmtrecs;
            }
            set
            {
                if(_segmtrecs == value)
                {
                    return;
                }
                _segmtrecs = value;
            }
        }

        public Int64 lastreq
        {
            get
            {
                return _lastreq;
            }
            set
            {
                if (_lastreq == value)
                {
                    return;
                }
                _lastreq = value;
            }
        }
    }
}
