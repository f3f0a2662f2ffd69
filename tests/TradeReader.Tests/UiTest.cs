/*
 * Base class for the WinForms tests: each test starts in its own temporary directory with the
 * program's static state reset, and Dispose releases the static poll timer. Reflection helpers
 * read private fields and call private methods or event handlers. OnUi runs a test body on an STA
 * thread, where a timer answers message boxes and passes other dialogs on. Pump keeps that
 * thread's messages moving until a condition holds.
 */
using OBVOLIX.Obvolix;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBVOLIX.Tests
{
    /// <summary>
    /// Each test gets a fresh current directory (the program writes its files there). UI work runs
    /// on an STA thread of its own, while a timer answers the modal dialogs that open.
    /// </summary>
    public abstract class UiTest : IDisposable
    {
        /// <summary>
        /// Instance and static, public and private, so one flag set serves every reflection lookup
        /// here.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        protected readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Day, month and four-digit year, fixed once when the class loads.
        /// </summary>
        protected static readonly string Today = DateTime.Now.ToString("ddMMyyyy");

        protected UiTest()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test gets a unique
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "obvolix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            // Statics outlive a test, so they are set again before each one.
            Variables.MemberId = "12345";
            ObvolixApiReader.timereq = 0;
        }

        public void Dispose()
        {
            ResetTimer();
        }

        protected static void ResetTimer()
        {
            // The poll timer is static and keeps the handler of the first reader that logged in.
            var timer = typeof(ObvolixApiReader).GetField("aTimer", Any);
            ((System.Timers.Timer)timer.GetValue(null))?.Dispose();
            // Dispose is skipped through ?. when no reader created a timer.
            timer.SetValue(null, null);
        }

        protected static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port, which is read back and
            // released.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        protected static T Get<T>(object o, string name)
        {
            // GetField does not return private fields declared in base classes, so the search
            // climbs the hierarchy; if no class declares the name, t becomes null and the lookup
            // throws.
            for (var t = o.GetType(); ; t = t.BaseType)
            {
                var f = t.GetField(name, Any);
                if (f != null) return (T)f.GetValue(o);
            }
        }

        /// <summary>A trade row of 30 fields that every segment converts; changes are (index, value).</summary>
        protected static string Row(long seq, params (int, string)[] changes)
        {
            // Field 0 is replaced by seq, then each change overwrites one index; Row(7, (24,
            // "SILVER")) yields a row starting "7,1," with GOLD replaced by SILVER.
            string[] f = (seq + ",1,00000000000000123,91750400000000,,50,1234567,7001,1100000000000001,PRO,C1,N,9001,Q,,2,0,"
                + "12345,2,1400000000,G1,,12345,1.5E2,GOLD,OPTIDX,1400000000,2200000,CE,EQ").Split(',');
            foreach (var (i, v) in changes) f[i] = v;
            return string.Join(",", f);
        }

        protected static string[] Lines(string file)
        {
            // A file not written yet raises FileNotFoundException, an IOException, and reads as no
            // lines.
            try { return File.ReadAllLines(file); } catch (IOException) { return new string[0]; }
        }

        protected static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, Any).Invoke(o, args.Length == 0 ? null : args);

        /// <summary>
        /// Invokes an event handler method as if o raised it with empty arguments.
        /// </summary>
        protected static void Handler(object o, string name) => Call(o, name, o, EventArgs.Empty);

        /// <summary>MessageBox texts go to Messages and are answered with button; other forms go to onForm.</summary>
        protected void OnUi(Action body, string button = "OK", Action<Form> onForm = null)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var handled = new HashSet<Form>();
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // The set stops a form still closing from being answered twice; the main
                        // Form1 window is left alone.
                        if (!f.Visible || handled.Contains(f) || f is Form1) continue;
                        handled.Add(f);
                        if (f.GetType().Name == "MessageBoxForm")
                        {
                            Messages.Add(Get<string>(f, "msgbox_text"));
                            var buttons = Get<Button[]>(f, "buttons").Where(b => b != null);
                            (buttons.FirstOrDefault(b => b.Text.Replace("&", "") == button) ?? buttons.First()).PerformClick();
                        }
                        // Outside Tick: Mono fires no Tick of a timer while its Tick runs (nested dialogs).
                        else if (onForm != null) f.BeginInvoke(onForm, f);
                        else f.Close();
                    }
                };
                // This timer ticks only while the body runs a message loop, such as a modal dialog
                // or Pump.
                timer.Start();
                try { body(); } catch (Exception e) { error = e; }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(90000), "UI thread did not end");
            // The original exception is kept as the inner one.
            if (error != null) throw new Exception("on the UI thread", error);
        }

        protected static bool Pump(Func<bool> until, int ms = 40000)
        {
            var sw = Stopwatch.StartNew();
            while (!until())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                // DoEvents handles only the calling thread's messages, including the OnUi timer
                // when called inside its body.
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
