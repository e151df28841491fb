/*
 * Shows a dialog with four import options as radio buttons and boxes for domain, user name,
 * password and CSV file, stacked in one column, with the caller's option checked at the start. On
 * OK, once the fields pass their checks, the choices go out through events in a fixed order:
 * option, user name and password, CSV path, OAuth details, then status. The host must subscribe
 * before showing the dialog, because nothing is stored for it to read afterwards except
 * m_IsValidUser. Cancel closes with DialogResult.Cancel and raises none of the events.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GalneVan.Tools;
using GMailBackup.Common;

namespace GMailBackup
{
    /// <summary>
    /// The credentials of an export without a service account: where the users come from, the
    /// domain, a user name and password (the admin's, or the one user's of a single-user backup)
    /// and, for a CSV, the file. OK hands them on and marks the user valid.
    /// </summary>
    public class AdminCredentials : Form
    {
        #region Declaration
        public delegate void GetCSVFileName(string p_strCSVPath);
        public delegate void GetUserImportRadioButtonFileName(RadioButton p_objRadioButton);
        public delegate void GetUserNameAndPassWord(string p_strUserName, string p_strPassword);
        public delegate void GetOauthDetails(string p_strConsumerKey, string p_strConsumerSecret, string p_strDomain, string p_strUserID, string p_strPassword);
        public delegate void GetOAuthStatus(bool p_bStatus);
        public event GetCSVFileName OnGetCSVPath;
        public event GetUserImportRadioButtonFileName OnGetImportRadioButton;
        public event GetUserNameAndPassWord OnGetUserNameAndPassWord;
        public event GetOauthDetails OnGetOauthDetails;
        public event GetOAuthStatus OnGetOAuthStatus;
        /// <summary>
        /// OK sets this to true once its checks pass; Cancel leaves it unchanged.
        /// </summary>
        public bool m_IsValidUser;

        private readonly RadioButton[] m_rdoOptions;
        private readonly TextBox txtDomain = new TextBox { Width = 240 };
        private readonly TextBox txtUserName = new TextBox { Width = 240 };
        private readonly TextBox txtPassword = new TextBox { Width = 240, UseSystemPasswordChar = true };
        private readonly TextBox txtCSVFile = new TextBox { Width = 240 };
        #endregion

        public AdminCredentials(string p_strOptionSelected)
        {
            Text = Constants.PRODUCTNAME;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(280, 400);

            // One column: each label right above its box, and OK and Cancel below them.
            FlowLayoutPanel pnlFields = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(10) };
            // The caller's option is matched by text, ignoring case; for example, "import from
            // csv" checks the third button.
            m_rdoOptions = new[] { "Import By OAuth", "Import from Server", "Import From CSV", "Single User Backup" }
                .Select(o => new RadioButton { Text = o, Width = 240, Checked = o.Equals(p_strOptionSelected, StringComparison.OrdinalIgnoreCase) }).ToArray();
            // An unknown or empty option falls back to the first, so the First call in btnOk_Click
            // always finds a checked button.
            if (!m_rdoOptions.Any(r => r.Checked))
                m_rdoOptions[0].Checked = true;
            pnlFields.Controls.AddRange(m_rdoOptions);
            foreach (Control objField in new Control[] { new Label { Text = "Domain" }, txtDomain, new Label { Text = "User name" }, txtUserName,
                new Label { Text = "Password" }, txtPassword, new Label { Text = "Users CSV file" }, txtCSVFile })
                pnlFields.Controls.Add(objField);

            Button btnOk = new Button { Text = "OK" };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOk.Click += new System.EventHandler(this.btnOk_Click);
            pnlFields.Controls.Add(btnOk);
            pnlFields.Controls.Add(btnCancel);
            Controls.Add(pnlFields);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            RadioButton rdoSelected = m_rdoOptions.First(r => r.Checked);
            // Options are told apart by their display text, so renaming a button changes this
            // logic as well.
            bool bCSV = rdoSelected.Text == "Import From CSV";
            // The user name is trimmed before the check but the password is not, so a password of
            // spaces passes; the CSV file is required only for the CSV option, and the domain is
            // never required.
            if (string.IsNullOrEmpty(txtUserName.Text.Trim()) || string.IsNullOrEmpty(txtPassword.Text) || (bCSV && string.IsNullOrEmpty(txtCSVFile.Text.Trim())))
            {
                SysUtil.ShowAlert(Constants.PRODUCTNAME, "Please fill in every field.", Choice.OK, IconType.Warning);
                return;
            }
            if (OnGetImportRadioButton != null)
                OnGetImportRadioButton(rdoSelected);
            if (OnGetUserNameAndPassWord != null)
                OnGetUserNameAndPassWord(txtUserName.Text.Trim(), txtPassword.Text);
            if (bCSV && OnGetCSVPath != null)
                OnGetCSVPath(txtCSVFile.Text.Trim());
            // The consumer key and secret go out empty; only the domain and the credentials come
            // from the dialog.
            if (rdoSelected.Text == "Import By OAuth" && OnGetOauthDetails != null)
                OnGetOauthDetails(string.Empty, string.Empty, txtDomain.Text.Trim(), txtUserName.Text.Trim(), txtPassword.Text);
            // The status is always true here; no path in this dialog reports false.
            if (OnGetOAuthStatus != null)
                OnGetOAuthStatus(true);
            m_IsValidUser = true;
            // Setting DialogResult closes a modal dialog by itself; Close also closes the dialog
            // when it is shown without ShowDialog.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
