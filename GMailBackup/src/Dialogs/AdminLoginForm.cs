/*
 * Collects the admin's sign-in for a domain export and passes it on through the form's two events.
 * The constructor lays out a three-column table. Each row comes from AddRow, followed by the date
 * row and the buttons. A row given a file filter also gets a Browse button, which fills its text
 * box through btnBrowse_Click. On Login, btnLogin_Click checks the fields and files, then raises
 * eveGetDateFilter, sets m_IsValidUser, raises eveGetAdminData and closes with OK. Cancel closes
 * with DialogResult.Cancel and raises nothing, so m_IsValidUser stays false.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalneVan.Tools;
using GMailBackup.Common;

namespace GMailBackup
{
    /// <summary>
    /// The admin's sign-in for a domain export: the admin, the Google project and its service
    /// account with the p12 key, the CSV of users, and an optional date filter. Every field is
    /// needed; OK hands them on and marks the admin valid.
    /// </summary>
    public class AdminLoginForm : Form
    {
        #region Declaration
        public delegate void GetDateFilter(DateTime p_From, DateTime p_To);
        public delegate void GetAdminData(string p_AdminUserID, string p_ProjName, string p_SerEmail, string p_p12Key, string p_p12FileBytes, string p_CSVfilePath, bool p_Add);
        public event GetDateFilter eveGetDateFilter;
        public event GetAdminData eveGetAdminData;
        /// <summary>
        /// False until a Login click passes every check. It is set before eveGetAdminData is
        /// raised, so that event's last argument is always true.
        /// </summary>
        public bool m_IsValidUser;

        internal readonly TextBox txtAdminID = new TextBox();
        internal readonly TextBox txtProjectName = new TextBox();
        internal readonly TextBox txtServiceEmail = new TextBox();
        internal readonly TextBox txtP12File = new TextBox();
        /// <summary>
        /// Starts filled in, so the emptiness check passes for this box unless the user clears it.
        /// </summary>
        internal readonly TextBox txtP12Password = new TextBox { Text = "notasecret", UseSystemPasswordChar = true };
        internal readonly TextBox txtCSVFile = new TextBox();
        internal readonly CheckBox chkDateFilter = new CheckBox { Text = "Only mail between", AutoSize = true };
        internal readonly DateTimePicker dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short };
        internal readonly DateTimePicker dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short };
        internal readonly Button btnLogin = new Button { Text = "Login" };
        #endregion

        public AdminLoginForm()
        {
            Text = Constants.PRODUCTNAME;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(520, 300);

            // With three columns the panel fills cells left to right, so each AddRow call takes
            // exactly one row. The check box and its two pickers make the next row, and the two
            // buttons start the last.
            TableLayoutPanel pnlFields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, Padding = new Padding(10) };
            AddRow(pnlFields, "Admin user ID", txtAdminID, null);
            AddRow(pnlFields, "Project name", txtProjectName, null);
            AddRow(pnlFields, "Service account e-mail", txtServiceEmail, null);
            AddRow(pnlFields, "P12 key file", txtP12File, "P12 key (*.p12)|*.p12|All files|*.*");
            AddRow(pnlFields, "P12 key password", txtP12Password, null);
            AddRow(pnlFields, "Users CSV file", txtCSVFile, "CSV (*.csv)|*.csv|All files|*.*");
            pnlFields.Controls.Add(chkDateFilter);
            pnlFields.Controls.Add(dtpFrom);
            pnlFields.Controls.Add(dtpTo);

            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            pnlFields.Controls.Add(btnLogin);
            pnlFields.Controls.Add(btnCancel);
            Controls.Add(pnlFields);
            AcceptButton = btnLogin;
            CancelButton = btnCancel;
        }

        private void AddRow(TableLayoutPanel p_pnlFields, string p_strLabel, TextBox p_txtField, string p_strBrowseFilter)
        {
            p_txtField.Width = 260;
            p_pnlFields.Controls.Add(new Label { Text = p_strLabel, AutoSize = true, Anchor = AnchorStyles.Left });
            p_pnlFields.Controls.Add(p_txtField);
            if (p_strBrowseFilter == null)
            {
                // An empty label takes the third cell so that the next row's label still lands in
                // the first column.
                p_pnlFields.Controls.Add(new Label());
                return;
            }
            // The button keeps its text box, and the text box its file filter.
            Button btnBrowse = new Button { Text = "Browse...", Tag = p_txtField };
            p_txtField.Tag = p_strBrowseFilter;
            btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            p_pnlFields.Controls.Add(btnBrowse);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Follows the Tag chain set in AddRow: the button's Tag is its text box, and that
            // box's Tag is the filter string.
            TextBox txtField = (TextBox)((Button)sender).Tag;
            using (OpenFileDialog dlgOpen = new OpenFileDialog { Filter = (string)txtField.Tag })
            {
                if (dlgOpen.ShowDialog() == DialogResult.OK)
                    txtField.Text = dlgOpen.FileName;
            }
        }

        /// <summary>
        /// Refuses an empty field or a key or CSV file that does not exist; otherwise hands the
        /// admin's data on, the p12 key as hex text, and closes.
        /// </summary>
        private void btnLogin_Click(object sender, EventArgs e)
        {
            // The first empty box in this list gets the focus. Text made only of spaces counts as
            // empty.
            foreach (TextBox txtField in new[] { txtAdminID, txtProjectName, txtServiceEmail, txtP12File, txtP12Password, txtCSVFile })
            {
                if (string.IsNullOrEmpty(txtField.Text.Trim()))
                {
                    SysUtil.ShowAlert(Constants.PRODUCTNAME, "Please fill in every field.", Choice.OK, IconType.Warning);
                    txtField.Focus();
                    return;
                }
            }
            // The files are looked up by the text as typed, not by the trimmed text used in the
            // emptiness check.
            if (!File.Exists(txtP12File.Text) || !File.Exists(txtCSVFile.Text))
            {
                SysUtil.ShowAlert(Constants.PRODUCTNAME, "The P12 key file or the users CSV file does not exist.", Choice.OK, IconType.Warning);
                return;
            }

            // With the check box cleared, both dates are DateTime.MinValue. When it is checked,
            // only the date part of each picker is passed. The date filter is always raised before
            // the admin data.
            if (eveGetDateFilter != null)
                eveGetDateFilter(chkDateFilter.Checked ? dtpFrom.Value.Date : DateTime.MinValue, chkDateFilter.Checked ? dtpTo.Value.Date : DateTime.MinValue);
            m_IsValidUser = true;
            // The fourth argument carries the password box's text. The fifth is the whole key file
            // as hex with no separators: bytes 0x0A 0xFF come out of BitConverter as "0A-FF" and
            // then become "0AFF".
            if (eveGetAdminData != null)
                eveGetAdminData(txtAdminID.Text.Trim(), txtProjectName.Text.Trim(), txtServiceEmail.Text.Trim(), txtP12Password.Text,
                    BitConverter.ToString(File.ReadAllBytes(txtP12File.Text)).Replace("-", ""), txtCSVFile.Text, m_IsValidUser);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
