/*
 * Builds the form in code, with every control placed at fixed pixel coordinates. The licence
 * number box starts with the constructor's value and stays editable. Request only fills the
 * licence box from the server's reply, and nothing is stored until Save.
 */
using OBVOLIX.Obvolix;
using System;
using System.Windows.Forms;

namespace OBVOLIX
{
    /// <summary>
    /// Licence renewal: shows the licence number, asks the licence server for a licence through
    /// Variables.SendRequest, and saves LICNO and LICENCE under Variables.baseRegistryKey, where
    /// lic reads them.
    /// </summary>
    public class frmUpdateLic : Form
    {
        private TextBox txtLicNo;
        private TextBox txtLicence;
        private Button btnRequest;
        private Button btnSave;
        private Button btnClose;

        public frmUpdateLic(string licno)
        {
            Text = "Update Licence";
            ClientSize = new System.Drawing.Size(420, 200);
            Controls.Add(new Label { Text = "Licence No", Left = 12, Top = 15, Width = 90 });
            // The box is prefilled from the caller's value; Request and Save both read whatever it
            // holds at click time.
            txtLicNo = new TextBox { Name = "txtLicNo", Text = licno, Left = 110, Top = 12, Width = 290 };
            Controls.Add(new Label { Text = "Licence", Left = 12, Top = 45, Width = 90 });
            txtLicence = new TextBox { Name = "txtLicence", Multiline = true, Left = 110, Top = 42, Width = 290, Height = 100 };
            btnRequest = new Button { Name = "btnRequest", Text = "Request", Left = 110, Top = 155 };
            btnSave = new Button { Name = "btnSave", Text = "Save", Left = 215, Top = 155 };
            btnClose = new Button { Name = "btnClose", Text = "Close", Left = 320, Top = 155 };
            btnRequest.Click += btnRequest_Click;
            btnSave.Click += btnSave_Click;
            // Closing without Save discards a licence that was requested but not saved.
            btnClose.Click += (s, e) => Close();
            // The labels were added to Controls as they were created; the fields and buttons are
            // added here, together.
            Controls.AddRange(new Control[] { txtLicNo, txtLicence, btnRequest, btnSave, btnClose });
        }

        private void btnRequest_Click(object sender, EventArgs e)
        {
            // The reply replaces any text already in the licence box, pasted or typed.
            txtLicence.Text = Variables.SendRequest(txtLicNo.Text);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Both boxes are written as they stand, LICNO first and then LICENCE. Save does not
            // need Request to run first, so a licence pasted by hand is stored the same way.
            Variables.UpdateRegistry(Variables.baseRegistryKey, "LICNO", txtLicNo.Text);
            Variables.UpdateRegistry(Variables.baseRegistryKey, "LICENCE", txtLicence.Text);
            Close();
        }
    }
}
