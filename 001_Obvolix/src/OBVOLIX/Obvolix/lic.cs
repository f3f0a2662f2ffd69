/*
 * Reads a licence number and an encrypted licence string from the registry, decrypts the string
 * and splits it on commas. The number of fields decides which of IsValid, the CM/FO/CD/COM flags
 * and the globals in Variables (MemberId, Db, passwd, User, DATABASE) get set. The expiry check in
 * checkvalidity goes through ValidateDate, which also stores the parsed date in Variables.Validity
 * and shows message boxes. A missing or unparseable licence, an exception, fewer than two days
 * left, or a two-field licence opens frmUpdateLic. The constructor then calls getlic, which
 * repeats the parse but does not call itself again after its own dialog.
 */
using System;
using System.Net.Mail;
using System.Windows.Forms;
using System.Globalization;

namespace OBVOLIX.Obvolix
{
    public class lic
    {
        /// <summary>
        /// Defaults to false, and stays false on every path that ends in an exception.
        /// </summary>
        private bool _IsValid;
        private string Validity;
        private string licno;
        private string licence;
        private string[] TokniseString;
        private string UncruptedString;
        /// <summary>
        /// The segment flags start false and are only switched on by a valid licence, so any flag a
        /// format does not mention stays false.
        /// </summary>
        private bool _CM;
        private bool _FO;
        private bool _CD;
        private bool _COM;
        /// <summary>
        /// ParseExact uses this culture, so month abbreviations are matched against
        /// invariant-culture names rather than the machine's language.
        /// </summary>
        CultureInfo Provider = CultureInfo.InvariantCulture;
        public lic()
        {
            try
            {
                // If the registry lookup returns null, ToString throws, and licno becomes empty.
                licno = Variables.GetRegistryValue(Variables.baseRegistryKey, "LICNO").ToString().ToUpper();
            }
            catch (Exception e1)
            {
                licno = String.Empty;
            }
            try
            {
                // A non-string registry value throws InvalidCastException here, which empties
                // licence and shows a message. A null value gives a null licence, which still
                // passes the next check.
                licence = (string)Variables.GetRegistryValue(Variables.baseRegistryKey, "LICENCE");
            }
            catch (Exception e)
            {
                licence = String.Empty;
                MessageBox.Show(" INCORRECT  lICENCE" + e.Message);
            }

            // A licno of "N" or empty, or an empty licence, skips parsing and goes straight to the
            // dialog followed by a re-read.
            if (licno != "N" && licno != String.Empty && licence != String.Empty)
            {
                try
                {
                    {
                        // A null licence, or one of five characters or fewer, is not parsed.
                        // Validity is then still null, ValidateDate throws, and the catch opens
                        // the dialog.
                        if (licence != null && licence.Length > 5)
                        {
                            TokniseString = Variables.Decrypt(licence).Split(',');
                            // Field layouts: [0] is the member id and [1] is the expiry as
                            // dd-MMM-yyyy in every format. Two fields grant all four flags. Five
                            // fields use Y/N for CM, FO and CD. Six fields add COM at [5]. Seven
                            // fields put Db and passwd at [5] and [6]. Eight fields add COM at
                            // [7].
                            if (TokniseString.Length == 2)
                            {
                                Validity = TokniseString[1];
                                // A failed check clears all four flags and leaves
                                // Variables.MemberId unchanged.
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    _CM = true;
                                    _FO = true;
                                    _CD = true;
                                    _COM = true;
                                }
                            }
                            else if (TokniseString.Length == 5)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    // Only "Y" sets a flag, and COM is never set by this format,
                                    // so it stays false.
                                    if (TokniseString[2] == "Y") { _CM = true; }
                                    if (TokniseString[3] == "Y") { _FO = true; }
                                    if (TokniseString[4] == "Y") { _CD = true; }
                                }
                            }
                            else if (TokniseString.Length == 6)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    if (TokniseString[2] == "Y") { _CM = true; }
                                    if (TokniseString[3] == "Y") { _FO = true; }
                                    if (TokniseString[4] == "Y") { _CD = true; }
                                    if (TokniseString[5] == "Y") { _COM = true; }
                                }
                            }
                            else if (TokniseString.Length == 7)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    if (TokniseString[2] == "Y") { _CM = true; }
                                    if (TokniseString[3] == "Y") { _FO = true; }
                                    if (TokniseString[4] == "Y") { _CD = true; }
                                    // The seven- and eight-field formats also turn on database
                                    // use, with Db and passwd taken from the licence and a fixed
                                    // user name.
                                    Variables.Db = TokniseString[5];
                                    Variables.passwd = TokniseString[6];
                                    Variables.User = "SYSADM";
                                    Variables.DATABASE = true;
                                }
                            }
                            else if (TokniseString.Length == 8)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    if (TokniseString[2] == "Y") { _CM = true; }
                                    if (TokniseString[3] == "Y") { _FO = true; }
                                    if (TokniseString[4] == "Y") { _CD = true; }
                                    Variables.Db = TokniseString[5];
                                    Variables.passwd = TokniseString[6];
                                    if (TokniseString[7] == "Y") { _COM = true; }
                                    Variables.User = "SYSADM";
                                    Variables.DATABASE = true;
                                }
                            }
                            else
                            {
                                // Any other field count leaves Validity unset, so it is null on
                                // the first run and ValidateDate below throws into the catch.
                                this.IsValid = false;
                            }
                        }
                        // The date is parsed again here, so expired (-1), 0 and 1 days all open
                        // the dialog and then re-read the registry. A valid two-field licence
                        // still shows the dialog, but getlic is not called afterwards.
                        if (ValidateDate(Validity) < 2)
                        {
                            frmUpdateLic frm = new frmUpdateLic(licno);
                            frm.ShowDialog();
                            getlic();
                        }
                        else if (TokniseString.Length == 2)
                        {
                            frmUpdateLic frm = new frmUpdateLic(licno);
                            frm.ShowDialog();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Decryption, parse and index failures all end here, in the dialog followed by
                    // a single re-read.
                    frmUpdateLic frm = new frmUpdateLic(licno);
                    frm.ShowDialog();
                    getlic();
                }
            }
            else
            {
                frmUpdateLic frm = new frmUpdateLic(licno);
                frm.ShowDialog();
                getlic();
            }

        }
        /// <summary>
        /// Repeats the constructor's parse on the same fields. No flag is reset to false before
        /// parsing, so a flag already true from an earlier parse stays true unless the expiry check
        /// fails.
        /// </summary>
        public void getlic()
        {
            try
            {
                licno = Variables.GetRegistryValue(Variables.baseRegistryKey, "LICNO").ToString().ToUpper();
            }
            catch (Exception e1)
            {
                licno = String.Empty;
            }
            try
            {
                licence = (string)Variables.GetRegistryValue(Variables.baseRegistryKey, "LICENCE");
            }
            catch (Exception e)
            {
                licence = String.Empty;
                MessageBox.Show(" INCORRECT  lICENCE" + e.Message);
            }

            if (licno != "N" || licno != String.Empty || licence != String.Empty)
            {
                try
                {
                    {
                        if (licence != null && licence.Length > 5)
                        {
                            // The layouts by field count are the same as in the constructor.
                            TokniseString = Variables.Decrypt(licence).Split(',');
                            if (TokniseString.Length == 2)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    _CM = true;
                                    _FO = true;
                                    _CD = true;
                                    _COM = true;
                                }
                            }
                            else if (TokniseString.Length == 5)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    if (TokniseString[2] == "Y") { _CM = true; }
                                    if (TokniseString[3] == "Y") { _FO = true; }
                                    if (TokniseString[4] == "Y") { _CD = true; }
                                }
                            }
                            else if (TokniseString.Length == 6)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    if (TokniseString[2] == "Y") { _CM = true; }
                                    if (TokniseString[3] == "Y") { _FO = true; }
                                    if (TokniseString[4] == "Y") { _CD = true; }
                                    if (TokniseString[5] == "Y") { _COM = true; }
                                }
                            }
                            else if (TokniseString.Length == 7)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    if (TokniseString[2] == "Y") { _CM = true; }
                                    if (TokniseString[3] == "Y") { _FO = true; }
                                    if (TokniseString[4] == "Y") { _CD = true; }
                                    Variables.Db = TokniseString[5];
                                    Variables.passwd = TokniseString[6];
                                    Variables.User = "SYSADM";
                                    Variables.DATABASE = true;
                                }
                            }
                            else if (TokniseString.Length == 8)
                            {
                                Validity = TokniseString[1];
                                if (checkvalidity() == false)
                                {
                                    this.IsValid = false;
                                    _CM = false;
                                    _FO = false;
                                    _CD = false;
                                    _COM = false;
                                }
                                else
                                {
                                    Variables.MemberId = TokniseString[0];
                                    this.IsValid = true;
                                    if (TokniseString[2] == "Y") { _CM = true; }
                                    if (TokniseString[3] == "Y") { _FO = true; }
                                    if (TokniseString[4] == "Y") { _CD = true; }
                                    Variables.Db = TokniseString[5];
                                    Variables.passwd = TokniseString[6];
                                    if (TokniseString[7] == "Y") { _COM = true; }
                                    Variables.User = "SYSADM";
                                    Variables.DATABASE = true;
                                }
                            }
                            else
                            {
                                this.IsValid = false;
                            }
                        }
                        // The same two-day threshold as the constructor, but the dialog is shown
                        // once and the registry is not read again.
                        if (ValidateDate(Validity) < 2)
                        {
                            frmUpdateLic frm = new frmUpdateLic(licno);
                            frm.ShowDialog();
                        }
                        else if (TokniseString.Length == 2)
                        {
                            frmUpdateLic frm = new frmUpdateLic(licno);
                            frm.ShowDialog();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure just shows the dialog; the new registry values are not parsed
                    // again.
                    frmUpdateLic frm = new frmUpdateLic(licno);
                    frm.ShowDialog();
                }
            }
            else
            {
                frmUpdateLic frm = new frmUpdateLic(licno);
                frm.ShowDialog();
            }

        }
        /// <summary>
        /// The public setters let other code change a flag after parsing.
        /// </summary>
        public bool CM
        {
            get
            {
                return _CM;
            }
            set
            {
                _CM = value;
            }
        }
        public bool FO
        {
            get
            {
                return _FO;
            }
            set
            {
                _FO = value;
            }
        }
        public bool CD
        {
            get
            {
                return _CD;
            }
            set
            {
                _CD = value;
            }
        }
        public bool COM
        {
            get
            {
                return _COM;
            }
            set
            {
                _COM = value;
            }
        }
        public bool IsValid
        {
            get { return _IsValid; }
            set
            {
                if (_IsValid == value) { return; }
                _IsValid = value;
            }
        }
        /// <summary>
        /// Days counts whole days from the current moment and truncates, e.g. an expiry three days
        /// ahead checked at 10:00 gives 2 days 14 hours, so 2. An expiry of today gives 0, and a
        /// past date gives -1. A null or malformed date throws.
        /// </summary>
        private int ValidateDate(string date)
        {
            Variables.Validity = DateTime.ParseExact(date, "dd-MMM-yyyy", Provider);
            return (Variables.Validity >= DateTime.Now.Date) ? Variables.Validity.Subtract(DateTime.Now).Days : -1;
        }
        /// <summary>
        /// ValidateDate runs before the sentinel comparison, so an unparseable Validity throws to
        /// the caller's catch. The sentinel is matched exactly, with case significant. 1 to 10 days
        /// warns but returns true, and 0 returns true with no warning.
        /// </summary>
        public bool checkvalidity()
        {
            int iRet = ValidateDate(Validity);
            if (Validity == "01-JAN-2000")
            {
                MessageBox.Show("OBVOLIX NOT ACTIVATED ON THIS LICENCE");
                return false;
            }
            else if (iRet < 0)
            {
                MessageBox.Show("Validity Expire Please Contact Vendor for Validity");
                return false;
            }
            else if (iRet <= 10 && iRet > 0)
            {
                MessageBox.Show("Your Validity will Expire after " + iRet + " days. Please Contact Vendor for Validity");
            }
            return true;
        }

        /// <summary>
        /// Writes the currently held licence string back under the LICENCE key.
        /// </summary>
        private void SetRegistrySetting()
        {
            Variables.UpdateRegistry(Variables.baseRegistryKey, "LICENCE", licence);
        }
    }
}
