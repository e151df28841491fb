/*
 * Holds the data that the IMAP backup hands to its event handlers: fixed status texts, and
 * argument types for connection and login results, folders read or found empty, each mail read or
 * failed, general progress, and entry counts. Each connection and login argument type carries an
 * enum. Its typed constructor casts the enum to int and passes it to the int constructor, so both
 * paths fill the same three fields. Folder and mail arguments take every value at construction and
 * expose only getters. Progress and entry-count arguments keep setters, so they can be changed
 * after they are created. Nothing here raises events or checks values; ranges such as percentages
 * are left to the code that builds the arguments.
 */
using System;
using Chilkat;
using DataSourceCommon;

namespace GoogleMailDownloaderDataSource.Events
{
    /// <summary>
    /// Fixed status texts for the connection and login events below.
    /// </summary>
    public class BackupErrorMessages
    {
        /// <summary>
        /// These are const, so C# copies their text into any other assembly that uses them when it
        /// is built; changing one means rebuilding those callers.
        /// </summary>
        public const string CONNECTION_SUCCESS = "LOGIN TO THE SERVER SUCCESSFUL.";
        public const string CONNECTION_FAILED = "CONNECTION TO THE IMAP SERVER FAILED.";
        public const string AUTHENTICATION_FAILED = "LOGIN FAILED BECAUSE OF INCORRECT USER NAME AND PASSWORD.";
        public const string AUTHENTICATION_SUCCESS = "LOGIN SUCCEEDED.";
    }


    #region "LOGIN EVENTS"

    /// <summary>
    /// Connection and login event data; ErrorCode can be changed only inside this assembly, while
    /// the host name or user name and the message can also be set by handlers.
    /// </summary>
    public class ConnectionSuccessEventArgs : EventArgs
    {
        /// <summary>
        /// The fields hold exactly what the int constructor receives, with no null checks, so
        /// HostName or ErrorMessage can be null.
        /// </summary>
        private int m_errorCode;
        private string m_errorMessage;
        private string m_hostName;

        /// <summary>The codes of this event, as named by their callers.</summary>
        public enum ConnectionSuccessErrorCodes
        {
            /// <summary>
            /// Passing this member to the typed constructor gives ErrorCode 3.
            /// </summary>
            CONNECTION_SUCCESSFU = 3
        }

        /// <summary>
        /// Casts the enum to int and forwards it, so
        /// ConnectionSuccessErrorCodes.CONNECTION_SUCCESSFU becomes ErrorCode 3 through the same
        /// field writes as the int constructor.
        /// </summary>
        public ConnectionSuccessEventArgs(string hostName, ConnectionSuccessErrorCodes errorCode, string errorMessage)
            : this(hostName, (int)errorCode, errorMessage)
        {
        }

        /// <summary>
        /// Accepts any int, so a code outside the enum, for example 99, is stored unchanged; this
        /// is the only place the three fields are first set.
        /// </summary>
        public ConnectionSuccessEventArgs(string hostName, int errorCode, string errorMessage)
        {
            m_hostName = hostName;
            m_errorCode = errorCode;
            m_errorMessage = errorMessage;
        }

        public string HostName
        {
            get { return m_hostName; }
            set { m_hostName = value; }
        }

        public int ErrorCode
        {
            get { return m_errorCode; }
            // The internal setter lets only this assembly rewrite the code, but handlers in other
            // assemblies can still change HostName and ErrorMessage.
            internal set { m_errorCode = value; }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }

    public class ConnectionFailureEventArgs : EventArgs
    {
        private int m_errorCode;
        private string m_errorMessage;
        private string m_hostName;

        /// <summary>The codes of this event, as named by their callers.</summary>
        public enum ConnectionFailureErrorCodes
        {
            /// <summary>
            /// This member has the same name and value, 3, as the success event's enum, so
            /// ErrorCode alone cannot tell the two events apart; only the argument type does.
            /// </summary>
            CONNECTION_SUCCESSFU = 3
        }

        /// <summary>
        /// The cast sends ConnectionFailureErrorCodes.CONNECTION_SUCCESSFU to the int constructor
        /// as 3.
        /// </summary>
        public ConnectionFailureEventArgs(string hostName, ConnectionFailureErrorCodes errorCode, string errorMessage)
            : this(hostName, (int)errorCode, errorMessage)
        {
        }

        /// <summary>
        /// Stores the code, host name and message as given, with no range or null checks.
        /// </summary>
        public ConnectionFailureEventArgs(string hostName, int errorCode, string errorMessage)
        {
            m_hostName = hostName;
            m_errorCode = errorCode;
            m_errorMessage = errorMessage;
        }

