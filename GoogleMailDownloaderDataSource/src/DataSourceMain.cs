/*
 * Implements the IDataSource side of a Gmail downloader over IMAP using a Chilkat client. Public
 * events are routed through explicit accessors onto private delegate fields, and those fields are
 * raised during connection, login and mailbox traversal. The client has to exist before
 * ConnectToImapServer runs: CreateImapClient builds it and sets port and SSL, then the connect
 * step logs in. StartDownladingMails lists mailboxes, selects and searches each one, and passes
 * matching UIDs on for retrieval, sharing imapClient, FolderName, subfolderCount, the percentage
 * fields and the stop flag with other methods of the class. Winmain fetches a Drive file as bytes,
 * and WriteCalendarEntry carries calendar data to be written.
 */
using System;
using System.Linq;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using DataSource;
using Logger;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Contacts;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using System.Linq.Expressions;
using TORTEZA.Writer;
namespace GoogleMailDownloaderDataSource
{
    /// <summary>
    /// This Is The Main DataSource Class
    /// </summary>
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        /// <summary>
        /// Event accessors route subscriptions to the backing delegate m_FolderItemsCompletion, so raising the event
        /// elsewhere goes through m_FolderItemsCompletion rather than a compiler field.
        /// </summary>
        public event DataSource.FolderItemsCompletion eFolderItemsCompletion
        {
            add { m_FolderItemsCompletion += value; }
            remove { m_FolderItemsCompletion -= value; }
        }

        /// <summary>
        /// Subscribers are stored on m_FileFound; the accessor does no null or duplicate check, so adding
        /// the same handler twice makes it run twice.
        /// </summary>
        public event DataSource.FileFound eGetFile
        {
            add { m_FileFound += value; }
            remove { m_FileFound -= value; }
        }

        /// <summary>
        /// Subscribers are stored on m_FolderFound, following the same pattern as the other events.
        /// </summary>
        public event DataSource.FolderFound eGetFolder
        {
            add { m_FolderFound += value; }
            remove { m_FolderFound -= value; }
        }

        /// <summary>
        /// Subscribers are stored on m_UpdatePercentage, which is the delegate raised for percentage updates.
        /// </summary>
        public event DataSource.UpdatePercentage eGetPercentage
        {
            add { m_UpdatePercentage += value; }
            remove { m_UpdatePercentage -= value; }
        }

        public delegate void ExportStatus(TORTEZA.Writer.ItemInfo p_Iteminfo, bool status, int count);

        public delegate void Status(string p_StatusVal);

        public delegate void OnEmailsEventCreated(int iCount, string rate);

        public delegate bool OnEmlWriteEventHandler(object sender, OnWriteEmailEntry ee);

        public delegate bool OnWiteFileTypeEventHandler(object sender, OnWriteOutputFileFromUserName ee);

        public delegate bool OnEmlWriteFolderEventHandler(object sender);

        public delegate void OnInvalidLogin(string p_uerName);

        public delegate void OnLoginFailure(string p_uerName, string p_ErrorMess);

        public delegate void NetworkFailure(string p_uerName, string p_ErrorMess);

        public delegate void OnDriveFull(string p_strUserName);

        public delegate void OnMailboxFound(string p_MailboxName);

        public delegate void dAllUsersCompleted(int p_intThreadCount);
        public delegate void OnFileNameChanged(System.Data.DataTable p_DataTableObj);
        public DataSourceCommon.ClsSourceCredentials SrcCredntial
        {
            get;
            set;
        }

        public Guid m_ReaderGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Both this property and m_strDestPath read and write the same backing field.
        /// </summary>
        public string m_strDestFolderPath
        {
            get { return m_strDestPath; }
            set { m_strDestPath = value; }
        }

