using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Windows.Forms;
using GalneVan.Tools;
using GMailBackup.Common;
using Logger;

namespace GMailBackup.Controlls
{
    /// <summary>
    /// The users of an export that signs in with each user's password: a single user, or the
    /// users of a CSV file (one "user,password" a line). The user ticks them and Next hands the
    /// ticked ones on as user name → password.
    /// </summary>
    public class CreateMultiUserProfie : UserControl
    {
        #region Declaration
        public delegate void UdateDictionary(ListDictionary p_objUsers);
        public delegate void EntriesFound(bool p_EntriesFound, bool p_isSuggestOtherTool);
        public delegate void ExecuteMethod(string p_KeyData);
        public event UdateDictionary OnUpdateDictionary;
        public event EntriesFound OnEntriesFound;
        public event ExecuteMethod eveExeCuteMethod;

        private const string CLASS_NAME = "CreateMultiUserProfie";
        private readonly ExceptionLogger m_objExceptionLogger = new ExceptionLogger(CLASS_NAME);
        private readonly DataTable m_dtUsers = new DataTable();
        internal readonly DataGridView m_gridUsers = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
        internal readonly Button btnNext = new Button { Text = "Next", Dock = DockStyle.Bottom };
        #endregion

        public CreateMultiUserProfie(string p_strDomain, string p_strAdminUser, string p_strAdminPassword, bool p_bIsSingleUserEdition, string p_strConsumerKey, string p_strConsumerSecret)
            : this(p_strDomain, p_strAdminUser, p_strAdminPassword, p_bIsSingleUserEdition)
        {
        }

        public CreateMultiUserProfie(string p_strDomain, string p_strAdminUser, string p_strAdminPassword, bool p_bIsSingleUserEdition)
        {
            m_dtUsers.Columns.Add("Chk", typeof(bool));
            m_dtUsers.Columns.Add("User", typeof(string));
            m_dtUsers.Columns.Add("Password", typeof(string));
            m_gridUsers.DataSource = m_dtUsers;
            m_gridUsers.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.m_gridUsers_DataBindingComplete);
            btnNext.Click += new System.EventHandler(this.btnNext_Click);
            Controls.Add(m_gridUsers);
            Controls.Add(btnNext);
        }

        /// <summary>The users' passwords stay in the table but are not shown.</summary>
        private void m_gridUsers_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            if (m_gridUsers.Columns.Contains("Password"))
                m_gridUsers.Columns["Password"].Visible = false;
        }

        #region Users
        public void ClearGridRows()
        {
            m_dtUsers.Rows.Clear();
        }

        public void GetSingleUser(string p_strUserName, string p_strPassword)
        {
            m_dtUsers.Rows.Add(true, p_strUserName, p_strPassword);
            RaiseEntriesFound();
        }

        /// <summary>Reads "user,password" lines; a line without both is left out.</summary>
        public void GetAllUserFromCSVFile(string p_strCSVPath)
        {
            try
            {
                foreach (string strLine in File.ReadAllLines(p_strCSVPath))
                {
                    string[] arrFields = strLine.Split(',');
                    if (arrFields.Length >= 2 && arrFields[0].Trim().Contains("@") && arrFields[1].Trim().Length > 0)
                        m_dtUsers.Rows.Add(true, arrFields[0].Trim(), arrFields[1].Trim());
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetAllUserFromCSVFile", ex);
            }
            RaiseEntriesFound();
        }

        /// <summary>
        /// A server lists its users without their passwords, which this export signs in with, so
        /// no user comes from it and another way is suggested.
        /// </summary>
        public void GetAllUsersFromServer()
        {
            if (OnEntriesFound != null)
                OnEntriesFound(false, true);
        }

        /// <summary>The OAuth way lists its users on its own page; here it finds none.</summary>
        public void GetFromOath()
        {
            GetAllUsersFromServer();
        }

        private void RaiseEntriesFound()
        {
            if (OnEntriesFound != null)
                OnEntriesFound(m_dtUsers.Rows.Count > 0, m_dtUsers.Rows.Count == 0);
        }
        #endregion

        #region Next
        private void btnNext_Click(object sender, EventArgs e)
        {
            ListDictionary objUsers = new ListDictionary();
            foreach (DataRow drUser in m_dtUsers.Rows)
            {
                if ((bool)drUser["Chk"] && !objUsers.Contains(drUser["User"]))
                    objUsers.Add(drUser["User"].ToString(), drUser["Password"].ToString());
            }
            if (objUsers.Count == 0)
            {
                SysUtil.ShowAlert(Constants.PRODUCTNAME, "Please select at least one user.", Choice.OK, IconType.Warning);
                return;
            }
            if (OnUpdateDictionary != null)
                OnUpdateDictionary(objUsers);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            string strAction;
            if (Constants.DictShortcutKeys.TryGetValue((int)keyData, out strAction))
            {
                if (strAction == "Next")
                    btnNext.PerformClick();
                else if (eveExeCuteMethod != null)
                    eveExeCuteMethod(strAction);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion
    }
}