        public string HostName
        {
            get { return m_hostName; }
            set { m_hostName = value; }
        }

        public int ErrorCode
        {
            get { return m_errorCode; }
            internal set { m_errorCode = value; }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }


    public class OnLoginSuccessEventArgs : EventArgs
    {
        private int m_errorCode;
        private string m_errorMessage;
        private string m_userName;

        /// <summary>The codes of this event, as named by their callers.</summary>
        public enum OnLoginSuccessErrorCodes
        {
            /// <summary>
            /// Passing this member to the typed constructor gives ErrorCode 4.
            /// </summary>
            LOGIN_SUCCESSFUL = 4
        }

        /// <summary>
        /// Forwards through the int constructor after the cast, so LOGIN_SUCCESSFUL yields
        /// ErrorCode 4.
        /// </summary>
        public OnLoginSuccessEventArgs(string userName, OnLoginSuccessErrorCodes errorCode, string errorMessage)
            : this(userName, (int)errorCode, errorMessage)
        {
        }

        public OnLoginSuccessEventArgs(string userName, int errorCode, string errorMessage)
        {
            m_userName = userName;
            m_errorCode = errorCode;
            m_errorMessage = errorMessage;
        }

        /// <summary>
        /// The login argument types name the account with UserName where the connection ones use
        /// HostName; both stay settable by handlers.
        /// </summary>
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public int ErrorCode
        {
            get { return m_errorCode; }
            internal set { m_errorCode = value; }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }

    public class OnLoginFailureEventArgs : EventArgs
    {
        private int m_errorCode;
        private string m_errorMessage;
        private string m_userName;

        /// <summary>The codes of this event, as named by their callers.</summary>
        public enum OnLoginFailureErrorCodes
        {
            /// <summary>
            /// Passing this member to the typed constructor gives ErrorCode 2. Among the enums
            /// here, 2 marks a failed login, 3 a connection event and 4 a successful login.
            /// </summary>
            INVALID_CREDENTIALS = 2
        }

        /// <summary>
        /// The cast turns INVALID_CREDENTIALS into 2 before it reaches the int constructor.
        /// </summary>
        public OnLoginFailureEventArgs(string userName, OnLoginFailureErrorCodes errorCode, string errorMessage)
            : this(userName, (int)errorCode, errorMessage)
        {
        }

        /// <summary>
        /// Any int is accepted, so a caller using this form directly can store a code that no enum
        /// here names.
        /// </summary>
        public OnLoginFailureEventArgs(string userName, int errorCode, string errorMessage)
        {
            m_userName = userName;
            m_errorCode = errorCode;
            m_errorMessage = errorMessage;
        }

        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public int ErrorCode
        {
            get { return m_errorCode; }
            internal set { m_errorCode = value; }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }
    #endregion


    #region "FOLDER EVENTS"

    /// <summary>
    /// Raised for a folder that holds no mail, with the folder and subfolder counts and a percent
    /// value to show progress.
    /// </summary>
    public class OnEmptyFolderReadEventArgs : EventArgs
    {
        private string m_userName;
        private string m_IMAP_hostname;
        private string m_folderName;
        private string m_folderPath;

        private int m_folderCount;
        private int m_subfolderCount;
        private string m_message;
        private int m_percent;

        /// <summary>
        /// fCount and sfCount are both ints in adjacent positions, so swapping them still compiles
        /// and silently mixes up FolderCount and SubFolderCount. percent is stored as given and is
        /// not clamped to 0–100.
        /// </summary>
        public OnEmptyFolderReadEventArgs(string uName, string hostName, string fName, string fPath, int fCount, int sfCount, string message, int percent)
        {
            m_userName = uName;
            m_IMAP_hostname = hostName;
            m_folderName = fName;
            m_folderPath = fPath;
            m_folderCount = fCount;
            m_subfolderCount = sfCount;
            m_message = message;
            m_percent = percent;
        }

        public string UserName
        {
            get { return m_userName; }
        }
        /// <summary>
        /// The property is spelled IMAPhostName, while its field is m_IMAP_hostname.
        /// </summary>
        public string IMAPhostName
        {
            get { return m_IMAP_hostname; }
        }

        public string FolderName
        {
            get { return m_folderName; }
        }

        public string FolderPath
        {
            get { return m_folderPath; }
        }

        public int FolderCount
        {
            get { return m_folderCount; }
        }

