/*
 * Shared static state and helpers: trade lists, lookup tables, flags and connection settings, plus
 * utilities used across the program. Encrypt and Decrypt form a matching TripleDES pair keyed from
 * sSecKey. SendRequest posts to a licence server and falls back to SendRequestip when the first
 * try fails. UpdateRegistry and GetRegistryValue read and write under HKEY_LOCAL_MACHINE. The time
 * helpers turn a count of seconds since 1 January 1980 into formatted text.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace OBVOLIX.Obvolix
{
    public class Variables
    {
        public static bool WriteFile = false;
        public static bool Writedump = false;
        public static List<Trades> TradesFo;
        public static List<Tradescm> TradesCm;
        public static List<Tradescd> TradesCd;
        public static List<Tradescom> TradesCom;
        public static DateTime Validity;
        public static string MemberId;
        public static string newfoinquiry;
        public static string Db;
        public static string User;
        public static string passwd;
        /// <summary>
        /// The MD5 hash of this text is the TripleDES key for both Encrypt and Decrypt, so changing
        /// it leaves every earlier ciphertext undecryptable.
        /// </summary>
        public static string sSecKey = "YOUR_SECRET_KEY";
        /// <summary>
        /// A subkey path relative to HKEY_LOCAL_MACHINE, in the form that UpdateRegistry and
        /// GetRegistryValue take as sKey.
        /// </summary>
        public static string baseRegistryKey = @"SOFTWARE\ZENDETIA\NOTISAPI";
        /// <summary>
        /// Both lookup tables start as null, so code that reads them must assign them first.
        /// </summary>
        public static Dictionary<Int32, Nsecmsymbol> nseeq = null;
        public static Dictionary<String, segmentrecs> noofrecs = null;
        public static bool DATABASE = false;
        public static string Encrypt(string toEncrypt)
        {
            byte[] keyArray;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, which TripleDES takes as a two-part key. ECB mode needs no IV,
            // so the same input always gives the same Base64 output.
            keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(sSecKey));
            md5.Clear();
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            byte[] resultArray = tdes.CreateEncryptor().TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string Decrypt(string cipherString)
        {
            // An empty string returns early. A null input passes this check and then throws in
            // FromBase64String.
            if (cipherString == "")
                return "";
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(sSecKey));
            md5.Clear();
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            // This fails with a CryptographicException if the text was not made by Encrypt with
            // the same sSecKey.
            byte[] resultArray = tdes.CreateDecryptor().TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return Encoding.UTF8.GetString(resultArray);
        }
        public static string GetEncrypt(string instr)
        {
            // Returns its input unchanged, so SendRequest sends ReqString and returns the reply
            // exactly as they are.
            string retstr = instr;
            return retstr;
        }

        public static string GetDecrypt(string instr)
        {
            string retstr = instr;
            return retstr;
        }

        public static string CountrecordInFile(string f)
        {
            Int64 noofrecords = 0;
            string lastrecord = "0";
            using (StreamReader sr = new StreamReader(f))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Keeps the first comma-separated field of the latest line. For a file holding
                    // "5,a" and "9,b" the result is "2~9", and an empty file gives "0~0".
                    lastrecord = line.Split(',')[0];
                    noofrecords++;
                }
            }
            return noofrecords.ToString() + "~" + lastrecord;
        }
        public static string SendRequest(string ReqString)
        {
            var result = string.Empty;
            try
            {
                // Uses the LICSERVER app setting when it is present, otherwise a built-in address.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["LICSERVER"] ?? "http://licence-server.example:8089");
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream(), Encoding.ASCII))
                {
                    streamWriter.Write(GetEncrypt(ReqString));
                }

                var response = (HttpWebResponse)httpWebRequest.GetResponse();
                // The reply text is read from the status description as the part after the first
                // "&&&". If there is no "&&&", the index lookup throws and the catch below takes
                // over.
                result = response.StatusDescription.Split(new string[] { "&&&" }, StringSplitOptions.None)[1];
            }
            catch (Exception ex)
            {
                // The retry comes before the log call, so a second failure is logged and shown to
                // the user by SendRequestip before this error is logged.
                result = SendRequestip(ReqString);
                LogWriter.WriteLog(ex);
            }
            return GetDecrypt(result);
        }
        public static string SendRequestip(string ReqString)
        {
            var result = string.Empty;
            try
            {
                // Reads the same LICSERVER setting and differs only in the fallback address. The
                // retry therefore reaches a new target only when that setting is absent.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["LICSERVER"] ?? "http://203.0.113.10:8089");
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream(), Encoding.ASCII))
                {
                    streamWriter.Write(GetEncrypt(ReqString));
                }

                var response = (HttpWebResponse)httpWebRequest.GetResponse();
                result = response.StatusDescription.Split(new string[] { "&&&" }, StringSplitOptions.None)[1];
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(ex);
                // On failure the user gets a message box and the method returns an empty string.
                MessageBox.Show("Connectivity issue pls check your internet connection");
            }
            return result;
        }
        public static void UpdateRegistry(string sKey, string sKeyName, string sKeyValue)
        {
            try
            {
                // The key is opened for writing and created when it is missing. Any failure, such
                // as lacking write access to HKEY_LOCAL_MACHINE, is logged and otherwise ignored.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(sKey, true);
                if (rk == null)
                {
                    rk = Registry.LocalMachine.CreateSubKey(sKey);
                }
                // The value name is stored upper-cased. Registry value names ignore case, so
                // GetRegistryValue still finds it under the original spelling.
                rk.SetValue(sKeyName.ToUpper(), sKeyValue);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(ex, "START");
            }
        }
        public static object GetRegistryValue(string sKey, string sKeyName)
        {
            object value = null;
            try
            {
                // The key is opened writable even for a read, so a lack of write access makes this
                // throw. The exception is then logged and null is returned, the same as for a
                // missing key or value.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(sKey, true);
                if (rk != null) return rk.GetValue(sKeyName);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(ex, "START");
            }
            return value;
        }
        /// <summary>
        /// A password as the registry keeps it: protected for the current user, in Base64.
        /// </summary>
        public static string ProtectValue(string value)
        {
            // CurrentUser scope means only the same Windows user account can unprotect the result.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
        }
        /// <summary>
        /// The password that ProtectValue kept. A value that does not unprotect, as one kept in
        /// plain text by an earlier version, is returned as it is.
        /// </summary>
        public static string UnprotectValue(string value)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return value;
            }
        }
        public static string jiffy(string jiff, string format)
        {
            var provider = CultureInfo.InvariantCulture;
            var dt = DateTime.ParseExact("01-01-1980", "dd-MM-yyyy", provider);
            // jiff is a count of seconds since 1 January 1980 midnight. For example, "86400" gives
            // 2 January 1980.
            dt = dt.AddSeconds(Convert.ToDouble(jiff));
            return dt.ToString(format);
        }
        public static string weekly(string jiff)
        {
            string returnStr = string.Empty;
            var provider = CultureInfo.InvariantCulture;
            var dt = DateTime.ParseExact("01-01-1980", "dd-MM-yyyy", provider);
            dt = dt.AddSeconds(Convert.ToDouble(jiff));
            // When at least 7 days remain in the month, the code is yy plus a month mark plus dd.
            // Months 1 to 9 use their digit, and October to December use O, N and D. For example,
            // 5 March 2024 leaves 26 days and gives "24305". Otherwise the code is yy and the
            // upper-cased month abbreviation, so 28 March 2024 gives "24MAR" under an English
            // culture.
            if (DateTime.DaysInMonth(dt.Year, dt.Month) - dt.Day >= 7)
            {
                if (dt.Month == 10)
                    returnStr = dt.ToString("yy") + "O" + dt.ToString("dd");
                else if (dt.Month == 11)
                    returnStr = dt.ToString("yy") + "N" + dt.ToString("dd");
                else if (dt.Month == 12)
                    returnStr = dt.ToString("yy") + "D" + dt.ToString("dd");
                else
                    returnStr = dt.ToString("yyMdd");
            }
            else
                returnStr = dt.ToString("yyMMM").ToUpper();

            return returnStr;
        }
        public static string tradetime(string jiff, string format)
        {
            var provider = CultureInfo.InvariantCulture;
            var dt = DateTime.ParseExact("01-01-1980", "dd-MM-yyyy", provider);
            // Here jiff counts units of 1/65536 second. For example, 131072 gives 2 seconds after
            // the 1980 start.
            return dt.AddSeconds(Convert.ToDouble(jiff) / 65536).ToString(format);
        }
        public static string Ordertime(string jiff, string format)
        {
            var provider = CultureInfo.InvariantCulture;
            var dt = DateTime.ParseExact("01-01-1980", "dd-MM-yyyy", provider);
            // Unlike tradetime, jiff is taken as whole seconds, the same as in jiffy.
            return dt.AddSeconds(Convert.ToDouble(jiff)).ToString(format);
        }
    }
}
