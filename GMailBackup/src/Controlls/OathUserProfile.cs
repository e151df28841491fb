/*
 * Shows a checklist of domain user addresses taken from a CSV file, keeping only lines whose first
 * field looks like an email address and that the Google Admin Directory API returns as that user's
 * primary address. GetFromOath starts a BackgroundWorker running aduserFromCSV and then blocks on
 * the modal Processing dialog; the worker fills the shared DataTable m_objGlobalUserNamePassHolder
 * and hands it through Invoke to AddUserToGridView, which binds it to the grid and raises
 * OnEntriesFound. Closing the dialog sets m_boolStopFetchingUsers, which the worker checks before
 * each line. The header checkbox and cell clicks keep the table's Chk column and the header in
 * step, guarded by m_bExplicitlyChecked. Next gathers the checked names and raises OnUpdateList
 * together with m_AdminData.
 */
using DevComponents.DotNetBar;
using GMailBackup.Common;
using Google.Apis.Admin.Directory.directory_v1;
using Google.Apis.Admin.Directory.directory_v1.Data;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using GalneVan.Tools;
using GalneVan.Tools.SysDataGridView;
using GMailBackup.Controlls;
using System.Linq;

namespace GMailBackup.Controlls
{
    public partial class OathUserProfile : UserControl
    {
        #region Delegates        
        /// <summary>
        /// Used with Invoke or BeginInvoke to run Close on the thread that owns the Processing
        /// dialog.
        /// </summary>
        public delegate void CloseProcessing();
        /// <summary>
        /// AddUserToGridView raises (true, false) when at least one user row was loaded and (false,
        /// true) when the list is empty.
        /// </summary>
        public delegate void EntriesFound(bool p_EntriesFound, bool p_isSuggestOtherTool);
        /// <summary>
        /// Carries the filled DataTable from the worker thread to AddUserToGridView on the grid's
        /// thread.
        /// </summary>
        private delegate void UpdateDataGrid(DataTable p_DataTableCollection);
        public delegate void UpdateList(ArrayList p_usrLst, AdminData p_Admindata);
        /// <summary>
        /// Raised by ProcessCmdKey with the shortcut's name for the shortcuts this control hands to
        /// its host instead of handling itself.
        /// </summary>
        public delegate void ExecuteMethod(string p_KeyData);
        public event EntriesFound OnEntriesFound;
        public event ExecuteMethod eveExeCuteMethod;

        #endregion
        #region Variables
        /// <summary>
        /// Modal progress dialog; GetFromOath creates a new one on each run, Close disposes it and
        /// the completion handler drops the reference.
        /// </summary>
        private Processing m_objProcessing;
        private BackgroundWorker m_objFetchUsersWorkerThread = null;
        /// <summary>
        /// Written by the dialog's close callback and read by the worker before each CSV line; once
        /// true, the loop stops and AddUserToGridView returns without touching the grid.
        /// </summary>
        private bool m_boolStopFetchingUsers = false;
        private ExceptionLogger m_objExceptionLogger = null;
        /// <summary>
        /// Set by aduserFromCSV; stays null if creation failed, and then AuthenticateIsValidUserID
        /// rejects every address.
        /// </summary>
        public DirectoryService m_objDirectoryService = null;
        /// <summary>
        /// Names the per-admin token folder and the user key passed to OAuth authorization in
        /// CreateDirectoryService.
        /// </summary>
        public string m_strAdminID = "";
        /// <summary>
        /// Set on the worker thread when a lookup throws, then read and reset by the completion
        /// handler so the warning shows once per run.
        /// </summary>
        public bool m_IsInvalidUsersPresent = false;
        /// <summary>
        /// Two columns, Chk (bool) then User (string), in the same order as the grid's checkbox and
        /// UserName columns. The grid reads it as a virtual source, so grid row index i is table
        /// row i.
        /// </summary>
        private DataTable m_objGlobalUserNamePassHolder = null;
        private string m_strDomainName = "";
        private string m_strUserName = "";
        private string m_strPassWord = "";
        private string m_strConsKey = "";
        private string m_strConsecretKey = "";
        /// <summary>
        /// Kept false only while code sets the header checkbox itself, so
        /// CheckBoxHeader_CheckedChanged does not rewrite every row in response.
        /// </summary>
        private bool m_bExplicitlyChecked = true;
        /// <summary>
        /// Returned to the host with the selected users; aduserFromCSV reads its csvFilepath. Only
        /// the constructors that take an AdminData set it.
        /// </summary>
        private AdminData m_AdminData = null;       
        public event UpdateList OnUpdateList;
        #endregion                

