/*
 * Signs in one account by user name and password, or takes a CSV of accounts, and reports the
 * choice through three events on OK. btnOk_Click checks only the fields that the checked mode
 * needs. It then raises OnGetImportRadioButton, followed by either OnCSVFound or
 * OnGetUserNameAndPassWord, never both. Cancel closes without raising anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GalneVan.Tools;
using GMailBackup.Common;

namespace GMailBackup
{
    /// <summary>
    /// The single-user edition's sign-in: one account's user name and password, or a CSV of
    /// accounts.
    /// </summary>
    public class SinleUserCredentials : Form
    {
        #region Declaration
        public delegate void GetUserNameAndPassWord(string p_strUserName, string p_strPassword);
        public delegate void CSVFound(string p_strCSVPath);
        public delegate void GetUserImportRadioButtonFileName(RadioButton p_objRadioButton);
        public event GetUserNameAndPassWord OnGetUserNameAndPassWord;
        public event CSVFound OnCSVFound;
        public event GetUserImportRadioButtonFileName OnGetImportRadioButton;

        /// <summary>
        /// Both radio buttons share one panel, so only one can be checked. Single-user starts
        /// checked.
        /// </summary>
        private readonly RadioButton rdoSingleUser = new RadioButton { Text = "Single User Backup", Checked = true, Width = 240 };
        private readonly RadioButton rdoCSV = new RadioButton { Text = "Import From CSV", Width = 240 };
        private readonly TextBox txtUserName = new TextBox { Width = 240 };
        private readonly TextBox txtPassword = new TextBox { Width = 240, UseSystemPasswordChar = true };
        private readonly TextBox txtCSVFile = new TextBox { Width = 240 };
        #endregion

        public SinleUserCredentials()
        {
            Text = Constants.PRODUCTNAME;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 280);
            FlowLayoutPanel pnlFields = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            Button btnOk = new Button { Text = "OK" };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            pnlFields.Controls.AddRange(new Control[] { rdoSingleUser, rdoCSV, new Label { Text = "User name" }, txtUserName, new Label { Text = "Password" }, txtPassword,
                new Label { Text = "Users CSV file" }, txtCSVFile, btnOk, btnCancel });
            btnOk.Click += new System.EventHandler(this.btnOk_Click);
            Controls.Add(pnlFields);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The conditional operator binds loosest, so in CSV mode only the CSV path must be
            // filled; otherwise both user name and password must be. A password made only of
            // spaces passes, since it is not trimmed.
            if (rdoCSV.Checked ? string.IsNullOrEmpty(txtCSVFile.Text.Trim()) : string.IsNullOrEmpty(txtUserName.Text.Trim()) || string.IsNullOrEmpty(txtPassword.Text))
            {
                SysUtil.ShowAlert(Constants.PRODUCTNAME, "Please fill in every field.", Choice.OK, IconType.Warning);
                return;
            }
            // Raised first, so a handler knows the mode before the data arrives.
            if (OnGetImportRadioButton != null)
                OnGetImportRadioButton(rdoCSV.Checked ? rdoCSV : rdoSingleUser);
            // The CSV path is passed trimmed and is not checked for existence here.
            if (rdoCSV.Checked && OnCSVFound != null)
                OnCSVFound(txtCSVFile.Text.Trim());
            if (!rdoCSV.Checked && OnGetUserNameAndPassWord != null)
                OnGetUserNameAndPassWord(txtUserName.Text.Trim(), txtPassword.Text);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
