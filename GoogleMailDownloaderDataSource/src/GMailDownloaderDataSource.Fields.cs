using System;
using GoogleMailDownloaderDataSource.Events;

namespace GoogleMailDownloaderDataSource
{
    #region Delegates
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
        private ExportStatus ar;
        private OnWiteFileTypeEventHandler av;
        private OnInvalidLogin ax;
        private NetworkFailure ay;
        private Status az;
        private OnFileNameChanged bb;
        private OnDriveFull bc;
        private OnMailboxFound bd;
        private dAllUsersCompleted be;
        private OnLoginSuccessEventHandler bf;
        private OnLoginFailureEventHandler bg;
        private ConnectionSuccessEventHandler bh;
        private ConnectionFailureEventHandler bi;
        private OnFolderReadEventHandler bj;
        private OnMailReadEventHandler bk;
        private OnProgressEventHandler bl;
        private OnEmptyFolderReadEventHandler bm;
        private OnMailboxReadEventHandler bn;
        private OnEntryFoundEventHandler bo;
        private OnUserDownloadingCompltion bp;
        private DataSource.FolderItemsCompletion bq;
        private DataSource.FileFound br;
        private DataSource.FolderFound bs;
        private DataSource.UpdatePercentage bt;
        #endregion
    }
}
