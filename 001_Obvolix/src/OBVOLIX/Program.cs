using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace OBVOLIX
{
    static class Program
    {
        /// <summary>
        /// The start. A copy started by Form1.closeapplication gets the old process id and waits
        /// for that process to end first.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                try
                {
                    Process.GetProcessById(Convert.ToInt32(args[0])).WaitForExit();
                }
                catch (Exception)
                {
                }
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