        #region Constructor/Destructor
        /// <summary>
        /// Constructor for Users
        /// </summary>
        public OathUserProfile(AdminData p_AdminData, string p_Domain, string p_User, string p_Passwd,string p_Consmerkey,string p_ConsumerSecrtkey)
        {
            // The logger is created before InitializeComponent so it exists before any handler
            // wired there can run.
            m_objExceptionLogger = new ExceptionLogger("OathUserProfile");
            InitializeComponent();
            m_strDomainName = p_Domain;
            m_strUserName = p_User;
            m_strPassWord = p_Passwd;
            m_strConsKey = p_Consmerkey;
            m_strConsecretKey = p_ConsumerSecrtkey;
            m_AdminData = p_AdminData;
        }
        /// <summary>
        /// Constructor for Admin
        /// </summary>
        public OathUserProfile(string p_Domain, string p_User, string p_Passwd, string p_Consmerkey, string p_ConsumerSecrtkey)
        {
            m_objExceptionLogger = new ExceptionLogger("OathUserProfile");
            InitializeComponent();
            m_strDomainName = p_Domain;            
            m_strUserName = p_User;            
            m_strPassWord = p_Passwd;
            m_strConsKey = p_Consmerkey;
            m_strConsecretKey = p_ConsumerSecrtkey; 
        }
        /// <summary>
        /// Leaves the domain, user and key fields at their empty-string defaults and sets only the
        /// admin data that the CSV reader needs.
        /// </summary>
        public OathUserProfile(AdminData p_AdminData)
        {
            m_objExceptionLogger = new ExceptionLogger("OathUserProfile");
            InitializeComponent();
            m_AdminData = p_AdminData;
        }

