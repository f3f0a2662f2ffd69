/*
 * Drives Form1's jobs end to end: settings saved to and reloaded from the registry, the start-up
 * licence path run in a separate AppDomain against a LicenceServer, licence update, per-segment
 * start, poll, write and stop against a local TradeApiServer, postman mode, the limit flag,
 * resuming from a dump, dump conversion and the close prompt. Helpers build per-segment control
 * and dump file names, read registry values, start a trade API on a free port fed from trades.in,
 * and fill a segment's login boxes with matching credentials. Most tests run the form inside OnUi,
 * then assert on controls, registry values, files and the collected Messages.
 */
using Microsoft.Win32;
using NseTradeApi;
using OBVOLIX.Obvolix;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace OBVOLIX.Tests
{
    /// <summary>The jobs of the program, driven through Form1 behind the licence check.</summary>
    public class FormTests : UiTest
    {
        /// <summary>
        /// The four segment codes the tests loop over; Substring(3) of each gives the suffix used
        /// in control and file names, e.g. "NSEFO" gives "FO".
        /// </summary>
        static readonly string[] Segments = { "NSEFO", "NSECM", "NSECD", "NSECOM" };
        /// <summary>
        /// Name of the Form1 method that both starts and stops each segment, keyed by segment code;
        /// the casing differs between entries and is passed to Call exactly as written.
        /// </summary>
        static readonly Dictionary<string, string> Start = new Dictionary<string, string>
        {
            ["NSEFO"] = "StartNsefo", ["NSECM"] = "startnsecm", ["NSECD"] = "Startnsecd", ["NSECOM"] = "Startnsecom"
        };

        /// <summary>
        /// Builds a per-segment text box name, e.g. Box("UserId", "NSEFO") gives "txt" + "UserId" +
        /// "Nse" + "fo" = "txtUserIdNsefo".
        /// </summary>
        static string Box(string field, string seg) => "txt" + field + "Nse" + seg.Substring(3).ToLower();
        /// <summary>
        /// Today's dump file for a segment, e.g. "NSECD" gives "TradeCD_" + Today + ".dmp"; the
        /// converted text file shares the name with ".txt".
        /// </summary>
        static string Dump(string seg) => "Trade" + seg.Substring(3) + "_" + Today + ".dmp";
        static string Reg(string key, string name) => (string)Variables.GetRegistryValue(key, name);

        /// <summary>
        /// Writes the given lines to trades.in and serves them from a TradeApiServer on a fresh
        /// port with the USER/PASS credentials; the port comes back through out so Fill can point
        /// the form at it, and callers dispose the server with using.
        /// </summary>
        static TradeApiServer Api(out int port, params string[] lines)
        {
            port = FreePort();
            File.WriteAllLines("trades.in", lines);
            return new TradeApiServer(port, "trades.in", "USER", "PASS");
        }

        /// <summary>
        /// Puts the same USER/PASS the server from Api expects into the segment's boxes, with the
        /// base address on the loopback port and an interval of 15.
        /// </summary>
        static void Fill(Form1 form, string seg, int port)
        {
            Get<TextBox>(form, Box("MemberId", seg)).Text = "12345";
            Get<TextBox>(form, Box("UserId", seg)).Text = "USER";
            Get<TextBox>(form, Box("Password", seg)).Text = "PASS";
            Get<TextBox>(form, Box("BaseAddress", seg)).Text = "http://127.0.0.1:" + port;
            Get<TextBox>(form, Box("TimeInterval", seg)).Text = "15";
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            OnUi(() =>
            {
                var form = new Form1();
                // Each segment gets distinct values, so a mix-up between segments shows when the
                // second form reads them back.
                foreach (var seg in Segments)
                {
                    Get<TextBox>(form, Box("UserId", seg)).Text = "U" + seg;
                    Get<TextBox>(form, Box("Password", seg)).Text = "P" + seg;
                    Get<TextBox>(form, Box("BaseAddress", seg)).Text = "http://" + seg;
                }
                // Saves through the form's private method; the fresh Form1 below must show the
                // values with no further call, so reading back happens when a form is built.
                Call(form, "SetRegistrySetting");
                form.Dispose();
                var again = new Form1();
                foreach (var seg in Segments)
                {
                    Assert.Equal("U" + seg, Get<TextBox>(again, Box("UserId", seg)).Text);
                    Assert.Equal("P" + seg, Get<TextBox>(again, Box("Password", seg)).Text);
                    Assert.Equal("http://" + seg, Get<TextBox>(again, Box("BaseAddress", seg)).Text);
                }
                again.Dispose();
            });
            // After the UI run the raw registry is checked: the user id is stored under the
            // segment's subkey, DUMP is "Y" and Variables.WriteFile is on.
            Assert.Equal("UNSECOM", Reg(Variables.baseRegistryKey + "\\NSECOM", "USERID"));
            // The password is not kept in plain text.
            Assert.DoesNotContain("PNSECOM", Reg(Variables.baseRegistryKey + "\\NSECOM", "PASSWORD"));
            Assert.Equal("Y", Reg(Variables.baseRegistryKey, "DUMP"));
            Assert.True(Variables.WriteFile);
        }

        [Fact]
        public void WithoutLicenceTheStartEndsAtTheRenewalFormAndTheRefusal()
        {
            // Removes any stored licence number and text so the start finds no licence; passing
            // false keeps DeleteValue from throwing when a value is absent.
            using (var key = Registry.LocalMachine.CreateSubKey(Variables.baseRegistryKey))
            {
                key.DeleteValue("LICNO", false);
                key.DeleteValue("LICENCE", false);
            }
            int port = FreePort();
            // A domain of its own reads this config; Mono's AppSettings never re-reads a changed file.
            string config = Path.GetFullPath("start.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"LICSERVER\" value=\"http://127.0.0.1:" + port + "\" /></appSettings></configuration>");
            // The new domain reads the config file just written, whose LICSERVER points at the
            // local LicenceServer port, and shares this domain's base directory for loading
            // assemblies.
            var domain = AppDomain.CreateDomain("start", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            using (var server = new LicenceServer.LicenceServer(port))
            {
                // ProgramStart derives from MarshalByRefObject, so Run executes inside the new
                // domain and only the string array comes back.
                var start = (ProgramStart)domain.CreateInstanceAndUnwrap(typeof(ProgramStart).Assembly.FullName, typeof(ProgramStart).FullName);
                // The start is expected to show the connectivity text and then the refusal, with
                // three renewal forms in all, while the licence server receives two requests.
                Assert.Equal(new[] { "Connectivity issue pls check your internet connection", "Unauthorised Access of services", "3 renewal forms" }, start.Run(port));
                Assert.Equal(2, server.Requests);
            }
            // Unloaded after the server is disposed; the refused start must not have stored a
            // licence text.
            AppDomain.Unload(domain);
            Assert.Null(Variables.GetRegistryValue(Variables.baseRegistryKey, "LICENCE"));
        }

        /// <summary>Runs Program.Main in another domain; gives the MessageBox texts and the count of renewal forms.</summary>
        public class ProgramStart : MarshalByRefObject
        {
            /// <summary>
            /// The UiTest-based worker is created inside the domain, so its Messages list and UI
            /// run belong to that domain.
            /// </summary>
            public string[] Run(int port) => new Start().Run(port);

            class Start : UiTest
            {
                public string[] Run(int port)
                {
                    // Confirms the domain sees the written LICSERVER value before Main runs.
                    Assert.Equal("http://127.0.0.1:" + port, ConfigurationManager.AppSettings["LICSERVER"]);
                    int renewals = 0;
                    // Main is a non-public static method, so it is found by reflection and invoked
                    // with an empty argument array.
                    var main = typeof(Form1).Assembly.GetType("OBVOLIX.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                    OnUi(() => main.Invoke(null, new object[] { new string[0] }), onForm: f =>
                    {
                        // Only the first renewal form gets a click on btnRequest; every form shown
                        // is closed, and renewals counts them.
                        if (++renewals == 1) ((Button)f.Controls["btnRequest"]).PerformClick();
                        f.Close();
                    });
                    // Message texts followed by the form count, e.g. three forms add "3 renewal
                    // forms".
                    return Messages.Concat(new[] { renewals + " renewal forms" }).ToArray();
                }
            }
        }

        [Fact]
        public void UpdateLicStoresLicenceNumberAndText()
        {
            // Stored in lower case; the licence form is expected to show it and save it
            // upper-cased as "LIC-7".
            Variables.UpdateRegistry(Variables.baseRegistryKey, "LICNO", "lic-7");
            string shown = null;
            OnUi(() =>
            {
                var form = new Form1();
                // The button handler opens the licence form; onForm reads the number shown, types
                // a licence text and clicks save.
                Call(form, "button2_Click", form, EventArgs.Empty);
                form.Dispose();
            }, onForm: f =>
            {
                shown = f.Controls["txtLicNo"].Text;
                f.Controls["txtLicence"].Text = "LICENCE TEXT";
                ((Button)f.Controls["btnSave"]).PerformClick();
            });
            Assert.Equal("LIC-7", shown);
            Assert.Equal("LIC-7", Reg(Variables.baseRegistryKey, "LICNO"));
            Assert.Equal("LICENCE TEXT", Reg(Variables.baseRegistryKey, "LICENCE"));
        }

        [Fact]
        public void EachSegmentStartsPollsWritesAndStops()
        {
            // Two rows per segment, each prefixed with its segment code and "|"; the second
            // overrides field 15 with "27", and both are expected in the dump.
            var trades = Segments.SelectMany(s => new[] { s + "|" + Row(1), s + "|" + Row(2, (15, "27")) }).ToArray();
            using (var api = Api(out int port, trades))
                OnUi(() =>
                {
                    Variables.WriteFile = true;
                    var form = new Form1();
                    // Reading Handle creates the window handle before any segment is started.
                    var handle = form.Handle;
                    var list = Get<ListBox>(form, "listBox1").Items;
                    foreach (var seg in Segments)
                    {
                        Fill(form, seg, port);
                        // The checkbox decides what Start[seg] does: checked here it starts the
                        // segment, unchecked below the same call stops it.
                        var box = Get<CheckBox>(form, "chk" + seg.ToLower());
                        box.Checked = true;
                        Call(form, Start[seg]);
                        Call(form, "GetEnabledanddisabled");
                        // Each segment's reader is a public static Form1 field named by the
                        // lower-cased segment code.
                        var reader = (ObvolixApiReader)typeof(Form1).GetField(seg.ToLower()).GetValue(null);
                        Assert.True(reader.IsLogin);
                        ObvolixApiReader.timereq = 15000;
                        // Pumps until both the .dmp and the converted .txt hold two lines and the
                        // list box reports "Downloaded" with 2 for this segment; seg is the
                        // failure text.
                        Assert.True(Pump(() => Lines(Dump(seg)).Length == 2 && Lines(Dump(seg).Replace(".dmp", ".txt")).Length == 2
                            && list.Cast<string>().Any(m => m.StartsWith("Downloaded " + seg + " 2 "))), seg);
                        Assert.StartsWith("Login " + seg + " Sucessfully OK", list.Cast<string>().First(m => m.StartsWith("Login " + seg)));
                        // A timer tick sets the segment's label to its record count, "2" here.
                        Call(form, "timer1_Tick", form, EventArgs.Empty);
                        Assert.Equal("2", Get<Label>(form, "lbl" + seg.ToLower()).Text);
                        // The dump keeps each row exactly as served, including the overridden
                        // field.
                        Assert.Equal(Row(2, (15, "27")), Lines(Dump(seg))[1]);
                        box.Checked = false;
                        Call(form, Start[seg]);
                        Call(form, "GetEnabledanddisabled");
                        Assert.False(reader.IsLogin);
                        // Once it is stopped, every segment can be started, and the next one polls with its own reader.
                        Assert.All(Segments, s => Assert.True(Get<CheckBox>(form, "chk" + s.ToLower()).Enabled, s));
                    }
                    form.Dispose();
                });
        }

        [Fact]
        public void PostmanWritesTheRequestTextWithoutLogin()
        {
            using (var api = Api(out int port))
                OnUi(() =>
                {
                    var form = new Form1();
                    Fill(form, "NSEFO", port);
                    // With chkpostman checked, starting NSEFO writes the request to the log
                    // without logging in: the reader stays logged out and no token request reaches
                    // the server.
                    Get<CheckBox>(form, "chkpostman").Checked = true;
                    Get<CheckBox>(form, "chknsefo").Checked = true;
                    Call(form, "StartNsefo");
                    Assert.False(Form1.nsefo.IsLogin);
                    Assert.Equal(0, api.TokenRequests);
                    form.Dispose();
                });
            // Today's log must hold the Basic Authorization value, base64 of "USER:PASS", and the
            // form fields one per line.
            string log = File.ReadAllText("Log_" + Today + ".log");
            Assert.Contains("Authorization   " + Convert.ToBase64String(Encoding.UTF8.GetBytes("USER:PASS")), log);
            Assert.Contains("grant_type client_credentials\r\nuserid USER\r\npass PASS", log);
        }

        [Fact]
        public void LimitBoxSavesTheNewInquiryFlag()
        {
            var flags = new List<string>();
            OnUi(() =>
            {
                var form = new Form1();
                var box = Get<CheckBox>(form, "checkBox1");
                // Toggles on, off, on and reads NEWINQUERY after each change, so setting
                // CheckState alone must save the flag.
                foreach (bool on in new[] { true, false, true })
                {
                    box.CheckState = on ? CheckState.Checked : CheckState.Unchecked;
                    flags.Add(Reg(Variables.baseRegistryKey + "\\NSEFO", "NEWINQUERY"));
                }
                form.Dispose();
            });
            Assert.Equal(new[] { "Y", "N", "Y" }, flags);
        }

        [Fact]
        public void StartResumesFromTodaysDump()
        {
            // Today's dump already holds rows 5 and 9, while the server serves 5, 9 and 12.
            File.WriteAllLines(Dump("NSEFO"), new[] { Row(5), Row(9) });
            using (var api = Api(out int port, "NSEFO|" + Row(5), "NSEFO|" + Row(9), "NSEFO|" + Row(12)))
                OnUi(() =>
                {
                    Variables.WriteFile = true;
                    var form = new Form1();
                    var handle = form.Handle;
                    Fill(form, "NSEFO", port);
                    Get<CheckBox>(form, "chknsefo").Checked = true;
                    Call(form, "StartNsefo");
                    // The start reads the dump and resumes after its last sequence number, 9, so
                    // only row 12 is appended, giving three lines and a count of "3".
                    Assert.Equal(9, Variables.noofrecs["NSEFO"].lastreq);
                    ObvolixApiReader.timereq = 15000;
                    Assert.True(Pump(() => Lines(Dump("NSEFO")).Length == 3));
                    Call(form, "timer1_Tick", form, EventArgs.Empty);
                    Assert.Equal("3", Get<Label>(form, "lblnsefo").Text);
                    form.Dispose();
                });
            Assert.Equal(Row(12), Lines(Dump("NSEFO"))[2]);
        }

        [Fact]
        public void ShowConvertsADumpFile()
        {
            // A CD dump with a fixed date in its name; the conversion writes a .txt beside it.
            string dump = Path.GetFullPath("TradeCD_01012024.dmp");
            File.WriteAllLines(dump, new[] { Row(1), Row(2, (15, "3")) });
            OnUi(() =>
            {
                var form = new Form1();
                // The button opens a file dialog; onForm finds its controls by name, types the
                // path and clicks open.
                Call(form, "button3_Click_1", form, EventArgs.Empty);
                form.Dispose();
            }, onForm: f =>
            {
                var dialog = Get<CommonDialog>(f, "owner");
                Get<ComboBox>(dialog, "fileNameComboBox").Text = dump;
                Get<Button>(dialog, "openSaveButton").PerformClick();
            });
            var text = File.ReadAllLines(dump.Replace(".dmp", ".txt"));
            // The plain row becomes a fixed-width record, while the row with field 15 set to "3"
            // becomes an empty line.
            Assert.Equal(2, text.Length);
            Assert.StartsWith("00000000000000123,11,OPTIDX,1.5E2     ,12MAY2024,        220,CE,", text[0]);
            Assert.Equal("", text[1]);
        }

        [Fact]
        public void CloseAsksAndClosesOnYes()
        {
            bool closed = false;
            OnUi(() =>
            {
                var form = new Form1();
                // Form1_Load is detached before Show so showing the form skips it; a delegate
                // built from the same target and method compares equal, so -= removes it.
                form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "Form1_Load");
                form.Show();
                Call(form, "button1_Click_1", form, EventArgs.Empty);
                closed = form.IsDisposed;
            }, "Yes");
            Assert.Equal("Are Sure Want To close Application", Messages.Single());
            Assert.True(closed);
        }
    }
}
