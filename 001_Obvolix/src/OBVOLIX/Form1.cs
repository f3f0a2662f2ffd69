/*
 * Lets the user run a single data-reader session for one of four segments (NSEFO, NSECM, NSECD,
 * NSECOM), and keeps each segment's credentials and settings in the registry. The constructor
 * loads the stored settings into the text boxes and writes them straight back. Form1_Load builds
 * the licence object, hides the rows of segments that are not licensed and fills in defaults.
 * Ticking a segment's box runs a licence check, then its start routine: this saves every setting,
 * resets the segment's record counter in the shared Variables.noofrecs, may seed that counter from
 * today's dump file, creates an ObvolixApiReader and logs in. GetEnabledanddisabled then locks the
 * other rows, and timer1 copies the counters into labels.
 */
using OBVOLIX.Obvolix;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Diagnostics;

namespace OBVOLIX
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Holds one reader per segment. These fields are static, so they are reached through the
        /// class and not through a form instance. Each start routine replaces its reader with a new
        /// one when the box is ticked, and unticking only clears IsLogin on the reader already
        /// there.
        /// </summary>
        public static ObvolixApiReader nsefo = null;
        public static ObvolixApiReader nsecm = null;
        public static ObvolixApiReader nsecd = null;
        public static ObvolixApiReader nsecom = null;
        /// <summary>
        /// Filled only when the "Update lic" button is clicked: it is read from the registry value
        /// LICNO and handed to frmUpdateLic.
        /// </summary>
        public string licno = null;
        /// <summary>
        /// Makes sure closeapplication starts at most one new copy of the executable during this
        /// process's lifetime.
        /// </summary>
        public static bool processStart = false;
        /// <summary>
        /// Created in Form1_Load. Each segment checkbox handler calls checkvalidity on it before
        /// starting or stopping a session. If the constructor throws, the exception is logged and
        /// the field keeps its previous value.
        /// </summary>
        lic lc;
        public Form1()
        {
            // Must run first, because the registry reads below write into text boxes that this
            // call creates.
            InitializeComponent();            
            // The base key is opened as writable. If it doesn't exist yet it is created, so that
            // the reads and writes below have a parent key.
            if (Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Variables.baseRegistryKey, true) == null)
            {
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Variables.baseRegistryKey);
            }
            // Forces NEWINQUERY to Y before it is read, so GetRegistrySetting always sets
            // Variables.newfoinquiry to "Y" at startup. SetRegistrySetting then stores N, because
            // checkBox1 is still unticked at that point. Form1_Load later ticks checkBox1, which
            // stores Y again.
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "NEWINQUERY", "Y");
            // Loading and then saving again at once makes each password pass through
            // UnprotectValue and ProtectValue. It also writes FILE=Y and DUMP=Y for the next
            // launch. On a first run both values are read before they exist, so WriteFile and
            // Writedump are not switched on by this session's read.
            GetRegistrySetting();
            SetRegistrySetting();
           // The embedded CR/LF splits the header over two lines above the interval column.
           label6.Text = "Time Interval\r\n in Sec";
        }
        /// <summary>
        /// Checks the fields in a fixed order: member id, user id, password, base address. It shows
        /// a message for the first empty one only and returns false. Only the exact empty string
        /// fails, so a value of spaces passes. It returns true when all four are non-empty.
        /// </summary>
        private bool ValidateData(string memid, string userid, string password, string  baseadd)
        {
            if (memid == string.Empty)
            {
                MessageBox.Show("Member id is Mandatory");
                return false;
            }
            if (userid == string.Empty)
            {
                MessageBox.Show("Userid is Mandatory");
                return false;
            }
            if (password == string.Empty)
            {
                MessageBox.Show("Password is Mandatory");
                return false;
            }
            if (baseadd == string.Empty)
            {
                MessageBox.Show("Base address is Mandatory");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each segment has its own subkey under Variables.baseRegistryKey, holding MEMID, USERID,
        /// PASSWORD, BASEADD and INTERVAL. The password is stored in protected form and goes
        /// through UnprotectValue before it is shown. "MEMID".ToUpper() is just "MEMID", so all
        /// four segments use the same value names.
        /// </summary>
        private void GetRegistrySetting()
        {           
            txtMemberIdNsefo.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSEFO", "MEMID".ToUpper());
            txtUserIdNsefo.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSEFO", "USERID");
            txtPasswordNsefo.Text = Variables.UnprotectValue((string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSEFO", "PASSWORD"));
            txtBaseAddressNsefo.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSEFO", "BASEADD");
            txtTimeIntervalNsefo.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSEFO", "INTERVAL");
            Variables.newfoinquiry= (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSEFO", "NEWINQUERY");

            txtMemberIdNsecm.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECM", "MEMID".ToUpper());
            txtUserIdNsecm.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECM", "USERID");
            txtPasswordNsecm.Text = Variables.UnprotectValue((string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECM", "PASSWORD"));
            txtBaseAddressNsecm.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECM", "BASEADD");
            txtTimeIntervalNsecm.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECM", "INTERVAL"); 
           
            txtMemberIdNsecd.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECD", "MEMID".ToUpper());
            txtUserIdNsecd.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECD", "USERID");
            txtPasswordNsecd.Text = Variables.UnprotectValue((string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECD", "PASSWORD"));
            txtBaseAddressNsecd.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECD", "BASEADD");
            txtTimeIntervalNsecd.Text= (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECD", "INTERVAL");

            txtMemberIdNsecom.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECOM", "MEMID".ToUpper());
            txtUserIdNsecom.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECOM", "USERID");
            txtPasswordNsecom.Text = Variables.UnprotectValue((string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECOM", "PASSWORD"));
            txtBaseAddressNsecom.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECOM", "BASEADD");
            txtTimeIntervalNsecom.Text = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSECOM", "INTERVAL");
            // FILE and DUMP sit on the base key itself. A value of "Y" only ever turns the static
            // flags on: any other value leaves WriteFile and Writedump as they were, and nothing
            // here sets them back to false.
            if ((string)Variables.GetRegistryValue(Variables.baseRegistryKey, "FILE") == "Y")
            {
                Variables.WriteFile = true;
            }
            if ((string)Variables.GetRegistryValue(Variables.baseRegistryKey, "DUMP") == "Y")
            {
                Variables.Writedump = true;
            }
            Variables.newfoinquiry = (string)Variables.GetRegistryValue(Variables.baseRegistryKey + "\\NSEFO", "NEWINQUERY");
        }
        /// <summary>
        /// Writes the fields of all four segments, not just the one being started, so any row the
        /// user edited is saved whenever any segment is started. Passwords go through ProtectValue
        /// before they are stored. FILE and DUMP are always written as Y, so GetRegistrySetting
        /// turns on file and dump writing at the next launch.
        /// </summary>
        private void SetRegistrySetting()
        {
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "MEMID".ToUpper(), txtMemberIdNsefo.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "USERID", txtUserIdNsefo.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "PASSWORD", Variables.ProtectValue(txtPasswordNsefo.Text));
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "BASEADD", txtBaseAddressNsefo.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "INTERVAL", txtTimeIntervalNsefo.Text);
            // Mirrors checkBox1_CheckStateChanged, so a start also records the current state of
            // the checkbox.
            if(this.checkBox1.Checked)
            {
                Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "NEWINQUERY", "Y");
            }
            else
            {
                Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "NEWINQUERY", "N");
            }

            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECM", "MEMID".ToUpper(), txtMemberIdNsecm.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECM", "USERID", txtUserIdNsecm.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECM", "PASSWORD", Variables.ProtectValue(txtPasswordNsecm.Text));
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECM", "BASEADD", txtBaseAddressNsecm.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECM", "INTERVAL", txtTimeIntervalNsecm.Text);

            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECD", "MEMID".ToUpper(), txtMemberIdNsecd.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECD", "USERID", txtUserIdNsecd.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECD", "PASSWORD", Variables.ProtectValue(txtPasswordNsecd.Text));
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECD", "BASEADD", txtBaseAddressNsecd.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECD", "INTERVAL", txtTimeIntervalNsecd.Text);

            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECOM", "MEMID".ToUpper(), txtMemberIdNsecom.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECOM", "USERID", txtUserIdNsecom.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECOM", "PASSWORD", Variables.ProtectValue(txtPasswordNsecom.Text));
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECOM", "BASEADD", txtBaseAddressNsecom.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSECOM", "INTERVAL", txtTimeIntervalNsecom.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey, "FILE", "Y");
            Variables.UpdateRegistry(Variables.baseRegistryKey, "DUMP", "Y");
        }

        /// <summary>
        /// A CheckBox changes Checked before it raises Click, so StartNsefo sees the new state:
        /// ticked starts the session, unticked stops it. GetEnabledanddisabled runs last so its
        /// locking rules override the field states that the start routine set.
        /// </summary>
        private void chknsefo_Click(object sender, EventArgs e)
        {
            lc.checkvalidity();
            StartNsefo();
            GetEnabledanddisabled();

        }

        /// <summary>
        /// A single handler is shared by all four readers, so messages from every segment go to one
        /// list box. Invoke moves the Add onto the UI thread and blocks the caller until it is
        /// done. If Invoke throws, for example because the form's handle is gone, the error is
        /// logged and not rethrown to the reader.
        /// </summary>
        private void Nsefo_clMessage(string message)
        {
            try
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate {
                    listBox1.Items.Add(message);
                }));
            }
            catch(Exception err)
            {
                LogWriter.WriteLog(err);

            }            
        }

        /// <summary>
        /// Same sequence as chknsefo_Click: licence check, then start or stop, then re-lock the
        /// rows.
        /// </summary>
        private void chknsecm_Click(object sender, EventArgs e)
        {
            lc.checkvalidity();
            startnsecm();
            GetEnabledanddisabled();

        }

        /// <summary>
        /// Same sequence for the NSECD row.
        /// </summary>
        private void chknsecd_Click(object sender, EventArgs e)
        {
            lc.checkvalidity();
            Startnsecd();
            GetEnabledanddisabled();
        }

        /// <summary>
        /// Same sequence for the NSECOM row.
        /// </summary>
        private void chknsecom_Click(object sender, EventArgs e)
        {
            lc.checkvalidity();
            Startnsecom();
            GetEnabledanddisabled();
        }

        /// <summary>
        /// Only a Yes answer closes the form. Any other answer leaves the running sessions
        /// untouched.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            if(MessageBox.Show("Are Sure Want To close Application", "Warning", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                this.Close();
            }
        }

        /// <summary>
        /// timer1 is enabled in the designer with no Interval set, so it fires at the WinForms
        /// default of 100 ms on the UI thread. It creates the dictionary if it is missing, so the
        /// ContainsKey checks are always safe, and it copies each present segment's nofrecs into
        /// that segment's label. Segments that were never started keep an empty label.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (Variables.noofrecs == null)
            {
                Variables.noofrecs = new Dictionary<string, segmentrecs>();
            }
            if (Variables.noofrecs.ContainsKey("NSEFO"))
            {
                 lblnsefo.Text=Variables.noofrecs["NSEFO"].nofrecs.ToString();
            }
            if (Variables.noofrecs.ContainsKey("NSECM"))
            {
                lblnsecm.Text = Variables.noofrecs["NSECM"].nofrecs.ToString();
            }
            if (Variables.noofrecs.ContainsKey("NSECD"))
            {
                lblnsecd.Text = Variables.noofrecs["NSECD"].nofrecs.ToString();
            }
            if (Variables.noofrecs.ContainsKey("NSECOM"))
            {
                lblnsecom.Text = Variables.noofrecs["NSECOM"].nofrecs.ToString();
            }
        }

        /// <summary>
        /// Ticked: saves all settings, validates the row, gives NSEFO a fresh counter of zero, and
        /// creates a reader from the row's fields, with the interval text passed as a string. It
        /// then seeds the counter from today's dump file, subscribes to messages, and logs in or
        /// reads postman text. Unticked: sets IsLogin to false on the existing reader and
        /// re-enables the four credential fields.
        /// </summary>
        private void StartNsefo()
        {
            if (chknsefo.Checked)
            {
                SetRegistrySetting();
                ValidateData(txtMemberIdNsefo.Text, txtUserIdNsefo.Text, txtPasswordNsefo.Text, txtBaseAddressNsefo.Text); //start fo session
                if (Variables.noofrecs == null)
                {
                    Variables.noofrecs = new Dictionary<string, segmentrecs>();
                }
                // Removing and then adding is the same as replacing the entry: whatever count was
                // kept earlier is dropped and the counter restarts from segmentrecs(0).
                if (Variables.noofrecs.ContainsKey("NSEFO"))
                {
                    Variables.noofrecs.Remove("NSEFO");
                    Variables.noofrecs.Add("NSEFO", new segmentrecs(0));
                }
                else
                {
                    Variables.noofrecs.Add("NSEFO", new segmentrecs(0));
                }
                nsefo = null;
                nsefo = new ObvolixApiReader(txtMemberIdNsefo.Text, txtUserIdNsefo.Text, txtPasswordNsefo.Text,txtBaseAddressNsefo.Text,"NSEFO",txtTimeIntervalNsefo.Text); // time interval
                // The dump file name is "TradeFO_" plus today's date in ddMMyyyy form, resolved
                // against the current directory. The counter is seeded only when that file exists
                // and FILE=Y turned WriteFile on.
                if (File.Exists("TradeFO_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp") && Variables.WriteFile)
                {
                    if (!File.Exists("TradeFO_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp"))
                    {
                        File.Delete("TradeFO_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
                        if (ConfigurationManager.AppSettings["TRADE"] == "Y")
                        {
                            File.Delete(Directory.GetCurrentDirectory() + "\\trade\\" + "TradeFO_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
                        }
                    }
                    else
                    {
                        // CountrecordInFile returns two numbers joined by '~'. For example
                        // "120~4580" gives nofrecs 120 and lastreq 4580. A string without a '~'
                        // makes index [1] throw, and a part that isn't numeric makes
                        // Convert.ToInt64 throw.
                        string rec = Variables.CountrecordInFile("TradeFO_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp");
                        Variables.noofrecs["NSEFO"].nofrecs = Convert.ToInt64(rec.Split('~')[0]);
                        Variables.noofrecs["NSEFO"].lastreq = Convert.ToInt64(rec.Split('~')[1]);
                        // read file and count into record

                    }
                }
                // The handler is attached before the login call, so any message raised during
                // PostmanText or GetLogin already reaches the list box.
                nsefo.clMessage += new ObvolixApiReader.ClassMessage(Nsefo_clMessage);
                // The Postman checkbox chooses PostmanText instead of GetLogin for the first call.
                // The fields are locked below only if IsLogin is true afterwards.
                if(chkpostman.Checked)
                {
                    nsefo.PostmanText(); //first time read postman text when start application
                }
                else
                {
                    nsefo.GetLogin();// first time login when start application
                }
                if (nsefo.IsLogin)
                {
                   

                    txtMemberIdNsefo.Enabled = false;
                    txtUserIdNsefo.Enabled = false;
                    txtPasswordNsefo.Enabled = false;
                    txtBaseAddressNsefo.Enabled = false;
                }
            }
            else
            {
                // Stopping only clears IsLogin. The reader object stays in nsefo and stays
                // subscribed to Nsefo_clMessage until the next start replaces it.
                nsefo.IsLogin = false;
                txtMemberIdNsefo.Enabled = true;
                txtUserIdNsefo.Enabled = true;
                txtPasswordNsefo.Enabled = true;
                txtBaseAddressNsefo.Enabled = true;
            }
        }

        /// <summary>
        /// Unlike the other three start routines, this one saves the registry settings on both tick
        /// and untick. The dump-file seeding also happens here before the reader is created, not
        /// after.
        /// </summary>
        private void startnsecm()
        {
            SetRegistrySetting();
            if (chknsecm.Checked)
            {
                ValidateData(txtMemberIdNsecm.Text, txtUserIdNsecm.Text, txtPasswordNsecm.Text, txtBaseAddressNsecm.Text); //start cm session
                if (Variables.noofrecs == null)
                {
                    Variables.noofrecs = new Dictionary<string, segmentrecs>();
                }
                if (Variables.noofrecs.ContainsKey("NSECM"))
                {
                    Variables.noofrecs.Remove("NSECM");
                    Variables.noofrecs.Add("NSECM", new segmentrecs(0));
                }
                else
                {
                    Variables.noofrecs.Add("NSECM", new segmentrecs(0));
                }
                if (File.Exists("TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp") && Variables.WriteFile)
                {
                    if (!File.Exists("TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp"))
                    {
                        File.Delete("TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
                        if (ConfigurationManager.AppSettings["TRADE"] == "Y")
                        {
                            File.Delete(Directory.GetCurrentDirectory() + "\\trade\\" + "TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
                        }
                    }
                    else
                    {
                        // Same "count~lastreq" format as for NSEFO, read from today's TradeCM dump
                        // file.
                        string rec = Variables.CountrecordInFile("TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp");
                        Variables.noofrecs["NSECM"].nofrecs = Convert.ToInt64(rec.Split('~')[0]);
                        Variables.noofrecs["NSECM"].lastreq = Convert.ToInt64(rec.Split('~')[1]);
                        // read file and count into record
                    }
                }
                nsecm = null;
                // The reader is created only after the counter has been seeded, so it is built
                // when noofrecs["NSECM"] already holds its starting values.
                nsecm = new ObvolixApiReader(txtMemberIdNsecm.Text, txtUserIdNsecm.Text, txtPasswordNsecm.Text, txtBaseAddressNsecm.Text, "NSECM", txtTimeIntervalNsecm.Text);
                nsecm.clMessage += new ObvolixApiReader.ClassMessage(Nsefo_clMessage);
                if (chkpostman.Checked)
                {
                    nsecm.PostmanText(); //first time read postman text when start application
                }
                else
                {
                    nsecm.GetLogin();// first time login when start application
                }
                if (nsecm.IsLogin)
                {
                    

                    txtMemberIdNsecm.Enabled = false;
                    txtUserIdNsecm.Enabled = false;
                    txtPasswordNsecm.Enabled = false;
                    txtBaseAddressNsecm.Enabled = false;
                }
            }
            else
            {
                nsecm.IsLogin = false;
                txtMemberIdNsecm.Enabled = true;
                txtUserIdNsecm.Enabled = true;
                txtPasswordNsecm.Enabled = true;
                txtBaseAddressNsecm.Enabled = true;
            }
        }
        /// <summary>
        /// Follows StartNsefo step by step for the NSECD row and the "TradeCD_" files. The previous
        /// reader is simply overwritten when a new one is assigned.
        /// </summary>
        private void Startnsecd()
        {
            if (chknsecd.Checked)
            {
                SetRegistrySetting();
                ValidateData(txtMemberIdNsecd.Text, txtUserIdNsecd.Text, txtPasswordNsecd.Text, txtBaseAddressNsecd.Text); //start cd session
                if (Variables.noofrecs == null)
                {
                    Variables.noofrecs = new Dictionary<string, segmentrecs>();
                }
                if (Variables.noofrecs.ContainsKey("NSECD"))
                {
                    Variables.noofrecs.Remove("NSECD");
                    Variables.noofrecs.Add("NSECD", new segmentrecs(0));
                }
                else
                {
                    Variables.noofrecs.Add("NSECD", new segmentrecs(0));
                }
                if (File.Exists("TradeCD_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp") && Variables.WriteFile)
                {
                    if (!File.Exists("TradeCD_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp"))
                    {
                        File.Delete("TradeCD_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
                        if (ConfigurationManager.AppSettings["TRADE"] == "Y")
                        {
                            File.Delete(Directory.GetCurrentDirectory() + "\\trade\\" + "TradeCD_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
                        }
                    }
                    else
                    {
                        // Same "count~lastreq" split as the other segments, applied to today's
                        // TradeCD dump file.
                        string rec = Variables.CountrecordInFile("TradeCD_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp");
                        Variables.noofrecs["NSECD"].nofrecs = Convert.ToInt64(rec.Split('~')[0]);
                        Variables.noofrecs["NSECD"].lastreq = Convert.ToInt64(rec.Split('~')[1]);
                        // read file and count into record
                    }
                }
                nsecd = new ObvolixApiReader(txtMemberIdNsecd.Text, txtUserIdNsecd.Text, txtPasswordNsecd.Text, txtBaseAddressNsecd.Text, "NSECD", txtTimeIntervalNsecd.Text);
                nsecd.clMessage += new ObvolixApiReader.ClassMessage(Nsefo_clMessage);
                if (chkpostman.Checked)
                {
                    nsecd.PostmanText(); //first time read postman text when start application
                }
                else
                {
                    nsecd.GetLogin();// first time login when start application
                }
                if (nsecd.IsLogin)
                {
                    
                    txtMemberIdNsecd.Enabled = false;
                    txtUserIdNsecd.Enabled = false;
                    txtPasswordNsecd.Enabled = false;
                    txtBaseAddressNsecd.Enabled = false;
                }
            }
            else
            {
                // Stopping clears IsLogin on the current NSECD reader and re-enables the row's
                // four credential fields. The interval box is left to GetEnabledanddisabled.
                nsecd.IsLogin = false;
                txtMemberIdNsecd.Enabled = true;
                txtUserIdNsecd.Enabled = true;
                txtPasswordNsecd.Enabled = true;
                txtBaseAddressNsecd.Enabled = true;
            }
        }

        /// <summary>
        /// Follows StartNsefo for the NSECOM row. The file prefix is "TradeCOM_" and the counter
        /// key is "NSECOM", which timer1_Tick reads to fill lblnsecom.
        /// </summary>
        private void Startnsecom()
        {
            if (chknsecom.Checked)
            {
                SetRegistrySetting();
                ValidateData(txtMemberIdNsecom.Text, txtUserIdNsecom.Text, txtPasswordNsecom.Text, txtBaseAddressNsecom.Text); //start com session
                if (Variables.noofrecs == null)
                {
                    Variables.noofrecs = new Dictionary<string, segmentrecs>();
                }
                if (Variables.noofrecs.ContainsKey("NSECOM"))
                {
                    Variables.noofrecs.Remove("NSECOM");
                    Variables.noofrecs.Add("NSECOM", new segmentrecs(0));
                }
                else
                {
                    Variables.noofrecs.Add("NSECOM", new segmentrecs(0));
                }
                if (File.Exists("TradeCOM_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp") && Variables.WriteFile)
                {
                    if (!File.Exists("TradeCOM_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp"))
                    {
                        File.Delete("TradeCOM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
                        if (ConfigurationManager.AppSettings["TRADE"] == "Y")
                        {
                            File.Delete(Directory.GetCurrentDirectory() + "\\trade\\"+"TradeCOM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
                        }
                    }
                    else
                    {
                        // Same "count~lastreq" split, applied to today's TradeCOM dump file.
                        string rec = Variables.CountrecordInFile("TradeCOM_" + DateTime.Now.ToString("ddMMyyyy") + ".dmp");
                        Variables.noofrecs["NSECOM"].nofrecs = Convert.ToInt64(rec.Split('~')[0]);
                        Variables.noofrecs["NSECOM"].lastreq = Convert.ToInt64(rec.Split('~')[1]);
                        // read file and count into record
                    }
                }
                nsecom = new ObvolixApiReader(txtMemberIdNsecom.Text, txtUserIdNsecom.Text, txtPasswordNsecom.Text, txtBaseAddressNsecom.Text, "NSECOM", txtTimeIntervalNsecom.Text);
                nsecom.clMessage += new ObvolixApiReader.ClassMessage(Nsefo_clMessage);
                if (chkpostman.Checked)
                {
                    nsecom.PostmanText(); //first time read postman text when start application
                }
                else
                {
                    nsecom.GetLogin();// first time login when start application
                }
                if (nsecom.IsLogin)
                {


                    txtMemberIdNsecom.Enabled = false;
                    txtUserIdNsecom.Enabled = false;
                    txtPasswordNsecom.Enabled = false;
                    txtBaseAddressNsecom.Enabled = false;
                }
            }
            else
            {
               
                // Stopping clears IsLogin on the current NSECOM reader and re-enables its
                // credential fields.
                nsecom.IsLogin = false;
                txtMemberIdNsecom.Enabled = true;
                txtUserIdNsecom.Enabled = true;
                txtPasswordNsecom.Enabled = true;
                txtBaseAddressNsecom.Enabled = true;
            }
        }

        /// <summary>
        /// Starts a new copy of this executable from the application base directory. The current
        /// process id is passed as its only command-line argument. This method does not close the
        /// current process. processStart stays true afterwards, so later calls do nothing.
        /// </summary>
        public static void closeapplication()
        {
            if (!processStart)
            {
                processStart = true;
                Process proc = Process.GetCurrentProcess();
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName, proc.Id.ToString());

            }
        }


        /// <summary>
        /// The "trade" folder is created under the current directory only when the TRADE app
        /// setting is "Y". Form1_Load calls this after AddUpdateAppSetting, which adds TRADE as "N"
        /// only when the key is missing, so a stored "Y" is kept.
        /// </summary>
        private void getTradefile()
        {
            if (ConfigurationManager.AppSettings["TRADE"] == "Y")
            {
                string root = Directory.GetCurrentDirectory();
                if (!(Directory.Exists(root+"\\trade")))
                {
                    Directory.CreateDirectory(root+"\\trade");
                }
            }
        }
        /// <summary>
        /// The licence object decides which segment rows can be used. Each licensed row gets
        /// Variables.MemberId as a read-only member id, plus defaults for a blank base address and
        /// interval. Each unlicensed row is hidden, and its label says "NOT ACTIVATED". An invalid
        /// licence shows a message, calls getlic, and closes the form.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            
            try
            {
                lc = new lic();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(ex);

            }
            if (lc.IsValid)
            {
                // The defaults fill only blank boxes, so values loaded from the registry in the
                // constructor take priority. For example, a stored INTERVAL of "60" stays, and a
                // missing one becomes "35" seconds.
                if (lc.CM)
                {
                    txtMemberIdNsecm.Text = Variables.MemberId;
                    txtMemberIdNsecm.ReadOnly = true;
                    if (txtBaseAddressNsecm.Text == null || txtBaseAddressNsecm.Text == string.Empty)
                    {
                        txtBaseAddressNsecm.Text = "https://www.connect2nse.com";

                    }
                    if (txtTimeIntervalNsecm.Text == null || txtTimeIntervalNsecm.Text == string.Empty)
                    {
                        txtTimeIntervalNsecm.Text = "35";

                    }
                }
                else
                {
                    // Hiding the checkbox means the row can't be started. The row's label itself
                    // stays visible and shows why.
                    txtMemberIdNsecm.Visible = false;
                    label7.Text = "NSE CM  NOT ACTIVATED";
                    txtBaseAddressNsecm.Visible = false;
                     txtUserIdNsecm.Visible = false;
                    txtPasswordNsecm.Visible = false;
                    txtTimeIntervalNsecm.Visible = false;
                    chknsecm.Visible = false;
                }


                if (lc.FO)
                {
                    txtMemberIdNsefo.Text = Variables.MemberId;
                    txtMemberIdNsefo.ReadOnly = true;
                    if (txtBaseAddressNsefo.Text == null || txtBaseAddressNsefo.Text == string.Empty)
                    {
                        txtBaseAddressNsefo.Text = "https://www.connect2nse.com";

                    }
                    if (txtTimeIntervalNsefo.Text == null || txtTimeIntervalNsefo.Text == string.Empty)
                    {
                        txtTimeIntervalNsefo.Text = "35";

                    }
                }
                else
                {
                    txtMemberIdNsefo.Visible = false;
                    label5.Text = "NSE FO  NOT ACTIVATED";
                    txtBaseAddressNsefo.Visible = false;
                    txtUserIdNsefo.Visible = false;
                    txtPasswordNsefo.Visible = false;
                    txtTimeIntervalNsefo.Visible = false;
                    chknsefo.Visible = false;
                }
                if (lc.CD)
                {
                    txtMemberIdNsecd.Text = Variables.MemberId;
                    txtMemberIdNsecd.ReadOnly = true;
                    if (txtBaseAddressNsecd.Text == null || txtBaseAddressNsecd.Text == string.Empty)
                    {
                        txtBaseAddressNsecd.Text = "https://www.connect2nse.com";

                    }
                    if (txtTimeIntervalNsecd.Text == null || txtTimeIntervalNsecd.Text == string.Empty)
                    {
                        txtTimeIntervalNsecd.Text = "35";

                    }

                }
                else
                {
                    txtMemberIdNsecd.Visible = false;
                    label8.Text = "NSE CD  NOT ACTIVATED";
                    txtBaseAddressNsecd.Visible = false;
                    txtUserIdNsecd.Visible = false;
                    txtPasswordNsecd.Visible = false;
                    txtTimeIntervalNsecd.Visible = false;
                    chknsecd.Visible = false;
                }

                if (lc.COM)
                {
                    txtMemberIdNsecom.Text = Variables.MemberId;
                    txtMemberIdNsecom.ReadOnly = true;
                    if (txtBaseAddressNsecom.Text == null || txtBaseAddressNsecom.Text == string.Empty)
                    {
                        txtBaseAddressNsecom.Text = "https://www.connect2nse.com";

                    }
                    if (txtTimeIntervalNsecom.Text == null || txtTimeIntervalNsecom.Text == string.Empty)
                    {
                        txtTimeIntervalNsecom.Text = "35";

                    }
                }
                else
                {
                    txtMemberIdNsecom.Visible = false;
                    label9.Text = "NSE COM  NOT ACTIVATED";
                    txtBaseAddressNsecom.Visible = false;
                    txtUserIdNsecom.Visible = false;
                    txtPasswordNsecom.Visible = false;
                    txtTimeIntervalNsecom.Visible = false;
                    chknsecom.Visible = false;
                }


            }
            else
            {
                // Close and Application.Exit do not return from this method. The statements after
                // the if/else still run, and they update the title and app settings.
                MessageBox.Show("Unauthorised Access of services");
                lc.getlic();
                this.Close();
                Application.Exit();
            }
            // Validity is shown as day-month-year with dashes after the member id, so the window
            // title shows both values the licence supplied.
            this.Text = this.Text + " Member Id : " + Variables.MemberId + " Valid Up to " + Variables.Validity.ToString("dd-MM-yyyy");

            // Each of these keys is added only when it is missing, so existing values in the exe
            // config file are never overwritten here.
            AddUpdateAppSetting("TRADE", "N");
            AddUpdateAppSetting("VERSION", "1.0");
            getTradefile();
            // Setting Checked raises CheckStateChanged when the state changes, and that handler
            // writes NEWINQUERY back. Because the constructor forced "Y", this normally ticks the
            // box and stores Y over the N that SetRegistrySetting wrote.
            if (Variables.newfoinquiry == "Y")
            {
                checkBox1.Checked = true;
            }
            else
            {
                checkBox1.Checked = false;
            }
        }

        /// <summary>
        /// Only one segment may run at a time. If several are checked, the first in the order FO,
        /// CM, CD, COM keeps its box enabled and the others are disabled. Every segment's text
        /// fields, intervals included, are disabled while any box is checked. With none checked,
        /// every box and field is enabled again.
        /// </summary>
        private void GetEnabledanddisabled()
        {
            if (chknsefo.Checked || chknsecm.Checked || chknsecd.Checked||chknsecom.Checked)
            {
                if(chknsefo.Checked)
                {
                    chknsecm.Enabled = false;
                    chknsecd.Enabled = false;
                    chknsefo.Enabled = true;
                    chknsecom.Enabled = false;
                }
                else if (chknsecm.Checked)
                {
                    chknsecm.Enabled = true;
                    chknsecd.Enabled = false;
                    chknsefo.Enabled = false;
                    chknsecom.Enabled = false;

                }
                else if (chknsecd.Checked)
                {
                    chknsecm.Enabled = false;
                    chknsecd.Enabled = true;
                    chknsefo.Enabled = false;
                    chknsecom.Enabled = false;

                }
                else if(chknsecom.Checked)
                {
                    chknsecm.Enabled = false;
                    chknsecd.Enabled = false;
                    chknsefo.Enabled = false;
                    chknsecom.Enabled = true;
                }
                // The interval boxes are locked as well, and the start routines never re-enable
                // them. So while a session runs, its polling interval can't be edited.
                txtMemberIdNsefo.Enabled = false;
                txtUserIdNsefo.Enabled = false;
                txtPasswordNsefo.Enabled = false;
                txtBaseAddressNsefo.Enabled = false;
                txtTimeIntervalNsefo.Enabled = false;

                txtMemberIdNsecm.Enabled = false;
                txtUserIdNsecm.Enabled = false;
                txtPasswordNsecm.Enabled = false;
                txtBaseAddressNsecm.Enabled = false;
                txtTimeIntervalNsecm.Enabled = false;

                txtMemberIdNsecd.Enabled = false;
                txtUserIdNsecd.Enabled = false;
                txtPasswordNsecd.Enabled = false;
                txtBaseAddressNsecd.Enabled = false;
                txtTimeIntervalNsecd.Enabled = false;

                txtMemberIdNsecom.Enabled = false;
                txtUserIdNsecom.Enabled = false;
                txtPasswordNsecom.Enabled = false;
                txtBaseAddressNsecom.Enabled = false;
                txtTimeIntervalNsecom.Enabled = false;
            }
            else
            {
                // Unticking the running segment reaches this branch. It re-enables every box and
                // field, interval boxes included, which goes further than the start routine's own
                // re-enabling of four credential fields.
                chknsefo.Enabled = true;
                chknsecm.Enabled = true;
                chknsecd.Enabled = true;
                chknsecom.Enabled = true;

                txtMemberIdNsefo.Enabled = true;
                txtUserIdNsefo.Enabled = true;
                txtPasswordNsefo.Enabled = true;
                txtBaseAddressNsefo.Enabled = true;
                txtTimeIntervalNsefo.Enabled = true;

                txtMemberIdNsecm.Enabled = true;
                txtUserIdNsecm.Enabled = true;
                txtPasswordNsecm.Enabled = true;
                txtBaseAddressNsecm.Enabled = true;
                txtTimeIntervalNsecm.Enabled = true;

                txtMemberIdNsecd.Enabled = true;
                txtUserIdNsecd.Enabled = true;
                txtPasswordNsecd.Enabled = true;
                txtBaseAddressNsecd.Enabled = true;
                txtTimeIntervalNsecd.Enabled = true;

                txtMemberIdNsecom.Enabled = true;
                txtUserIdNsecom.Enabled = true;
                txtPasswordNsecom.Enabled = true;
                txtBaseAddressNsecom.Enabled = true;
                txtTimeIntervalNsecom.Enabled = true;
            }
        }

        /// <summary>
        /// LICNO is read from the base registry key and uppercased before frmUpdateLic is shown
        /// modally. This handler waits until that dialog is closed.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            licno =Variables.GetRegistryValue(Variables.baseRegistryKey,"LICNO").ToString().ToUpper() ;

            frmUpdateLic f = new frmUpdateLic(licno);
            f.ShowDialog();
        }

        private void button3_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Adds the key if it is missing and otherwise overwrites its value in the exe's config
        /// file. RefreshSection makes later ConfigurationManager.AppSettings reads see the new
        /// value without a restart. Configuration errors are only written to the console.
        /// </summary>
        public static void AddUpdateAppSettingss(string key, string value)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                configFile.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
            }
        }

        /// <summary>
        /// Differs from AddUpdateAppSettingss only in that an existing key is never overwritten.
        /// The file is saved and the section refreshed even when nothing was added.
        /// </summary>
        public static void AddUpdateAppSetting(string key, string value)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
               
                configFile.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
            }
        }

        /// <summary>
        /// Converts a chosen dump file line by line into readable trade text. Each line is appended
        /// to the file with the same name, with ".dmp" replaced by ".txt". Running it twice on the
        /// same file therefore writes every trade twice. If the dialog is cancelled, FileName is
        /// empty and nothing happens.
        /// </summary>
        private void button3_Click_1(object sender, EventArgs e)
        {
            // A fallback member id is set only when the id is empty, so Variables.MemberId has a
            // value while the trade records are built.
            if (Variables.MemberId == string.Empty)
            {
                Variables.MemberId = "6001";
            }
            OpenFileDialog f = new OpenFileDialog();
            f.ShowDialog();
            if (f.FileName != string.Empty)
            {
                string fname = Path.GetFileName(f.FileName);
                // The seven-character prefix decides the parser. For "TradeCOM_x.dmp" the first
                // seven characters give "TRADECO", which matches none of the first three branches,
                // so control reaches the eight-character TRADECOM test.
                if (fname.Substring(0, 7).ToUpper() == "TRADEFO")
                {
                    foreach(string rec in File.ReadAllLines(f.FileName))
                    {
                        Trades obj = new Trades(rec);
                        File.AppendAllText(f.FileName.Replace(".dmp", ".txt"), obj.Trade + "\r\n");


                    }
                }else if (fname.Substring(0, 7).ToUpper() == "TRADECD")
                {
                    foreach (string rec in File.ReadAllLines(f.FileName))
                    {
                        Tradescd obj = new Tradescd(rec);
                        File.AppendAllText(f.FileName.Replace(".dmp", ".txt"), obj.Trade + "\r\n");


                    }
                }
                else if (fname.Substring(0, 7).ToUpper() == "TRADECM")
                {
                    foreach (string rec in File.ReadAllLines(f.FileName))
                    {
                        Tradescm obj = new Tradescm(rec);
                        File.AppendAllText(f.FileName.Replace(".dmp", ".txt"), obj.Trade + "\r\n");


                    }
                }
                else if (fname.Length >= 8 && fname.Substring(0, 8).ToUpper() == "TRADECOM")
                {
                    foreach (string rec in File.ReadAllLines(f.FileName))
                    {
                        Tradescom obj = new Tradescom(rec);
                        File.AppendAllText(f.FileName.Replace(".dmp", ".txt"), obj.Trade + "\r\n");


                    }

                }
                
               


            }
            
        }

        /// <summary>
        /// Writes NEWINQUERY to the NSEFO subkey on every state change, including the change made
        /// from Form1_Load. This handler does not update Variables.newfoinquiry in memory.
        /// </summary>
        private void checkBox1_CheckStateChanged(object sender, EventArgs e)
        {
            if (this.checkBox1.Checked)
            {
                Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "NEWINQUERY", "Y");
            }
            else
            {
                Variables.UpdateRegistry(Variables.baseRegistryKey + "\\NSEFO", "NEWINQUERY", "N");
            }
        }

        /// <summary>
        /// Wired to button4, which the designer hides. It converts one fixed NSECM dump file with
        /// Tradescm and appends the output to today's TradeCM .txt file in the current directory.
        /// The member id is set first, and a message box is shown when the conversion is done.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            Variables.MemberId = "01234";
            foreach(string rec in File.ReadAllLines(@"C:\Data\TradeCM_28032024.dmp"))
            {
                Tradescm obj = new Tradescm(rec);
                File.AppendAllText("TradeCM_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", obj.Trade + "\r\n");
            }
            MessageBox.Show("finis");
        }
    }
}