        #endregion
        #region Properties
        #endregion
        #region Methods
        /// <summary>
        /// Manage shortcuts by processing shortcut keys
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // Looks the key combination up as an int in Constants.DictShortcutKeys. "Next" clicks
            // btnNext here; AboutUs, Buy, Help, SelectExport and Support are passed to the host
            // through eveExeCuteMethod. Any exception from the lookup or a handler is swallowed.
            string strKeyPress = null;
            try
            {
                strKeyPress = null;

                // Define Shortcut Keys in Dictionary
                if (Constants.DictShortcutKeys.ContainsKey((int)keyData))
                {
                    // A combination missing from the dictionary leaves strKeyPress null, so the
                    // switch below is skipped.
                    Constants.DictShortcutKeys.TryGetValue((int)keyData, out strKeyPress);
                }

                if (!string.IsNullOrEmpty(strKeyPress))
                {
                    switch (strKeyPress)
                    {
                        case "Next":
                            btnNext.PerformClick();
                            break;

                        case "AboutUs":
                            eveExeCuteMethod(strKeyPress);
                            break;

                        case "Buy":
                            eveExeCuteMethod(strKeyPress);
                            break;

                        case "Help":
                            eveExeCuteMethod(strKeyPress);
                            break;

                        case "SelectExport":
                            eveExeCuteMethod(strKeyPress);
                            break;

                        case "Support":
                            eveExeCuteMethod(strKeyPress);
                            break;

                    }
                }
            }
            catch (Exception)
            {
            }
            // Returning false reports the key as not consumed, so normal key handling continues
            // even after a shortcut has fired.
            return false;
        }

       
        /// <summary>
        /// Get the list of all users and create a dictionary
        /// </summary>
        public void GetFromOath()
        {
            try
            {
                // Cleared first so a cancel from an earlier run does not end this run at its first
                // line.
                m_boolStopFetchingUsers = false;
                m_objProcessing = new Processing();
                m_objProcessing.OnCloseButtonClick += new Processing.CloseProcessing(m_objProcessing_OnCloseButtonClick);
                m_objFetchUsersWorkerThread = new BackgroundWorker();
                // The CSV reading and the directory lookups run off the UI thread; the modal
                // dialog below keeps the window responsive meanwhile.
                m_objFetchUsersWorkerThread.DoWork += aduserFromCSV;
                m_objFetchUsersWorkerThread.RunWorkerCompleted += m_objFetchUsersWorkerThread_RunWorkerCompleted;
                // Started before ShowDialog, because ShowDialog does not return until the dialog
                // is closed or disposed by Close.
                m_objFetchUsersWorkerThread.RunWorkerAsync();
                // The modal loop keeps pumping messages, so the worker's Invoke calls into the
                // grid and the dialog still run while it is shown.
                m_objProcessing.ShowDialog(this);
            }
            catch (Exception p_ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "OathUserProfile", p_ex);
            }
        }        
        /// <summary>
        /// Read the users from the csv file and validate them
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void aduserFromCSV(object sender, DoWorkEventArgs e)
        {
            string line = null;            
            try
            {
                    // Rebuilds the table on every run, dropping rows from any earlier load.
                    CreateUserNamePassDataTable(ref m_objGlobalUserNamePassHolder);
                // When the file is missing, the loop is skipped and the empty table still goes to
                // the grid, giving OnEntriesFound(false, true).
                if (File.Exists(m_AdminData.csvFilepath))
                {
                    // Created once, before the loop, and reused for every address lookup;
                    // authorization blocks here on the worker thread.
                    m_objDirectoryService = CreateDirectoryService(m_strAdminID);
                    // The using statement's body is the whole while loop, so the reader is
                    // disposed when the loop ends, on cancel as well.
                    using (System.IO.StreamReader file = new System.IO.StreamReader(m_AdminData.csvFilepath))


                    while (!file.EndOfStream)                                               
                    {
                        try
                        {                            
                            // Checked before each line so closing the dialog takes effect within
                            // one line's work.
                            if (!m_boolStopFetchingUsers)
                            {
                                line = file.ReadLine();
                                if (line.Contains(","))
                                {
                                    line = line.Substring(0, line.IndexOf(","));
                                }
                                // Accepts a quoted or dotted local part, then "@", then a dotted
                                // domain name or a bracketed IPv4 literal; the match ignores case.
                                string pattern = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                  @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
                                // The 250 ms limit makes a slow match throw
                                // RegexMatchTimeoutException, which the per-line catch logs,
                                // skipping that line.
                                if (Regex.IsMatch(line, pattern, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                                {
                                    // One synchronous Directory API call per address that passes
                                    // the pattern.
                                    if (AuthenticateIsValidUserID(line))
                                    {
                                        // New rows start checked, in line with the header
                                        // checkbox's initial Checked state; the column order must
                                        // stay Chk, User.
                                        m_objGlobalUserNamePassHolder.Rows.Add(new object[] { true, line });
                                    }
                                }
                            }
                            else
                            {
                                // On cancel the rows read so far are sent to the grid and the loop
                                // ends; AddUserToGridView checks the same flag and returns at
                                // once.
                                if (sysDataGridView.InvokeRequired)
                                {
                                    sysDataGridView.Invoke(new UpdateDataGrid(AddUserToGridView), new object[] { m_objGlobalUserNamePassHolder });
                                }
                                break;
                            }                            
                         }
                        catch (Exception ex)
                        {
                            // A failing line is logged and the loop goes on to the next line, so
                            // one bad entry does not end the import.
                            m_objExceptionLogger.LogError("OathUserProfile","aduserFromCSV", ex);
                        }
                    }

                    // Sorting the DefaultView and copying it with ToTable gives a new table whose
                    // physical order is A to Z, which the virtual grid and the row-index handlers
                    // depend on.
                    m_objGlobalUserNamePassHolder.DefaultView.Sort = "User ASC";
                    m_objGlobalUserNamePassHolder = m_objGlobalUserNamePassHolder.DefaultView.ToTable();
                }
                // InvokeRequired is true on the worker thread, so the binding runs on the grid's
                // UI thread.
                if (sysDataGridView.InvokeRequired)
                {
                    sysDataGridView.Invoke(new UpdateDataGrid(AddUserToGridView), new object[] { m_objGlobalUserNamePassHolder });
                }
            }
            catch (IOException ex)
            {
                // Matches on message text; a file held open by another process sets e.Result for
                // the completion handler, while other I/O errors end the worker with no result.
                if (ex.Message.Contains("The process cannot access the file "))
                {
                    e.Result = "Unable to read CSV file";
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "aduserFromCSV", ex);
            }
        }
        /// <summary>
        /// Check whether the user ID exists in the domain directory
        /// </summary>
        /// <param name="p_strUserID"></param>
        /// <returns></returns>
        private bool AuthenticateIsValidUserID(string p_strUserID)
        {
            bool bIsSuccess = false;
            User user = null;            
            try
            {
                // A null service (creation failed) leaves the result false, so the address is
                // silently dropped.
                if (m_objDirectoryService != null)
                {
                    // An address the directory does not know makes Execute throw, which lands in
                    // the catch below.
                    user = m_objDirectoryService.Users.Get(p_strUserID).Execute();
                    if (user != null)
                    {
                        // Letter case does not matter in an address. An alias is left out without
                        // raising the invalid-users warning.
                        if (user.PrimaryEmail.Equals(p_strUserID, StringComparison.OrdinalIgnoreCase))
                        {
                            bIsSuccess = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including network or authorization errors, is treated as an invalid
                // user and raises the warning after loading.
                m_IsInvalidUsersPresent = true;
            }           
            return bIsSuccess;
        }

        /// <summary>
        /// Creates the directory service for the admin
        /// </summary>
        /// <param name="p_strAdminID">Admin ID</param>
        /// <returns>DirectoryService</returns>
        private DirectoryService CreateDirectoryService(string p_strAdminID)
        {
            UserCredential credential = null;
            DirectoryService dirSvc = null;
            try
            {
                // Read-only access to directory users is the only scope requested.
                string[] Scopes = { DirectoryService.Scope.AdminDirectoryUserReadonly};
                ClientSecrets clientSecrets = new ClientSecrets()
                {
                    ClientId = Constants.ClientID,
                    ClientSecret = Constants.ClientSecret
                };

                string userName = p_strAdminID;
                // Tokens are kept per admin under the application's startup folder; with the
                // second argument true, FileDataStore uses this path as given.
                string strCredentialPath = System.Windows.Forms.Application.StartupPath + @"\GoogleApiAuth\DomainUser\" + p_strAdminID;
                var dataStore = new FileDataStore(strCredentialPath, true);
                // Result blocks the worker until authorization finishes, which on the first run
                // for an admin means consent in the browser; later runs reuse the stored token.
                credential = GoogleWebAuthorizationBroker.AuthorizeAsync(clientSecrets, Scopes,userName, System.Threading.CancellationToken.None, dataStore).Result;
                 dirSvc = new DirectoryService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential,
                    ApplicationName = "",
                });

                if (dirSvc != null)
                {                    
                    m_objExceptionLogger.LogInformation(p_strAdminID + "=> Directory Service is created.");
                }                
            }            
            catch(Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "CreateDirectoryService", ex);
            }
            // Null when any step above threw.
            return dirSvc;
        }

        /// <summary>
        /// Closing of progress dialog
        /// </summary>
        /// <param name="p_boolCloseProcessing"></param>
        private void m_objProcessing_OnCloseButtonClick(bool p_boolCloseProcessing)
        {
            try
            {
                // The dialog reports its close here; the value it passes becomes the worker's stop
                // signal.
                m_boolStopFetchingUsers = p_boolCloseProcessing;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "m_objProcessing_OnCloseButtonClick", ex);
            }
        }

        /// <summary>
        /// Handle check uncheck events for selectall check box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxHeader_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Skipped while CellContentClick is syncing the header itself, so unticking one
                // row does not untick every row.
                if (m_bExplicitlyChecked)
                {
                    if (CheckBoxHeader.Checked)
                    {
                        CheckboxColoumn_Checked(true);
                    }
                    if (!CheckBoxHeader.Checked)
                    {
                        CheckboxColoumn_Checked(false);
                    }
                    // Refresh makes the virtual grid read the changed Chk values again; DoEvents
                    // lets it repaint straight away.
                    sysDataGridView.Refresh();
                    Application.DoEvents();
                }               
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "CheckBoxHeader_CheckedChanged", ex);
            }           
        }               
        private void searchUserFromOath(object sender, DoWorkEventArgs e)
        {
            
        }
        /// <summary>
        /// Clear the gridview rows
        /// </summary>
        public void ClearGridRows()
        {
            try
            {
                // The null check covers calls made before InitializeComponent has built the grid.
                if (sysDataGridView != null)
                {
                    sysDataGridView.Rows.Clear();
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "ClearGridRows", ex);
            }                        
        }
        /// <summary>
        /// Dispose the progress dialog
        /// </summary>
        private void Close()
        {
            try
            {
                // Disposing the dialog closes it, which lets ShowDialog in GetFromOath return.
                m_objProcessing.Dispose();
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "Close", ex);
            }           
        }
        /// <summary>
        /// Thread completion event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_objFetchUsersWorkerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Closes the dialog on its own thread whichever thread raises this event.
                if (m_objProcessing.InvokeRequired)
                {
                    m_objProcessing.Invoke(new CloseProcessing(Close));
                }
                else
                {
                    Close();
                }
                // e.Result is null unless the IOException branch set it, and casting null to
                // string is allowed, so the comparison is just false.
                if ((string)e.Result == "Unable to read CSV file")
                {
                    SysUtil.ShowAlert("", ConfigurationManager.PRODUCTNAME, "Unable to access the CSV file.", null, null, Choice.OK, IconType.Information);
                    return;
                }
                // Reset after the alert so the next load starts without the warning.
                if (m_IsInvalidUsersPresent)
                {
                    SysUtil.ShowAlert("", ConfigurationManager.PRODUCTNAME, "CSV file contains some invalid user ID's.We have skip that entries.", null, null, Choice.OK, IconType.Information);
                    m_IsInvalidUsersPresent = false;
                }
                // AddUserToGridView has already run by now, because the worker's Invoke waits for
                // it, so dropping the dialog here does not affect it.
                m_objProcessing = null;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile","m_objFetchUsersWorkerThread_RunWorkerCompleted",ex);
            }
        }
        /// <summary>
        /// Checkbox on coloum checked event
        /// </summary>
        /// <param name="p_check"></param>
        private void CheckboxColoumn_Checked(bool p_check)
        {
            try
            {
                // Writes Chk on every row of the shared table; the grid shows the new values after
                // the Refresh in CheckBoxHeader_CheckedChanged. Before any load the table is null,
                // and the exception is logged.
                int iTotalCount = m_objGlobalUserNamePassHolder.Rows.Count;
                for (int iCur = 0; iCur < iTotalCount; iCur++)
                {
                    m_objGlobalUserNamePassHolder.Rows[iCur]["Chk"] = p_check;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "CheckboxColoumn_Checked", ex);
            }
        }
        /// <summary>
        /// Create UserName Password DataTable
        /// </summary>
        /// <param name="m_objGlobalUserNamePassHolder"></param>
        private void CreateUserNamePassDataTable(ref DataTable m_objGlobalUserNamePassHolder)
        {
            // Progress markers go to the log through LogError.
            m_objExceptionLogger.LogError("OathUserProfile", "CreateUserNamePassDataTable", "===========Log1==============");
            try
            {
                // The ref parameter has the field's name, so this assignment replaces the caller's
                // reference, the shared field as aduserFromCSV calls it.
                if (m_objGlobalUserNamePassHolder == null)
                {
                    m_objGlobalUserNamePassHolder = new DataTable();
                }
                m_objExceptionLogger.LogError("OathUserProfile", "CreateUserNamePassDataTable", "===========Log2==============");
                // Rows are cleared before columns; removing all columns first would leave rows
                // with no data.
                m_objGlobalUserNamePassHolder.Rows.Clear();
                m_objGlobalUserNamePassHolder.Columns.Clear();
                {
                    // Chk must be column 0 and User column 1, because rows are added as { true,
                    // address } and the grid handlers read Cells[0] and Cells[1].
                    var withBlock = new DataColumn("Chk", typeof(bool));
                    withBlock.Caption = "chk";
                    m_objGlobalUserNamePassHolder.Columns.Add(withBlock);
                }
                {
                    var withBlock = new DataColumn("User", typeof(string));
                    withBlock.Caption = "UserName";
                    m_objGlobalUserNamePassHolder.Columns.Add(withBlock);
                }
                m_objExceptionLogger.LogError("OathUserProfile", "CreateUserNamePassDataTable", "===========Log3==============");
            }
            catch (Exception p_ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "CreateUserNamePassDataTable", p_ex);
            }
        }
        /// <summary>
        /// View the users fetched in grid view
        /// </summary>
        /// <param name="p_DataTableCollection"></param>
        public void AddUserToGridView(DataTable p_DataTableCollection)
        {
            try
            {
                // After a cancel the grid is left as it was and OnEntriesFound is not raised.
                if (m_boolStopFetchingUsers)
                {
                    return;
                }
                try
                {
                    // BeginInvoke only queues the close, so this method carries on without waiting
                    // for the dialog.
                    if (m_objProcessing.InvokeRequired)
                    {
                        m_objProcessing.BeginInvoke(new CloseProcessing(Close));
                    }
                    else
                    {
                        Close();
                    }
                }
                catch (Exception ex)
                {
                    m_objExceptionLogger.LogError("OathUserProfile", "AddUserToGridView", ex);
                }
                // Adopts the table passed in, which after a full run is the sorted copy, so later
                // Chk edits and selects act on the rows the grid shows.
                m_objGlobalUserNamePassHolder = p_DataTableCollection;
                sysDataGridView.Rows.Clear();
                sysDataGridView.Rows.Clear();
                // Clears any bound source before the virtual binding below.
                sysDataGridView.DataSource = null;
                // For example, 3 accepted users give a grid of 3 rows and OnEntriesFound(true,
                // false); no accepted users give an empty grid and OnEntriesFound(false, true).
                if (m_objGlobalUserNamePassHolder.Rows.Count >= 1)                
                {
                    sysDataGridView.SetVirtualDataSource(m_objGlobalUserNamePassHolder);
                    if (OnEntriesFound != null)
                    {
                        OnEntriesFound(true, false);
                    }
                }
                else
                {
                    if (m_objProcessing.InvokeRequired)
                    {
                        m_objProcessing.Invoke(new CloseProcessing(Close));
                    }
                    if (OnEntriesFound != null)
                    {
                        OnEntriesFound(false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile","AddUserToGridView", ex);
            }
        }
        /// <summary>
        /// On click of next button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, EventArgs e)
        {
            ProcessOnNextButtonClick();
        }
        /// <summary>
        /// Process for the buttton click
        /// </summary>
        public void ProcessOnNextButtonClick()
        {
            ArrayList userlists = new ArrayList();           
            try
            {
                // Checked state is read from the grid cells, which in virtual mode reflect the
                // table's Chk column.
                foreach (DataGridViewRow row in sysDataGridView.Rows)
                {
                    if ((bool)row.Cells[0].Value)
                    {
                        try
                        {
                                // A row whose name cell throws here is skipped and the others are
                                // still collected.
                                userlists.Add(row.Cells[1].Value.ToString());
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                // With nothing checked, the user is warned and OnUpdateList is not raised.
                if (userlists.Count == 0)
                {
                    SysUtil.ShowAlert(Constants.PRODUCTNAME, "Please select at least one domain user.", Choice.OK, IconType.Warning);

                    return;
                }
                if (OnUpdateList != null)
                {
                    // The host receives the selected addresses as strings along with the admin
                    // data given to the constructor.
                    OnUpdateList(userlists, m_AdminData);
                }
            }
            catch (Exception p_ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "ProcessOnNextButtonClick", p_ex);
            }
        }
        /// <summary>
        /// Process checkbox when it checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sysDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataRow[] result = null;
            try
            {
                // Restored so header changes made by the user afterwards apply to all rows.
                m_bExplicitlyChecked = true;
                // Only the checkbox column is handled; RowIndex -1 is the header row.
                if ((((e.ColumnIndex == 0) && (e.RowIndex >= 0))))
                {
                    // The cell's current value decides the direction: a checked row is unticked
                    // and an unticked row is ticked.
                    if ((bool)sysDataGridView[e.ColumnIndex,e.RowIndex].Value)
                    {
                        m_objGlobalUserNamePassHolder.Rows[e.RowIndex]["Chk"] = false;
                        // Counts the rows still checked: with 5 rows, unticking one leaves 4,
                        // fewer than 5, so the header is cleared.
                        result = m_objGlobalUserNamePassHolder.Select("Chk = true");

                        if (result != null)
                        {
                            if ((result.Length == 0 || result.Length < sysDataGridView.Rows.Count) && CheckBoxHeader.Checked)
                            {
                                // The flag stops the CheckedChanged handler from unticking every
                                // remaining row when the header is cleared.
                                m_bExplicitlyChecked = false;
                                CheckBoxHeader.Checked = false;
                                m_bExplicitlyChecked = true;
                            }
                        }
                    }
                    else
                    {
                        m_objGlobalUserNamePassHolder.Rows[e.RowIndex]["Chk"] = true;
                        // Counts the rows still unticked: with 3 rows and 2 checked, ticking the
                        // third leaves 0, so the header is checked; with the flag true, its
                        // handler then sets Chk true on every row.
                        result = m_objGlobalUserNamePassHolder.Select("Chk = false");
                        if (result != null)
                        {
                            if (result.Length == 0 || result.Length < sysDataGridView.Rows.Count)
                            {
                                if (result.Length == sysDataGridView.Rows.Count || result.Length == 0)
                                {
                                    CheckBoxHeader.Checked = true;
                                }
                            }
                        }
                    }                
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("OathUserProfile", "sysDataGridView_CellContentClick", ex);
            }
            finally
            {
                result = null;
            }
        }
        /// <summary>
        /// Process checkbox when it cell is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sysDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicking anywhere in a checkbox cell, not only on the box itself, goes through the
            // same toggle logic.
            sysDataGridView_CellContentClick(sender, e);
        }

        /// <summary>
        /// Form load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OathUserProfile_Load(object sender, EventArgs e)
        {
            try
            {
                // Taking focus puts this control in the keyboard path, so ProcessCmdKey sees the
                // shortcut keys once the control is shown.
                this.Focus();
                Application.DoEvents();
            }
            catch (Exception)
            {
            }
        }        
        /// <summary>
        /// Mouse hover on next button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_MouseHover(object sender, EventArgs e)
        {                      
        }
        #endregion
    }
}
