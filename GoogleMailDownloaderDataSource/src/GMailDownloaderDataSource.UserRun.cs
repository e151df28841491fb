/*
 * Runs one user's download through a mail and data source. Event accessors store subscribers
 * without locks. AuthenticateSourceUser connects to the Gmail IMAP server over SSL and logs in. A
 * thread-pool run goes ThreadPoolCallback, then GetItems, then DownloadOther, and finishes in
 * progressUpdate, which reports completion and flushes the file-name table. The OAuth migration
 * entry points hand users to a cloud reader and block on m_CompletedEvent while paused. All paths
 * share instance state: m_bPause, m_bIsCompleteUser, the file writer manager and the per-user
 * destination path, plus the static MessageClass.sDestination.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Threading;

using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;

using Chilkat;
using log4net;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Reader;
using TORTEZA.Writer;
using ICloudReader = TORTEZA.Reader.Reader2.ICloudReader.ICloudReader;
using TORTEZA.Reader;
using IWriter = TORTEZA.Writer.IWriter;

using DataSourceCommon;

namespace GoogleMailDownloaderDataSource
{
    /// <summary>
    /// This class is used as middle tier between the Front end
    /// and the Backend Components.
    /// </summary>
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, DataSource.IDataSource
    {
        #region Events
        /// <summary>
        /// This Event is used to send the information back to the consumer.
        /// </summary>
        public event OnMailReadEventHandler OnMailReadEvent
        {
            // Lock-free subscribe. Read the current delegate, build the combined list, and let
            // CompareExchange install it only if the field still holds what was read. If another
            // thread changed it in between, CompareExchange returns that newer value and the loop
            // retries from there. So no concurrent subscription is lost.
            add
            {
                OnMailReadEventHandler handler2;
                // Snapshot of the field. Each retry starts from the value CompareExchange last
                // returned rather than reading the field again.
                OnMailReadEventHandler onMailReadEvent = this.m_MailRead;
                do
                {
                    handler2 = onMailReadEvent;
                    OnMailReadEventHandler handler3 = (OnMailReadEventHandler)Delegate.Combine(handler2, value);
                    // Returns the field's value before the swap; the swap happened only when that
                    // value equals handler2, which ends the loop.
                    onMailReadEvent = Interlocked.CompareExchange<OnMailReadEventHandler>(ref this.m_MailRead, handler3, handler2);
                }
                while (onMailReadEvent != handler2);
            }
            // Removal uses the same compare-exchange retry as add. Delegate.Remove returns null
            // once the last handler is gone, so the field goes back to null.
            remove
            {
                OnMailReadEventHandler handler2;
                OnMailReadEventHandler onMailReadEvent = this.m_MailRead;
                do
                {
                    handler2 = onMailReadEvent;
                    OnMailReadEventHandler handler3 = (OnMailReadEventHandler)Delegate.Remove(handler2, value);
                    onMailReadEvent = Interlocked.CompareExchange<OnMailReadEventHandler>(ref this.m_MailRead, handler3, handler2);
                }
                while (onMailReadEvent != handler2);
            }
        }

        /// <summary>
        /// This Event is used to send the progress information back to the consumer.
        /// </summary>
        public event OnProgressEventHandler OnProgressEvent
        {
            // Same lock-free compare-exchange pattern as OnMailReadEvent, on m_Progress.
            add
            {
                OnProgressEventHandler handler2;
                OnProgressEventHandler onProgressEvent = this.m_Progress;
                do
                {
                    handler2 = onProgressEvent;
                    OnProgressEventHandler handler3 = (OnProgressEventHandler)Delegate.Combine(handler2, value);
                    onProgressEvent = Interlocked.CompareExchange<OnProgressEventHandler>(ref this.m_Progress, handler3, handler2);
                }
                while (onProgressEvent != handler2);
            }
            remove
            {
                OnProgressEventHandler handler2;
                OnProgressEventHandler onProgressEvent = this.m_Progress;
                do
                {
                    handler2 = onProgressEvent;
                    OnProgressEventHandler handler3 = (OnProgressEventHandler)Delegate.Remove(handler2, value);
                    onProgressEvent = Interlocked.CompareExchange<OnProgressEventHandler>(ref this.m_Progress, handler3, handler2);
                }
                while (onProgressEvent != handler2);
            }
        }

        /// <summary>
        /// Subscribers for empty folders, stored in m_EmptyFolderRead with the same retry loop.
        /// </summary>
        public event OnEmptyFolderReadEventHandler OnEmptyFolderReadEvent
        {
            add
            {
                OnEmptyFolderReadEventHandler handler2;
                OnEmptyFolderReadEventHandler onEmptyFolderReadEvent = this.m_EmptyFolderRead;
                do
                {
                    handler2 = onEmptyFolderReadEvent;
                    OnEmptyFolderReadEventHandler handler3 = (OnEmptyFolderReadEventHandler)Delegate.Combine(handler2, value);
                    onEmptyFolderReadEvent = Interlocked.CompareExchange<OnEmptyFolderReadEventHandler>(ref this.m_EmptyFolderRead, handler3, handler2);
                }
                while (onEmptyFolderReadEvent != handler2);
            }
            remove
            {
                OnEmptyFolderReadEventHandler handler2;
                OnEmptyFolderReadEventHandler onEmptyFolderReadEvent = this.m_EmptyFolderRead;
                do
                {
                    handler2 = onEmptyFolderReadEvent;
                    OnEmptyFolderReadEventHandler handler3 = (OnEmptyFolderReadEventHandler)Delegate.Remove(handler2, value);
                    onEmptyFolderReadEvent = Interlocked.CompareExchange<OnEmptyFolderReadEventHandler>(ref this.m_EmptyFolderRead, handler3, handler2);
                }
                while (onEmptyFolderReadEvent != handler2);
            }
        }

        /// <summary>
        /// Subscribers for mailbox reads, stored in m_MailboxRead with the same retry loop.
        /// </summary>
        public event OnMailboxReadEventHandler OnMailboxReadEvent
        {
            add
            {
                OnMailboxReadEventHandler handler2;
                OnMailboxReadEventHandler onMailboxReadEvent = this.m_MailboxRead;
                do
                {
                    handler2 = onMailboxReadEvent;
                    OnMailboxReadEventHandler handler3 = (OnMailboxReadEventHandler)Delegate.Combine(handler2, value);
                    onMailboxReadEvent = Interlocked.CompareExchange<OnMailboxReadEventHandler>(ref this.m_MailboxRead, handler3, handler2);
                }
                while (onMailboxReadEvent != handler2);
            }
            remove
            {
                OnMailboxReadEventHandler handler2;
                OnMailboxReadEventHandler onMailboxReadEvent = this.m_MailboxRead;
                do
                {
                    handler2 = onMailboxReadEvent;
                    OnMailboxReadEventHandler handler3 = (OnMailboxReadEventHandler)Delegate.Remove(handler2, value);
                    onMailboxReadEvent = Interlocked.CompareExchange<OnMailboxReadEventHandler>(ref this.m_MailboxRead, handler3, handler2);
                }
                while (onMailboxReadEvent != handler2);
            }
        }

        /// <summary>
        /// Subscribers for found entries, stored in m_EntryFound with the same retry loop.
        /// </summary>
        public event OnEntryFoundEventHandler OnEntryFound
        {
            add
            {
                OnEntryFoundEventHandler handler2;
                OnEntryFoundEventHandler onEntryFound = this.m_EntryFound;
                do
                {
                    handler2 = onEntryFound;
                    OnEntryFoundEventHandler handler3 = (OnEntryFoundEventHandler)Delegate.Combine(handler2, value);
                    onEntryFound = Interlocked.CompareExchange<OnEntryFoundEventHandler>(ref this.m_EntryFound, handler3, handler2);
                }
                while (onEntryFound != handler2);
            }
            remove
            {
                OnEntryFoundEventHandler handler2;
                OnEntryFoundEventHandler onEntryFound = this.m_EntryFound;
                do
                {
                    handler2 = onEntryFound;
                    OnEntryFoundEventHandler handler3 = (OnEntryFoundEventHandler)Delegate.Remove(handler2, value);
                    onEntryFound = Interlocked.CompareExchange<OnEntryFoundEventHandler>(ref this.m_EntryFound, handler3, handler2);
                }
                while (onEntryFound != handler2);
            }
        }

        /// <summary>
        /// Subscribers that progressUpdate invokes when a user finishes. The variable roles are
        /// swapped compared with the accessors above, but the compare-exchange logic is identical.
        /// </summary>
        public event OnUserDownloadingCompltion OnDownloadSuccess
        {
            add
            {
                OnUserDownloadingCompltion handler2 = this.m_DownloadSuccess;
                OnUserDownloadingCompltion onDownloadSuccess;
                do
                {
                    onDownloadSuccess = handler2;
                    OnUserDownloadingCompltion handler3 = (OnUserDownloadingCompltion)Delegate.Combine(onDownloadSuccess, value);
                    handler2 = Interlocked.CompareExchange<OnUserDownloadingCompltion>(ref this.m_DownloadSuccess, handler3, onDownloadSuccess);
                }
                while (handler2 != onDownloadSuccess);
            }
            remove
            {
                OnUserDownloadingCompltion handler2 = this.m_DownloadSuccess;
                OnUserDownloadingCompltion onDownloadSuccess;
                do
                {
                    onDownloadSuccess = handler2;
                    OnUserDownloadingCompltion handler3 = (OnUserDownloadingCompltion)Delegate.Remove(onDownloadSuccess, value);
                    handler2 = Interlocked.CompareExchange<OnUserDownloadingCompltion>(ref this.m_DownloadSuccess, handler3, onDownloadSuccess);
                }
                while (handler2 != onDownloadSuccess);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This Method is used to authenticate the Domain User
        /// after connecting to the GMail/Google server.
        /// </summary>
        /// <param name="p_objSourceCredentials"> Source Credentails </param>
        /// <returns> True if authenticated else false </returns>
        public bool AuthenticateSourceUser(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials)
        {
            // The result stays false if Connect throws, because the catch only logs.
            bool bResult = false;

            // SSL is set before Connect so the IMAP session is opened encrypted.
            imapClient.Ssl = true;
            imapClient.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
            try
            {
                // A failed connect skips login entirely and goes to the failure branch below.
                bResult = imapClient.Connect("imap.gmail.com");

                if (bResult)
                {
                    // Each notification is raised only when someone has subscribed to it.
                    if (this.m_ConnectionSuccess != null)
                    {
                        BackupErrorMessages backupErrorMessages = new BackupErrorMessages();
                        this.m_ConnectionSuccess(this, new ConnectionSuccessEventArgs("imap.gmail.com", 3, BackupErrorMessages.CONNECTION_SUCCESS));
                    }
                    // If either credential is null, no login is attempted and the method returns
                    // the Connect result as it stands.
                    if (p_objSourceCredentials.STR_USER_NAME != null && p_objSourceCredentials.STR_USER_PASSWORD != null)
                    {
                        // The login result overwrites the connect result, so the caller sees true
                        // only when both steps succeed.
                        bResult = imapClient.Login(p_objSourceCredentials.STR_USER_NAME, p_objSourceCredentials.STR_USER_PASSWORD);
                        if (bResult)
                        {
                            if (this.m_LoginSuccess != null)
                            {
                                BackupErrorMessages backupErrorMessages = new BackupErrorMessages();
                                this.m_LoginSuccess(this, new OnLoginSuccessEventArgs(p_objSourceCredentials.STR_USER_NAME, 4, BackupErrorMessages.AUTHENTICATION_SUCCESS));
                            }
                        }
                        else
                        {
                            //LOGIN UNSUCCESSFUL Because of Incorrect UserName and password 
                            if (this.m_LoginFailure != null)
                            {
                                BackupErrorMessages backupErrorMessages = new BackupErrorMessages();
                                this.m_LoginFailure(this, new OnLoginFailureEventArgs(p_objSourceCredentials.STR_USER_NAME, 2, BackupErrorMessages.AUTHENTICATION_FAILED));
                            }
                        }
                    }
                }
                else
                {
                    // Keeps the client's last error text so it can be read after the call returns.
                    m_ErrorMessage = imapClient.LastErrorText;

                    if (this.m_ConnectionFailure != null)
                    {
                        BackupErrorMessages backupErrorMessages = new BackupErrorMessages();
                        this.m_ConnectionFailure(this, new ConnectionFailureEventArgs("imap.gmail.com", 3, BackupErrorMessages.CONNECTION_FAILED));
                    }
                    // Logged whether or not anyone handles the connection-failure notification.
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "AuthenticateSourceUser", "CONNECTION TO THE IMAP SERVER FAILED.");
                }
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "AuthenticateSourceUser", objException);
            }
            return bResult;
        }

        /// <summary>
        /// Entry point for a queued per-user job. The state is cast to ClsGetFileParam; a wrong
        /// type throws inside the try and is only logged.
        /// </summary>
        public void ThreadPoolCallback(Object p_FlieParams)
        {
            try
            {
                // A completed mailbox-file run releases the writer, so the next user gets a new one.
                if (m_objFileWriteManager == null)
                    m_objFileWriteManager = new FileWriterManager();
                // The demo flag is copied on every run because the manager may have been recreated
                // just above.
                m_objFileWriteManager.m_IsDemoVersion = m_bISDemoVersion;
                DataSourceCommon.ClsGetFileParam objFileParam = (DataSourceCommon.ClsGetFileParam)p_FlieParams;
                // MessageClass.sDestination is static, so concurrent jobs overwrite each other's
                // value; the last job to start wins.
                GoogleMailDownloaderDataSource.Classes.MessageClass.sDestination = objFileParam.m_objGMailDownLoadOptions.DESTINATION_FOLDER_WITH_USER;
                // The user's own folder, where the writer, calendars, documents and reports go.
                m_strDestinationFolderPathWithUser = objFileParam.m_objGMailDownLoadOptions.DESTINATION_FOLDER_WITH_USER;
                // Interlocked keeps the counter correct when several pool threads start at once.
                Interlocked.Increment(ref m_intCurrentThreadCount);
                // Must run after the destination path is set, because GetItems passes that path to
                // IntializeWriter.
                GetItems(objFileParam);
                // Runs after GetItems so it sees the m_bIsCompleteUser value that GetItems and
                // DownloadOther left behind.
                progressUpdate(objFileParam.m_objSourceCredentials.STR_USER_NAME, m_strDestinationFolderPathWithUser);
            }
            catch (Exception objEx)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ThreadPoolCallback", objEx);
            }
        }

        /// <summary>
        /// This Method is used to initialize and 
        /// migrate the Oauth Based Domain users.
        /// </summary>
        /// <param name="p_Fileparms">File Method Parameters</param>
        /// <param name="p_UserToMigrte">User List to Migrate</param>
        public void MigrateOauthUsers1(DataSourceCommon.ClsGetFileParam p_Fileparms, System.Collections.ArrayList p_UserToMigrte)
        {
            try
            {
                // The first entry of the list becomes m_UserName. An empty list throws here, is
                // caught below, and no writer or reader is set up.
                m_userList = p_UserToMigrte;
                GoogleMailDownloaderDataSource.Classes.MessageClass.sDestination = p_Fileparms.m_objGMailDownLoadOptions.DESTINATION_FOLDER_WITH_USER;
                m_objClassSourceCredentials = p_Fileparms.m_objSourceCredentials;
                m_objClassDownLoadOptions = p_Fileparms.m_objGMailDownLoadOptions;
                m_UserName = p_UserToMigrte[0].ToString();
                // Uses whatever per-user folder the field already holds, and passes no user name
                // to the writer.
                IntializeWriter(m_strDestinationFolderPathWithUser, m_objClassDownLoadOptions.EMLFORMAT, null);
                // Starts the OAuth reader for every user in the list.
                IntializOauthReader(p_UserToMigrte);
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "MigrateOauthUsers", objException);
            }
        }

        /// <summary>
        /// This Method is used to initialize and 
        /// migrate the selected Domain users.
        /// </summary>
        /// <param name="p_Fileparms">File Method Parameters</param>
        /// <param name="p_UserToMigrte">User List to Migrate</param>
        public void MigrateOauthUsers(DataSourceCommon.ClsGetFileParam p_Fileparms, System.Collections.ArrayList p_UserToMigrte)
        {
            // This overload changes neither the demo flag nor the writer manager; it only hands
            // the users to the OAuth reader.
            System.Collections.ArrayList objUserName = new System.Collections.ArrayList();

            m_userList = p_UserToMigrte;
            try
            {
                GoogleMailDownloaderDataSource.Classes.MessageClass.sDestination = m_strDestinationFolderPathWithUser;
                // Reset clears any earlier signal, so the WaitOne below really blocks instead of
                // passing straight through.
                m_CompletedEvent.Reset();
                // Nothing is started while paused; the call returns after logging nothing.
                if (!m_bPause)
                {
                    objUserName.Clear();

                    m_objClassSourceCredentials = p_Fileparms.m_objSourceCredentials;
                    m_objClassDownLoadOptions = p_Fileparms.m_objGMailDownLoadOptions;
                    // Pause is checked again after the reader returns, because the run may have
                    // been paused while it was working.
                    IntializOauthReader(p_UserToMigrte);
                    // Logs the pause state through the error logger before and after the possible
                    // wait, for tracing.
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "MigrateOauthUsers", "Pause-status" + m_bPause.ToString());
                    if (m_bPause)
                    {
                        // Blocks the calling thread until m_CompletedEvent is signalled.
                        m_CompletedEvent.WaitOne();
                    }
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "MigrateOauthUsers", "Pause-status" + m_bPause.ToString());
                }
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "MigrateOauthUsers", objException);

            }
        }

        /// <summary>
        /// This Method is used to initialize and 
        /// migrate the selected Domain users.
        /// </summary>
        /// <param name="p_Fileparms">File Method Parameters</param>
        /// <param name="p_UserToMigrte">User List to Migrate</param>
        public void MigrateOauthUsers(DataSourceCommon.ClsGetFileParam p_Fileparms, System.Collections.ArrayList p_UserToMigrte, bool p_bISDemoVersion)
        {
            // Like the overload above, but it first stores the demo flag on this object and on the
            // writer manager.
            System.Collections.ArrayList objUserName = new System.Collections.ArrayList();

            m_userList = p_UserToMigrte;
            m_bISDemoVersion = p_bISDemoVersion;
            // Runs outside the try, so m_objFileWriteManager must not be null here; a
            // NullReferenceException goes to the caller. The manager is null after GetItems
            // releases it for PST output.
            m_objFileWriteManager.m_IsDemoVersion = p_bISDemoVersion;
            try
            {
                GoogleMailDownloaderDataSource.Classes.MessageClass.sDestination = m_strDestinationFolderPathWithUser;
                m_CompletedEvent.Reset();
                if (!m_bPause)
                {
                    objUserName.Clear();

                    m_objClassSourceCredentials = p_Fileparms.m_objSourceCredentials;
                    m_objClassDownLoadOptions = p_Fileparms.m_objGMailDownLoadOptions;
                    // Same pause check after the reader, with the wait below, as in the
                    // two-argument overload.
                    IntializOauthReader(p_UserToMigrte);
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "MigrateOauthUsers", "Pause-status" + m_bPause.ToString());
                    if (m_bPause)
                    {
                        m_CompletedEvent.WaitOne();
                    }
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "MigrateOauthUsers", "Pause-status" + m_bPause.ToString());
                }
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "MigrateOauthUsers", objException);

            }
        }

        /// <summary>
        /// Create user wise destination directory.
        /// </summary>
        /// <param name="p_UserToMigrte"></param>
        private void createUserWiseDirectory(System.Collections.ArrayList p_UserToMigrte)
        {
            for (int count = 0; count < p_UserToMigrte.Count; count++)
            {
                m_strDestinationFolderPathWithUser = this.m_DestiPath + "\\" + this.m_objClassSourceCredentials.Domain + "\\" + p_UserToMigrte[count];

                // CreateDirectory returns a name that does not exist yet, adding "(n)" when
                // needed, so the folder is created under that free name.
                if (!Directory.Exists(CreateDirectory(m_strDestinationFolderPathWithUser)))
                {
                    Directory.CreateDirectory(CreateDirectory(m_strDestinationFolderPathWithUser));
                }
            }
        }

        /// <summary>
        /// This Method is used to increment the progress bar.
        /// that is running behind the current DataSource.
        /// </summary>
        public void progressUpdate(string p_UserName, string p_DestPath)
        {
            try
            {
                // Completion is reported in three cases. First, a demo run that completed without
                // pause.
                if (m_bISDemoVersion == true && this.m_bIsCompleteUser == true && this.m_bPause == false)
                {
                    OnUserCompletionEventArgs objEventArgs = new OnUserCompletionEventArgs(p_UserName, p_DestPath);
                    if (this.m_DownloadSuccess != null)
                        m_DownloadSuccess(this, objEventArgs);
                }
                else if (this.m_iErrorCode == 2 && this.m_bIsCompleteUser == true)
                {
                    OnUserCompletionEventArgs objEventArgs = new OnUserCompletionEventArgs(p_UserName, p_DestPath);
                    if (this.m_DownloadSuccess != null)
                        m_DownloadSuccess(this, objEventArgs);
                }
                else if (!m_objClassDownLoadOptions.ISEMAIL && this.m_bIsCompleteUser == true && this.m_bPause == false)
                {
                    OnUserCompletionEventArgs objEventArgs = new OnUserCompletionEventArgs(p_UserName, p_DestPath);
                    if (this.m_DownloadSuccess != null)
                        m_DownloadSuccess(this, objEventArgs);
                }
            }
            catch (Exception objEx)
            {
                // A null m_objClassDownLoadOptions throws in the third check and lands here; the
                // finally block still runs.
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "progressUpdate", objEx);
            }
            finally{
                // Rows are passed to m_FileNameChanged only when not paused and the table is
                // non-empty.
                if (!m_bPause)
                {
                    if (this.m_DataTableObj.Rows.Count > 0)
                    {
                        if (this.m_FileNameChanged != null)
                            this.m_FileNameChanged(this.m_DataTableObj);
                    }
                }
                // The table is cleared every time, so rows collected during a paused run are
                // dropped rather than kept for later.
                this.m_DataTableObj.Clear();
            }
        }
        #endregion

        #region Pause Code
        /// <summary>
        /// This Method is used to Pause the  ongoing process.
        /// </summary>
        /// <param name="p_IsPause"> true to pause and false to resume the paused process </param>
        public bool PauseResume(bool p_IsPause)
        {
            // Delegates pause or resume to the mail component and returns its result.
            bool bResult = m_objEmail.PauseResume(p_IsPause);
            return bResult;
        }

        /// <summary>
        /// Pauses or resumes the cloud reader instead of the mail component; the user name is not
        /// used.
        /// </summary>
        public bool PauseResume(bool p_IsPause, string p_strUserName)
        {
            string sMethodName = "PauseResume()";
            bool backResult = false;

            ICloudReader objCloudReader = m_Reader2Obj;
            try
            {
                if (p_IsPause)
                {

                    // Pausing asks the reader to stop its current process.
                    backResult = objCloudReader.StopProcess();
                }
                else
                {
                    // Resume first calls Reset on the reader, then Resume.
                    objCloudReader.Reset();
                    backResult = objCloudReader.Resume();
                }
            }
            catch (Exception Ex)
            {
                // On an exception both the message and the stack trace go to the shared log, and
                // the method returns false.
                GoogleMailDownloaderDataSource.Classes.MessageClass.m_objLogFile.Error("CLASS : GMailDownloaderDataSourceMethod Name:" + sMethodName + Ex.Message);
                GoogleMailDownloaderDataSource.Classes.MessageClass.m_objLogFile.Error("Stack Strace :: " + Ex.StackTrace);
            }
            return backResult;
        }

        /// <summary>
        /// This Method is used to initialize the reader object and 
        /// and populate the items.
        /// </summary>
        /// <param name="p_objFileParam"> File Method Parameters </param>
        /// <returns> An integer </returns>
        public uint GetItems(DataSourceCommon.ClsGetFileParam p_objFileParam)
        {
            // Copies the credentials and options from the parameter into fields, so later calls
            // such as progressUpdate see this job's settings.
            DataSourceCommon.ClsSourceCredentials f_objClassSourceCredentials = null;
            DataSourceCommon.ClsGMailDownLoadOptions f_objClassDownLoadOptions = null;
            try
            {
                f_objClassSourceCredentials = p_objFileParam.m_objSourceCredentials;
                f_objClassDownLoadOptions = p_objFileParam.m_objGMailDownLoadOptions;
                this.m_objClassDownLoadOptions = f_objClassDownLoadOptions;
                this.m_objClassSourceCredentials = f_objClassSourceCredentials;

                // m_isPST is only ever set to true here, never cleared, so it stays true on this
                // instance after the first PST job.
                if (f_objClassDownLoadOptions.EMLFORMAT == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.PST)
                {
                    m_isPST = true;
                }
                // An empty or missing size limit defaults to "1"; otherwise the given string is
                // copied to the static MessageClass field.
                if (string.IsNullOrEmpty(f_objClassDownLoadOptions.FILE_SIZE_LIMIT))
                {
                    Classes.MessageClass.FILE_SIZE_LIMIT = Convert.ToString(1);
                }
                else
                {
                    Classes.MessageClass.FILE_SIZE_LIMIT = f_objClassDownLoadOptions.FILE_SIZE_LIMIT;
                }

                // The writer is initialized before any reading, for every job, including OAuth
                // ones.
                IntializeWriter(m_strDestinationFolderPathWithUser, m_objClassDownLoadOptions.EMLFORMAT, m_objClassSourceCredentials.STR_USER_NAME);
                // OAuth credentials skip the rest of this method, so m_bIsCompleteUser is left
                // unchanged and nothing is released.
                if (!m_objClassDownLoadOptions.IsOauthCredential)
                {
                    IntializeReader();

                    DownloadOther(f_objClassSourceCredentials, f_objClassDownLoadOptions);
                    // A network-loss flag is cleared and the user is marked incomplete. Status and
                    // the network-failure handler are notified, and the method returns before the
                    // completion or PST cleanup steps.
                    if (m_ISNetworkNotAvailable)
                    {
                        m_ISNetworkNotAvailable = false;
                        this.m_bIsCompleteUser = false;
                        if (this.m_Status != null)
                            this.m_Status("Network not available");
                        this.m_NetworkFail(f_objClassSourceCredentials.STR_USER_NAME, "Network failure");
                        return 0;
                    }
                    // Only a run that was not paused counts as complete; a pause set inside
                    // DownloadOther, including its network failure, leaves the flag as it was.
                    if (!m_bPause)
                    {
                        this.m_bIsCompleteUser = true;
                    }
                    // For PST output the writer is released and set to null; the next
                    // ThreadPoolCallback then creates a new one.
                    if (m_isPST && !m_bPause)
                    {
                        m_objFileWriteManager.Release(m_isPST);
                        m_objFileWriteManager = null;
                        string CalanderPath = f_objClassSourceCredentials.STR_DESTPATH;
                        if (System.IO.Directory.Exists(CalanderPath))
                        {
                            CalanderPath = f_objClassSourceCredentials.STR_DESTPATH + "\\" + f_objClassSourceCredentials.STR_USER_NAME + "\\Calendars";
                            if (System.IO.Directory.Exists(CalanderPath))
                            {
                                System.IO.Directory.Delete(CalanderPath, true);
                            }
                            CalanderPath = f_objClassSourceCredentials.STR_DESTPATH + "\\" + f_objClassSourceCredentials.STR_USER_NAME + "\\Contacts";
                            if (System.IO.Directory.Exists(CalanderPath))
                            {
                                System.IO.Directory.Delete(CalanderPath, true);
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "GetItems", objException);
            }

            // Always returns 0, whether the job succeeded, was paused or failed.
            return 0;
        }

        /// <summary>
        /// Downloads calendars, then documents, then contacts, each only if selected in the
        /// options. Pause is checked before each step, so a pause partway through skips the
        /// remaining ones.
        /// </summary>
        private void DownloadOther(DataSourceCommon.ClsSourceCredentials f_objClassSourceCredentials, DataSourceCommon.ClsGMailDownLoadOptions f_objClassDownLoadOptions)
        {
            try
            {
                if (m_bPause == false)
                {
                    // The connectivity check happens once, before any download starts.
                    if (CheckForInternetConnection())
                    {
                        if (!m_bPause)
                        {
                            if (this.m_Status != null)
                                this.m_Status("Downloading Started...");
                            if (f_objClassDownLoadOptions.ISCALENDER && !m_bPause)
                            {
                                // m_isPST is passed on so calendar and contact data can be
                                // produced in the form the PST output needs.
                                GetAllCalendersEntry(f_objClassSourceCredentials, m_isPST);
                            }
                            if (f_objClassDownLoadOptions.ISDOCUMENT && !m_bPause)
                            {
                                GetAllDocuments(f_objClassSourceCredentials);
                            }
                            if (f_objClassDownLoadOptions.ISCONTACT && !m_bPause)
                            {
                                GetAllContacts(f_objClassSourceCredentials, m_isPST);
                            }
                            if (!m_bPause)
                            {
                                // The user is marked complete only if no pause happened during the
                                // three steps.
                                this.m_bIsCompleteUser = true;
                            }
                        }
                    }
                    else
                    {
                        // Without a connection the run is forced into pause. The !m_bPause checks
                        // in GetItems then skip completion and writer release, and the
                        // network-failure handler is told the user name.
                        this.m_bPause = true;
                        this.m_bIsCompleteUser = false;
                        this.m_NetworkFail(f_objClassSourceCredentials.STR_USER_NAME, "Network failure");
                        
                    }
                }
            }
            catch (Exception objException)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "DownloadOther", objException);
            }
        }

        /// <summary>
        /// Does not create anything; it only finds the first unused name. If D:\a exists it tries
        /// D:\a(1), then D:\a(2), and so on, returning the first that does not exist. If D:\a is
        /// free, it is returned unchanged.
        /// </summary>
        private string CreateDirectory(string p_DirPath)
        {
            string fullPath = p_DirPath;
            int counter = 1;
            try
            {

                while (Directory.Exists(fullPath))
                {
                    fullPath = p_DirPath + "(" + counter + ")";
                    counter++;
                }
            }
            catch (Exception objEx)
            {
                // If a check throws, the error is logged and the last candidate name is returned.
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CreateDirectory", objEx);
            }
            return fullPath;
        }
        #endregion
    }
}
