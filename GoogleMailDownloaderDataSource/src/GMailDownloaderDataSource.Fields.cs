/*
 * Declares the handler types for the data source's login, connection, folder, mail, progress,
 * mailbox, entry and user-completion notifications, plus the private fields that hold each event's
 * subscribers. Every handler type takes the sender and an argument object from
 * GoogleMailDownloaderDataSource.Events. Each field starts as null and later holds the combined
 * delegate of all its subscribers, so code that raises one must check for null first.
 */
using System;
using GoogleMailDownloaderDataSource.Events;

namespace GoogleMailDownloaderDataSource
{
    #region Delegates
    /// <summary>
    /// These are declared in the namespace rather than in the class, so other types use them
    /// without the class name.
    /// </summary>
    public delegate void OnLoginSuccessEventHandler(object sender, OnLoginSuccessEventArgs ee);
    public delegate void OnLoginFailureEventHandler(object sender, OnLoginFailureEventArgs ee);
    public delegate void ConnectionSuccessEventHandler(object sender, ConnectionSuccessEventArgs ee);
    public delegate void ConnectionFailureEventHandler(object sender, ConnectionFailureEventArgs ee);
    public delegate void OnFolderReadEventHandler(object sender, OnFolderReadEventArgs ee);
    public delegate void OnMailReadEventHandler(object sender, OnMailReadEventArgs ee);
    public delegate void OnProgressEventHandler(object sender, OnProgressEventArgs ee);
    public delegate void OnEmptyFolderReadEventHandler(object sender, OnEmptyFolderReadEventArgs ee);
    public delegate void OnMailboxReadEventHandler(object sender, OnMailboxReadEventArgs ee);
    public delegate void OnEntryFoundEventHandler(object sender, OnEntryFoundEventArgs ee);
    public delegate void OnUserDownloadingCompltion(object sender, OnUserCompletionEventArgs ee);
    #endregion

    /// <summary>
    /// The delegates the data source's events keep their subscribers in, under the names the
    /// code raises them by.
    /// </summary>
    public partial class GMailDownloaderDataSource
    {
        #region Event Stores
        /// <summary>
        /// The first nine fields use delegate types declared outside this part of the class. They
        /// sit here only as storage beside the namespace-level ones.
        /// </summary>
        private ExportStatus m_ExportStatus;
        private OnWiteFileTypeEventHandler m_WriteFileType;
        private OnInvalidLogin m_LoginFailed;
        private NetworkFailure m_NetworkFail;
        private Status m_Status;
        private OnFileNameChanged m_FileNameChanged;
        private OnDriveFull m_DriveFull;
        private OnMailboxFound m_MailboxFound;
        private dAllUsersCompleted m_AllUsersCompleted;
        private OnLoginSuccessEventHandler m_LoginSuccess;
        private OnLoginFailureEventHandler m_LoginFailure;
        private ConnectionSuccessEventHandler m_ConnectionSuccess;
        private ConnectionFailureEventHandler m_ConnectionFailure;
        private OnFolderReadEventHandler m_FolderRead;
        private OnMailReadEventHandler m_MailRead;
        private OnProgressEventHandler m_Progress;
        private OnEmptyFolderReadEventHandler m_EmptyFolderRead;
        private OnMailboxReadEventHandler m_MailboxRead;
        private OnEntryFoundEventHandler m_EntryFound;
        private OnUserDownloadingCompltion m_DownloadSuccess;
        /// <summary>
        /// The last four are types nested in DataSource and keep that qualifier.
        /// </summary>
        private DataSource.FolderItemsCompletion m_FolderItemsCompletion;
        private DataSource.FileFound m_FileFound;
        private DataSource.FolderFound m_FolderFound;
        private DataSource.UpdatePercentage m_UpdatePercentage;
        #endregion
    }
}
