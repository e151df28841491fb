using System;
using System.Collections;
using System.Data;
using System.Threading;

namespace DataSourceCommon
{
    /// <summary>
    /// The output a migration writes. The names the parts use for one target share its value:
    /// the IBM Verse IMAP server, Office 365 and MSG files. The file formats whose names become
    /// file extensions (EML, MBOX, PST, NSF) keep a value of their own.
    /// </summary>
    public enum OUTPUT_MAILSTORE_TYPE
    {
        DO_NOT_CONVERT,
        IMAP,
        IBM_VERSE = IMAP,
        IBMVerse = IMAP,
        EML,
        EML_FORMAT,
        EMLX,
        MBOX,
        MBOX_FORMAT,
        PST,
        PST_FORMAT,
        OUTLOOKPST,
        Outlook,
        OUTLOOK,
        OST,
        NSF,
        MSG,
        MSG_FORMAT = MSG,
        Office365,
        OFFICE365 = Office365,
        MS_OFFICE_MAILBOX = Office365,
        O365IMPORT = Office365,
        CSV
    }

    /// <summary>
    /// The kind of item a count is about. The data source's names share the values the screen
    /// counts by.
    /// </summary>
    public enum DOWNLOAD_TYPE
    {
        EMAIL,
        DT_EMAIL = EMAIL,
        CONTACT,
        Contact = CONTACT,
        CALENDER,
        DOCUMENT,
        GMAIL_DOCUMENTS = DOCUMENT
    }

    /// <summary>
    /// A source account: its login, the server port and options, where its files go, the event
    /// set when it is done, and the OAuth application and domain.
    /// </summary>
    public class ClsSourceCredentials
    {
        public ClsSourceCredentials(string p_strDestPath, string p_strUserName, string p_strPassword, int p_iPort, bool p_bSsl, bool p_bHab,
            string p_strDestinationFolder, ManualResetEvent p_objDoneEvent, string p_strConsumerKey, string p_strConsumerSecretKey, string p_strDomain)
        {
            STR_DESTPATH = p_strDestPath;
            STR_USER_NAME = p_strUserName;
            STR_USER_PASSWORD = p_strPassword;
            INT_PORT = p_iPort;
            BOOL_SSL = p_bSsl;
            BOOL_HAB = p_bHab;
            STR_DESTINATION_FOLDER = p_strDestinationFolder;
            DONE_EVENT = p_objDoneEvent;
            ConsumerKey = p_strConsumerKey;
            ConsumerSecretKey = p_strConsumerSecretKey;
            Domain = p_strDomain;
        }

        public string STR_DESTPATH { get; set; }
        public string STR_USER_NAME { get; set; }
        public string STR_USER_PASSWORD { get; set; }
        public int INT_PORT { get; set; }
        public bool BOOL_SSL { get; set; }
        /// <summary>Headers and bodies (true), or headers only.</summary>
        public bool BOOL_HAB { get; set; }
        public string STR_DESTINATION_FOLDER { get; set; }
        public ManualResetEvent DONE_EVENT { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecretKey { get; set; }
        public string Domain { get; set; }
    }

    /// <summary>
    /// What a migration takes (mails, contacts, documents, calendars, revisions), in which output,
    /// where to, between which dates, with which folders and throttling.
    /// </summary>
    public class ClsGMailDownLoadOptions
    {
        public ClsGMailDownLoadOptions(bool p_bEmail, bool p_bContact, bool p_bDocument, bool p_bCalender, bool p_bRevisions,
            OUTPUT_MAILSTORE_TYPE p_objFormat, string p_strDestinationFolder, DateTime p_dtStart, DateTime p_dtEnd, bool p_bDeleteAfterDownload,
            string p_strFileSizeLimit, string p_strTempFolderPath, DataTable p_dtThrottleValue, bool p_bIncludeFolders, ArrayList p_alIncludeFolderList)
        {
            ISEMAIL = p_bEmail;
            ISCONTACT = p_bContact;
            ISDOCUMENT = p_bDocument;
            ISCALENDER = p_bCalender;
            ISRIVISIONS = p_bRevisions;
            EMLFORMAT = p_objFormat;
            DESTINATION_FOLDER_WITH_USER = p_strDestinationFolder;
            DOWN_LOAD_START_DATE_TIME = p_dtStart;
            DOWN_LOAD_END_DATE_TIME = p_dtEnd;
            DELETE_AFTER_DOWNLOAD = p_bDeleteAfterDownload;
            FILE_SIZE_LIMIT = p_strFileSizeLimit;
            TempFolderPath = p_strTempFolderPath;
            ThrottleValue = p_dtThrottleValue;
            ISIncludeFolders = p_bIncludeFolders;
            IncludeFolderList = p_alIncludeFolderList;
        }

        public bool ISEMAIL { get; set; }
        public bool ISCONTACT { get; set; }
        public bool ISDOCUMENT { get; set; }
        public bool ISCALENDER { get; set; }
        public bool ISRIVISIONS { get; set; }
        public OUTPUT_MAILSTORE_TYPE EMLFORMAT { get; set; }
        public string DESTINATION_FOLDER_WITH_USER { get; set; }
        public DateTime DOWN_LOAD_START_DATE_TIME { get; set; }
        public DateTime DOWN_LOAD_END_DATE_TIME { get; set; }
        public bool DELETE_AFTER_DOWNLOAD { get; set; }
        public string FILE_SIZE_LIMIT { get; set; }
        public string TempFolderPath { get; set; }
        public DataTable ThrottleValue { get; set; }
        public int ThrottlePercent { get; set; }
        public bool ISIncludeFolders { get; set; }
        public ArrayList IncludeFolderList { get; set; }
        public bool IsOauthCredential { get; set; }
    }

    /// <summary>
    /// One run's account and options, handed to the data source's thread.
    /// </summary>
    public class ClsGetFileParam
    {
        public ClsSourceCredentials m_objSourceCredentials;
        public ClsGMailDownLoadOptions m_objGMailDownLoadOptions;
        public bool m_getOnlyFirstLevel;
    }

    /// <summary>
    /// What a direct IMAP backup downloads: the dates, the backup type, headers and bodies, and
    /// how many mails a fetch takes.
    /// </summary>
    public class ClsGMailDownLoadInfo
    {
        public string DOWNLOAD_START_TIME;
        public DateTime DATETIME_FROM;
        public DateTime DATETIME_TO;
        public object BACKUP_TYPE;
        public bool HAB;
        public int DOWNLOAD_GROUP_COUNT;
        public object MAIL_BOX_COLLECTION;
        public object SERVER_IMAP_OBJECT;
    }
}

namespace DataSourceCommon
{
    /// <summary>How a calendar entry recurs.</summary>
    public enum Recur
    {
        None,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}
