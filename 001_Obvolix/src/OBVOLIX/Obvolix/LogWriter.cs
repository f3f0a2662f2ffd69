using System;
using System.IO;

namespace OBVOLIX.Obvolix
{
    /// <summary>
    /// Appends to the daily log of the current directory: Log_ddMMyyyy.log, or
    /// Log_SEGMENT_ddMMyyyy.log when a segment is given (the name GetLogin writes to).
    /// </summary>
    public static class LogWriter
    {
        private static readonly object locker = new object();

        public static void WriteLog(Exception ex)
        {
            WriteLog(ex.ToString());
        }

        public static void WriteLog(Exception ex, string segment)
        {
            WriteLog(ex.ToString(), segment);
        }

        public static void WriteLog(string message)
        {
            WriteLog(message, "");
        }

        public static void WriteLog(string message, string segment)
        {
            string name = "Log_" + (string.IsNullOrEmpty(segment) ? "" : segment + "_") + DateTime.Now.ToString("ddMMyyyy") + ".log";
            try
            {
                lock (locker)
                {
                    File.AppendAllText(name, DateTime.Now.ToString("HH:mm:ss") + " " + message + "\r\n");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
