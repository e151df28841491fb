/*
 * Builds the last export step as a control: four check boxes choose what to migrate, a folder box
 * with a browse button sets where contacts, calendars and documents go, and a grid bound to a
 * three-column table collects an IBM Verse login and password per user. Either public constructor
 * fills that table with one row per user, after the private constructor has created the columns
 * and the layout. Start checks every row and the folder, writes the choices into the hosting main
 * window and hands it a copy of the table. Shortcut keys go out through an event as action names.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DataSourceCommon;
using GalneVan.Tools;
using GMailBackup.Common;

namespace GMailBackup.Controlls
{
    /// <summary>
    /// The last step of an export: what to migrate, the IBM Verse login and password of each
    /// chosen user, and the folder for the contacts, calendars and documents. Start hands the
    /// choices to the main window, which starts the migration.
    /// </summary>
    public class ExportAsOffice365Options : UserControl
    {
        #region Declaration
        /// <summary>
        /// Carries the action name a shortcut key maps to; raised from ProcessCmdKey.
        /// </summary>
        public delegate void ExecuteMethod(string p_KeyData);
        public event ExecuteMethod eveExeCuteMethod;
        public bool m_IsOAthSelect;
        public AdminData m_Admindata;

        internal readonly CheckBox chkMails = new CheckBox { Text = "Mails", Checked = true, AutoSize = true };
        internal readonly CheckBox chkContacts = new CheckBox { Text = "Contacts", Checked = true, AutoSize = true };
        internal readonly CheckBox chkCalendars = new CheckBox { Text = "Calendars", Checked = true, AutoSize = true };
        internal readonly CheckBox chkDocuments = new CheckBox { Text = "Documents", Checked = true, AutoSize = true };
        internal readonly TextBox txtDestination = new TextBox { Width = 320 };
        /// <summary>
        /// Backs the grid with the columns UserName, IMAPUserName and IMAPPassword, in the order
        /// the constructors' Rows.Add values follow.
        /// </summary>
        internal readonly DataTable m_dtUsers = new DataTable();
        internal readonly DataGridView gridUsers = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
        internal readonly Button btnStart = new Button { Text = "Start" };
        #endregion

        /// <summary>
        /// The this() call runs first, so the columns exist before rows are added; each user gets
        /// an empty login and password, and every item must be a string or the foreach cast throws.
        /// </summary>
        public ExportAsOffice365Options(ArrayList p_alUsers) : this()
        {
            foreach (string strUser in p_alUsers)
                m_dtUsers.Rows.Add(strUser, string.Empty, string.Empty);
        }

        /// <summary>
        /// Only each entry's key is used, as text; the values are ignored.
        /// </summary>
        public ExportAsOffice365Options(ListDictionary p_objUsers) : this()
        {
            foreach (DictionaryEntry objUser in p_objUsers)
                m_dtUsers.Rows.Add(objUser.Key.ToString(), string.Empty, string.Empty);
        }

        /// <summary>
        /// The grid's columns come from the table, so their headers and read-only flag are set in
        /// gridUsers_DataBindingComplete, once binding has created them.
        /// </summary>
        private ExportAsOffice365Options()
        {
            m_dtUsers.Columns.Add("UserName");
            m_dtUsers.Columns.Add("IMAPUserName");
            m_dtUsers.Columns.Add("IMAPPassword");

            FlowLayoutPanel pnlItems = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 70, Padding = new Padding(8) };
            Button btnBrowse = new Button { Text = "Browse..." };
            btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            pnlItems.Controls.AddRange(new Control[] { chkMails, chkContacts, chkCalendars, chkDocuments,
                new Label { Text = "Save contacts, calendars and documents to", AutoSize = true }, txtDestination, btnBrowse });

            gridUsers.DataSource = m_dtUsers;
            gridUsers.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.gridUsers_DataBindingComplete);
            btnStart.Dock = DockStyle.Bottom;
            btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // The fill-docked grid is added first so it is docked last: the top panel and the
            // bottom button take their edges and the grid gets the remaining space.
            Controls.Add(gridUsers);
            Controls.Add(pnlItems);
            Controls.Add(btnStart);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlgFolder = new FolderBrowserDialog())
            {
                if (dlgFolder.ShowDialog() == DialogResult.OK)
                    txtDestination.Text = dlgFolder.SelectedPath;
            }
        }

        /// <summary>
        /// Runs after each binding; the column names here must match the table's, or the lookups
        /// fail.
        /// </summary>
        private void gridUsers_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            gridUsers.Columns["UserName"].ReadOnly = true;
            gridUsers.Columns["IMAPUserName"].HeaderText = "IBM Verse login";
            gridUsers.Columns["IMAPPassword"].HeaderText = "IBM Verse password";
        }

        /// <summary>
        /// Refuses a user without an IBM Verse login and password, or a missing folder; otherwise
        /// sets the main window's export settings and starts the migration there.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // The row last typed into is still in edit; ending it puts its login in the table
            // that is copied below.
            BindingContext[m_dtUsers].EndCurrentEdit();
            // Stops at the first row with a login that is blank after trimming, or an empty
            // password, and names that user; a password of only spaces passes.
            foreach (DataRow drUser in m_dtUsers.Rows)
            {
                if (string.IsNullOrEmpty(drUser["IMAPUserName"].ToString().Trim()) || string.IsNullOrEmpty(drUser["IMAPPassword"].ToString()))
                {
                    SysUtil.ShowAlert(Constants.PRODUCTNAME, "Please enter the IBM Verse login and password of " + drUser["UserName"] + ".", Choice.OK, IconType.Warning);
                    return;
                }
            }
            // An empty folder box also fails here, since Directory.Exists is false for an empty
            // path.
            if (!Directory.Exists(txtDestination.Text.Trim()))
            {
                SysUtil.ShowAlert(Constants.PRODUCTNAME, "Please choose an existing destination folder.", Choice.OK, IconType.Warning);
                return;
            }

            // The cast throws unless the control sits in a FrmMain; every setting below must be in
            // place before the last call starts the migration.
            FrmMain frmMain = (FrmMain)FindForm();
            frmMain.Emails = chkMails.Checked;
            frmMain.Contacts = chkContacts.Checked;
            frmMain.Calendar = chkCalendars.Checked;
            frmMain.Documents = chkDocuments.Checked;
            // Fixed for this export: no revisions, IBM Verse as the output type, nothing deleted
            // after download and no folder filter.
            frmMain.Revisions = false;
            frmMain.EMLFormat = OUTPUT_MAILSTORE_TYPE.IBM_VERSE;
            frmMain.DestinationFolder = txtDestination.Text.Trim();
            frmMain.m_bDeleteAfterDownLoad = false;
            frmMain.m_bIncludeFolders = false;
            frmMain.m_IncludeFoldrList = new ArrayList();
            // Disabled so a second click cannot start the migration twice; nothing in this control
            // enables it again.
            btnStart.Enabled = false;
            // A copy is handed on, so later edits in the grid do not change the table the
            // migration reads.
            frmMain.LoadMultiUserProgressDetails(m_dtUsers.Copy(), false, string.Empty, string.Empty);
        }

        /// <summary>
        /// A key found in the shortcut table raises eveExeCuteMethod with its action name; the key
        /// then goes to the base handler either way.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            string strAction;
            if (Constants.DictShortcutKeys.TryGetValue((int)keyData, out strAction) && eveExeCuteMethod != null)
                eveExeCuteMethod(strAction);
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