        #region IDataSource Members
        /// <summary>
        /// This Function Creates Imap Client
        /// </summary>
        /// <param name="p_objClassSourceCredentials">Source credentials</param>
        /// <returns>True = creation successfull , false = creation failed</returns>
        bool IDataSource.CreateImapClient(DataSourceCommon.ClsSourceCredentials p_objClassSourceCredentials)
        {
            // bolRes stays false if an exception is caught, so the caller gets false instead of
            // the exception.
            bool bolRes = false;
            try
            {
                if (p_objClassSourceCredentials.INT_PORT.ToString().Equals(""))
                {
                    bolRes = false;
                }
                else
                {
                    // An existing client is kept as it is and only its port and SSL setting are
                    // overwritten, so repeated calls reuse one Chilkat object.
                    if (imapClient == null)
                    {


                        imapClient = new Chilkat.Imap();
                   
                    }
                    imapClient.Port = p_objClassSourceCredentials.INT_PORT;
                    imapClient.Ssl = p_objClassSourceCredentials.BOOL_SSL;
                    bolRes = true;
                }
            }
            catch (Exception ex)
            {

                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CreateImapClient", ex);
            }
            return bolRes;
        }

        public bool ConnectToImapServer(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials)
        {

            bool isSuccess = false;
            // SSL is forced on here, whatever CreateImapClient copied from the credentials.
            // imapClient must already exist, because this line runs before the try block.
            imapClient.Ssl = true;

            // The component is unlocked before Connect is attempted.
            imapClient.UnlockComponent("CHILKAT_UNLOCK_CODE");

            try
            {
                
                // isSuccess first holds the connect result and is then overwritten by the login
                // result. So true means both steps worked, or that the connection worked and login
                // was skipped.
                isSuccess = imapClient.Connect("imap.gmail.com");



                if (isSuccess)
                {
                    if (m_ConnectionSuccess != null)
                    {
                        BackupErrorMessages objBackupError = new BackupErrorMessages();
                        m_ConnectionSuccess(this, new ConnectionSuccessEventArgs("imap.gmail.com", 3, BackupErrorMessages.CONNECTION_SUCCESS));
                    }
                    // Login is attempted only when both user name and password are non-null;
                    // otherwise the connect result alone is returned.
                    if (p_objSourceCredentials.STR_USER_NAME != null && p_objSourceCredentials.STR_USER_PASSWORD != null)
                    {
                        isSuccess = imapClient.Login(p_objSourceCredentials.STR_USER_NAME, p_objSourceCredentials.STR_USER_PASSWORD);


                        if (isSuccess)
                        {
                            if (m_LoginSuccess != null)
                            {
                                BackupErrorMessages objBackupError = new BackupErrorMessages();
                                m_LoginSuccess(this, new OnLoginSuccessEventArgs(p_objSourceCredentials.STR_USER_NAME, 4, BackupErrorMessages.AUTHENTICATION_SUCCESS));
                            }
                        }
                        else if (m_LoginFailure != null)//login failed because of incorrect username and password.
                        {
                            BackupErrorMessages objBackupError = new BackupErrorMessages();
                            m_LoginFailure(this, new OnLoginFailureEventArgs(p_objSourceCredentials.STR_USER_NAME, 2, BackupErrorMessages.AUTHENTICATION_FAILED));
                        }
                    }


                }
                else
                {
                    // LastErrorText is kept in m_ErrorMessage so a caller can read the reason
                    // after a false return.
                    m_ErrorMessage = imapClient.LastErrorText;
                    if (m_ConnectionFailure != null)
                    {
                        BackupErrorMessages objBackupError = new BackupErrorMessages();
                        // The failure event carries the connection-failure message with code 3.
                        m_ConnectionFailure(this, new ConnectionFailureEventArgs("imap.gmail.com", 3, BackupErrorMessages.CONNECTION_FAILED));
                    }
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConnectToImapServer", "CONNECTION TO THE IMAP SERVER FAILED.");
                }
            }
            catch (Exception ex)
            {
                // After an exception the method returns whatever isSuccess held when it was
                // thrown, so a connected client whose login threw still returns true.
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConnectToImapServer", ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// This Function Gets Mailboxes on IMAP Server
        /// </summary>
        /// <param name="imap">IMAP Client</param>
        /// <returns>mailboxes as an object of Chilkat.Mailboxes</returns>
        Chilkat.Mailboxes IDataSource.getAllFolders(Chilkat.Imap imap, string FPath)
        {

            Chilkat.Mailboxes mbxs = null;
            // "*" is the wildcard pattern, so every mailbox under the given reference path is
            // listed.
            string RefName = "*";
            string path = FPath;
            try
            {
                mbxs = imap.ListMailboxes((string)path, (string)RefName);
                // A null listing and a caught exception both leave the caller with null.
                if (mbxs == null)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "getAllFolders", ex);
            }
            return mbxs;
        }

        /// <summary>
        /// This Function Downloads Mails
        /// </summary>
        /// <param name="p_objClsGMailDownloadInfo">Download settings</param>
        public bool StartDownladingMails(DataSourceCommon.ClsGMailDownLoadInfo p_objClsGMailDownloadInfo)
        {


            // The start time is stored before connecting, so it is set even when the run fails
            // early.
            m_downloadStartTimeFactor = p_objClsGMailDownloadInfo.DOWNLOAD_START_TIME;
            bool isSelected = false;
            // Clearing the error first means m_ErrorMessage reflects only this run.
            m_ErrorMessage = null;
            try
            {
                if (imapClient == null)
                {
                    CreateImapClient(out imapClient);
                }

                // On a failed connect or login the method returns false at once, with the client's
                // last error text saved.
                if (!ConnectToImapServer(ref imapClient, m_UserName, m_Password))
                {
                    m_ErrorMessage = imapClient.LastErrorText;
                    return false;
                }

                // The top-level listing uses the newPath field as its reference path.
                Chilkat.Mailboxes mbxs = getAllFolders(imapClient, newPath);
                // The mailbox-read event is raised once with the listed mailboxes.
                if (m_MailboxRead != null)
                {
                    m_MailboxRead(this, new OnMailboxReadEventArgs(mbxs));
                }


                if (mbxs != null)
                {
                    for (int i = 0; i < mbxs.Count; i++)
                    {
                        try
                        {
                            // The stop flag is checked once per folder, before selection, so a
                            // stop request raised during a folder's retrieval takes effect at the
                            // next folder.
                            if (m_stopDownLoading )
                            {
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "StartDownladingMails", "Download stopped Explicity");
                                return false;
                            }
                            // isSelected is overwritten on every pass, so the return value
                            // reflects the last folder handled rather than all of them.
                            isSelected = imapClient.SelectMailbox(mbxs.GetName(i));
                            FolderName = mbxs.GetName(i).ToString();

                            // The All Mail folder has already been selected but is not searched,
                            // and it gets no events and no percentage update.
                            if (FolderName == "[Gmail]/All Mail")
                            {
                                continue;
                            }

                            if (m_FolderRead != null)
                            {
                                // subfolderCount here still holds the previous folder's count,
                                // because it is updated only after this event; the later events
                                // carry the current folder's count.
                                m_FolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbxs.Count, subfolderCount, Message, PercentageFolder));
                            }
                            // Integer division is used: with 3 mailboxes, i = 0 gives 100 * 1 / 3
                            // = 33 and i = 2 gives 100.
                            PercentageWhole = ((100 * (i + 1)) / mbxs.Count);

                            // The folder's own name is used as the reference path to count its
                            // subfolders. A null result makes the next line throw, and the inner
                            // catch then skips the rest of this folder.
                            Chilkat.Mailboxes mbxs1 = getAllFolders(imapClient, FolderName);


                            subfolderCount = mbxs1.Count;

                            bool bUid = true;
                            // Search criteria come from the date range and the backup type's
                            // string form.
                            string criteria = getFilterString(p_objClsGMailDownloadInfo.DATETIME_FROM, p_objClsGMailDownloadInfo.DATETIME_TO, p_objClsGMailDownloadInfo.BACKUP_TYPE.ToString());

                            Chilkat.MessageSet messageSet;
                            // With bUid true the returned set holds message UIDs rather than
                            // sequence numbers.
                            messageSet = imapClient.Search(criteria, bUid);

                            if (messageSet != null && messageSet.Count != 0)
                            {
                                // HAB selects grouped retrieval, which uses DOWNLOAD_GROUP_COUNT
                                // as the group size; otherwise the set goes to retrieveHeaders.
                                if (p_objClsGMailDownloadInfo.HAB)
                                {
                                    retrieveandCreateEmailClObject(messageSet, imapClient, FolderName, p_objClsGMailDownloadInfo.DOWNLOAD_GROUP_COUNT);
                                }
                                else
                                {
                                    retrieveHeaders(messageSet, imapClient, FolderName);
                                }
                            }
                            else
                            {
                                // A null set and an empty set are both reported as an empty
                                // folder.
                                if (m_EmptyFolderRead != null)
                                {

                                    m_EmptyFolderRead(this, new OnEmptyFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbxs.Count, subfolderCount, Message, PercentageFolder));
                                }
                            }

                            isSelected = true;
                            // The "Completed" event is suppressed once a stop has been requested
                            // during this folder.
                            if (m_FolderRead != null && (!m_stopDownLoading))
                            {
                                m_FolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbxs.Count, subfolderCount, "Completed", PercentageFolder));
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure in one folder is logged and the loop goes on to the next
                            // mailbox.
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "StartDownladingMails", ex);
                        }
                    }
                    // Progress is raised once after the loop, not per folder, and it carries the
                    // last computed PercentageWhole.
                    if (m_Progress != null)
                    {
                        // PercentageWhole is sent as is, so after the last folder the value
                        // reported is 100.
                        m_Progress(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole));
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "StartDownladingMails", ex);
            }
            return isSelected;
        }
        #endregion


        public DataSourceCommon.ClsSourceCredentials m_ClsSourceCredentials
        {
            get;
            set;
        }
        /// <summary>
        /// First fetches the file's metadata by id, discarding the result, then downloads the bytes
        /// from p_Downloadurl through the Drive service's HttpClient. It returns null if either
        /// step throws, and the error is logged under the name "getDriveFiles".
        /// </summary>
        async Task<byte[]> Winmain(string p_Fileid, string p_Downloadurl)
        {
            byte[] file = null;
            try
            {
                var request = m_ObjDriveService.Files.Get(p_Fileid);
                await request.ExecuteAsync();
                var downloadStream = await m_ObjDriveService.HttpClient.GetByteArrayAsync(p_Downloadurl);
                file = downloadStream;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "getDriveFiles", ex);
            }
            return file;
        }
    }

    /// <summary>
    /// Holds one calendar write job: file name, destination path and a PST flag, plus either an
    /// iCalendar object or a Calendar API Events set.
    /// </summary>
    internal class WriteCalendarEntry
    {
        internal string m_strFileName;

        internal string m_strDestinationPath;

        internal DDay.iCal.iCalendar m_objCalenderEntry;

        internal Google.Apis.Calendar.v3.Data.Events m_Cal_Events;

        internal bool m_IsPst;

        internal WriteCalendarEntry(string p_strFileName, string p_strDestinationPath, DDay.iCal.iCalendar p_objcalenderEntry, bool p_IsPst)
        {
            // The empty-string assignments are overwritten at once, so the fields end up exactly
            // as passed, null included; the unused payload field stays null.
            m_strFileName = string.Empty;
            m_strDestinationPath = string.Empty;
            m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_objCalenderEntry = p_objcalenderEntry;
            m_IsPst = p_IsPst;
        }
        /// <summary>
        /// This overload fills m_Cal_Events and leaves m_objCalenderEntry null, the reverse of the
        /// other constructor.
        /// </summary>
        internal WriteCalendarEntry(string p_strFileName, string p_strDestinationPath, Google.Apis.Calendar.v3.Data.Events p_objCalEvents, bool p_IsPst)
        {
            m_strFileName = string.Empty;
            m_strDestinationPath = string.Empty;
            m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_Cal_Events = p_objCalEvents;
            m_IsPst = p_IsPst;
        }

    }
}
