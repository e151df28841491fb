/*
 * Downloads mail from an IMAP-style server over a TLS stream and reports mailboxes, mails and
 * progress through caller-supplied delegates. A session starts in one of two ways: from
 * credentials, which are checked and used to create reader and mailbox IDs, or from a saved file
 * restored by DeSerialize. StartDownloadingMails connects, logs in, lists the folders, builds the
 * m_folderList entries and then downloads folder by folder, reporting a percentage after each one.
 * Resume walks the same m_folderList from each folder's last downloaded UID and skips folders
 * marked COMPLETED. Both methods record the outcome in LastErrorCode, which GetLastErrorCode turns
 * into a code and a message, and both send a logout and close the TCP connection in their finally
 * blocks when a client exists. LOGOUT sets the stop flag, and it drops the folder and invalid-mail
 * state only after a completed download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using Logger;
using System.Resources;

namespace TORTEZA.WebMailReader
{
    using TORTEZA.MessagingHelper;
    using TORTEZA.SysMessagingItems;
    using System.Net.Sockets;
    using TORTEZA.Reader.Reader2.ICloudReader;
    using System.Net.Mail;
    using System.Net.Configuration;
    using System.Net;

    public partial class CloudMailReader : ICloudReader
    {
        #region Declaration
        
        #region Variable Declaration
        /// <summary>
        /// Static, so every instance of the class writes through this one logger.
        /// </summary>
        public static ExceptionLogger m_objLogFile = new ExceptionLogger("CloudMailReader");
        public String CLASS_NAME = "CloudMailReader";
        
        internal Guid m_GUID;
        string m_sUserName = string.Empty;
        string m_sPassword = string.Empty;
        string m_hostName = string.Empty;
        /// <summary>
        /// Set from the create params, or read back after DeSerialize by the restoring constructor.
        /// </summary>
        string m_DestinationPath;
        int PortNumber;
        TcpClient m_tcpClient = null;

        /// <summary>
        /// When false, StartDownloadingMails leaves its folder loop before downloading the next
        /// folder.
        /// </summary>
        public bool m_bInternetConnection = true;

        /// <summary>
        /// After a stop, Resume loops on m_ManualResetEvent.WaitOne until this count reaches zero,
        /// then records DownloadingStopExplicitly.
        /// </summary>
        public int m_intThreadCounter = 0;

        /// <summary>
        /// Keyed by a mail ID string that MailID.GetMailIDObject parses back. GetSkippedMailList
        /// reads it, and LOGOUT clears it and sets it to null after a completed download.
        /// </summary>
        public Dictionary<string, ImproperMailInfo> m_InvalidMailList;

        List<Thread> m_ThreadList = new List<Thread>();
        /// <summary>
        /// Outcome of the last run. Resume resets it to Default on entry, and the finally blocks
        /// turn a remaining Default into DownloadCompleted.
        /// </summary>
        ErrorCode_Messages LastErrorCode;
        
        #region Parameters
        /// <summary>
        /// Stored by StartDownloadingMails. Resume reads IsDeleteTheServerMails from it, and
        /// GetSkippedMailList reads DownloadOnlyHeaders, so it must be set before those steps run.
        /// </summary>
        DownloadParams m_downLoadParams = null;
        /// <summary>
        /// Pulsed with Set followed by Reset when a paused run ends: threads already waiting are
        /// released, and later waits block again.
        /// </summary>
        ManualResetEvent m_StopingEvent = null;
        #endregion Parameters
        #region Events

        /// <summary>
        /// Caller-supplied callbacks. The ones invoked in this file (mailbox, mail and percentage)
        /// are null-checked before each call.
        /// </summary>
        TORTEZA.Reader.Reader2.CalendarFound m_CalendarFound;
        TORTEZA.Reader.Reader2.ContactFound m_ContactFound;
        TORTEZA.Reader.Reader2.DistributionListFound m_DistributionListFound;
        TORTEZA.Reader.Reader2.JournalFound m_JournalFound;
        TORTEZA.Reader.Reader2.NoteFound m_NoteFound;
        TORTEZA.Reader.Reader2.TaskFound m_TaskFound;
        TORTEZA.Reader.FolderItemsCompletion m_FolderItemsCompletion;
        TORTEZA.Reader.AttachmentFound m_AttachmentFound;
        TORTEZA.Reader.FolderFound m_FolderFound;
        TORTEZA.Reader.MailFound m_MailFound;
        TORTEZA.Reader.MailboxFound m_MailboxFound;
        TORTEZA.Reader.UpdatePercentage m_UpdatePercentage;
        TORTEZA.Reader.Reader2.ICloudReader.DocumentFound m_DocumentFound;
        TORTEZA.Reader.Reader2.ICloudReader.ContactEntry m_ContactEntry;
        TORTEZA.Reader.Reader2.ICloudReader.CalendarEntry m_CalendarEntry;
        TORTEZA.Reader.Reader2.ICloudReader.Documentdownload m_Documentdownload;
        TORTEZA.Reader.Reader2.ICloudReader.DocumentFailure m_DocumentFailure;
        TORTEZA.Reader.Reader2.ICloudReader.NetworkFailure m_NetworkFailure;
        TORTEZA.Reader.Reader2.ICloudReader.MailboxCompletion m_MailboxCompletion;
        TORTEZA.Reader.Reader2.ICloudReader.ItemDownloadError m_ItemDownloadError;
        TORTEZA.Reader.Reader2.ICloudReader.SetLastErrorCode m_SetLastErrorCode;
        TORTEZA.Reader.Reader2.ICloudReader.NetworkFailure m_NetworkFailureSecondary;
        /// <summary>
        /// Static, so one certificate validation callback is shared by all instances.
        /// </summary>
        static RemoteCertificateValidationCallback m_RemoteCertificateValidationCallback;
        #endregion Events
        /// <summary>
        /// Last progress value reported. Resume starts counting from it, so the percentage
        /// continues rather than restarting at zero.
        /// </summary>
        int m_LastPercentage = 0;
        int MAX_PERCENTAGE = 100;
        long DEFAULT_KBPS = 1024 * 5;
        float DEFAULT_PERCENT = 100;

        /// <summary>
        /// Receive timeout in milliseconds (2000, i.e. 2 s). It is used only when isUse_Max_Value
        /// is false.
        /// </summary>
        int RECEIVE_tIMEOUT = 2000;
        int DETECT_BAD_DATA_ATTEMPT_COUNT = 3;
        /// <summary>
        /// Also bounds logout retries. Attempt 1 fails and calls attempt 2, then 3, then 4; at 4
        /// the test 4 &lt;= 3 fails, so at most four LOGOUT commands are sent.
        /// </summary>
        int RETRY_DOWNLOADING_COUNT = 3;
        #endregion

        public bool m_IsDemo;

        #region Threads MRE
        /// <summary>
        /// Resume waits on this event while m_intThreadCounter is above zero.
        /// </summary>
        ManualResetEvent m_ManualResetEvent = null;
        #endregion

        #region Throttling Variables

        int m_ThrottleValue = 0;
        int m_iLimitReach_MailCount = 0;
        /// <summary>
        /// Folder entries for the current run. StartDownloadingMails builds them, Resume iterates
        /// them, and an empty or null list makes Resume fall back to a full download.
        /// </summary>
        Dictionary<string, FolderContainEntry> m_folderList;
        List<ThrottleEntry> m_ThrottleValueList;
        /// <summary>
        /// Set to null by LOGOUT once a download has completed.
        /// </summary>
        Dictionary<string, string> m_UidList;
        bool m_bIsApplyThrottling = false;
        /// <summary>
        /// True by default, which gives the TCP client a 60000 ms receive timeout instead of
        /// RECEIVE_tIMEOUT.
        /// </summary>
        bool isUse_Max_Value = true;
        #endregion
        #region Private Variables UsesOffline
        /// <summary>
        /// Set by LOGOUT. Both download methods check it on entry and before each folder.
        /// </summary>
        bool m_bStopProcess = false;
        bool m_bPauseProcess = false;
        /// <summary>
        /// LOGOUT sends the logout command on this stream and then closes and disposes it.
        /// </summary>
        private System.Net.Security.SslStream sslGlobalStream = null;

        #region google

        bool m_bDemoVersion = false, UidList_Retried = false;
        /// <summary>
        /// Both download loops stop once m_IsDemo is set and this count reaches 100.
        /// </summary>
        int m_DemoMailCount = 0, m_NumberOf_Zero_Bytes_occur = 0;
        bool m_bDemoComplete = false;

        /// <summary>
        /// m_IsOauth2 starts true, so GenerateReaderAndMailboxId creates no mailbox when the
        /// password is empty.
        /// </summary>
        bool m_ResumeProcess = false,m_IsOauth2=true;

        #endregion
        /// <summary>
        /// Created unsignaled by the credentials constructor.
        /// </summary>
        ManualResetEvent m_ManualResetTCP;
        #endregion
        #region Lock Object
        /// <summary>
        /// These lock objects are static, so any locking on them is shared across all instances,
        /// not per reader.
        /// </summary>
        static object m_lockMethod = new Object();
        static object m_lockWriteSsl = new Object();
        static object m_lockReceiveResponce = new Object();
        static object m_lockWriteEML = new Object();

        #endregion
        bool isUseOneDayBefore_FromDate = false;

        #endregion Declaration

        /// <summary>
        /// Two-argument constructor for a fresh session. The key must match the literal exactly,
        /// and host name, user name and password must all be non-empty. Any exception, including
        /// these checks, is logged and then rethrown to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public CloudMailReader(CreateCloudParams p_oParams, string p_strkey)
        {
            try
            {
                // The key is checked before p_oParams is touched. A null p_oParams then throws at
                // the HostName check, and that exception is logged and rethrown like the rest.
                if (string.IsNullOrEmpty(p_strkey))
                {
                    throw new ArgumentNullException(p_strkey);
                }
                if (!"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}".Equals(p_strkey))
                {
                    throw new Exception();
                }
                if (string.IsNullOrEmpty(p_oParams.HostName))
                {
                    throw new ArgumentNullException(p_oParams.HostName);
                }
                if (string.IsNullOrEmpty(p_oParams.UserName))
                {
                    throw new ArgumentNullException(p_oParams.UserName);
                }
                if (string.IsNullOrEmpty(p_oParams.Password))
                {
                    throw new ArgumentNullException(p_oParams.Password);
                }

                // Starts with empty collections. Resume treats an empty m_folderList as "nothing
                // saved" and calls StartDownloadingMails instead.
                m_folderList = new Dictionary<string, FolderContainEntry>();
                m_InvalidMailList = new Dictionary<string, ImproperMailInfo>();

                m_sUserName = p_oParams.UserName;
                m_sPassword = p_oParams.Password;
                m_hostName = p_oParams.HostName;
                PortNumber = p_oParams.PortNumber;
                this.m_DestinationPath = p_oParams.m_strDestinationPath;
                m_ManualResetTCP = new ManualResetEvent(false);
                m_IsDemo = p_oParams.m_IsDemoVersion;

                // Must run after the credentials are copied, because it reads m_sUserName and
                // m_sPassword to decide whether to create a mailbox.
                GenerateReaderAndMailboxId();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("--Error", "", ex);
                // A bare throw rethrows the original exception with its stack after logging.
                throw;
            }
        }

        /// <summary>
        /// Constructor that restores a saved session from a file. Like the other constructor, its
        /// validation exceptions reach the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public CloudMailReader(CreateParam p_oParams, string p_strkey)
        {
            // This constructor has no try/catch, so its validation exceptions reach the caller
            // without being logged here.
            if (string.IsNullOrEmpty(p_strkey))
            {
                throw new ArgumentNullException(p_strkey);
            }
            if (!"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}".Equals(p_strkey))
            {
                throw new Exception();
            }
            if (string.IsNullOrEmpty(p_oParams.m_strDeSerialiseFilePath))
            {
                throw new ArgumentNullException(p_oParams.m_strDeSerialiseFilePath);
            }
            // The lines after this read m_DestinationPath and m_sUserName, so they depend on the
            // state this call restores from the file.
            DeSerialize(p_oParams.m_strDeSerialiseFilePath);
            
            // Writes the restored destination and user name back into the caller's params object
            // so the caller can see them.
            p_oParams.m_strDestinationPath = m_DestinationPath;
            p_oParams.UserName = m_sUserName;
            m_strDestFolderPath = m_DestinationPath;
            m_strSrcFilePath = m_sUserName;
            // Taken from the params after DeSerialize, so the caller's demo flag is the one that
            // remains.
            m_IsDemo = p_oParams.m_IsDemoVersion;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void GenerateReaderAndMailboxId()
        {
            // A new reader GUID is made on every call, even when the method returns before
            // creating a mailbox.
            this.m_ReaderGuid = System.Guid.NewGuid();

            if (String.IsNullOrEmpty(this.m_sUserName))
            {
                return;
            }
            //do not add the mailid for the smtp login in nginx tool
            if (m_IsOauth2 && String.IsNullOrEmpty(m_sPassword))
            {
                return;
            }

            TORTEZA.SysMessagingItems.MailboxID mailboxid;
            // The mailbox ID pairs the reader GUID with a second fresh GUID. After an early return
            // m_objMailbox stays null, and StartDownloadingMails then skips the m_MailboxFound
            // event.
            mailboxid = new TORTEZA.SysMessagingItems.MailboxID(m_ReaderGuid.ToString(), Guid.NewGuid().ToString());
            this.m_objMailbox = new Mailbox(mailboxid, m_sUserName );
        }

        Mailbox m_objMailbox;

        /// <summary>
        /// Returns null when m_InvalidMailList is null, for example after LOGOUT cleared a
        /// completed run. Otherwise it returns a list with one Mail per entry that is reported as
        /// skipped, carrying the EML path, the subject and the ID parsed from the key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public ArrayList GetSkippedMailList()
        {
            ArrayList alSkippedMailList = null;
            Mail objMail = null;
            ImproperMailInfo objImproperMailInfo = null;

            if (m_InvalidMailList != null)
            {
                alSkippedMailList = new ArrayList();

                foreach (KeyValuePair<string, ImproperMailInfo> connector in m_InvalidMailList)
                {
                    m_objLogFile.LogInformation("Retry downloading :: " + connector.Key);
                    try
                    {
                        objMail = new Mail();
                        objImproperMailInfo = connector.Value;

                        // An entry without a UID or a folder name goes directly to the skipped
                        // branch below.
                        if (objImproperMailInfo != null && !string.IsNullOrEmpty(objImproperMailInfo.UID) && !string.IsNullOrEmpty(objImproperMailInfo.FolderName))
                        {
                            ReceiveResponseParams receiveResponseParams = null;

                            for (int i = 0; i < RETRY_DOWNLOADING_COUNT; ++i)
                            {
                                if (receiveResponseParams != null && receiveResponseParams.result && receiveResponseParams.isMailProper)
                                    break;
                            }

                            if (receiveResponseParams != null && receiveResponseParams.result && receiveResponseParams.isMailProper)
                            {
                                MailManipulator objMailManipulator = new MailManipulator();
                                objMailManipulator.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);

                                objMailManipulator.m_objMail = new Mail();

                                string strAttachmentFolderPath = null;
                                // The attachment folder key is the UID with "-1" appended; for
                                // example, UID "42" gives "42-1".
                                strAttachmentFolderPath = objImproperMailInfo.UID + "-1";
                                
                                objMailManipulator.m_objMail.UnRead = false;

                                MailID objMailID = new MailID(this.m_objMailbox.m_objMailboxID.m_strReaderID, this.m_objMailbox.m_objMailboxID.m_strMailboxID,
                                    objImproperMailInfo.FolderId.m_strFolderID, strAttachmentFolderPath);

                                bool bCancelDownload = false;
                                objMail = ProcessMail(objImproperMailInfo.EMLPath, objImproperMailInfo.FolderPath, objMailID, true, null, m_downLoadParams.DownloadOnlyHeaders,
                                    objMailManipulator, out bCancelDownload, receiveResponseParams.isMailProper, objImproperMailInfo.UID);

                                if (m_MailFound != null)
                                {
                                    // The mail event is raised only when ProcessMail reports
                                    // bCancelDownload as true, the run is not stopped, and the
                                    // response was both successful and proper.
                                    if (bCancelDownload)
                                    {
                                        if (objMail != null && m_bStopProcess == false && receiveResponseParams.isMailProper && receiveResponseParams.result)
                                        {
                                            m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Raise mail event.");
                                            m_MailFound(objMail);
                                            m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Out of mail event.");
                                        }
                                    }
                                }

                                m_objLogFile.LogInformation("mail downloaded : " + connector.Key);

                                // Removes the mail so that one downloaded here is not also
                                // reported as skipped.
                                if (alSkippedMailList.Contains(objMail))
                                    alSkippedMailList.Remove(objMail);

                                continue;
                            }
                            else
                            {
                                m_objLogFile.LogInformation("mail skipped : " + connector.Key);
                                // The dictionary key is parsed back into a MailID for the returned
                                // Mail.
                                MailID objMailID = MailID.GetMailIDObject(connector.Key);
                                objMail.m_strEMLFilePath = objImproperMailInfo.EMLPath;
                                objMail.m_objMailID = objMailID;
                                objMail.Subject = objImproperMailInfo.Subject;
                                alSkippedMailList.Add(objMail);

                                continue;
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation("mail skipedd : " + connector.Key);
                            MailID objMailID = MailID.GetMailIDObject(connector.Key);
                            objMail.m_strEMLFilePath = objImproperMailInfo.EMLPath;
                            objMail.m_objMailID = objMailID;
                            objMail.Subject = objImproperMailInfo.Subject;

                            alSkippedMailList.Add(objMail);
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one entry is logged, and the loop moves on to the next
                        // entry.
                        m_objLogFile.LogError(CLASS_NAME, "[GetSkippedMailList] ", e);
                    }

                    // Reached only when an exception skipped the continue statements. It clears
                    // the per-entry references before the next entry.
                    objMail = null;
                    objImproperMailInfo = null;
                }
            }
            return alSkippedMailList;
        }
        
        /// <summary>
        /// Maps LastErrorCode to its integer value and a user-facing message. Any value outside the
        /// six listed cases leaves ErrorMsg null and returns 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public int GetLastErrorCode(out string ErrorMsg)
        {
            ErrorMsg = null;
            int iErrorCode = 0;
            try
            {
                switch (LastErrorCode)
                {
                    #region Download Completed
                    case ErrorCode_Messages.DownloadCompleted:
                        ErrorMsg = " Download completed successfully.";
                        iErrorCode = (int)ErrorCode_Messages.DownloadCompleted;
                        break;
                    #endregion
                    #region Authentication Failed
                    case ErrorCode_Messages.AuthenticationFailed:
                        ErrorMsg = " Incorrect password or Username entered. Please try again.";
                        iErrorCode = (int)ErrorCode_Messages.AuthenticationFailed;
                        break;
                    #endregion
                    #region Server Disconnected
                    case ErrorCode_Messages.ServerDisconnected:
                        ErrorMsg = " Server connection disconnected.";
                        iErrorCode = (int)ErrorCode_Messages.ServerDisconnected;
                        break;
                    #endregion
                    #region network not available
                    case ErrorCode_Messages.NetworkNotAvaliable:
                        ErrorMsg = " Network not available.";
                        iErrorCode = (int)ErrorCode_Messages.NetworkNotAvaliable;
                        break;
                    #endregion
                    #region DownloadingStopExplicitly
                    case ErrorCode_Messages.DownloadingStopExplicitly:
                        ErrorMsg = " Downloading stopped forcefully.";
                        iErrorCode = (int)ErrorCode_Messages.DownloadingStopExplicitly;
                        break;
                    #endregion
                    #region Default
                    case ErrorCode_Messages.Default:
                        ErrorMsg = " Unknown error.";
                        iErrorCode = (int)ErrorCode_Messages.Default;
                        break;
                        #endregion 
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "[GetLastErrorCode] ", ex);
            }
            return iErrorCode;
        }

        /// <summary>
        /// Continues a run from m_folderList, using each folder's LastDownloadedUID, and keeps the
        /// progress count from m_LastPercentage. The return value is true unless the reconnect
        /// attempt in the finally block returns false; early exits return their own value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool Resume()
        {
            string strMethodName = "[ Resume ] ";
            SslStream objSslStream = null;
            int iShowPercentFolderWise = 0;
            int iStartingPercent = 0;
            bool Disconnected = false;
            bool bAppendDataTofile = true;
            bool bResult = true;
            // Resetting to Default lets the finally block tell a run that ended without a specific
            // error, which it then records as DownloadCompleted.
            LastErrorCode = ErrorCode_Messages.Default;

            try
            {
                m_ResumeProcess = true;
                m_objLogFile.LogInformation(CLASS_NAME + " " + strMethodName + " In Resume Method.");

                // Configuration is read before any stop, network or folder check.
                ReadConfigValue();

                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation(strMethodName + " ::::Error Set as : :: " + "DownloadingStopExplicitly");
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                if (InternetConnectionCheck() == false)
                {
                    m_objLogFile.LogInformation(strMethodName + " ::::Error Set as : :: " + "NetworkNotAvaliable");
                    LastErrorCode = ErrorCode_Messages.NetworkNotAvaliable;
                    // With bResult false, the finally block leaves NetworkNotAvaliable in place
                    // and makes no reconnect attempt.
                    bResult = false;
                    return false;
                }

                // With no saved folder state there is nothing to resume, so a full download runs
                // with the stored params.
                if (m_folderList == null || m_folderList.Count == 0)
                {
                    return StartDownloadingMails(m_downLoadParams);
                }

                CreateTcpClient(1);

                if (isUse_Max_Value == true)
                {
                    m_tcpClient.ReceiveTimeout = 60000;                    
                }
                else
                {
                    m_tcpClient.ReceiveTimeout = RECEIVE_tIMEOUT;
                }
                objSslStream = new SslStream(m_tcpClient.GetStream());
                // 180 * 1000 = 180000 ms, a 3-minute read timeout. StartDownloadingMails uses 2
                // minutes instead.
                objSslStream.ReadTimeout = 180 * 1000;

                // Passed by ref because the login step may replace the stream that the rest of the
                // method uses.
                if (AuthenticateAndLogin(ref objSslStream) == true)
                {
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return false;
                    }

                    if (m_folderList == null || m_folderList.Keys.Count == 0)
                    {
                        return false;
                    }

                    #region Percentage Calculation
                    // For example, m_LastPercentage 40 and 3 folders gives (100 - 40) / 3 = 20 per
                    // folder, reaching 60, 80 and 100. Starting from 0 gives 100 / 3 = 33 per
                    // folder because of integer division.
                    iStartingPercent = m_LastPercentage;

                    if (m_LastPercentage > 0)
                    {
                        iShowPercentFolderWise = (MAX_PERCENTAGE - m_LastPercentage) / m_folderList.Count;
                    }
                    else
                    {
                        iShowPercentFolderWise = MAX_PERCENTAGE / m_folderList.Count;
                    }

                    #endregion

                    foreach (FolderContainEntry oFolder in m_folderList.Values)
                    {
                        if (m_bStopProcess)
                        {
                            // Waits for background work counted in m_intThreadCounter to finish
                            // before recording the stop.
                            while (m_intThreadCounter > 0)
                            {
                                m_ManualResetEvent.WaitOne();
                            }

                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }

                        // A dropped connection ends the loop. The finally block then sees
                        // Disconnected and tries checkForConnection with false.
                        if (!m_tcpClient.Connected)
                        {
                            m_objLogFile.LogInformation(CLASS_NAME + " " + strMethodName + " Disconnected while downloading folder " + oFolder.DownloadFolderName);
                            Disconnected = true;
                            break;
                        }

                        if (m_IsDemo && m_DemoMailCount >= 100)
                        {
                            break;
                        }

                        // The "COMPLETED" marker in LastDownloadedUID means the folder was fully
                        // downloaded earlier, so it is skipped.
                        if (oFolder.LastDownloadedUID == @"COMPLETED")
                        {
                            continue;
                        }

                        // Called before each folder and passed by ref, so the download uses
                        // whichever stream this returns.
                        RETRY_Connection(ref objSslStream);

                        // Passes true for resume mode together with the folder's last downloaded
                        // UID.
                        DownloadFolderMails(oFolder.DownloadFolderName, objSslStream, oFolder.foder.m_objFolderID, true, oFolder.LastDownloadedUID, oFolder.foder.m_folderPath);

                        iStartingPercent = iStartingPercent + iShowPercentFolderWise;
                        m_LastPercentage = iStartingPercent;

                        if (m_UpdatePercentage != null)
                        {
                            m_UpdatePercentage(iStartingPercent);
                        }
                    }

                    // Server mails are deleted only when the folder loop did not end because of a
                    // disconnect.
                    if (m_downLoadParams.IsDeleteTheServerMails && !Disconnected)
                    {
                        DeleteDownloadedMails(objSslStream);
                    }
                }
                else
                {
                    // Any failure other than authentication goes to checkForConnection, and its
                    // result is returned. bResult is set false so the finally block does not call
                    // it a second time.
                    if (LastErrorCode != ErrorCode_Messages.AuthenticationFailed)
                    {
                        bResult = false;

                        return checkForConnection(ref m_tcpClient, ref objSslStream, true);
                    }
                    else
                    {
                        if (m_bPauseProcess)
                        {
                            m_StopingEvent.Set();
                            m_StopingEvent.Reset();
                        }
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is treated as a disconnect, so the finally block attempts to
                // reconnect.
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
                Disconnected = true;
            }
            finally
            {
                strMethodName = null;

                // A stream that can no longer read or write also counts as disconnected, even if
                // no exception occurred.
                if (m_tcpClient != null && objSslStream != null && (!m_tcpClient.Connected || !objSslStream.CanRead || !objSslStream.CanWrite))
                {
                    m_objLogFile.LogInformation("Disconnected set to true");
                    Disconnected = true;
                }

                // AuthenticationFailed and DownloadCompleted are left unchanged. Otherwise, for a
                // run not ended early: a stop gives DownloadingStopExplicitly, a disconnect
                // triggers checkForConnection (whose result becomes the return value), and a
                // remaining Default becomes DownloadCompleted.
                if (LastErrorCode != ErrorCode_Messages.AuthenticationFailed && LastErrorCode != ErrorCode_Messages.DownloadCompleted)
                {
                    if (bResult)
                    {
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        }

                        if (!m_bStopProcess && Disconnected != false)
                        {
                            bAppendDataTofile = checkForConnection(ref m_tcpClient, ref objSslStream, false);
                        }
                        else if (!m_bStopProcess)
                        {
                            if (LastErrorCode == ErrorCode_Messages.Default)
                            {
                                m_objLogFile.LogInformation("Method ::" + strMethodName + " :::: Error Set as : :: " + "DownloadCompleted");
                                LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation("Method ::" + strMethodName + " ::::Error Set as : :: " + "DownloadingStopExplicitly");
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        }
                    }
                }

                if (m_tcpClient != null)
                {
                    // Logs out starting at attempt 1, then closes the stream before the TCP
                    // connection under it.
                    logout(objSslStream, 1);
                    if (objSslStream != null)
                    {
                        objSslStream.Close();
                        objSslStream.Dispose();
                        objSslStream = null;
                    }
                    closeTCPConnection();
                }

                if (m_bPauseProcess)
                {
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }

                // Any run that still has Default at this point is reported as DownloadCompleted.
                if (LastErrorCode == ErrorCode_Messages.Default)
                {
                    m_objLogFile.LogInformation("Method ::" + strMethodName + " :::: Error Set as : :: " + "DownloadCompleted");
                    LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                }
            }

            m_objLogFile.LogInformation(CLASS_NAME + " " + strMethodName + " Out Resume Method.");

            return bAppendDataTofile;
        }

        /// <summary>
        /// Stops any running download and logs out on the shared stream. It then decides, from
        /// LastErrorCode, whether saved state is kept for Resume or cleared.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void LOGOUT()
        {
            try
            {
                // Set first so the download loops break before their next folder.
                m_bStopProcess = true;

                if (m_bPauseProcess)
                {
                    m_bPauseProcess = false;
                }

                // DownloadCompleted is kept in both branches. Any other code, such as Default,
                // becomes DownloadingStopExplicitly.
                if (m_IsDemo && m_DemoMailCount >= 100 && LastErrorCode == ErrorCode_Messages.DownloadCompleted)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                }
                else
                {
                    if (LastErrorCode != ErrorCode_Messages.DownloadCompleted)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    }
                }

                #region LOGOUT
                logout(sslGlobalStream, 1);
                if (sslGlobalStream != null)
                {
                    sslGlobalStream.Close();
                    sslGlobalStream.Dispose();
                    sslGlobalStream = null;
                }
                closeTCPConnection();
                #endregion
            }
            catch (Exception)
            {
                // Failures while logging out are only logged, so the clearing step in finally
                // still runs.
                m_objLogFile.LogInformation(CLASS_NAME + " [LOGOUT] Out Resume Method.");
            }
            finally
            {
                try
                {
                    #region Clear
                    // Only a completed run drops its folder and UID state. A stopped run keeps
                    // m_folderList so a later Resume can continue from it.
                    if (LastErrorCode == ErrorCode_Messages.DownloadCompleted)
                    {
                        if (m_IsDemo && m_DemoMailCount >= 100)
                        {
                            // Resets the demo count so the next run can again download up to 100
                            // mails.
                            m_DemoMailCount = 0;
                        }

                        m_folderList.Clear();
                        m_folderList = null;
                        m_UidList = null;
                        m_InvalidMailList.Clear();
                        m_InvalidMailList = null;
                    }
                    #endregion
                }
                catch (Exception)
                {
                }
            }
        }
        bool m_IsOffline = false;

        /// <summary>
        /// Sends the tagged command "$ LOGOUT" and retries recursively while the response fails.
        /// Exceptions are logged, not thrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void logout(SslStream sslStream, int attemptToLogoutCnt)
        {
            string strMethodName = "[ logout ] ";

            ReceiveResponseParams receiveResponseParams = null;
            try
            {
                receiveResponseParams = new ReceiveResponseParams ();
                receiveResponseParams.command = "$ LOGOUT\r\n" ;
                receiveResponseParams.ssl = sslStream;
                // The logout reply is not appended to any file.
                receiveResponseParams.bAppendDataTofile = false;

                receiveResponse(receiveResponseParams);

                if (!receiveResponseParams.result && attemptToLogoutCnt <= RETRY_DOWNLOADING_COUNT)
                {
                    // The assignment increments the count before the recursive call, so each level
                    // sees the next attempt number.
                    logout(sslStream, attemptToLogoutCnt = attemptToLogoutCnt + 1);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
            }
            strMethodName = null;
        }

        /// <summary>
        /// Connects, logs in, raises the mailbox event, lists folders, builds m_folderList and, for
        /// a MAILBOX scan, downloads each folder and optionally deletes server mails. It returns
        /// true unless a reconnect attempt fails or an early exit returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool StartDownloadingMails(DownloadParams p_oDownloadParams)
        {

            string strMethodName = "[ StartDownloadingMails ] ";

            SslStream objSslStream = null;
            List<string> folders = null;
            int iShowPercent = 0;
            int iStartingPercent = 0;
            bool Network_Disconnected = false;
            bool bAppendDataTofile = true;
            bool bResult = true;
            
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + strMethodName + "In StartDownloadingMails method.");
                // Stored so that Resume and GetSkippedMailList can read the same params later.
                this.m_downLoadParams = p_oDownloadParams;

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                CreateTcpClient(1);

                // A missing client is reported as AuthenticationFailed rather than as a network
                // error.
                if (m_tcpClient == null)
                {
                    LastErrorCode = ErrorCode_Messages.AuthenticationFailed;
                    return false;
                }

                if (isUse_Max_Value == true)
                {
                    m_tcpClient.ReceiveTimeout = 60000;
                }
                else
                {
                    m_tcpClient.ReceiveTimeout = RECEIVE_tIMEOUT;
                }

                objSslStream = new SslStream(m_tcpClient.GetStream(), false);

                // 2 * 60 * 1000 = 120000 ms, a 2-minute read timeout.
                objSslStream.ReadTimeout = 2 * 60 * 1000;

                #region authenticateAndLogin
                if (AuthenticateAndLogin(ref objSslStream) == true)
                {
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return false;
                    }

                    if (m_objMailbox != null && m_MailboxFound != null)
                    {
                        // The mailbox is announced before any folder or mail event.
                        m_MailboxFound(m_objMailbox);
                    }

                    folders = new List<string>();
                    GetAllFolders(objSslStream, ref folders);

                    foreach (string strFolderName in folders)
                    {
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }

                        if (m_downLoadParams.IsIncludeFolders)
                        {
                            // Folder names are decoded from modified UTF-7 and upper-cased before
                            // matching, so IncludeFoldrList must hold upper-case names. A name
                            // that decodes to empty passes the filter.
                            string topFolder = FromModifiedUTF7String(strFolderName);

                            if (!string.IsNullOrEmpty(topFolder) && !m_downLoadParams.IncludeFoldrList.Contains(topFolder.ToUpper()))
                            {
                                continue;
                            }
                        }

                        // Empty names are skipped. The download loop below iterates m_folderList,
                        // not this list of names.
                        if (!string.IsNullOrEmpty(strFolderName))
                        {
                            generateFolderObject(strFolderName);
                        }
                    }

                    if (m_folderList == null || m_folderList.Keys.Count == 0)
                    {
                        // With no folders there is nothing to download. The finally block then
                        // normally records DownloadCompleted and reports 100 percent.
                        return true;
                    }

                    // For example, 3 folders give 100 / 3 = 33 each, so progress reads 33, 66 and
                    // 99. The finally block reports the final 100.
                    iShowPercent = MAX_PERCENTAGE / m_folderList.Count;

                    // Only a MAILBOX scan downloads mails. Other scan types stop after building
                    // the folder list.
                    if (m_downLoadParams.m_objScanType.Equals(ScanType.MAILBOX))
                    {
                        foreach (FolderContainEntry oFolder in m_folderList.Values)
                        {
                            #region download mails from current folder
                            {
                                if (m_bStopProcess)
                                {
                                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                                    break;
                                }

                                // A network error recorded while downloading an earlier folder
                                // stops the loop here.
                                if (LastErrorCode == ErrorCode_Messages.NetworkNotAvaliable || LastErrorCode == ErrorCode_Messages.ServerDisconnected || m_bInternetConnection == false)
                                {
                                    break;
                                }

                                RETRY_Connection(ref objSslStream);

                                if (!m_tcpClient.Connected)
                                {
                                    m_objLogFile.LogInformation(CLASS_NAME + " " + strMethodName + " Connection disconnected while Start downloading" + oFolder.DownloadFolderName);
                                    Network_Disconnected = true;
                                    break;
                                }

                                if (m_IsDemo && this.m_DemoMailCount >= 100)
                                {
                                    break;
                                }

                                // Passes false and an empty UID, so each folder is downloaded as a
                                // new run rather than resumed.
                                DownloadFolderMails(oFolder.DownloadFolderName, objSslStream, oFolder.foder.m_objFolderID, false, "", oFolder.foder.m_folderPath);

                                iStartingPercent = iStartingPercent + iShowPercent;
                                m_LastPercentage = iStartingPercent;

                                if (m_UpdatePercentage != null)
                                {
                                    m_UpdatePercentage(iStartingPercent);
                                }
                            }
                            #endregion
                        }

                        if (m_downLoadParams.IsDeleteTheServerMails && !Network_Disconnected)
                        {
                            DeleteDownloadedMails(objSslStream);
                        }
                    }
                }
                else
                {
                    // A non-authentication failure hands off to checkForConnection and returns its
                    // result. bResult false keeps the finally block from calling it again.
                    if (LastErrorCode != ErrorCode_Messages.AuthenticationFailed)
                    {
                        bResult = false;
                        
                        return checkForConnection(ref m_tcpClient, ref objSslStream, true);

                    }
                    else
                    {
                        if (m_bPauseProcess)
                        {
                            m_StopingEvent.Set();
                            m_StopingEvent.Reset();
                        }
                        return false;
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName , ex);
                Network_Disconnected = true;
            }
            finally
            {
                if (m_tcpClient != null)
                {
                    // A client that is no longer connected, or a stream that cannot read or write,
                    // marks the run as disconnected.
                    if (!m_tcpClient.Connected || !objSslStream.CanRead || !objSslStream.CanWrite)
                    {
                        if (m_tcpClient == null)
                        {
                            m_objLogFile.LogInformation("tcpClient is null");
                        }
                        else if (m_tcpClient.Connected)
                        {
                            m_objLogFile.LogInformation("tcpClient.Connected is" + m_tcpClient.Connected);
                        }
                        m_objLogFile.LogInformation("Disconnected set to true");
                        Network_Disconnected = true;
                    }
                }

                // Unlike Resume, ServerDisconnected is also excluded here, so that error is never
                // turned into a reconnect attempt or into DownloadCompleted.
                if (LastErrorCode != ErrorCode_Messages.AuthenticationFailed && LastErrorCode != ErrorCode_Messages.DownloadCompleted && LastErrorCode != ErrorCode_Messages.ServerDisconnected && bResult)
                {
                    if (Network_Disconnected)
                    {
                        // Reconnects with true here, where Resume's finally block passes false.
                        // The result becomes the return value.
                        bAppendDataTofile = checkForConnection(ref m_tcpClient, ref objSslStream, true);
                    }
                    else if (!m_bStopProcess)
                    {
                        if (LastErrorCode == ErrorCode_Messages.Default)
                        {
                            m_objLogFile.LogInformation(strMethodName + " :::: Error Set as : :: " + "DownloadCompleted");
                            LastErrorCode = ErrorCode_Messages.DownloadCompleted;

                            if (m_UpdatePercentage != null)
                            {
                                // Reports exactly 100 because the per-folder shares fall short
                                // after integer division.
                                m_UpdatePercentage(MAX_PERCENTAGE);
                            }

                        }
                    }
                    else
                    {
                        m_objLogFile.LogInformation(strMethodName + " ::::Error Set as : :: " + "DownloadingStopExplicitly");
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    }
                }

                if (m_tcpClient != null)
                {
                    logout(objSslStream, 1);

                    if (objSslStream != null)
                    {
                        objSslStream.Close();
                        objSslStream.Dispose();
                        objSslStream = null;
                    }
                    closeTCPConnection();
                }
                 
                if (m_bPauseProcess)
                {
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }

                if (LastErrorCode == ErrorCode_Messages.Default)
                {
                    m_objLogFile.LogError(CLASS_NAME, strMethodName, " :::: Error Set as : :: " + "DownloadCompleted");
                    LastErrorCode = ErrorCode_Messages.DownloadCompleted;                
                }
            }
            m_objLogFile.LogInformation(CLASS_NAME + " " + strMethodName + " Out StartDownloadingMails method.");
            return bAppendDataTofile;
        }       

        /// <summary>
        /// Handles two states. If the client reports disconnected but its socket is still
        /// connected, the socket is closed. If the client is connected, the socket is disconnected
        /// and closed, then the client is closed. The field ends as null on the path below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void closeTCPConnection()
        {
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + "  --closeTCPConnection-- In closeTCPConnection method.");

                if (m_tcpClient != null && m_tcpClient.Connected == false && m_tcpClient.Client.Connected)
                {
                    m_tcpClient.Client.Close();
                }

                if ((m_tcpClient != null && m_tcpClient.Connected == true))
                {
                    if (m_tcpClient.Client.Connected)
                    {
                        // Passing false to Disconnect means the socket cannot be reused after this
                        // call.
                        m_tcpClient.Client.Disconnect(false);
                        m_tcpClient.Client.Close(); 
                    }
                    m_tcpClient.Close();
                    m_tcpClient = null;
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " closeTCPConnection--", ex);
                m_tcpClient.Close();
            }

            m_objLogFile.LogInformation(CLASS_NAME  + "  --closeTCPConnection-- Out closeTCPConnection method.");
            if (m_tcpClient != null)
            {
                m_tcpClient.Close();
            }
            // Nulling the field makes the m_tcpClient != null checks in the download methods skip
            // logout and close once the connection is gone.
            m_tcpClient = null;
        }
    }
}