        public int SubFolderCount
        {
            get { return m_subfolderCount; }
        }

        public string Message
        {
            get { return m_message; }
        }

        public int Percent
        {
            get { return m_percent; }
        }
    }

    /// <summary>
    /// Same fields as OnEmptyFolderReadEventArgs; all values are fixed at construction because
    /// there are no setters.
    /// </summary>
    public class OnFolderReadEventArgs : EventArgs
    {
        private string m_userName;
        private string m_IMAP_hostname;
        private string m_folderName;
        private string m_folderPath;

        private int m_folderCount;
        private int m_subfolderCount;
        private string m_message;
        private int m_percent;

        /// <summary>
        /// The parameter order matches the empty-folder constructor, so a raiser can switch between
        /// the two types without reordering its arguments.
        /// </summary>
        public OnFolderReadEventArgs(string uName, string hostName, string fName, string fPath, int fCount, int sfCount, string message, int percent)
        {
            m_userName = uName;
            m_IMAP_hostname = hostName;
            m_folderName = fName;
            m_folderPath = fPath;
            m_folderCount = fCount;
            m_subfolderCount = sfCount;
            m_message = message;
            m_percent = percent;
        }

        public string UserName
        {
            get { return m_userName; }
        }
        public string IMAPhostName
        {
            get { return m_IMAP_hostname; }
        }

        public string FolderName
        {
            get { return m_folderName; }
        }
        
        public string FolderPath
        {
            get { return m_folderPath; }
        }

        public int FolderCount
        {
            get { return m_folderCount; }
        }

        public int SubFolderCount
        {
            get { return m_subfolderCount; }
        }

        public string Message
        {
            get { return m_message; }
        }

        public int Percent
        {
            get { return m_percent; }
        }
    }
    #endregion


    #region "EMAIL EVENTS"

    /// <summary>
    /// The mailbox list passed in is stored in a private field with no getter, so handlers cannot
    /// read it through this type.
    /// </summary>
    public class OnMailboxReadEventArgs : EventArgs
    {
        private Mailboxes objMailboxes;

        /// <summary>
        /// The reference is stored as passed, including null, and nothing in this type reads it
        /// back.
        /// </summary>
        public OnMailboxReadEventArgs(Mailboxes objMailboxes)
        {
            this.objMailboxes = objMailboxes;
        }
    }

    /// <summary>
    /// Raised for each mail read from a folder; EmailPercent is handed in by the caller and is not
    /// checked against any range here.
    /// </summary>
    public class OnMailReadEventArgs : EventArgs
    {
        private string m_userName; 
        private string m_IMAPhostName; 
        private string m_folderName; 
        private string m_folderPath; 
        private Email m_emailClass; 
        private int m_percentageMail;
        private string m_Error;

        /// <summary>
        /// The four context strings come first, then the Email object, the percentage and the error
        /// text, all stored without checks. A null email leaves EmailCLS null for handlers.
        /// </summary>
        public OnMailReadEventArgs(string userName, string IMAPhostName, string folderName, string folderPath, Chilkat.Email email, int percentageMail, string error)
        {
            m_userName = userName;
            m_IMAPhostName = IMAPhostName;
            m_folderName = folderName;
            m_folderPath = folderPath;
            m_emailClass = email;
            m_percentageMail = percentageMail;
            m_Error = error;
        }

        public string UserName
        {
            get { return m_userName; }
        }

        public string IMAPhostName
        {
            get { return m_IMAPhostName; }
        }

        public string FolderName
        {
            get { return m_folderName; }
        }

        public string FolderPath
        {
            get { return m_folderPath; }
        }

        /// <summary>
        /// Returns whatever Email the raiser passed in, possibly null, so handlers should test it
        /// before reading message fields.
        /// </summary>
        public Email EmailCLS
        {
            get { return m_emailClass; }
        }

        public int EmailPercent
        {
            get { return m_percentageMail; }
        }

        public string Error
        {
            get { return m_Error; }
        }
    }

    /// <summary>
    /// Raised when a single mail fails; it carries the same context as OnMailReadEventArgs plus the
    /// exception message and stack trace.
    /// </summary>
    public class OnMailDownloadErrorEventArgs : EventArgs
    {
        private string m_userName;
        private string m_IMAPhostName;
        private string m_folderName;
        private string m_folderPath;
        private Email m_emailClass;
        private int m_percentageMail;
        private string m_message;
        private string m_stackTrace;

