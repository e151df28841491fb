/*
 * Declares the callback delegate types a mail downloader uses to report export progress, login and
 * network failures, drive space, pause and rename status, and completion, along with the state and
 * constructors of the downloader itself and a set of small EventArgs carriers. Callers build a
 * downloader from either loose connection values or a ClsSourceCredentials object; each
 * constructor copies those values into fields, creates the exception logger, calls
 * LoadTheReaderDLLFromXML and creates a FileWriterManager. Most public events forward
 * subscriptions to private delegate fields through explicit accessors. Each EventArgs class keeps
 * constructor arguments in private fields and exposes them through read-only properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Mail;
using System.Threading;
using DataSource;
using DataSourceCommon;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using GoogleMailDownloaderDataSource.Reader;
using Logger;
using Microsoft.Win32;
using TORTEZA.SysMessagingItems;
using Task = System.Threading.Tasks.Task;
using System.Net.Http;

namespace GoogleMailDownloaderDataSource
{
    public delegate void ExportStatus(MailCounterEventArgs mces);

    public delegate void OnEmailsEventCreated(CounterPercentageEventArgs mce);

    public delegate void OnEmlWriteEventHandler(EmlFileWriteEventArgs fw);

    public delegate void OnEmlWriteFolderEventHandler(FolderNameChangedEventArgs fw);

    public delegate void OnFileNameChanged(FolderNameChangeDetailsEvenArgs fc);

    public delegate void OnWiteFileTypeEventHandler(FileTypeEventArgs fch);

    /// <summary>
    /// The handler receives a bare success flag rather than an EventArgs object.
    /// </summary>
    public delegate void OnLoginFailedEventHandler(bool success);

    public delegate void OnLoginFailure(LoginEventArgs lfe);

    public delegate void OnInvalidCredentials(bool invalidCredentials);

    public delegate void OnNoEmails(bool noEmails);

    public delegate void OnInvalidLogin(InvalidloginEventArgs failureEventArgs);

    public delegate void Status(StatusEventArgs statusEventArgs);

    public delegate void NetworkFailure(NetworkEventArgs p_objNetworkEventAgs);

    /// <summary>
    /// Unlike the other delegates here, this one follows the standard sender-plus-arguments
    /// pattern, with CompletedEventArgs carrying the completion flag.
    /// </summary>
    public
        delegate void dAllUsersCompleted(object sender, CompletedEventArgs completedEventArgs);

    //Defect No:1456-Google-Mail pause functionality is not working as expected
    public delegate void FileDownLoad(FileDownLoadEventArgs pFileDownLoadEventArgs);

    public delegate void FileNameChanged(FileNameChangeEventArgs FileNameChangeEventArgs);

    /// <summary>
    /// The mailbox name is passed as a plain string; MailFoundEventArgs is not involved in this
    /// signature.
    /// </summary>
    public delegate void OnMailboxFound(string mailBoxFound);

    public delegate void OnDriveFull(OnDriveFullCountsEventArgs Events);

    public delegate void OnEmailsDownloadingCompleted(bool hasCompleted);

    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        #region Private Variables

        /// <summary>
        /// Static, so a single value is shared by every downloader instance in the process, and
        /// setting it on one instance is seen by all of them.
        /// </summary>
        private static bool m_stopDownLoading;
        private Logger.ExceptionLogger m_objExceptionLogger;
        private FileWriterManager m_objFileWriteManager;
        /// <summary>
        /// Public and set by both constructors from the user-name argument or STR_USER_NAME, so
        /// outside code can read or overwrite it after construction.
        /// </summary>
        public string m_UserName = string.Empty;
        public string m_StrSerializePath = string.Empty;
        public string m_strDestinationFolderPathWithUser = string.Empty;
        private string m_ErrorMessage = string.Empty;
        public string m_projname; //To get the config file according to the project
        public string m_SerEmailID;
        public string m_p12Key;
        public string m_p12FileBytes;
        public string m_CSVfileapth;
        public string m_From;
        public string m_To;
        public bool m_bStopExplicitly;
        public bool m_bPause;
        private int m_objiCalCount = 0;
        private int m_PortNumber;
        private bool m_sslBool;
        private bool m_HeaderAndBody;
        public int m_iErrorCode;
        string Message;
        private string m_DestiPath = "";
        private bool m_isPST;
        int totalParts = 0;

        //For fetching the details of the mails which are not downloaded earlier.
        Hashtable m_HTUserNameNReaderObj = new Hashtable();

        private bool m_bMaintainRevisions;
        private string newPath;
        private string newFileName;
        public bool m_bIsCompleteUser;
        private string FolderName;

        //For getting emails base on range
        private string m_downloadStartTimeFactor;

        //For getting emails base on range
        private int m_iUserindex;

        private string m_strActiveDir;
        private int subfolderCount;

        private ArrayList m_ArrCalenderEntry = new ArrayList();
        private ArrayList m_ArrContactEntry = new ArrayList();
        private ArrayList m_ArrDocumentEntry = new ArrayList();
        private string m_CalendarEntryID;
        private int m_objiDocCount = 0;
        private int m_objiContactCount = 0;
        private int m_CalCount;
        private string m_strDownloadFolder;
        private ArrayList m_userList;

        private ClsGMailDownLoadOptions m_objClassDownLoadOptions;
        private ClsSourceCredentials m_objClassSourceCredentials;

        private int PercentageFolder;
        private int PercentageWhole;

        /// <summary>
        /// In a multi-variable declaration the initializer binds only to the last name, so
        /// m_CompletedEvent starts as an unsignalled event, while m_doneEvent stays null unless the
        /// credentials constructor copies DONE_EVENT into it.
        /// </summary>
        public ManualResetEvent m_doneEvent, m_CompletedEvent = new ManualResetEvent(false);
        private ManualResetEvent m_DriveManReset;
        public Hashtable m_objReaderDLLList = new Hashtable();

        public DataTable m_SelectedUsersDetails;
        private System.Data.DataTable m_DataTableObj = new System.Data.DataTable();
        /// <summary>
        /// lockobj and m_lockobject are separate monitor objects, so a lock taken on one does not
        /// exclude code that locks the other.
        /// </summary>
        private object lockobj = new object();

        private int intYear = 0;

        /// <summary>
        /// Filled only by the credentials constructor from Path.GetInvalidFileNameChars(), the
        /// platform's set of characters not allowed in file names; after the other constructor it
        /// is null.
        /// </summary>
        private char[] m_objInvalidCharArray;


        private UserCredential m_UserCredentials;

        private Chilkat.Imap imapClient;
        private string m_Password = string.Empty;

        //For Validating FolderItems
        private char[] m_InvalidCharecterArray;
        //End Of Declaration

        public string m_FolderType;

        //Office365 user Impersonation
        public DataTable m_UserListDataTable = null;
        public bool m_ISOffice365UserImpersonation = false;
        public string m_Office365AdminUserID = "";
        public string m_Office365AdminPassword = "";

        public bool m_bISDemoVersion = false;
        /// <summary>
        /// Public and static, so one counter is shared across all instances and any outside code.
        /// </summary>
        public static int m_intCurrentThreadCount;
        private TORTEZA.SysMessagingItems.Folder m_CalendarFolder;
        public Dictionary<string, string> m_UserIDList = new Dictionary<string, string>();
        private List<string> m_DocumentIDList = new List<string>();
        private List<string> m_CalendarIDList = new List<string>();
        private List<string> m_ContactIDList = new List<string>();
        private ManualResetEvent m_objMailsDownloaded;
        private DriveService m_ObjDriveService;
        private CalendarService m_objCalendarService;
        private RequestSettings m_requestSetting;
        private ContactsRequest m_contactsRequest;
        private bool m_ISNetworkNotAvailable = false;
        /// <summary>
        /// Each instance gets its own System.Timers.Timer, which starts disabled until Enabled is
        /// set or Start is called.
        /// </summary>
        private System.Timers.Timer m_timer = new System.Timers.Timer();
        private bool m_ISTimerElapsed = false;

        private string m_strUserName;
        private string m_strUserPassword;
        private string m_strDomain;
        private string m_strDestPath;
        private OUTPUT_MAILSTORE_TYPE m_enumOutputFormat;
        private string sDestinationFolder;
        private string sDownloadPath;
        private string m_strTempFolder;
        private int iMailsCount;
        private DataTable m_throtlevalue;
        private int m_throtlepercent;
        private ClsSourceCredentials m_objSourceCredentials;
        private Hashtable m_HTfolderItems = new Hashtable();
        /// <summary>
        /// Created eagerly for every instance, whichever constructor runs.
        /// </summary>
        public TORTEZA.ReaderManager.ReaderManager m_ReaderMangObj = new TORTEZA.ReaderManager.ReaderManager();
        public TORTEZA.Reader.Reader2.ICloudReader.ICloudReader m_Reader2Obj;
        private int m_count;
        private string m_fromDate;
        private string m_ToDate;
        private Emails m_objEmail;
        private object m_lockobject = new object();
        private int m_demoCount;

        #endregion

        #region Events

        /// <summary>
        /// The explicit add and remove accessors keep subscriptions on the m_ExportStatus delegate
        /// field, so this class raises the event by invoking that field, which is null while no
        /// handler is attached.
        /// </summary>
        public event ExportStatus eveExportStatus
        {
            add { m_ExportStatus += value; }
            remove { m_ExportStatus -= value; }
        }

        /// <summary>
        /// A field-like event, so inside the class it can be invoked directly and is null until
        /// someone subscribes.
        /// </summary>
        public event OnEmlWriteEventHandler OnWriteEmail;

        public event OnEmlWriteFolderEventHandler OnWriteFolder;

        /// <summary>
        /// Subscriptions are combined onto m_WriteFileType; the same accessor pattern is used by
        /// OnLoginFailed, OnNetworkFail, OnStatus, eventOnFileNameChanged, eventOnDriveFull,
        /// eveOnmailboxFound and OnAllUsersCompleted, each with its own backing field.
        /// </summary>
        public event OnWiteFileTypeEventHandler OnWriteFileType
        {
            add { m_WriteFileType += value; }
            remove { m_WriteFileType -= value; }
        }

        public event OnLoginFailure OnLoginFail;

        public event OnInvalidLogin OnLoginFailed
        {
            add { m_LoginFailed += value; }
            remove { m_LoginFailed -= value; }
        }

        public event NetworkFailure OnNetworkFail
        {
            add { m_NetworkFail += value; }
            remove { m_NetworkFail -= value; }
        }

        public event Status OnStatus
        {
            add { m_Status += value; }
            remove { m_Status -= value; }
        }

        public event OnEmailsEventCreated OnEmailsEvent;

        public event OnFileNameChanged eventOnFileNameChanged
        {
            add { m_FileNameChanged += value; }
            remove { m_FileNameChanged -= value; }
        }

        public event OnDriveFull eventOnDriveFull
        {
            add { m_DriveFull += value; }
            remove { m_DriveFull -= value; }
        }

        //for templist of users
        public event OnMailboxFound eveOnmailboxFound
        {
            add { m_MailboxFound += value; }
            remove { m_MailboxFound -= value; }
        }

        public event dAllUsersCompleted OnAllUsersCompleted
        {
            add { m_AllUsersCompleted += value; }
            remove { m_AllUsersCompleted -= value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the connection values directly, with activeDir going into m_DestiPath. The logger
        /// is created before LoadTheReaderDLLFromXML so the outcome of that call can be written
        /// either way. Construction continues even if the load returns false. Unlike the
        /// credentials overload, this one does not configure log4net, add columns to
        /// m_DataTableObj, fill m_objInvalidCharArray or set m_doneEvent.
        /// </summary>
        public GMailDownloaderDataSource(string userName, string password, int port, bool ssl, bool HAB, string activeDir)
        {
            m_UserName = userName;
            m_Password = password;
            m_PortNumber = port;
            m_sslBool = ssl;
            m_HeaderAndBody = HAB;
            m_DestiPath = activeDir;
            m_objExceptionLogger = new ExceptionLogger("GMailDownloaderDataSource");
            // Only the boolean result is used here, to choose which message goes to the log.
            if (!LoadTheReaderDLLFromXML())
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "GMailDownloaderDataSource",
                    "--->Unable To Load The DLL\n");
            }
            else
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "GMailDownloaderDataSource",
                    "--->Success To Load The DLL\n");
            }
            // Created last and created whatever the reader load returned.
            m_objFileWriteManager = new FileWriterManager();
        }

        /// <summary>
        /// Fills the same fields as the other constructor from the credentials object and also
        /// copies its DONE_EVENT handle, so the caller owns and shares that event. A null
        /// p_objSourceCredentials throws NullReferenceException at the first property read, after
        /// log4net is configured and the columns are added.
        /// </summary>
        public GMailDownloaderDataSource(ClsSourceCredentials p_objSourceCredentials)
        {
            string strClassName = "GMailDownloaderDataSource";

            // XmlConfigurator.Configure() with no arguments reads the log4net section from the
            // application configuration file.
            log4net.Config.XmlConfigurator.Configure();
            // Gives m_DataTableObj two string columns, so every row pairs an original file path
            // with its changed file path.
            m_DataTableObj.Columns.Add("Original File Path", typeof(string));
            m_DataTableObj.Columns.Add("Changed File Path", typeof(string));

            m_objExceptionLogger = new ExceptionLogger("GMailDownloaderDataSource");
            m_UserName = p_objSourceCredentials.STR_USER_NAME;
            m_Password = p_objSourceCredentials.STR_USER_PASSWORD;
            m_PortNumber = p_objSourceCredentials.INT_PORT;
            m_sslBool = p_objSourceCredentials.BOOL_SSL;
            m_HeaderAndBody = p_objSourceCredentials.BOOL_HAB;
            m_DestiPath = p_objSourceCredentials.STR_DESTPATH;
            m_doneEvent = p_objSourceCredentials.DONE_EVENT;
            m_objInvalidCharArray = Path.GetInvalidFileNameChars();
            if (!LoadTheReaderDLLFromXML())
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strClassName,
                    "--->Unable To Load The DLL\n");
            }
            else
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strClassName,
                    "--->Success To Load The DLL\n");
            }
            m_objFileWriteManager = new FileWriterManager();
        }

        #endregion
    }

    /// <summary>
    /// Carries a source name and a mail count for ExportStatus handlers.
    /// </summary>
    public class MailCounterEventArgs : EventArgs
    {
        private string SourceName;
        private int TotalMails;

        public MailCounterEventArgs(string Source, int Mails)
        {
            SourceName = Source;
            TotalMails = Mails;
        }

        /// <summary>
        /// With the parameterless constructor, SourceNames returns null and TotalMailsMigrated
        /// returns 0.
        /// </summary>
        public MailCounterEventArgs() { }

        public string SourceNames
        {
            get { return SourceName; }
        }

        /// <summary>
        /// Returns whatever count was passed as Mails; nothing here checks that it is non-negative.
        /// </summary>
        public int TotalMailsMigrated
        {
            get { return TotalMails; }
        }
    }

    /// <summary>
    /// Carries a running count and a total for OnEmailsEventCreated handlers. No percentage is
    /// computed here, so a handler dividing Counter by TotalMails must handle a total of 0 itself.
    /// </summary>
    public class CounterPercentageEventArgs : EventArgs
    {
        private int Counter;
        private int TotalMails;

        public CounterPercentageEventArgs(int Count, int Total)
        {
            Counter = Count;
            TotalMails = Total;
        }

        /// <summary>
        /// Leaves both values at 0.
        /// </summary>
        public CounterPercentageEventArgs() { }

        public int CountCounter
        {
            get { return Counter; }
        }

        public int TotalMessages
        {
            get { return TotalMails; }
        }
    }

    /// <summary>
    /// The folder name is stored in a field called m_strMessage and is returned unchanged by
    /// FolderName.
    /// </summary>
    public class FolderNameChangedEventArgs : EventArgs
    {
        private string m_strMessage;

        public FolderNameChangedEventArgs(string Name)
        {
            m_strMessage = Name;
        }

        public string FolderName
        {
            get { return m_strMessage; }
        }
    }

    /// <summary>
    /// Holds no data; the type itself is the whole signal.
    /// </summary>
    public class CancelledEventArgs : EventArgs { }

    /// <summary>
    /// Note the constructor parameter order is (Name, message), while the fields are assigned
    /// message first; callers must pass the name first.
    /// </summary>
    public class EmlFileWriteEventArgs : EventArgs
    {
        private string m_strMessage;
        private string m_strName;

        public EmlFileWriteEventArgs(string Name, string message)
        {
            m_strMessage = message;
            m_strName = Name;
        }

        /// <summary>
        /// Both properties return null when this constructor is used.
        /// </summary>
        public EmlFileWriteEventArgs() { }

        public string Message
        {
            get { return m_strMessage; }
        }

        public string Name
        {
            get { return m_strName; }
        }
    }

    //Naming Convention
    public class FolderNameChangeDetailsEvenArgs : EventArgs
    {
        /// <summary>
        /// Holds the name before a change, paired with m_strChangedFileName for the name after it.
        /// </summary>
        private string m_strOrgFileName;
        private string m_strChangedFileName;

        public FolderNameChangeDetailsEvenArgs(string OriginalName, string ChangedName)
        {
            m_strOrgFileName = OriginalName;
            m_strChangedFileName = ChangedName;
        }

        /// <summary>
        /// Both names stay null with this constructor.
        /// </summary>
        public FolderNameChangeDetailsEvenArgs() { }

        public string OrgFileName
        {
            get { return m_strOrgFileName; }
        }

        public string ChangedFileName
        {
            get { return m_strChangedFileName; }
        }
    }

    /// <summary>
    /// EVENT ARGUMENT TO CHANGE THE FILE with it's Type....
    /// </summary>
    public class FileTypeEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the file name passed to the constructor, returned unchanged by FileNames.
        /// </summary>
        private string m_strFile;

        public FileTypeEventArgs(string FileName)
        {
            m_strFile = FileName;
        }

        public string FileNames
        {
            get { return m_strFile; }
        }
    }

    //Login_Failure Events
    public class InvalidloginEventArgs : EventArgs
    {
        /// <summary>
        /// Same shape as LoginEventArgs but a distinct type, so OnInvalidLogin and OnLoginFailure
        /// handlers cannot be swapped for one another.
        /// </summary>
        private string m_sErrorMessage;

        public InvalidloginEventArgs(string strErrorMessage)
        {
            m_sErrorMessage = strErrorMessage;
        }

        public string sErrorMessage
        {
            get { return m_sErrorMessage; }
        }
    }

    //Login_Failure Events
    public class LoginEventArgs : EventArgs
    {
        private string m_sErrorMessage;

        public LoginEventArgs(string strErrorMessage)
        {
            m_sErrorMessage = strErrorMessage;
        }

        public string sErrorMessage
        {
            get { return m_sErrorMessage; }
        }
    }

    //User_Completed Events
    public class CompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Read by dAllUsersCompleted handlers through bIsCompleted.
        /// </summary>
        private bool m_bIsCompleted;

        public CompletedEventArgs(bool isCompleted)
        {
            m_bIsCompleted = isCompleted;
        }

        public bool bIsCompleted
        {
            get { return m_bIsCompleted; }
        }
    }

    //Network EventArgs
    public class NetworkEventArgs : EventArgs
    {
        /// <summary>
        /// Carries a free-text network status string to NetworkFailure handlers.
        /// </summary>
        private string m_strNetworkStatus;

        public NetworkEventArgs(string network)
        {
            m_strNetworkStatus = network;
        }

        public string strNetworkStatus
        {
            get { return m_strNetworkStatus; }
        }
    }

    //Throw error when drive is full

    public class OnDriveFullCountsEventArgs : EventArgs
    {
        /// <summary>
        /// All three values, including the drive size, are kept as strings, so a handler needing a
        /// number must parse DriveSizedetails itself.
        /// </summary>
        private string ServerName;
        private string VolumeName;
        private string DriveSize;

        public OnDriveFullCountsEventArgs(string serverName, string volumeName, string driveSize)
        {
            ServerName = serverName;
            VolumeName = volumeName;
            DriveSize = driveSize;
        }

        /// <summary>
        /// All three properties return null with this constructor.
        /// </summary>
        public OnDriveFullCountsEventArgs() { }

        public string ServerNames
        {
            get { return ServerName; }
        }

        public string VolumeNames
        {
            get { return VolumeName; }
        }

        public string DriveSizedetails
        {
            get { return DriveSize; }
        }
    }

    //Defect No:1456-Google-Mail pause functionality is not working as expected
    public class FileDownLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Passed to FileDownLoad handlers; the property exposing it is spelled m_strOverAllStatus
        /// with a capital A.
        /// </summary>
        private string m_strStatus;

        public FileDownLoadEventArgs(string status)
        {
            m_strStatus = status;
        }

        public string m_strOverAllStatus
        {
            get { return m_strStatus; }
        }
    }

    public class FileNameChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The property here is m_strOverallStatus with a lowercase a, unlike
        /// FileDownLoadEventArgs, so callers must match each spelling exactly.
        /// </summary>
        private string m_strStatus;

        public FileNameChangeEventArgs(string status)
        {
            m_strStatus = status;
        }
        public string m_strOverallStatus
        {
            get { return m_strStatus; }
        }
    }

    //for templist of users
    public class MailFoundEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the mailbox name given to the constructor, returned unchanged by
        /// p_strmailBoxFound.
        /// </summary>
        private string strMailboxFound;

        public MailFoundEventArgs(string mailBoxFound)
        {
            strMailboxFound = mailBoxFound;
        }
        public string p_strmailBoxFound
        {
            get { return strMailboxFound; }
        }
    }

    public class StatusEventArgs : EventArgs
    {
        private string m_strStatus;

        public StatusEventArgs(string status, string ranges)
        {
            m_strStatus = status;
        }

        /// <summary>
        /// Returns the status string passed as the first constructor argument.
        /// </summary>
        public string strStatus
        {
            get { return m_strStatus; }
        }
    }
}
