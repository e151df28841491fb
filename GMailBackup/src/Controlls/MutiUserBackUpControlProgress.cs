/*
 * Runs a backup of several mail accounts and shows it in a grid with one row per account: counts,
 * status and a Pause/Resume link. With OAuth credentials, a worker thread hands every user to one
 * domain-wide data source. Otherwise BackupProcess creates a data source per user and waits on
 * m_CompletedEvent until that user's success or login-failure handler sets it. Event handlers from
 * the data sources update rows, counters and CSV reports, and lower m_UserCount until completion
 * is raised. Pause and resume run on other threads, find the data source in m_HTReaderIdNObj, and
 * either stop and serialize its reader or reload and resume it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DataSource;
using DataSourceCommon;
using GMailBackup.Common;
using GMailBackup.Controlls;
using GoogleMailDownloaderDataSource;
using GoogleMailDownloaderDataSource.Events;
using Logger;
using GalneVan.Tools;
using GalneVan.Tools.SysDataGridView;
using UIGadgets.LoadingControl;
using System.Diagnostics;
using System.Globalization;

namespace GMailBackup.Controlls
{
    public partial class MutiUserBackUpControlProgress : UserControl
    {
         /// <summary>
         /// Signature used with Invoke to run pauseBackupProcess on the grid's thread when
         /// OnNetworkFail is called from another thread.
         /// </summary>
         private delegate void pauseBackup(string p_userName);
         #region  Data Members

         /// <summary>
         /// Loading view that closeLoading closes if it is not null.
         /// </summary>
         LoadingView f_loadingView = new LoadingView();
        /// <summary>
        /// Created by each constructor that takes download options; the parameterless constructor
        /// leaves it null.
        /// </summary>
        private ExceptionLogger m_objExceptionLogger = null;
        /// <summary>
        /// These flags copy the options holder at construction. Their property setters change only
        /// these fields, while the data sources read the options holder passed to them in
        /// m_objFileParam.
        /// </summary>
        private bool m_boolISEmail = false;
        private bool m_boolISContact = false;
        private bool m_boolISDocument = false;
        private bool m_boolISCalender = false;
        private bool m_boolISRevision = false;
        private bool m_boolISPause = false;
        /// <summary>
        /// Compared with OUTPUT_MAILSTORE_TYPE.EML in OnDownloadSuccess to decide whether a
        /// finished user's Calendar and Contacts folders are deleted.
        /// </summary>
        private DataSourceCommon.OUTPUT_MAILSTORE_TYPE m_strEMLFormat = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.DO_NOT_CONVERT;
        /// <summary>
        /// Maps user names to passwords for non-OAuth runs. Rows are added in key order and
        /// BackupProcess walks the keys in the same order, so row k and user k must be the same
        /// account, because addInDataGrid(true, k) addresses rows by position.
        /// </summary>
        private ListDictionary m_objListDictionary = null;
        private string m_objUserNameStrings = null;
        /// <summary>
        /// Copied from m_DestinationFolderPath before each data source is created. It goes into the
        /// credentials, and BackupProcess joins it with the user name to form the per-user folder.
        /// </summary>
        private string m_DestinationFolder = string.Empty;
        /// <summary>
        /// Base destination read from the options holder at construction. It stays the base even
        /// though BackupProcess rewrites the holder's DESTINATION_FOLDER_WITH_USER for each user.
        /// MailSkipError.csv is written here.
        /// </summary>
        private string m_DestinationFolderPath = string.Empty;
        /// <summary>
        /// Account that CreateFactoryObject puts into the credentials: the current user in
        /// BackupProcess, or the admin id given to an OAuth constructor.
        /// </summary>
        private string m_strUserName = string.Empty;
        private string m_strUserPassword = string.Empty;
        private string m_TempFolderPath = string.Empty;
        /// <summary>
        /// Last skipped-mail list read by iterateSkipMails; it is overwritten for each registered
        /// data source.
        /// </summary>
        private ArrayList m_InvalidMailSkipList = null;

        DataTable m_ThrottleValue = null;
        int m_ThrottlePercent;

        /// <summary>
        /// Row cursor used only by OAuth login failures. It starts at 1 and advances on each
        /// failure, and each step puts that row back to Pending with zero counts.
        /// </summary>
        int index = 1;
        /// <summary>
        /// Passed into every set of credentials and assigned to each BackupProcess data source's
        /// m_doneEvent. This control neither waits on it nor sets it itself.
        /// </summary>
        ManualResetEvent m_doneEvent = new ManualResetEvent(false);
        /// <summary>
        /// Serializes the row updates made in m_objIGmailDownloadDs_OnEntryFound.
        /// </summary>
        Object lockObj = new Object();
        private GoogleMailDownloaderDataSource.GMailDownloaderDataSource m_objIGmailDownloadDs = null;
        /// <summary>
        /// Built by the most recent CreateFactoryObject call and copied into m_objFileParam
        /// afterwards, so the factory call has to come first in each flow.
        /// </summary>
        private ClsSourceCredentials m_objSorceCredentials = null;
        /// <summary>
        /// Download parameters: BackupProcess makes a new one for each user, and oauthBackupProcess
        /// makes one for the whole run.
        /// </summary>
        private ClsGetFileParam m_objFileParam = null;
        /// <summary>
        /// Options object shared with every data source. BackupProcess rewrites its per-user folder
        /// and folder filter before each user, and oauthBackupProcess forces IsOauthCredential on.
        /// </summary>
        private ClsGMailDownLoadOptions m_objDownLoadOptionHolder = null;
        /// <summary>
        /// Static, so all instances of this control share it. GetUserForBackup resets it to 0 for
        /// non-OAuth runs, and BackupProcess reads it as the index of the user being started,
        /// advancing it once per loop pass.
        /// </summary>
        private static int m_intListValeMaintainer = 0;
        /// <summary>
        /// Data sources by key: each user name in non-OAuth runs, or the domain in OAuth runs.
        /// Pause, resume, skipped-mail and login-failure code all look entries up here.
        /// Hashtable.Add throws if the key is already present.
        /// </summary>
        private Hashtable m_HTReaderIdNObj = new Hashtable();
        /// <summary>
        /// Counts of row-level pause and resume clicks. When either one reaches m_UserCount, the
        /// bulk button's text flips and that counter goes back to 0.
        /// </summary>
        int m_PauseCount = 0;
        int m_ResumeCount = 0;
        /// <summary>
        /// Users not yet finished. It starts at the list size, and the success and login-failure
        /// handlers lower it. At zero or below, the completion path runs; it is also the threshold
        /// for the pause/resume counters.
        /// </summary>
        int m_UserCount = 0;

        //For Oauth backup
        private string m_ConsumerKey = string.Empty;
        private string m_ConsumerSecretKey = string.Empty;
        /// <summary>
        /// Domain for OAuth runs. It is the hashtable key of the single data source and the reader
        /// key used by OAuth pause and resume.
        /// </summary>
        private string m_Domain = string.Empty;
        /// <summary>
        /// User names for OAuth runs. Each entry gets a grid row, and the whole list is passed to
        /// MigrateOauthUsers.
        /// </summary>
        private ArrayList m_UserKeys;
        /// <summary>
        /// Collects the tables sent with eventOnFileNameChanged. The combined table is handed to
        /// OnAllUsersCompleted subscribers.
        /// </summary>
        private DataTable m_DataTableObj = new DataTable();
        /// <summary>
        /// When set, its fields are copied onto the factory in CreateFactoryObject before the data
        /// source instance is created.
        /// </summary>
        public AdminData m_AdminData = null;
        bool m_bISDemoVersion = false;
        /// <summary>
        /// Assigned to m_SelectedUsersDetails on every data source this control creates.
        /// </summary>
        public DataTable m_UserListDataTable = null;
        public bool m_ISOffice365UserImpersonation = false;
        public string m_Office365AdminUserID = "";
        public string m_Office365AdminPassword = "";
        /// <summary>
        /// BackupProcess resets this and waits on it for each user. The non-OAuth success handler
        /// and the login-failure handler set it in their finally blocks, which lets the loop move
        /// on to the next user.
        /// </summary>
        private ManualResetEvent m_CompletedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set right after OnAllUsersCompleted subscribers have been notified.
        /// </summary>
        private ManualResetEvent m_exportStatusEvent = new ManualResetEvent(false);
        /// <summary>
        /// Paths of the CSV reports, stamped with the start time. They are assigned only in
        /// oauthBackupProcess.
        /// </summary>
        private string m_FaiureReportPath;
        private string m_ExportReportPath;
        /// <summary>
        /// Per-mailbox counters. They are zeroed when a mailbox is found and written to the export
        /// report when that user completes.
        /// </summary>
        private int m_FailedEmailCounter;
        private int m_MigratedEmailCounter;
        /// <summary>
        /// Guards the writes back into m_HTReaderIdNObj made by the login-failure handler and by
        /// ResumeThread.
        /// </summary>
        private object m_LockObj = new object();
        #endregion

        #region Event Declaration
        /// <summary>
        /// Raised by m_objIGmailDownloadDs_OnAllUsersCompleted with the thread count and the merged
        /// table. Without a subscriber, that method does nothing at all.
        /// </summary>
        public event dAllUsersCompleted OnAllUsersCompleted = null;
        public delegate void dAllUsersCompleted(int p_intThreadCount, DataTable p_dataTableObj);
        public delegate void ONPauseClick(string p_strUserName, bool p_ISResume);

        #endregion

        #region Properties

        public bool ISEMAIL
        {
            get { return m_boolISEmail; }
            set { m_boolISEmail = value; }
        }

        public DataTable ThrottleValue
        {
            get { return m_ThrottleValue; }
            set { m_ThrottleValue = value; }
        }

        public int ThrottlePercent
        {
            get { return m_ThrottlePercent; }
            set { m_ThrottlePercent = value; }
        }

        public bool ISCONTACT
        {
            get { return m_boolISContact; }
            set { m_boolISContact = value; }
        }

        public bool ISDOCUMENT
        {
            get { return m_boolISDocument; }
            set { m_boolISDocument = value; }
        }

        public bool ISCALENDER
        {
            get { return m_boolISCalender; }
            set { m_boolISCalender = value; }
        }

        /// <summary>
        /// Setting this changes only the field that OnDownloadSuccess checks, not the options
        /// holder the data sources receive.
        /// </summary>
        public DataSourceCommon.OUTPUT_MAILSTORE_TYPE EMLFORMAT
        {
            get { return m_strEMLFormat; }
            set { m_strEMLFormat = value; }
        }

        /// <summary>
        /// Base folder for the per-user folders and MailSkipError.csv. BackupProcess reads it again
        /// on each pass, so a change affects the users started after it.
        /// </summary>
        public string DESTINATION_FOLDER_PATH
        {
            get { return m_DestinationFolderPath; }
            set { m_DestinationFolderPath = value; }
        }

        public bool ISRIVISION
        {
            get { return m_boolISRevision; }
            set { m_boolISRevision = value; }
        }

        /// <summary>
        /// Non-OAuth user map. GetUserForBackup, intializeGridView and BackupProcess each read it
        /// when they run.
        /// </summary>
        public ListDictionary USERS_LIST_DICTIONARY
        {
            get { return m_objListDictionary; }
            set { m_objListDictionary = value; }
        }
        #endregion

        /// <summary>
        /// Builds only the designer layout. The logger and options holder stay null, so the Load
        /// handler's OAuth check throws into its empty catch.
        /// </summary>
        public MutiUserBackUpControlProgress()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Non-OAuth constructor: copies the download flags, format, folders and throttle settings
        /// from the options holder, and keeps the holder itself for the data sources.
        /// </summary>
        public MutiUserBackUpControlProgress(ClsGMailDownLoadOptions p_objDownLoadOptionHolder, ListDictionary p_objUserListDictionary)
        {
            InitializeComponent();
            m_objExceptionLogger = new ExceptionLogger("MutiUserBackUpControlProgress");
            this.m_boolISEmail = p_objDownLoadOptionHolder.ISEMAIL;
            this.m_boolISCalender = p_objDownLoadOptionHolder.ISCALENDER;
            this.m_boolISContact = p_objDownLoadOptionHolder.ISCONTACT;
            this.m_boolISDocument = p_objDownLoadOptionHolder.ISDOCUMENT;
            this.m_boolISRevision = p_objDownLoadOptionHolder.ISRIVISIONS;
            this.m_strEMLFormat = p_objDownLoadOptionHolder.EMLFORMAT;
            this.m_objListDictionary = p_objUserListDictionary;
            this.m_objDownLoadOptionHolder = p_objDownLoadOptionHolder;
            // Read once here as the base folder, because BackupProcess later overwrites the
            // holder's value with a per-user path.
            this.m_DestinationFolderPath = p_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER;
            this.m_TempFolderPath = p_objDownLoadOptionHolder.TempFolderPath;
            this.m_ThrottlePercent = p_objDownLoadOptionHolder.ThrottlePercent;
            this.m_ThrottleValue = p_objDownLoadOptionHolder.ThrottleValue;


        }

        /// <summary>
        /// Same as the two-argument form, plus the demo flag that is passed on to every data
        /// source.
        /// </summary>
        public MutiUserBackUpControlProgress(ClsGMailDownLoadOptions p_objDownLoadOptionHolder, ListDictionary p_objUserListDictionary, bool p_bISDemoVersion)
        {
            InitializeComponent();
            m_objExceptionLogger = new ExceptionLogger("MutiUserBackUpControlProgress");
            this.m_boolISEmail = p_objDownLoadOptionHolder.ISEMAIL;
            this.m_boolISCalender = p_objDownLoadOptionHolder.ISCALENDER;
            this.m_boolISContact = p_objDownLoadOptionHolder.ISCONTACT;
            this.m_boolISDocument = p_objDownLoadOptionHolder.ISDOCUMENT;
            this.m_boolISRevision = p_objDownLoadOptionHolder.ISRIVISIONS;
            this.m_strEMLFormat = p_objDownLoadOptionHolder.EMLFORMAT;
            this.m_objListDictionary = p_objUserListDictionary;
            this.m_objDownLoadOptionHolder = p_objDownLoadOptionHolder;
            this.m_DestinationFolderPath = p_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER;
            this.m_TempFolderPath = p_objDownLoadOptionHolder.TempFolderPath;
            this.m_ThrottlePercent = p_objDownLoadOptionHolder.ThrottlePercent;
            this.m_ThrottleValue = p_objDownLoadOptionHolder.ThrottleValue;
            this.m_bISDemoVersion = p_bISDemoVersion;


        }



        //OAUTH constructor
        public MutiUserBackUpControlProgress(ClsGMailDownLoadOptions p_objDownLoadOptionHolder, ArrayList p_objUserList, string p_ConsumerKey, string p_ConsumerSecretKey, string p_Domain, string p_UserID, string p_Password)
        {
            // OAuth constructor: takes a plain list of user names instead of a user-to-password
            // map, so m_objListDictionary stays null.
            InitializeComponent();
            m_objExceptionLogger = new ExceptionLogger("MutiUserBackUpControlProgress");
            this.m_boolISEmail = p_objDownLoadOptionHolder.ISEMAIL;
            this.m_boolISCalender = p_objDownLoadOptionHolder.ISCALENDER;
            this.m_boolISContact = p_objDownLoadOptionHolder.ISCONTACT;
            this.m_boolISDocument = p_objDownLoadOptionHolder.ISDOCUMENT;
            this.m_boolISRevision = p_objDownLoadOptionHolder.ISRIVISIONS;
            this.m_strEMLFormat = p_objDownLoadOptionHolder.EMLFORMAT;
            // Each entry becomes a grid row in intializeOauthGridView, and the whole list goes to
            // MigrateOauthUsers.
            this.m_UserKeys = p_objUserList;
            this.m_objDownLoadOptionHolder = p_objDownLoadOptionHolder;
            this.m_DestinationFolderPath = p_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER;
            this.m_TempFolderPath = p_objDownLoadOptionHolder.TempFolderPath;
            this.m_ThrottlePercent = p_objDownLoadOptionHolder.ThrottlePercent;
            this.m_ThrottleValue = p_objDownLoadOptionHolder.ThrottleValue;

            //Google admin SDK parameter assigned
            this.m_ConsumerKey = p_ConsumerKey;
            this.m_ConsumerSecretKey = p_ConsumerSecretKey;
            this.m_Domain = p_Domain;
            // The admin id and password become the account in the credentials that
            // CreateFactoryObject builds for the domain data source.
            this.m_strUserName = p_UserID;
            this.m_strUserPassword = p_Password;
        }

        public MutiUserBackUpControlProgress(ClsGMailDownLoadOptions p_objDownLoadOptionHolder, ArrayList p_objUserList, string p_ConsumerKey, string p_ConsumerSecretKey, string p_Domain, string p_UserID, string p_Password, bool p_bISDemoVersion)
        {
            // Same as the seven-argument OAuth constructor, plus the demo flag.
            InitializeComponent();
            m_objExceptionLogger = new ExceptionLogger("MutiUserBackUpControlProgress");
            this.m_boolISEmail = p_objDownLoadOptionHolder.ISEMAIL;
            this.m_boolISCalender = p_objDownLoadOptionHolder.ISCALENDER;
            this.m_boolISContact = p_objDownLoadOptionHolder.ISCONTACT;
            this.m_boolISDocument = p_objDownLoadOptionHolder.ISDOCUMENT;
            this.m_boolISRevision = p_objDownLoadOptionHolder.ISRIVISIONS;
            this.m_strEMLFormat = p_objDownLoadOptionHolder.EMLFORMAT;
            this.m_UserKeys = p_objUserList;
            this.m_objDownLoadOptionHolder = p_objDownLoadOptionHolder;
            this.m_DestinationFolderPath = p_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER;
            this.m_TempFolderPath = p_objDownLoadOptionHolder.TempFolderPath;
            this.m_ThrottlePercent = p_objDownLoadOptionHolder.ThrottlePercent;
            this.m_ThrottleValue = p_objDownLoadOptionHolder.ThrottleValue;

            //Google admin SDK parameter assigned
            this.m_ConsumerKey = p_ConsumerKey;
            this.m_ConsumerSecretKey = p_ConsumerSecretKey;
            this.m_Domain = p_Domain;
            this.m_strUserName = p_UserID;
            this.m_strUserPassword = p_Password;
            this.m_bISDemoVersion = p_bISDemoVersion;
        }
        #region Member Functions

        /// <summary>
        /// Entry point. It makes every column unsortable, because sorting would move rows that
        /// later code addresses by index, then starts the backup. EnableGridViewSorting restores
        /// sorting once all users are done.
        /// </summary>
        public void StartMultiUserBackUpBackUp()
        {

            try
            {
                foreach (DataGridViewColumn column in sysUserNameGridView.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
                GetUserForBackup();
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "StartMultiUserBackUpBackUp", @"--->" + ee.Message + ee.StackTrace + "\n");
            }


        }

        /// <summary>
        /// This is overridden function to get users for a backup
        /// </summary>
        /// <returns></returns>
        internal void GetUserForBackup()
        {


            string parentFolder = string.Empty;
            ArrayList arrExceptionList = new ArrayList();
            try
            {
                // OAuth path: rows come from m_UserKeys, and one worker thread runs
                // oauthBackupProcess for all users.
                if (m_objDownLoadOptionHolder.IsOauthCredential)
                {
                    m_UserCount = m_UserKeys.Count;
                    // Rows from an earlier run are cleared, because UpdateData addresses rows by
                    // position.
                    if (sysUserNameGridView.Rows.Count > 0)
                    {
                        sysUserNameGridView.Rows.Clear();
                    }
                    // Lets the UI repaint the cleared grid before the new rows are added.
                    System.Windows.Forms.Application.DoEvents();
                    intializeOauthGridView();

                    // The thread is created as a foreground thread, so it keeps the process alive
                    // until the migration call returns.
                    Thread m_DownloadThread = new Thread(() =>
                    {
                        oauthBackupProcess();

                    });
                    m_DownloadThread.Start();
                }
                else
                {
                    // Must be zeroed before BackupProcess starts, because it is static and keeps
                    // its value from any earlier run in any instance.
                    m_intListValeMaintainer = 0;
                    #region  Get the users

                    string[] arrUsers = new string[this.m_objListDictionary.Count];
                    this.m_objListDictionary.Keys.CopyTo(arrUsers, 0);
                    // Reading the first entry throws on an empty map; the catch below then logs it
                    // and no backup thread is started.
                    string strUserName = arrUsers[0];
                    string strUserPassword = this.m_objListDictionary[strUserName].ToString();
                    if (sysUserNameGridView.Rows.Count > 0)
                    {
                        sysUserNameGridView.Rows.Clear();
                    }
                    System.Windows.Forms.Application.DoEvents();

                    int iCount = this.m_objListDictionary.Count;
                    m_UserCount = iCount;

                    #endregion  Get  the users for backup
                    #region  Backup the users

                    // Rows are added here on the calling thread before the worker starts, so the
                    // worker's addInDataGrid calls find row k already in place.
                    intializeGridView();
                    Thread m_DownloadThread = new Thread(BackupProcess);
                    m_DownloadThread.Start();

                    #endregion  Backup the users
                }

            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "GetUserForBackup", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        /// <summary>
        /// This function is used for backup of OAuth users only
        /// </summary>
        private void oauthBackupProcess()
        {
            GoogleMailDownloaderDataSource.GMailDownloaderDataSource tempObj;
            int iCount = m_UserKeys.Count;
            // Runs on the worker thread. Each row's counts are reset through addInDataGrid, which
            // marshals to the UI thread and waits.
            for (int index = 0; index < iCount; index++)
            {
                addInDataGrid(true, index);
            }

            // The current time, with slashes and colons replaced by underscores, stamps both
            // report file names.
            string strToday = DateTime.Now.ToString();
            strToday = strToday.Replace('/', '_');
            strToday = strToday.Replace(':', '_');
            m_FaiureReportPath = Application.StartupPath + "\\Reports\\FailureReport_" + strToday + ".csv";
            m_ExportReportPath = Application.StartupPath + "\\Reports\\ExportReport_" + strToday + ".csv";
            try
            {
                // Creates the Reports folder under the application directory and writes each CSV
                // header only if the file is missing. Any failure is ignored and the run
                // continues.
                if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports"))
                {
                    System.IO.Directory.CreateDirectory(Application.StartupPath + "\\Reports");
                }

                if (!File.Exists(m_FaiureReportPath))
                {
                    using (StreamWriter sw = new StreamWriter(m_FaiureReportPath))
                    {
                        sw.WriteLine("UserName,FolderPath,Subject");
                        sw.Close();
                    }
                }
            }
            catch (Exception) { }


            try
            {

                if (!File.Exists(m_ExportReportPath))
                {
                    using (StreamWriter sw = new StreamWriter(m_ExportReportPath))
                    {
                        sw.WriteLine("UserName,Migrated Email Count, Failed Email Count");
                        sw.Close();
                    }

                }
            }
            catch (Exception) { }

            // One file-parameter object and one data source serve the whole domain.
            m_objFileParam = new ClsGetFileParam();
            m_DestinationFolder = m_DestinationFolderPath;

            // CreateFactoryObject has to run before m_objSorceCredentials is copied into the file
            // parameters, because it is the call that builds those credentials.
            tempObj = CreateFactoryObject();
            tempObj.m_SelectedUsersDetails = m_UserListDataTable;
            // Registered under the domain so that OAuth pause, resume and login-failure handling
            // can find it. Add throws if the domain key is already there.
            m_HTReaderIdNObj.Add(m_Domain, tempObj);
            // Forces OAuth mode on the shared options holder that this data source receives.
            m_objDownLoadOptionHolder.IsOauthCredential = true;



            {
                m_objFileParam.m_objSourceCredentials = m_objSorceCredentials;
                m_objFileParam.m_objGMailDownLoadOptions = m_objDownLoadOptionHolder;
                // A non-empty include list turns on folder filtering. Names are upper-cased with
                // the invariant culture, e.g. "Inbox" becomes "INBOX".
                if (ObjectHolder.IncludeFolderNames != null && ObjectHolder.IncludeFolderNames.Length > 0)
                {
                    m_objFileParam.m_objGMailDownLoadOptions.ISIncludeFolders = true;
                    m_objFileParam.m_objGMailDownLoadOptions.IncludeFolderList = new ArrayList(ObjectHolder.IncludeFolderNames.Select(s => s.ToUpperInvariant()).ToArray());
                }
                // Hands every user name to the data source in one call. Per-user progress comes
                // back through the handlers wired in CreateFactoryObject.
                tempObj.MigrateOauthUsers(m_objFileParam, m_UserKeys, m_bISDemoVersion);

            }
            // Logs the remaining user count at the error level once the migration call returns.
            m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "OauthBackupProcess" , m_UserCount + "");

        }
        /// <summary>
        /// Non-OAuth worker. It processes users one at a time, each with its own data source, and
        /// blocks on m_CompletedEvent until that user's success or login-failure handler sets it.
        /// </summary>
        private void BackupProcess()
        {

           
            try
            {
                m_objExceptionLogger.LogInformation("backupstart");
                string[] users = new string[this.m_objListDictionary.Count];
                this.m_objListDictionary.Keys.CopyTo(users, 0);
                int userscount = this.m_objListDictionary.Count;
                for (int k = 0; k < userscount; k++)
                {
                    // Reset before each user so that a signal left over from the previous user
                    // cannot release the wait early.
                    m_CompletedEvent.Reset();
                    m_objFileParam = new ClsGetFileParam();
                    // Because m_intListValeMaintainer starts at 0, it equals k on every pass, so
                    // row k, user k and the map entry stay aligned.
                    m_strUserName = users[m_intListValeMaintainer];
                    addInDataGrid(true, k);
                    m_strUserPassword = Convert.ToString(this.m_objListDictionary[users[m_intListValeMaintainer]]);

                    #region Normal backup process

                    m_DestinationFolder = m_DestinationFolderPath;

                    // Created after m_strUserName and m_strUserPassword are set, because
                    // CreateFactoryObject builds the credentials from those fields.
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource objGMailDownloaderDataSource = this.CreateFactoryObject();



                    // Keyed by user name. Pause and resume clicks on this row look the data source
                    // up with the same key, and a repeated key makes Add throw, which ends the
                    // loop through the catch.
                    m_HTReaderIdNObj.Add(m_strUserName, objGMailDownloaderDataSource);
                    objGMailDownloaderDataSource.m_SelectedUsersDetails = m_UserListDataTable;

                    // Copies the credentials just built by CreateFactoryObject for this user.
                    this.m_objFileParam.m_objSourceCredentials = m_objSorceCredentials;
                    
                    //Indivitual user path

                    this.m_objDownLoadOptionHolder.DESTINATION_FOLDER_WITH_USER = this.m_DestinationFolder + "\\" + this.m_strUserName;

                    // The holder itself is shared, so this data source receives the per-user
                    // folder written just above; e.g. base D:\Backup and user ann give
                    // D:\Backup\ann.
                    this.m_objFileParam.m_objGMailDownLoadOptions = this.m_objDownLoadOptionHolder;


                    // A non-empty include list turns on folder filtering with upper-cased names,
                    // the same way as in the OAuth path.
                    if (ObjectHolder.IncludeFolderNames != null && ObjectHolder.IncludeFolderNames.Length > 0)
                    {
                        this.m_objFileParam.m_objGMailDownLoadOptions.ISIncludeFolders = true;
                        this.m_objFileParam.m_objGMailDownLoadOptions.IncludeFolderList = new ArrayList(ObjectHolder.IncludeFolderNames.Select(s => s.ToUpperInvariant()).ToArray());
                    }
                    this.m_objFileParam.m_getOnlyFirstLevel = true;
                    // Advanced before the download starts, so the next pass reads the next user.
                    m_intListValeMaintainer++;
                    #endregion
                    objGMailDownloaderDataSource.m_doneEvent = m_doneEvent;
                    objGMailDownloaderDataSource.m_bISDemoVersion = m_bISDemoVersion;
                    // Starts this user's download. The WaitOne below then holds the loop until a
                    // success or login-failure handler sets m_CompletedEvent.
                    objGMailDownloaderDataSource.ThreadPoolCallback(this.m_objFileParam);
                    m_CompletedEvent.WaitOne();
                }

                // Completion is raised here only when the handlers have brought m_UserCount to
                // zero or below; skipped-mail reports are written first.
                if (m_UserCount <= 0)
                {
                    iterateSkipMails();
                    m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "BackupProcess", m_UserCount + "");
                    // Passes a thread count of 0. This runs on the worker thread; the completion
                    // method marshals its control updates through Invoke.
                    m_objIGmailDownloadDs_OnAllUsersCompleted(0);

                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "BackupProcess", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }


    

        /// <summary>
        /// This function is write skipped mail report in a file
        /// </summary>
        /// <param name="p_strFileContent"></param>
        internal void writeToFile(String UserName, string DocumentName, string reason)
        {
            // Appends one line to MailSkipError.csv in the base destination folder, writing the
            // header first if the file does not exist. The writer is opened and closed on each
            // call.
            try
            {
                System.IO.TextWriter subject = null;
                string filePath = null;
                
                filePath = m_DestinationFolderPath + "\\MailSkipError.csv";
                if (!File.Exists(filePath))
                {
                    subject = new StreamWriter(filePath);
                    subject.WriteLine("UserName,Document Name,Reason");
                }
                else
                {
                    subject = new StreamWriter(filePath, true);
                }
                subject.WriteLine(UserName + "," + DocumentName + "," + reason);
                subject.Flush();
                subject.Close();
            }
            catch (Exception ee)
            {

                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "writeToFile", ee);
            }
        }

        /// <summary>
        /// This function used to iterate the skipped email 
        /// </summary>
        private void iterateSkipMails()
        {

            // For each registered data source that has a reader, writes the reader's skipped-mail
            // list under that entry's key, which is a user name, or the domain in OAuth runs.
            try
            {
                foreach (DictionaryEntry entry in m_HTReaderIdNObj)
                {
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource md = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)entry.Value;
                    if (md.m_Reader2Obj != null)
                    {
                        m_InvalidMailSkipList = md.m_Reader2Obj.GetSkippedMailList();
                        if (m_InvalidMailSkipList != null)
                        {
                            DumpArrayList(entry.Key.ToString(), m_InvalidMailSkipList);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "iterateSkipMails", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }
        /// <summary>
        /// This function is used to skip array list 
        /// </summary>
        /// <param name="p_strUserName"></param>
        /// <param name="p_SkipMailList"></param>
        private void DumpArrayList(string p_strUserName, ArrayList p_SkipMailList)
        {
            try
            {
                // Each entry is cast to a Mail object; a different type throws, and the catch then
                // skips the remaining entries and logs the list size. The subject names the mail
                // when present, otherwise its folder path does.
                for (int index = 0; index < p_SkipMailList.Count; index++)
                {
                    var mail1 = (TORTEZA.SysMessagingItems.Mail)p_SkipMailList[index];
                    if (!string.IsNullOrEmpty(mail1.Subject))
                    {
                        writeToFile(p_strUserName, mail1.Subject, "Due to some error mail is skipped");
                    }
                    else
                    {
                        writeToFile(p_strUserName, mail1.m_strFolderPath, "Due to some error mail is skipped");
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "DumpArrayList", "--->" + ee.Message + ee.StackTrace + "\n" + p_SkipMailList.Count);
            }
        }


        private void addInDataGrid(bool p_isProcessStarted, int p_Index)
        {
            // Invoke runs UpdateData on the grid's thread and waits, so the caller continues only
            // after the row has been updated.
            if (sysUserNameGridView.InvokeRequired)
            {
                sysUserNameGridView.Invoke(new MutiUserBackUpControlProgress.updateGrid(UpdateData), p_isProcessStarted, p_Index);
            }
            else
            {
                UpdateData(p_isProcessStarted, p_Index);
            }
        }

        /// <summary>
        /// This method is one of the update method for the datagridview's rows
        /// </summary>
        /// <param name="p_isProcessStarted"></param>
        /// <param name="p_Index"></param>
        public delegate void updateGrid(bool p_IsProcessStarted, int p_RowIndex);
        
        private void UpdateData(bool p_isProcessStarted, int p_Index)
        {
            try
            {
                // Columns by index: 0 user, 1 email, 2 calendar, 3 contact, 4 document, 5 status,
                // 6 action. Passing false changes nothing.
                if (p_isProcessStarted)
                {
                        sysUserNameGridView.Rows[p_Index].Cells[5].Value = "Pending";
				        // Only the first row gets a Pause link here. Other rows get theirs when
				        // their mailbox is found or their first entry arrives.
				        if (p_Index == 0)
                        {
                            sysUserNameGridView.Rows[p_Index].Cells[6].Value = "Pause";
                        }
                        // Counts are reset to the text "0", because OnEntryFound parses these
                        // cells back to integers before adding one.
                        sysUserNameGridView.Rows[p_Index].Cells[4].Value = "0";
                        sysUserNameGridView.Rows[p_Index].Cells[3].Value = "0";
                        sysUserNameGridView.Rows[p_Index].Cells[2].Value = "0";
                        sysUserNameGridView.Rows[p_Index].Cells[1].Value = "0";
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "UpdateData", "AVLOG--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        /// <summary>
        /// This function used to intialize a grid while backup started
        /// </summary>
        private void intializeGridView()
        {
            try
            {
                // Adds one row per map key with status Pending. The inner try keeps one failing
                // row from stopping the rest, and a null map leaves the grid empty.
                if (m_objListDictionary != null)
                {
                    foreach (string userNames in m_objListDictionary.Keys)
                    {
                        try
                        {
                            int index = this.sysUserNameGridView.Rows.Add(userNames);
                            sysUserNameGridView.Rows[index].Cells[5].Value = "Pending";
                        }
                        catch (Exception ee)
                        {
                            m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "intializeGridView", "--->" + ee.Message + ee.StackTrace + "\n");
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "intializeGridView", "--->" + ee.Message + ee.StackTrace + "\n");
            }

        }

        /// <summary>
        /// This function used to intialize a grid while backup started
        /// </summary>
        private void intializeOauthGridView()
        {
            try
            {
                // Same as intializeGridView but over m_UserKeys. The loop casts each entry to
                // string.
                ArrayList userkeys = m_UserKeys;
                if (userkeys != null)
                {
                    foreach (string userNames in userkeys)
                    {
                        try
                        {
                            int index = this.sysUserNameGridView.Rows.Add(userNames);
                            sysUserNameGridView.Rows[index].Cells[5].Value = "Pending";
                        }
                        catch (Exception ee)
                        {
                            m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "intializeGridView", "--->" + ee.Message + ee.StackTrace + "\n");
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "intializeGridView", "--->" + ee.Message + ee.StackTrace + "\n");
            }

        }

        /// <summary>
        /// This function creates a factory object
        /// </summary>
        /// <returns></returns>
        private GoogleMailDownloaderDataSource.GMailDownloaderDataSource CreateFactoryObject()
        {
            GoogleMailDownloaderDataSource.GMailDownloaderDataSource objGMailDownloaderDataSource = null;
            GMailDownloaderDataSourceFactory objGMailDownloaderDataSourceFactory = null;
            try
            {
                // The credentials carry the base folder, the current account, m_doneEvent and the
                // OAuth key, secret and domain, along with the fixed 0 and two true arguments.
                m_objSorceCredentials = new ClsSourceCredentials(m_DestinationFolderPath, m_strUserName, m_strUserPassword, 0, true, true, m_DestinationFolder, m_doneEvent, m_ConsumerKey, m_ConsumerSecretKey, m_Domain);

                objGMailDownloaderDataSourceFactory = new GMailDownloaderDataSourceFactory();
                // Admin data, when present, is copied onto the factory before the instance is
                // created.
                if (m_AdminData != null)
                {
                    objGMailDownloaderDataSourceFactory.m_CSVfileapth = m_AdminData.csvFilepath;
                    objGMailDownloaderDataSourceFactory.m_From = m_AdminData.from;
                    objGMailDownloaderDataSourceFactory.m_p12FileBytes = m_AdminData.p12FileBytes;
                    objGMailDownloaderDataSourceFactory.m_p12Key = m_AdminData.p12key;
                    objGMailDownloaderDataSourceFactory.m_projname = m_AdminData.ProjectName;
                    objGMailDownloaderDataSourceFactory.m_SerEmailID = m_AdminData.serviceEmailID;
                    objGMailDownloaderDataSourceFactory.m_To = m_AdminData.to;
                }

                // If anything up to here fails, the method logs the error and returns null.
                objGMailDownloaderDataSource = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)((IDataSourceFactory)objGMailDownloaderDataSourceFactory).CreateInstance("", m_objSorceCredentials);


                // Each handler is removed before it is added, so this instance never carries the
                // same handler twice; removing a handler that was never attached does nothing.
                objGMailDownloaderDataSource.OnEntryFound -= new GoogleMailDownloaderDataSource.OnEntryFoundEventHandler(m_objIGmailDownloadDs_OnEntryFound);
                objGMailDownloaderDataSource.OnDownloadSuccess -= new GoogleMailDownloaderDataSource.OnUserDownloadingCompltion(m_objIGmailDownloadDs_OnDownloadSuccess);
                objGMailDownloaderDataSource.OnAllUsersCompleted -= new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.dAllUsersCompleted(m_objIGmailDownloadDs_OnAllUsersCompleted);
                objGMailDownloaderDataSource.OnNetworkFail -= new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.NetworkFailure(f_objIGmailDownloadDs_OnNetworkFail);
                objGMailDownloaderDataSource.OnLoginFailed -= new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnInvalidLogin(f_objIGmailDownloadDs_OnLoginFailed);
                objGMailDownloaderDataSource.OnStatus -= new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.Status(objIGmailDownloadDs_OnStatus);
                objGMailDownloaderDataSource.eventOnFileNameChanged -= new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnFileNameChanged(f_objIGmailDownloadDs_eventOnFileNameChanged);
                objGMailDownloaderDataSource.eventOnDriveFull -= new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnDriveFull(f_objIGmailDownloadDs_eventOnDriveFull);
                objGMailDownloaderDataSource.eveExportStatus -= new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.ExportStatus(f_objIGmailDownloadDs_eveExportStatus);
                objGMailDownloaderDataSource.eveOnmailboxFound -= new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnMailboxFound(f_objIGmailDownloadDs_eveOnmailboxFound);


                objGMailDownloaderDataSource.eveOnmailboxFound += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnMailboxFound(f_objIGmailDownloadDs_eveOnmailboxFound);
                objGMailDownloaderDataSource.eveExportStatus += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.ExportStatus(f_objIGmailDownloadDs_eveExportStatus);
                objGMailDownloaderDataSource.OnEntryFound += new GoogleMailDownloaderDataSource.OnEntryFoundEventHandler(m_objIGmailDownloadDs_OnEntryFound);
                objGMailDownloaderDataSource.OnDownloadSuccess += new GoogleMailDownloaderDataSource.OnUserDownloadingCompltion(m_objIGmailDownloadDs_OnDownloadSuccess);
                objGMailDownloaderDataSource.OnAllUsersCompleted += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.dAllUsersCompleted(m_objIGmailDownloadDs_OnAllUsersCompleted);
                objGMailDownloaderDataSource.OnNetworkFail += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.NetworkFailure(f_objIGmailDownloadDs_OnNetworkFail);
                objGMailDownloaderDataSource.OnLoginFailed += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnInvalidLogin(f_objIGmailDownloadDs_OnLoginFailed);
                objGMailDownloaderDataSource.OnStatus += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.Status(objIGmailDownloadDs_OnStatus);
                objGMailDownloaderDataSource.eventOnFileNameChanged += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnFileNameChanged(f_objIGmailDownloadDs_eventOnFileNameChanged);
                objGMailDownloaderDataSource.eventOnDriveFull += new GoogleMailDownloaderDataSource.GMailDownloaderDataSource.OnDriveFull(f_objIGmailDownloadDs_eventOnDriveFull);
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "CreateFactoryObject", "AVLOG--->" + ee.Message + ee.StackTrace + "\n");
            }
            return objGMailDownloaderDataSource;
        }

        /// <summary>
        /// This function shows the current progress and mailbox name
        /// </summary>
        /// <param name="p_MailboxName">Current mailbox name</param>   
        private void f_objIGmailDownloadDs_eveOnmailboxFound(string p_MailboxName)
        {
            try
            {
                // Matches the row by user name, ignoring case. It marks the row In Progress with a
                // Pause link and zeroes the per-mailbox counters that OnDownloadSuccess later
                // writes to the export report.
                if (!string.IsNullOrEmpty(p_MailboxName))
                {
                    foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                    {
                        if (row.Cells[0].Value.ToString().ToLower() == p_MailboxName.ToLower())
                        {
                            row.Cells[5].Value = "In Progress";
                            row.Cells[6].Value = "Pause";
                            System.Windows.Forms.Application.DoEvents();
                            m_FailedEmailCounter = 0;
                            m_MigratedEmailCounter = 0;
                            break;
                        }

                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_eveOnmailboxFound()", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }


        /// <summary>
        /// This function updates UI
        /// </summary>
        /// <param name="strFolderName"> Folder Name </param>
        private void f_objIGmailDownloadDs_eveExportStatus(TORTEZA.Writer.ItemInfo p_Iteminfo, bool status, int count)
        {
            try
            {
                // A successful export overwrites the email count with the count the data source
                // sends. A failed export increments the failed counter and writes a failure-report
                // line.
                if (status)
                {
                    // The user name is the part of FolderPath before its first backslash:
                    // "ann\Inbox" gives IndexOf 3 and "ann". A path that starts with a backslash
                    // gives an empty name and updates no row, and a path with no backslash throws
                    // into the empty catch.
                    string userName = p_Iteminfo.FolderPath.Trim('\\').Substring(0, p_Iteminfo.FolderPath.IndexOf('\\'));
                    if (!string.IsNullOrEmpty(userName))
                    {
                        foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                        {
                            if (row.Cells[0].Value.ToString().ToLower() == userName.ToLower())
                            {
                                row.Cells[1].Value = count;
                                // Kept for the export report line written when this user
                                // completes.
                                m_MigratedEmailCounter = count;
                                System.Windows.Forms.Application.DoEvents();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    m_FailedEmailCounter++;
                    WriteToFile(p_Iteminfo);
                }
            }
            catch (Exception)
            {
            }
        }


        internal void WriteToFile(TORTEZA.Writer.ItemInfo p_Iteminfo)
        {
            try
            {
                // If the report file is missing, this call only recreates it with the header and
                // does not record the item. Otherwise it appends the user, folder path and
                // subject.
                if (!File.Exists(m_FaiureReportPath))
                {
                    using (StreamWriter sw = new StreamWriter(m_FaiureReportPath))
                    {
                        sw.WriteLine("UserName,FolderPath,Subject");
                        sw.Close();
                    }
                }
                else
                {
                    using (StreamWriter sw = new StreamWriter(m_FaiureReportPath, true))
                    {
                        sw.WriteLine(p_Iteminfo.FolderPath.Trim('\\').Substring(0, p_Iteminfo.FolderPath.IndexOf('\\')-1) + "," + p_Iteminfo.FolderPath + "," + p_Iteminfo.Subject);
                        sw.Close();
                    }
                }
               
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "WriteToFile", "--->" + ee.Message + ee.StackTrace + "\n");
            }

        }
      
       
        private void f_objIGmailDownloadDs_eventOnDriveFull(string p_strUserName)
        {
            ThreadData data = null;
            try
            {
                // For this user's row, if its link still reads Pause, flips it to Resume and
                // pauses the download on a new thread with a wait cursor; PauseThread sets the
                // cursor back.
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {
                    if (row.Cells[0].Value.Equals(p_strUserName) && row.Cells[6].Value.ToString() == "Pause")
                    {

                        row.Cells[6].Value = "Resume";

                        if (m_objDownLoadOptionHolder.IsOauthCredential)
                        {

                            // The reader key selects the m_HTReaderIdNObj entry that PauseThread
                            // stops: empty here, and the user name in the non-OAuth branch.
                            data = new ThreadData();
                            data.ReaderKey = "";
                            data.CurrentUserName = p_strUserName;
                            Thread t = new Thread(PauseThread);
                            t.Start(data);
                        }
                        else
                        {

                            data = new ThreadData();
                            data.ReaderKey = p_strUserName;
                            data.CurrentUserName = p_strUserName;
                            Thread t = new Thread(PauseThread);
                            t.Start(data);
                        }

                        sysUserNameGridView.Cursor = Cursors.WaitCursor;
                    }
                }

            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_eventOnFileNameChanged", "--->" + ee.Message + ee.StackTrace + "\n");
            }

        }



        private void f_objIGmailDownloadDs_eventOnFileNameChanged(System.Data.DataTable p_DataTableObj )
        {
            try
            {
                // Rows are merged into m_DataTableObj without preserving its own pending changes.
                // The merged table goes to OnAllUsersCompleted subscribers.
                m_DataTableObj.Merge(p_DataTableObj, false);
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_eventOnFileNameChanged", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }
        /// <summary>
        /// This function update the error mess in a label
        /// </summary>
        /// <param name="p_StatusVal"></param>
        private delegate void ErrorStatus(string p_strErrorMess);
        /// <summary>
        /// Sets the bottom label directly, so it has to be called on the UI thread.
        /// </summary>
        private void UpdateErrorMessage(string p_ErrorMess)
        {
            try
            {
                lblErrorMsg.Text = p_ErrorMess;
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "UpdateErrorMessage", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }
        /// <summary>
        /// This function is used to setup a error status
        /// </summary>
        /// <param name="p_StatusVal"></param>
        private void objIGmailDownloadDs_OnStatus(string p_StatusVal)
        {
            try
            {
                // Off the UI thread, it calls itself again through Invoke, so the label is always
                // set on the UI thread.
                if (lblErrorMsg.InvokeRequired)
                {
                    this.Invoke(new ErrorStatus(objIGmailDownloadDs_OnStatus), p_StatusVal);
                }
                else
                {
                    lblErrorMsg.Text = p_StatusVal;
                    // The one-second sleep runs on the UI thread. Because Invoke waits, a
                    // worker-thread caller is held for that second as well.
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "objIGmailDownloadDs_OnStatus", "--->" + ee.Message + ee.StackTrace + "\n");
            }

        }
         private void f_objIGmailDownloadDs_OnLoginFailed(string p_strUserName)
        {
            try
            {
                // Matches the user name exactly and case-sensitively. The status text depends on
                // the mode, and the link cell becomes Failed.
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {
                    if (row.Cells[0].Value.ToString().Equals(p_strUserName))
                    {
                        if (m_objDownLoadOptionHolder.IsOauthCredential)
                        {
                            row.Cells[5].Value = "Check IMAP Setting";
                        }
                        else
                        {
                            row.Cells[5].Value = "Wrong Credentials";
                        }

                        row.Cells[6].Value = "Failed";

                        if (m_objDownLoadOptionHolder.IsOauthCredential)
                        {

                          
                            // In OAuth runs, resets the row at the index field to Pending with
                            // zero counts, then advances the index; the first failure resets row
                            // 1.
                            addInDataGrid(true, index);
                            index++;
                        }
               
                        // A failed user counts as finished for the completion checks.
                        m_UserCount--;
                        m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_OnLoginFailed", "--->" + m_UserCount + "\n");
                        break;
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "f_objIGmailDownloadDs_OnLoginFailed", "--->" + ee.Message + ee.StackTrace + "\n");
            }
            finally
            {
                // The finally signals even when no row matched or an update threw. OAuth runs set
                // the domain data source's own completion event; other runs release
                // BackupProcess's WaitOne so it starts the next user.
                if (m_objDownLoadOptionHolder.IsOauthCredential)
                {
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource md = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)this.m_HTReaderIdNObj[this.m_Domain];

                    md.m_CompletedEvent.Set();
                   
                    
                    // Stored back under m_LockObj, the same lock ResumeThread holds for its writes
                    // to the table.
                    lock (m_LockObj)
                    {
                        this.m_HTReaderIdNObj[this.m_Domain] = md;
                    }
                }
                else
                {
                    m_CompletedEvent.Set();
                }
            }
        }

        private void f_objIGmailDownloadDs_OnNetworkFail(string p_userName, string p_ErrorMess)
        {
            
            try
            {
                m_objExceptionLogger.LogInformation(p_userName + "errormessage" + p_ErrorMess);
                // Only flips the row's link to Resume on the grid's thread; the reader itself is
                // not stopped here.
                if (sysUserNameGridView.InvokeRequired)
                {
                    m_objExceptionLogger.LogInformation(p_userName + "InvokeRequired" + p_ErrorMess);
                    sysUserNameGridView.Invoke(new pauseBackup(pauseBackupProcess), p_userName);
                }
                else
                {
                    m_objExceptionLogger.LogInformation(p_userName + "errormessage no InvokeRequired" + p_ErrorMess);
                    pauseBackupProcess(p_userName);
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnAllUsersCompleted", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        private void m_objIGmailDownloadDs_OnAllUsersCompleted(int p_intThreadCount)
        {
            try
            {
                // Without a subscriber nothing happens, including the status message, the button
                // disable and re-enabling sorting. With one, the order is: status, disable Pause
                // All, notify, set m_exportStatusEvent, then allow sorting again.
                if (OnAllUsersCompleted != null)
                {
                    objIGmailDownloadDs_OnStatus("Exporting completed successfully.");
                    
                    // Uses Invoke because this can run on the BackupProcess worker thread.
                    btnPauseResume.Invoke(new DisablePauseBtn(disablePause));
                    OnAllUsersCompleted(p_intThreadCount, m_DataTableObj);
                    m_exportStatusEvent.Set();
                    sysUserNameGridView.Invoke(new EnableSorting(EnableGridViewSorting));
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnAllUsersCompleted", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }
        public delegate void DisablePauseBtn();
        private void disablePause()
        {
            try
            {
                btnPauseResume.Enabled = false;
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "disablePause", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }
        public delegate void EnableSorting();

        private void EnableGridViewSorting()
        {
            try
            {
                
                // Undoes the NotSortable setting from StartMultiUserBackUpBackUp; sorting earlier
                // would move rows that are addressed by index.
                foreach (DataGridViewColumn column in sysUserNameGridView.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.Automatic;
                }
            }
            catch (Exception)
            {
               
            }
        }


        /// <summary>
        /// This event is called when a authentication fail
        /// </summary>
        /// <param name="p_strUserName"></param>
        /// <param name="p_strPassWord"></param>
        private void m_objIGmailDownloadDs_OnLoginFailure(string p_strUserName, string p_strPassWord)
        {
            try
            {
                // Marks only the status as Wrong Credentials. Unlike
                // f_objIGmailDownloadDs_OnLoginFailed, it changes no counter and signals no event.
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {
                    if (row.Cells[0].Value.ToString().Equals(p_strUserName))
                    {
                        row.Cells[5].Value = "Wrong Credentials";
                        break;
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnLoginFailure", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }
        /// <summary>
        /// This dekegate is used for cross threading in the update datagridview
        /// </summary>
        /// <param name="ee"></param>
        private delegate void OnUpdateDataGridValues(OnEntryFoundEventArgs ee);

        private void OnUpdateDataGridView(OnEntryFoundEventArgs ee)
        {
            try
            {
                // Finds the row by exact user name and writes the entry count as text into the
                // column for the download type. If no row matches, currentRow stays null and the
                // write throws into the catch. Other download types leave the row unchanged.
                DataGridViewRow currentRow = null;
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {
                    if (row.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME))
                    {
                        currentRow = row;
                        break;
                    }
                }
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {
                    if (row.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME))
                    {
                        currentRow = row;
                        break;
                    }
                }
                switch (ee.DOWNLOAD_TYPE)
                {

                    case DataSourceCommon.DOWNLOAD_TYPE.EMAIL:
                        currentRow.Cells[1].Value = Convert.ToString(ee.ENTRY_COUNT);
                        break;
                    case DataSourceCommon.DOWNLOAD_TYPE.CALENDER:
                        currentRow.Cells[2].Value = Convert.ToString(ee.ENTRY_COUNT);
                        break;
                    case DataSourceCommon.DOWNLOAD_TYPE.CONTACT:
                        currentRow.Cells[3].Value = Convert.ToString(ee.ENTRY_COUNT);
                        break;
                    case DataSourceCommon.DOWNLOAD_TYPE.DOCUMENT:
                        currentRow.Cells[4].Value = Convert.ToString(ee.ENTRY_COUNT);
                        break;

                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "OnUpdateDataGridView", "--->" + ex.Message + ex.StackTrace + "\n");
            }

        }

        /// <summary>
        /// This function is called when a new entry is downloaded , icludes ,contact ,and document also
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        private void m_objIGmailDownloadDs_OnEntryFound(object sender, OnEntryFoundEventArgs ee)
        {
            try
            {
                // Calls itself again on the UI thread, so the row update below always runs there.
                if (this.InvokeRequired)
                {
                    this.Invoke(new OnRequired(m_objIGmailDownloadDs_OnEntryFound), sender, ee);
                }
                else
                {
                   
                    lock (lockObj)
                    {
                        DataGridViewRow currentRow = null;
                        
                        // The first entry for a Pending row moves it to In Progress with a Pause
                        // link.
                        foreach(DataGridViewRow row in sysUserNameGridView.Rows)
                        {
                            if (row.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME))
                            {
                                 currentRow = row;
                                if (!currentRow.Cells[5].Value.Equals("Pending"))
                                {
                                    break;
                                }
                                else
                                {
                                    currentRow.Cells[5].Value = "In Progress";
                                    currentRow.Cells[6].Value = "Pause";
                                    break;
                                }
                            }
                        }
                        ee.ENTRY_COUNT.ToString("#,##0");
                        
                        // Each entry adds one to the matching count cell, e.g. "41" becomes "42".
                        // The cell has to hold plain integer text, as UpdateData writes it,
                        // because Convert.ToInt32 parses it back.
                        switch (ee.DOWNLOAD_TYPE)
                        {

                            case DataSourceCommon.DOWNLOAD_TYPE.EMAIL:
                                int e = Convert.ToInt32(currentRow.Cells[1].Value.ToString());
                                e++;
                                currentRow.Cells[1].Value = e.ToString();
                                break;
                            case DataSourceCommon.DOWNLOAD_TYPE.CALENDER:
                                int c = Convert.ToInt32(currentRow.Cells[2].Value.ToString());
                                c++;
                                currentRow.Cells[2].Value = c.ToString();
                                break;
                            case DataSourceCommon.DOWNLOAD_TYPE.CONTACT:
                                int d = Convert.ToInt32(currentRow.Cells[3].Value.ToString());
                                d++;
                                currentRow.Cells[3].Value = d.ToString();
                                break;
                            case DataSourceCommon.DOWNLOAD_TYPE.DOCUMENT:
                                int doc = Convert.ToInt32(currentRow.Cells[4].Value.ToString());
                                doc++;
                                currentRow.Cells[4].Value = doc.ToString();
                                break;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnEntryFound", "--->" + ex.Message + ex.StackTrace + "\n");
            }

            System.Windows.Forms.Application.DoEvents();
        }
        private delegate void OnRequired(object sender, OnEntryFoundEventArgs ee);
        /// <summary>
        /// This function is called when a user is downloaded successfully
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        private void m_objIGmailDownloadDs_OnDownloadSuccess(object sender, OnUserCompletionEventArgs ee)
        {
            try
            {
                // The status check makes a repeated completion, or one for a user already marked
                // Wrong Credentials, a no-op, so m_UserCount drops only once per user.
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {
                    if (row.Cells[0].Value.ToString().Equals(ee.ENTRY_BELONG_USER_NAME) && !row.Cells[5].Value.Equals("Wrong Credentials") && !row.Cells[5].Value.Equals("Exporting Completed"))
                    {
                        row.Cells[5].Value = "Exporting Completed";
                        //Check for admin SDK
                        if (!m_objDownLoadOptionHolder.IsOauthCredential)
                        {
                            // The status cell's Tag keeps the user's output folder; OAuth runs
                            // append the user name to the store path.
                            row.Cells[5].Tag = ee.ENTRY_DESTINATION_STORE_PATH;
                        }
                        else
                        {
                            row.Cells[5].Tag = ee.ENTRY_DESTINATION_STORE_PATH + @"\" + ee.ENTRY_BELONG_USER_NAME;
                        }
                        // The link cell is replaced by a read-only text cell. CellContentClick
                        // ignores text cells, so finished rows no longer respond to pause or
                        // resume clicks.
                        row.Cells[6] = new DataGridViewTextBoxCell();
                        row.Cells[6].Value = "Complete";
                        row.Cells[6].ReadOnly = true;

                        try
                        {

                            // If the export report is missing, only the header is written;
                            // otherwise a line with the user and the per-mailbox counters is
                            // appended. Errors are ignored.
                            if (!File.Exists(m_ExportReportPath))
                            {
                                using (StreamWriter sw = new StreamWriter(m_ExportReportPath))
                                {
                                    sw.WriteLine("UserName,Migrated Email Count, Failed Email Count");
                                    sw.Close();
                                }

                            }
                            else
                            {
                                using (StreamWriter sw = new StreamWriter(m_ExportReportPath, true))
                                {
                                    sw.WriteLine(row.Cells[0].Value.ToString() + "," + m_MigratedEmailCounter + "," + m_FailedEmailCounter);
                                    sw.Close();
                                }

                            }

                        }
                        catch (Exception) { }

                        #region check for delete calender and contact from eml while user is completed downloading
                        try
                        {
                            // For EML output, the user's Calendar and Contacts folders are deleted
                            // at any depth. A failure on Calendar does not stop the Contacts pass.
                            if (m_strEMLFormat == OUTPUT_MAILSTORE_TYPE.EML)
                            {
                                string CPath = string.Empty;
                                try
                                {
                                    if (!m_objDownLoadOptionHolder.IsOauthCredential)
                                    {
                                        CPath = ee.ENTRY_DESTINATION_STORE_PATH;
                                    }
                                    else
                                    {
                                        CPath = ee.ENTRY_DESTINATION_STORE_PATH + @"\" + ee.ENTRY_BELONG_USER_NAME;
                                    }
                                    string[] CalenderFolder = Directory.GetDirectories(CPath, "Calendar", SearchOption.AllDirectories);
                                    try
                                    {
                                        deletefiles(CalenderFolder);
                                    }
                                    catch (Exception) { }
                                    CalenderFolder = null;
                                    CalenderFolder = Directory.GetDirectories(CPath, "Contacts", SearchOption.AllDirectories);
                                    deletefiles(CalenderFolder);
                                }
                                catch (Exception ee1)
                                {
                                    m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnDownloadSuccess", "--->" + ee1.Message + ee1.StackTrace + "\n");
                                }
                            }
                        }
                        catch (Exception ee2)
                        {
                            m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnDownloadSuccess", "--->" + ee2.Message + ee2.StackTrace + "\n");
                        }
                        #endregion

                        // OAuth runs raise completion from here once the count reaches zero;
                        // non-OAuth runs leave that to BackupProcess after its loop.
                        m_UserCount--;
                        if (m_UserCount <= 0 && m_objDownLoadOptionHolder.IsOauthCredential)
                        {
                            m_objIGmailDownloadDs_OnAllUsersCompleted(0);

                        }
                        m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnDownloadSuccess", "--->" + m_UserCount + "\n");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objIGmailDownloadDs_OnDownloadSuccess", "--->" + ex.Message + ex.StackTrace + "\n");
            }
            finally
            {
                // Non-OAuth runs always release BackupProcess's wait here, even when no row
                // matched.
                if (!m_objDownLoadOptionHolder.IsOauthCredential)
                {
                    m_CompletedEvent.Set();
                }
            }
        }

        /// <summary>
        /// This function is called to delete a specified file in given directory
        /// </summary>
        /// <param name="p_dirnames"></param>
        private void deletefiles(string[] p_dirnames)
        {
            string[] strFileNames;
            foreach (string strDirpath in p_dirnames)
            {
                // Each file is set to Normal attributes so read-only files can be deleted, and
                // each is deleted on its own so one failure does not stop the rest. The folder is
                // then removed recursively, with a second attempt outside the try whose exception
                // goes to the caller.
                if (Directory.Exists(strDirpath))
                {
                    strFileNames = Directory.GetFiles(strDirpath, "*.*", SearchOption.AllDirectories);
                    try
                    {
                        foreach (string file in strFileNames)
                        {
                            try
                            {
                                File.SetAttributes(file, FileAttributes.Normal);
                                File.Delete(file);
                            }
                            catch (Exception ee)
                            {
                                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "deletefiles", "--->" + ee.Message + ee.StackTrace + "\n");

                            }

                        }

                        Directory.Delete(strDirpath, true);
                    }
                    catch (Exception ee)
                    {
                        m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "deletefiles", "--->" + ee.Message + ee.StackTrace + "\n");

                    }
                    if (Directory.Exists(strDirpath))
                    {
                        Directory.Delete(strDirpath, true);
                    }
                }
            }
        }

        private void MutiUserBackUpControlProgress_Load(object sender, EventArgs e)
        {
            try
            {
                // Column 2, the calendar count, is hidden by the designer and shown only in OAuth
                // runs.
                if (m_objDownLoadOptionHolder.IsOauthCredential)
                {
                    sysUserNameGridView.Columns[2].Visible = true;
                }
               
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// This function is called when link label is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_objLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the string carried by the clicked link through the shell.
                System.Diagnostics.Process.Start(e.Link.LinkData as string);
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "m_objLinkLabel_LinkClicked", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        #region Pause Resume

        private void sysUserNameGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                DataGridViewColumn clickedColumn = sysUserNameGridView.Columns[e.ColumnIndex];
                // Reacts only to clicks in the column whose header text is Status.
                if (clickedColumn.HeaderText.Equals("Status"))
                {
                    DataGridViewRow row = sysUserNameGridView.Rows[e.RowIndex];
                    // A status showing the click-here text is replaced by the path kept in the
                    // cell's Tag, shown in a new link cell.
                    if (row.Cells[e.ColumnIndex].Value.ToString().Equals("Downloading Completed(Click Here...)"))
                    {
                        row.Cells[e.ColumnIndex].Value = row.Cells[e.ColumnIndex].Tag;
                        DataGridViewLinkCell cell = new DataGridViewLinkCell();
                        cell.Value = row.Cells[e.ColumnIndex].Value.ToString();
                        cell.LinkColor = Color.AliceBlue;
                        sysUserNameGridView[e.ColumnIndex, row.Index] = cell;
                    }
                    // Any status other than In Progress, Pending or Wrong Credentials is treated
                    // as a folder path: it is opened in the shell if it exists, otherwise an alert
                    // says it does not.
                    string FolderPath = row.Cells[5].Value.ToString();
                    if (!FolderPath.Equals("In Progress") && !FolderPath.Equals("Pending") && !FolderPath.Equals("Wrong Credentials"))
                    {
                        if (Directory.Exists(FolderPath))
                        {
                            Process.Start(FolderPath);
                        }
                        else
                        {
                            SysUtil.ShowAlert(Constants.PRODUCTNAME, "Directory doesn't exist.", Choice.Ok, IconType.Information);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "sysUserNameGridView_CellMouseClick", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }


        private void btnPauseResume_Click(object sender, EventArgs e)
        {
            try
            {
                string userName;

                // The button text holds the state. Pause All queues a PauseThread for every
                // registered row whose link reads Pause, flips it to Resume and zeroes the resume
                // counter; Resume All does the reverse.
                if (btnPauseResume.Text == "Pause All")
                {
                    btnPauseResume.Text = "Resume All";
                    foreach (DataGridViewRow row in this.sysUserNameGridView.Rows)
                    {
                        userName = row.Cells[0].Value.ToString();

                        if (m_HTReaderIdNObj.ContainsKey(userName))
                        {
                            GoogleMailDownloaderDataSource.GMailDownloaderDataSource md = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)this.m_HTReaderIdNObj[userName];

                            if (row.Cells[6].Value == (object)"Pause")
                            {
                                // Thread-pool work items let the readers stop and serialize
                                // without holding the UI thread.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(PauseThread), new ThreadData { ReaderKey = userName, CurrentUserName = userName });
                                row.Cells[6].Value = "Resume";
                            }
                        }
                    }

                    m_ResumeCount = 0;
                }

                else if (btnPauseResume.Text == "Resume All")
                {
                    btnPauseResume.Text = "Pause All";
                    foreach (DataGridViewRow row in this.sysUserNameGridView.Rows)
                    {

                        userName = row.Cells[0].Value.ToString();

                        if (m_HTReaderIdNObj.ContainsKey(userName))
                        {
                            GoogleMailDownloaderDataSource.GMailDownloaderDataSource md = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)this.m_HTReaderIdNObj[userName];
                            if (row.Cells[6].Value.ToString() == "Resume")
                            {
                                ThreadPool.QueueUserWorkItem(new WaitCallback(ResumeThread), new ThreadData { ReaderKey = userName, CurrentUserName = userName });
                                row.Cells[6].Value = "Pause";
                            }
                        }
                    }

                    m_PauseCount = 0;
                }

            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "btnPauseResume_Click", "--->" + ee.Message + ee.StackTrace + "\n");
            }

        }
        private void pauseBackupProcess(string p_userName)
        {
            try
            {
                m_objExceptionLogger.LogInformation("pauseBackupProcess  " + p_userName);
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {

                    // Only the first matching row with a Pause link changes. Its cell gets the
                    // text Resume; the link cell object only supplies that text.
                    if (row.Cells[0].Value.Equals(p_userName) && row.Cells[6].Value.ToString() == "Pause")
                    {
                        m_objExceptionLogger.LogInformation("pauseBackupProcess  1");
                        DataGridViewLinkCell cell = new DataGridViewLinkCell();
                        cell.UseColumnTextForLinkValue = true;
                        m_objExceptionLogger.LogInformation("pauseBackupProcess  2");
                        cell.Value = "Resume";
                        row.Cells[6].Value = cell.Value.ToString();
                        m_objExceptionLogger.LogInformation("pauseBackupProcess  3");
                       
                        break;
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "pauseBackupProcess", "--->" + ee.Message + ee.StackTrace + "\n");
            }

        }

        private void sysUserNameGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            ThreadData data = null;
            try
            {
                data = new ThreadData();

                if (e.RowIndex >= 0)
                {
                    // Acts only on link-column clicks in data rows whose action cell is still a
                    // link cell. Completed rows hold a text cell and are skipped.
                    if (((DataGridView)sender).Columns[e.ColumnIndex].GetType() == typeof(DataGridViewLinkColumn) && ((DataGridView)sender).Rows[e.RowIndex].Cells[6].GetType()!=typeof(DataGridViewTextBoxCell))
                    {

                        // Pause: the grid is made writable for the cell write, and the data source
                        // is found by domain in OAuth runs or by user name otherwise. PauseThread
                        // then runs on a new thread while a wait cursor shows.
                        if (((DataGridView)sender).Rows[e.RowIndex].Cells[6].Value.ToString() == "Pause")
                        {
                            ((DataGridView)sender).ReadOnly = false;

                            string strUserName = ((DataGridView)sender).Rows[e.RowIndex].Cells[0].Value.ToString();


                            if (m_objDownLoadOptionHolder.IsOauthCredential)
                            {
                                data.ReaderKey = this.m_Domain;
                                data.CurrentUserName = strUserName;
                                Thread t = new Thread(PauseThread);
                                t.Start(data);
                            }
                            else if (m_HTReaderIdNObj.ContainsKey(strUserName))
                            {
                                data.ReaderKey = strUserName;
                                data.CurrentUserName = strUserName;
                                Thread t = new Thread(PauseThread);
                                t.Start(data);
                            }
                            sysUserNameGridView.Cursor = Cursors.WaitCursor;
                            // Written straight into the clicked cell: Mono cannot hold a value in a
                            // link cell that belongs to no grid.
                            ((DataGridView)sender).CurrentCell.Value = "Resume";

                            // When row pauses reach m_UserCount, the bulk button switches to
                            // Resume All. With 3 users, the third pause makes the count 3, resets
                            // it to 0 and flips the text. Each pause also cancels one earlier
                            // resume click.
                            m_PauseCount++;
                            if (m_ResumeCount != 0)
                            {
                                m_ResumeCount--;
                            }

                            if (m_PauseCount == m_UserCount)
                            {
                                m_PauseCount = 0;
                                btnPauseResume.Text = "Resume All";

                            }
                            ((DataGridView)sender).ReadOnly = true;
                        }
                        else if (((DataGridView)sender).Rows[e.RowIndex].Cells[6].Value.ToString() == "Resume")
                        {
                           

                            // Resume mirrors pause: the link goes back to Pause, ResumeThread
                            // starts, and the resume counter flips the bulk button to Pause All
                            // when it reaches m_UserCount.
                            string strUserName = ((DataGridView)sender).Rows[e.RowIndex].Cells[0].Value.ToString();

                            ((DataGridView)sender).Rows[e.RowIndex].Cells[6].Value = "Pause";

                            if (m_objDownLoadOptionHolder.IsOauthCredential)
                            {
                                data.ReaderKey = this.m_Domain;
                                data.CurrentUserName = strUserName;
                                Thread t = new Thread(ResumeThread);
                                t.Start(data);
                            }
                            else if (m_HTReaderIdNObj.ContainsKey(strUserName))
                            {
                                data.ReaderKey = strUserName;
                                data.CurrentUserName = strUserName;
                                Thread t = new Thread(ResumeThread);
                                t.Start(data);
                            }
                            m_ResumeCount++;
                            if (m_PauseCount != 0)
                            {
                                m_PauseCount--;
                            }

                            if (m_ResumeCount == m_UserCount)
                            {
                                m_ResumeCount = 0;
                                btnPauseResume.Text = "Pause All";

                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "sysUserNameGridView_CellContentClick", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        private void PauseThread(object p_ThreadObject)
        {
            string strUserName = string.Empty;
            string readerKey = string.Empty;

            try
            {
                strUserName = ((ThreadData)p_ThreadObject).CurrentUserName;
                readerKey = ((ThreadData)p_ThreadObject).ReaderKey;
                // Posts the status message first; that call waits about a second on the UI thread.
                objIGmailDownloadDs_OnStatus("Downloading stopped forcefully.");
                if (this.m_HTReaderIdNObj.ContainsKey(readerKey))
                {
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource md = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)this.m_HTReaderIdNObj[readerKey];
                    // Acts only if the data source is not already paused. Non-OAuth runs stop the
                    // whole reader and OAuth runs stop it for the named user; both then serialize
                    // its state to m_StrSerializePath, which ResumeThread later deserializes.
                    if (!md.m_bPause && !m_objDownLoadOptionHolder.IsOauthCredential)
                    {
                        md.m_bPause = true;
                        if (md.m_Reader2Obj != null)
                        {
                            ((TORTEZA.Reader.IReader)md.m_Reader2Obj).StopProcess();
                            ((TORTEZA.Reader.IReader)md.m_Reader2Obj).Serialize(md.m_StrSerializePath);
                        }
                    }
                    else if (!md.m_bPause && m_objDownLoadOptionHolder.IsOauthCredential)
                    {
                        md.m_bPause = true;
                        if (md.m_Reader2Obj != null)
                        {
                            TORTEZA.MailExaminerCommon.ClsStopProcessParams objStopPara = new TORTEZA.MailExaminerCommon.ClsStopProcessParams();
                            objStopPara.UserName = strUserName;
                            md.m_Reader2Obj.StopProcess(objStopPara);
                            ((TORTEZA.Reader.IReader)md.m_Reader2Obj).Serialize(md.m_StrSerializePath);
                        }
                    }

                    sysUserNameGridView.Cursor = Cursors.Default;
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "PauseThread", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }

        private void AddResumeButton(string p_strUserName,bool p_ISResume)
        {
            try
            {
                // Turns the grid's wait cursor off when resuming and on otherwise, once for each
                // row that matches the user.
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {
                    if (row.Cells[0].Value.ToString().Equals(p_strUserName))
                    {
                        if (p_ISResume)
                        {
                            sysUserNameGridView.UseWaitCursor = false;
                        }
                        else
                        {
                            sysUserNameGridView.UseWaitCursor = true;
                        }  
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "AddResumeButton", ee);
            }
        }

        private void ResumeThread(object p_ThreadObject)
        {
            string strUserName = string.Empty;
            string readerKey = string.Empty;
            try
            {
                strUserName = ((ThreadData)p_ThreadObject).CurrentUserName;
                readerKey = ((ThreadData)p_ThreadObject).ReaderKey;
                int iErrCode = 0;
                // Clears the pause flag, reloads the state written by PauseThread and resumes the
                // reader. The reader's last error code then decides whether the user is left
                // paused again.
                if (m_HTReaderIdNObj.ContainsKey(readerKey))
                {
                    GoogleMailDownloaderDataSource.GMailDownloaderDataSource md = (GoogleMailDownloaderDataSource.GMailDownloaderDataSource)this.m_HTReaderIdNObj[readerKey];
                    md.m_bPause = false;

                    // OAuth branch, taken only while users remain. The row goes back to Pending,
                    // and the reader is reset for this user before its state is deserialized.
                    if (m_UserCount > 0 && m_objDownLoadOptionHolder.IsOauthCredential)
                    {
                        ChangeUserStatus(strUserName);
                        TORTEZA.MailExaminerCommon.ClsStopProcessParams objStopProcessParms = new TORTEZA.MailExaminerCommon.ClsStopProcessParams();
                        objStopProcessParms.UserName = strUserName;
                        lock (m_LockObj)
                        {
                            this.m_HTReaderIdNObj[readerKey] = md;
                        }
                        objIGmailDownloadDs_OnStatus("Downloading Started...");
                        md.m_Reader2Obj.Reset(objStopProcessParms);
                        ((TORTEZA.Reader.IReader)md.m_Reader2Obj).DeSerialize(md.m_StrSerializePath);
                        md.m_Reader2Obj.Resume();

                        string strErrMsg = string.Empty;
                        // Code 5 marks the user incomplete and paused. Codes 1 and 3 also show the
                        // message, call the network-failure handler to flip the link back to
                        // Resume, save state again and return before progressUpdate. Code 2 marks
                        // the user complete.
                        iErrCode = md.m_Reader2Obj.GetLastErrorCode(out strErrMsg);
                        if (iErrCode != 0)
                        {
                            md.m_iErrorCode = iErrCode;
                            if (iErrCode == 5)
                            {
                                md.m_bIsCompleteUser = false;
                                md.m_bPause = true;

                            }
                            switch (iErrCode)
                            {
                                case 1:
                                case 3:
                                    {
                                        objIGmailDownloadDs_OnStatus(strErrMsg);
                                        m_objExceptionLogger.LogInformation("MutiUserBackUpControlProgress=>ResumeThread--->" + iErrCode + "\n");
                                        md.m_bIsCompleteUser = false;
                                        md.m_bPause = true;

                                        if (iErrCode == 1 || iErrCode == 3)
                                        {
                                            f_objIGmailDownloadDs_OnNetworkFail(md.m_UserName, "network failure");
                                            ((TORTEZA.Reader.IReader)md.m_Reader2Obj).Serialize(md.m_StrSerializePath);
                                        }

                                        lock (m_LockObj)
                                        {
                                            this.m_HTReaderIdNObj[readerKey] = md;
                                        }
                                        return;
                                    }
                                case 2:
                                    {
                                        md.m_bIsCompleteUser = true;
                                        md.m_bPause = false;
                                        break;
                                    }
                            }
                        }

                    }

                    else  if (!m_objDownLoadOptionHolder.IsOauthCredential)
                    {
                        // Non-OAuth branch: the reader is reloaded and resumed unless the stored
                        // error code is 2 or there is no reader.
                        lock (m_LockObj)
                        {
                            this.m_HTReaderIdNObj[readerKey] = md;
                        }
                        objIGmailDownloadDs_OnStatus("Downloading Started...");
                        if (md.m_iErrorCode != 2 && md.m_Reader2Obj != null)
                        {
                            ((TORTEZA.Reader.IReader)md.m_Reader2Obj).Reset();
                            ((TORTEZA.Reader.IReader)md.m_Reader2Obj).DeSerialize(md.m_StrSerializePath);
                            md.m_Reader2Obj.Resume();

                            string strErrMsg = string.Empty;
                            iErrCode = md.m_Reader2Obj.GetLastErrorCode(out strErrMsg);
                            md.m_iErrorCode = iErrCode;
                            // Code 5 pauses the user only if it was not stopped explicitly.
                            if (iErrCode == 5 && !md.m_bStopExplicitly)
                            {
                                md.m_bIsCompleteUser = false;
                                md.m_bPause = true;

                            }
                            // Codes 0, 1 and 3 show the message, leave the user paused and
                            // incomplete, and return, so ResumeOthers and progressUpdate run only
                            // for other codes or when the reader step was skipped. Codes 1 and 3
                            // also go to the network-failure handler and save state.
                            switch (iErrCode)
                            {
                                case 0:
                                case 1:
                                case 3:
                                    {
                                        objIGmailDownloadDs_OnStatus(strErrMsg);
                                        md.m_bIsCompleteUser = false;
                                        md.m_bPause = true;

                                        if (iErrCode == 1 || iErrCode == 3)
                                        {
                                            f_objIGmailDownloadDs_OnNetworkFail(strUserName, "network failure");
                                            ((TORTEZA.Reader.IReader)md.m_Reader2Obj).Serialize(md.m_StrSerializePath);
                                        }

                                        m_objExceptionLogger.LogInformation("MutiUserBackUpControlProgress=>ResumeThread--->" + iErrCode + "\n");
                                        lock (m_LockObj)
                                        {
                                            this.m_HTReaderIdNObj[readerKey] = md;
                                        }
                                        return;
                                    }
                            }
                        }
                        md.ResumeOthers();
                    }
                    // Reached by OAuth runs whose code did not return early, by non-OAuth runs
                    // after ResumeOthers, and when neither branch ran.
                    md.progressUpdate(md.m_UserName, md.m_strDestinationFolderPathWithUser);
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "ResumeThread", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }
        private void ChangeUserStatus(string CurrentUserName)
        {
            try
            {
                // Resets the first matching row's status to Pending. ResumeThread calls it, so it
                // runs on that worker thread.
                DataGridViewRow currentRow = null;
                foreach (DataGridViewRow row in sysUserNameGridView.Rows)
                {
                    if (row.Cells[0].Value.ToString().Equals(CurrentUserName))
                    {
                        currentRow = row;
                        currentRow.Cells[5].Value = "Pending";
                        break;
                    }
                }
            }
            catch (Exception ee)
            {
                m_objExceptionLogger.LogError("MutiUserBackUpControlProgress", "ChangeUserStatus", "--->" + ee.Message + ee.StackTrace + "\n");
            }
        }
        #endregion

        #region Loading
        public delegate void CloseLoading();

        /// <summary>
        /// Closes the loading view if one exists; the CloseLoading delegate matches this signature.
        /// </summary>
        private void closeLoading()
        {
            if (f_loadingView != null)
            {
                f_loadingView.Close();
            }
        }
        #endregion

        #endregion


    }
}