        /// <summary>
        /// message and stackTrace are both strings in the last two positions, so swapping them
        /// compiles and shows the trace as the message.
        /// </summary>
        public OnMailDownloadErrorEventArgs(string userName, string IMAPhostName, string folderName, string folderPath, Chilkat.Email email, int percentageMail, string message, string stackTrace)
        {
            m_userName = userName;
            m_IMAPhostName = IMAPhostName;
            m_folderName = folderName;
            m_folderPath = folderPath;
            m_emailClass = email;
            m_percentageMail = percentageMail;
            m_message = message;
            m_stackTrace = stackTrace;
        }

        public string UserName
        {
            get { return m_userName; }
        }

        public string IMAPhostName
        {
            get { return m_IMAPhostName; }
        }

        public string FolderName
        {
            get { return m_folderName; }
        }

        public string FolderPath
        {
            get { return m_folderPath; }
        }

        public Email EmailCLS
        {
            get { return m_emailClass; }
        }

        public int EmailPercent
        {
            get { return m_percentageMail; }
        }

        /// <summary>
        /// This holds the text passed as message, which the type's own summary describes as the
        /// exception message.
        /// </summary>
        public string Message
        {
            get { return m_message; }
        }

        public string StackTrace
        {
            get { return m_stackTrace; }
        }
    }


    #endregion

    /// <summary>
    /// General progress report; Percentage and Message stay writable after construction.
    /// </summary>
    public class OnProgressEventArgs : EventArgs
    {
        private string m_userName;
        private int m_percentage;
        private string m_Message;

        /// <summary>
        /// The parameters run userName, Message, Percentage, a different order from the properties
        /// below. A call such as new OnProgressEventArgs(user, "Reading", 40) sets Percentage to
        /// 40.
        /// </summary>
        public OnProgressEventArgs(string userName, string Message, int Percentage)
        {
            m_Message = Message;
            m_userName = userName;
            m_percentage = Percentage;
        }

        public string UserName
        {
            get { return m_userName; }
        }

        public int Percentage
        {
            get { return m_percentage; }
            // Any int is accepted, so values below 0 or above 100 pass straight through to
            // handlers.
            set { m_percentage = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }
    }

    /// <summary>
    /// Reports how many entries of one download type were found for a user; the parameterless form
    /// starts at zero entries, type DT_EMAIL and an empty user name.
    /// </summary>
    public class OnEntryFoundEventArgs : EventArgs
    {
        private int m_iEntryCount;
        /// <summary>
        /// Defaults to DT_EMAIL when the parameterless constructor is used.
        /// </summary>
        private DOWNLOAD_TYPE m_objDownLoadType;
        private string m_strEntryBelongingUser;

        /// <summary>
        /// The setter takes any int, including negatives; zero is the default from the
        /// parameterless constructor.
        /// </summary>
        public int ENTRY_COUNT
        {
            get { return this.m_iEntryCount; }
            set { this.m_iEntryCount = value; }
        }

        /// <summary>
        /// The property has the same name as its type. C# still resolves DOWNLOAD_TYPE.DT_EMAIL in
        /// the parameterless constructor as a member of the type, which is why that default
        /// compiles.
        /// </summary>
        public DOWNLOAD_TYPE DOWNLOAD_TYPE
        {
            get { return this.m_objDownLoadType; }
            set { this.m_objDownLoadType = value; }
        }

        public string ENTRY_BELONG_USER_NAME
        {
            get { return this.m_strEntryBelongingUser; }
            set { this.m_strEntryBelongingUser = value; }
        }

        /// <summary>
        /// Sets the user name to empty rather than null, so handlers can compare it without a null
        /// check when this form is used.
        /// </summary>
        public OnEntryFoundEventArgs()
        {
            m_strEntryBelongingUser = String.Empty;
            m_iEntryCount = 0;
            m_objDownLoadType = DOWNLOAD_TYPE.DT_EMAIL;
        }
        /// <summary>
        /// Count and type are stored as given, with no validation of either.
        /// </summary>
        public OnEntryFoundEventArgs(int p_iEntryCount, DOWNLOAD_TYPE p_objDownLoadType, string p_strEntryBelongingUser)
        {
            // Overwritten three lines down, so a null p_strEntryBelongingUser leaves the field
            // null, not empty.
            m_strEntryBelongingUser = String.Empty;
            m_iEntryCount = p_iEntryCount;
            m_objDownLoadType = p_objDownLoadType;
            m_strEntryBelongingUser = p_strEntryBelongingUser;
        }
    }

}
