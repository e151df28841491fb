#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Net.Sockets;
using System.Net.Security;
using Chilkat;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.Reader.Reader2;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;

#endregion

namespace TORTEZA.WebMailReader
{
    public partial class CloudMailReader : ICloudReader
    {
        #region ICloudReader Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void f_ObjEmailEngine_eve_CheckForConnection(int p_ErrorCode)
        {
            try
            {
                // Error code 0 means the connection opened. The code is passed to ag whether or
                // not it is 0.
                if (p_ErrorCode == 0)
                {
                    LastErrorCode = ErrorCode_Messages.OpenConnection_Success;
                }

                if (m_SetLastErrorCode != null)
                {
                    m_SetLastErrorCode(p_ErrorCode);

                }
            }
            catch (Exception p_ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckForConnection  :", p_ex);
            }
        }

        /// <summary>
        /// This returns the pause flag as it is. It is used as the engine's pause-check callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool f_ObjEmailEngine_eve_CheckPauseStatus()
        {
            return m_bPauseProcess;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void f_ObjEmailEngine_eve_SetInvlidID(String p_MaiId, bool p_isremove, ImproperMailInfo p_info)
        {
            try
            {
                if (p_isremove)
                {
                    if (m_InvalidMailList != null)
                    {
                        if (m_InvalidMailList.ContainsKey(p_MaiId))
                        {
                            m_InvalidMailList.Remove(p_MaiId);
                            p_MaiId = null;
                        }
                    }
                }
                else
                {
                    // Unlike the remove branch, there is no null check on m_InvalidMailList here.
                    // If it is null, the error is caught and only logged.
                    if (!m_InvalidMailList.ContainsKey(p_MaiId))
                    {
                        m_InvalidMailList.Add(p_MaiId, p_info);
                        p_MaiId = null;
                    }
                }
            }
            catch (Exception p_ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_SetInvlidID() :", p_ex);

            }
            p_MaiId = null;
            p_info = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool f_ObjEmailEngine_eve_GetSysEmail(SysMessagingItems.Mail p_objMail, MailID p_MailID, MailEntry p_MailEntry)
        {
            // Returns false in every case except when the demo limit is reached.
            String MailUnicID = null;
            try
            {
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                // In demo mode, mails after the first 100 are not passed on. Returning true,
                // unlike the false returned everywhere else, is how the caller can tell that the
                // limit was reached.
                if (m_IsDemo && m_DemoMailCount >= 100)
                {
                    LastErrorCode = ErrorCode_Messages.OnlyFirst100RecordsCouldBeDownload;
                    p_objMail = null;
                    return true;
                }

                if (m_MailFound != null)
                {
                    m_MailFound(p_objMail);
                }

                // The demo count is raised even when demo mode is off. It is also raised before
                // the duplicate check, so a repeated mail still counts toward the 100.
                m_DemoMailCount++;

                // To Check for Duplicates
                MailUnicID = p_MailID.GetUniqueID();

                // Only folders already in m_folderList are tracked. The first entry for a unique
                // id is kept, but LastDownloadedUID is updated on every call.
                if (m_folderList.ContainsKey(((GenericItemID)p_MailID).m_objFolderID.m_strFolderID) == true)
                {
                    if (m_folderList[((GenericItemID)p_MailID).m_objFolderID.m_strFolderID].MailList == null)
                    {
                        m_folderList[((GenericItemID)p_MailID).m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();
                    }

                    if (m_folderList[((GenericItemID)p_MailID).m_objFolderID.m_strFolderID].MailList.ContainsKey(MailUnicID) == false)
                    {
                        m_folderList[((GenericItemID)p_MailID).m_objFolderID.m_strFolderID].MailList.Add(MailUnicID, p_MailEntry);
                    }
                    m_folderList[((GenericItemID)p_MailID).m_objFolderID.m_strFolderID].LastDownloadedUID = p_MailEntry.Mail_Uid;
                }
            }
            catch (Exception p_ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_GetSysEmail() :", p_ex);
            }

            p_objMail = null;
            p_MailID = null;
            p_MailEntry = null;
            MailUnicID = null;

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool f_ObjEmailEngine_eve_CheckUidList(string p_Uid)
        {
            bool isRead = false;
            try
            {
                if (m_UidList != null)
                {
                    // A uid missing from m_UidList throws KeyNotFoundException. That is caught and
                    // the mail is reported as unread (false).
                    if (m_UidList[p_Uid].Equals(Flags.Unread.ToString()))
                    {
                        isRead = false;

                    }
                    else
                    {
                        isRead = true;

                    }
                }
            }

            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckUidList() :", ex);

            }
            p_Uid = null;
            return isRead;
        }

        /// <summary>
        /// Method checks to see if the id is in skipped list
        /// </summary>
        /// <param name="p_Id">ID TO BE CHECKED</param>
        /// <param name="p_KeyID">WHICH FOLDER SHOULD IT BE CHEKCED IN</param>
        /// <returns>TRUE --IF PRESENT,FALSE ELSE WISE</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool f_ObjEmailEngine_eve_CheckSkipMailID(string p_Id, string p_KeyID)
        {
            bool isPresnt = false;
            try
            {
                if (m_folderList != null)
                {
                    // An unknown folder key throws. The catch then reports the id as not skipped.
                    if (m_folderList[p_KeyID].SkippedUids != null)
                    {
                        if (m_folderList[p_KeyID].SkippedUids.Contains(p_Id))
                        {
                            isPresnt = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckSkipMailID() :", ex);
                isPresnt = false;
            }
            p_Id = null;
            p_KeyID = null;
            return isPresnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void f_ObjEmailEngine_eve_AddUidInvalidList(string folderName, FolderID p_folderId, string EmlFileName, MailID mailid, string uid)
        {
            try
            {
                AddUidInvalidList(folderName, p_folderId, EmlFileName, mailid, uid);
            }
            catch (Exception p_ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_AddUidInvalidList() :", p_ex);

            }
            folderName = null;
            p_folderId = null;
            EmlFileName = null;
            mailid = null;
            uid = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool f_ObjEmailEngine_eve_AddSkipMailID(string p_UID, string p_ID)
        {
            bool isAdded = false;
            try
            {
                if (m_folderList != null)
                {
                    if (m_folderList[p_ID].SkippedUids != null)
                    {
                        // Adding to SkippedUids makes readEmailData skip this uid in later passes.
                        // An unknown folder key, or SkippedUids being null, returns false.
                        m_folderList[p_ID].SkippedUids.Add(p_UID);
                        isAdded = true;
                    }
                }
            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, "eve_AddInvalidMailID() :", ex);
                isAdded = false;
            }
            p_UID = null;
            p_ID = null;
            return isAdded;
        }

        #endregion

        /// <summary>
        /// Reconnects the given client and stream by rebuilding them through the ref parameters. It
        /// returns false without trying when the network is down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool retryTCPConnectionEmail(ref System.Net.Sockets.TcpClient p_TCPClient, ref SslStream p_sslStream)
        {
            bool result = false;
            try
            {
                if (!InternetConnectionCheck())
                {

                    m_objLogFile.LogInformation(CLASS_NAME + "  --RETRY_Connection-- Network not available.");

                    return false;
                }

                m_objLogFile.LogError(CLASS_NAME, "retryTCPConnectionEmail() :", "-----------Inside RETRY_Connection-----------");


                CreateTCPForEmails(ref p_TCPClient);
                // isUse_Max_Value selects a fixed 60-second receive timeout over RECEIVE_tIMEOUT.
                // The SSL read timeout of 120 seconds is set separately.
                if (isUse_Max_Value)
                    p_TCPClient.ReceiveTimeout = 60000;
                else
                    p_TCPClient.ReceiveTimeout = RECEIVE_tIMEOUT;

                p_sslStream = new SslStream(p_TCPClient.GetStream());
                p_sslStream.ReadTimeout = 120000;

                if (AuthenticateAndLoginforEmail(ref p_TCPClient, ref p_sslStream))
                {
                    result = true;
                }
            }
            catch (Exception p_ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "retryTCPConnectionEmail() :", p_ex);
                m_objLogFile.LogError(CLASS_NAME, "retryTCPConnectionEmail() Stacktarce:", p_ex.StackTrace);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readEmailData(object p_ThreadObj)
        {
            string folderName = null;
            SslStream sslStream = null;
            FolderID folderId = null;
            string uid = null;
            ReceiveResponseParams responseParams = null;
            string folderPath = null;
            string functionName = "readEmail";
            string EmlFileName = null;
            MailManipulator mailManip = null;
            MailID mailId = null;

            try
            {
                //extracting the data from the thread
                try
                {
                    responseParams = ((ThreadData)p_ThreadObj)._Params;
                    folderId = ((ThreadData)p_ThreadObj).folderId;
                    folderName = ((ThreadData)p_ThreadObj).folderName;
                    folderPath = ((ThreadData)p_ThreadObj).folderPath;
                    uid = ((ThreadData)p_ThreadObj).uid;
                    m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails Current UID IS --->" + uid);
                    if (m_bStopProcess == true)
                    {
                        m_objLogFile.LogInformation(functionName + " ::::Error Set as : :: DownloadingStopExplicitly");

                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return;
                    }
                }
                catch (Exception p_Ex)
                {
                    return;
                }

                //if connetion is open ready to read
                //else retry getting the data

                if (!m_tcpClient.Connected)
                {
                    // The shared m_tcpClient has dropped. retryConnection reconnects, logs in and
                    // re-selects the folder. The thread gives up on this mail if any of these
                    // steps fails or the new stream cannot be read.
                    if (!retryConnection(folderName, ref sslStream))
                    {
                        return;
                    }
                    else
                    {
                        if (sslStream.CanRead == false)
                        {
                            return;
                        }

                        if (m_tcpClient.Connected == false)
                        {
                            return;
                        }
                    }
                }


                // A uid already in this folder's SkippedUids is never fetched again. This is the
                // same set that the retry loop below and f_ObjEmailEngine_eve_AddSkipMailID add
                // to.
                if (m_folderList[folderId.m_strFolderID].SkippedUids.Contains(uid))
                {
                    return;
                }
                else
                {
                    try
                    {
                        EmlFileName = null;
                        // The file name is reader id, folder id and uid joined with no separator,
                        // plus ".eml". For example, "R1" + "F2" + "77" gives "R1F277.eml".
                        // Different id pairs can therefore give the same name.
                        EmlFileName = Path.Combine(m_DestinationPath, folderId.m_objMailboxId.m_strReaderID + folderId.m_strFolderID + uid) + ".eml";

                        // The fetch below appends to the file (bAppendDataTofile = true), so any
                        // file left from an earlier attempt is removed first. A second delete is
                        // tried if the first one throws. If both fail, the new body is appended to
                        // the old content.
                        if (File.Exists(EmlFileName) == true)
                        {
                            try
                            {
                                File.Delete(EmlFileName);
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    if (File.Exists(EmlFileName) == true)
                                    {
                                        File.Delete(EmlFileName);
                                    }
                                }
                                catch (Exception eee)
                                {
                                }
                            }
                        }

                        if (m_downLoadParams.DownloadOnlyHeaders == false)
                        {
                            responseParams = null;
                            responseParams = new ReceiveResponseParams();

                            // The date filter runs only when both the From and To dates are set.
                            // It costs one extra header fetch for each mail before the full body
                            // is fetched.
                            if (!(string.IsNullOrEmpty(m_downLoadParams.FromFilterDate)) && !(string.IsNullOrEmpty(m_downLoadParams.ToFilterDate)))
                            {
                                bool isWithinFilterDates = ApplyDateFilterBeforeDownloading(sslStream, (uid));
                                if (!isWithinFilterDates)
                                {
                                    return;
                                }
                            }

                            responseParams.command = "$ UID FETCH " + uid + " body[]\r\n";
                            responseParams.ssl = sslStream;
                            responseParams.bAppendDataTofile = true;
                            responseParams.fileName = EmlFileName;
                            receiveResponse(responseParams);

                            //we will contniues to execute below block until the tcp connection is opened and the message is downloaded 
                            int tryCount = 0;
                            ReceiveResponseParams resultResponseParams = null;
                            // The server closed the connection during the fetch. The partial file
                            // is removed and the mail is fetched again. If that gives no result,
                            // only RetryDownloading is set here, and that drives the loop below.
                            if (responseParams.isForceFullyCloseConnection)
                            {
                                retryConnection(folderName, ref sslStream);
                                if (File.Exists(EmlFileName) == true)
                                {
                                    File.Delete(EmlFileName);
                                }
                                resultResponseParams = retryDownloading(uid, folderName, EmlFileName, ref m_tcpClient, ref sslStream);

                                if (resultResponseParams != null)
                                {
                                    responseParams = resultResponseParams;
                                }
                                else
                                {
                                    responseParams.RetryDownloading = true;
                                }

                            }
                            // Loops only while the connection is down, a retry was requested, the
                            // network is up and no stop was asked for. Each pass fetches the mail
                            // again, with tries counted up to
                            // RETRY_DOWNLOADING_COUNT, and then adds the uid to SkippedUids if the
                            // last result failed. With a count of 3, the fourth pass adds it and
                            // breaks.
                            while (m_tcpClient.Connected == false && responseParams.RetryDownloading == true && InternetConnectionCheck() == true && m_bStopProcess == false)
                            {
                                tryCount++;

                                if (tryCount > RETRY_DOWNLOADING_COUNT)
                                {
                                    if (responseParams.result == false)
                                    {
                                        m_folderList[folderId.m_strFolderID].SkippedUids.Add(uid);
                                    }
                                    break;
                                }

                                if (File.Exists(EmlFileName) == true)
                                {
                                    File.Delete(EmlFileName);
                                }
                                resultResponseParams = retryDownloading(uid, folderName, EmlFileName, ref m_tcpClient, ref sslStream);

                                if (resultResponseParams != null)
                                {
                                    responseParams = resultResponseParams;
                                }
                                else
                                {
                                    responseParams.RetryDownloading = true;
                                }
                            }
                        }
                        else
                        {
                            responseParams = null;
                            responseParams = new ReceiveResponseParams();
                            responseParams.command = "$ UID FETCH " + uid + " (FLAGS body[header])\r\n";
                            responseParams.ssl = sslStream;
                            responseParams.bAppendDataTofile = true;
                            responseParams.fileName = EmlFileName;
                            receiveResponse(responseParams);

                            if (!responseParams.result)
                            {
                                m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails Downloading for mail id failed.:" + uid);
                                return;
                            }
                        }
                        string mailId_string = null;
                        mailManip = new MailManipulator();
                        mailManip.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);
                        mailManip.m_objMail = new SysMessagingItems.Mail();
                        // m_UidList holds each uid's flag as the text of Flags.Read or
                        // Flags.Unread. It is locked because several readEmailData threads read it
                        // at the same time.
                        lock (m_UidList)
                        {
                            // Fetching body[] sets \Seen on the server. For a mail that was unread
                            // before the download, the flag is removed again so the mailbox keeps
                            // its read state.
                            if (m_UidList[uid].Equals(Flags.Unread.ToString()))
                            {
                                ReceiveResponseParams storeParams = new ReceiveResponseParams();
                                storeParams.command = "$ UID STORE " + uid + " -FLAGS (\\Seen)\r\n";
                                storeParams.ssl = sslStream;
                                storeParams.bAppendDataTofile = false;
                                storeParams.fileName = EmlFileName;
                                receiveResponse(storeParams);
                            }

                            if (m_UidList[uid].Equals(Flags.Read.ToString()))
                            {
                                // The read state is encoded into the mail id: "-1" for read and
                                // "-0" for anything else. For example, uid 77 that was read gives
                                // "77-1". A uid with no entry in m_UidList throws and goes to the
                                // catch below.
                                mailId_string = uid + "-1";
                                mailManip.m_objMail.UnRead = false;
                            }
                            else
                            {
                                mailId_string = uid + "-0";
                                mailManip.m_objMail.UnRead = true;

                            }
                        }
                        mailId = new MailID(m_objMailbox.m_objMailboxID.m_strReaderID, m_objMailbox.m_objMailboxID.m_strMailboxID, folderId.m_strFolderID, mailId_string);
                        bool bMailParsing = false;
                        // A missing .eml file marks the mail as improper, so the mail event is not
                        // raised and the mail is added to the invalid list.
                        if (!System.IO.File.Exists(EmlFileName))
                        {
                            m_objLogFile.LogInformation("Eml file is not present.");
                            responseParams.isMailProper = false;
                        }
                        SysMessagingItems.Mail mail = ProcessMail(EmlFileName, folderPath, mailId, true, null, m_downLoadParams.DownloadOnlyHeaders, mailManip, out bMailParsing, responseParams.isMailProper, uid);
                                             
                        // The mail event is raised only when parsing succeeded, a mail object
                        // exists, no stop was asked for, and the response was both proper and
                        // successful. Any other case forces bMailParsing to false, so the mail is
                        // listed as invalid.
                        if (m_MailFound != null && bMailParsing != false && mail != null && m_bStopProcess == false && responseParams.isMailProper == true && responseParams.result == true)
                        {
                            m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Raise mail event.");
                            // Locking the handler serialises the event across the download
                            // threads, so subscribers receive one mail at a time.
                            lock (m_MailFound)
                                m_MailFound(mail);
                            m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Out of mail event.");
                            string strUID = mailId.GetUniqueID();
                            // A mail that now downloads correctly is removed from the invalid list
                            // left by an earlier failed attempt.
                            if (m_InvalidMailList != null)
                            {
                                if (m_InvalidMailList.ContainsKey(strUID) == true)
                                {
                                    m_InvalidMailList.Remove(strUID);
                                    strUID = null;
                                }
                            }   
                        }
                        else
                        {
                            bMailParsing = false;    
                        }

                        if (responseParams.isMailProper == false || bMailParsing == false)
                        {
                            if (mail != null)
                            {
                                ImproperMailInfo info = new ImproperMailInfo();
                                string p_UniqueID = null;
                                try
                                {
                                    info.EMLPath = mail.m_strEMLFilePath;
                                    info.Subject = mail.Subject;
                                    info.UID = uid;
                                    info.FolderName = folderName;
                                    info.FolderId = folderId;
                                    info.FolderPath = mail.m_strFolderPath;
                                    p_UniqueID = mailId.GetUniqueID();
                                    lock (m_InvalidMailList)
                                    {
                                        if (m_InvalidMailList.ContainsKey(p_UniqueID) == false)
                                        {
                                            m_objLogFile.LogError("Add mail to error list :: " + p_UniqueID, "", "From folder :: " + folderName);
                                            m_InvalidMailList.Add(p_UniqueID, info);
                                            p_UniqueID = null;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, " [DownloadFolderMails: While adding improper mail to list] ", ex);
                                }

                            }
                        }

                        if (m_folderList.ContainsKey(folderId.m_strFolderID) == true)
                        {
                            // LastDownloadedUID moves forward only after a mail was parsed and
                            // delivered. Failed mails do not advance it.
                            if (bMailParsing == true)
                            {
                                m_folderList[folderId.m_strFolderID].LastDownloadedUID = uid;
                            }
                        }


                    }
                    catch (Exception p_Ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, " [DownloadFolderMails:Downloading mail] ", p_Ex);
                        // Any exception while downloading records the uid in the invalid list. If
                        // mailId is still null here, AddUidInvalidList throws and only logs the
                        // error.
                        AddUidInvalidList(folderName, folderId, EmlFileName, mailId, uid);
                    }
                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                // This runs on every exit path, including the early returns. It decrements the
                // running thread count and wakes the thread that waits on m_ManualResetEvent;
                // without it that thread could wait forever.
                Interlocked.Decrement(ref m_intThreadCounter);
                m_ManualResetEvent.Set();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddUidInvalidList(string folderName, FolderID p_folderId, string EmlFileName, MailID mailid, string uid)
        {
            ImproperMailInfo InvalidMailInfo = new ImproperMailInfo();
            String p_MailId = null;
            try
            {
                InvalidMailInfo.EMLPath = EmlFileName;
                InvalidMailInfo.UID = uid;
                InvalidMailInfo.FolderName = folderName;
                InvalidMailInfo.FolderId = p_folderId;
                InvalidMailInfo.FolderPath = folderName;
                p_MailId = mailid.GetUniqueID();
                lock (m_InvalidMailList)
                {
                    if (m_InvalidMailList.ContainsKey(p_MailId) == false)
                    {
                        m_InvalidMailList.Add(p_MailId, InvalidMailInfo);
                        p_MailId = null;
                        m_objLogFile.LogInformation("AddUidInvalidListMaiId added to invalid list.");
                    }
                }
            }
            catch (Exception p_ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "AddUidInvalidList", "adding mail not proper list", p_ex);

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RETRY_Connection(ref SslStream sslStream)
        {
            bool isConnectionOpens = false;
            try
            {
                if (m_bStopProcess == true)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                // If the last recorded state is a successful open or folder select, no reconnect
                // is tried and false is returned, so callers treat this as a failed retry.
                if (LastErrorCode == ErrorCode_Messages.OpenConnection_Success || LastErrorCode == ErrorCode_Messages.SelectFolder_Success)
                    return false;

                if (m_bInternetConnection == false)
                {
                    return false;

                }
                else
                {
                    m_objLogFile.LogInformation(CLASS_NAME + "  --RETRY_Connection-- In RETRY_Connection method.");
                    if (!InternetConnectionCheck())
                    {
                        m_objLogFile.LogInformation(CLASS_NAME + "  --RETRY_Connection-- Network not available.");
                        return false;

                    }
                    else
                    {
                        if (m_bStopProcess == true)
                        {
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            return false;
                        }
                        // The SSL read timeout here is 180 seconds, longer than the 120 seconds
                        // used in retryTCPConnectionEmail.
                        CreateTcpClient(1);
                        if (isUse_Max_Value)
                            m_tcpClient.ReceiveTimeout = 60000;
                        else
                            m_tcpClient.ReceiveTimeout = RECEIVE_tIMEOUT;
                        sslStream = new SslStream(m_tcpClient.GetStream());
                        sslStream.ReadTimeout = 180000;
                        if (AuthenticateAndLogin(ref sslStream))
                        {
                            isConnectionOpens = true;
                        }
                        // Set followed at once by Reset releases only the threads already waiting
                        // on m_ManualResetTCP. Threads that wait later block until the next
                        // successful reconnect.
                        if (isConnectionOpens && m_ManualResetTCP != null)
                        {
                            m_ManualResetTCP.Set();
                            m_ManualResetTCP.Reset();
                        }

                    }
                }


            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, " [RETRY_Connection] ", ex);

            }
            m_objLogFile.LogInformation(CLASS_NAME + "  --RETRY_Connection-- Out RETRY_Connection method.");
            return isConnectionOpens;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool retryConnection(string folderName, ref SslStream sslStream)
        {
            ReceiveResponseParams responseParams = null;
            try
            {
                if (m_bStopProcess == true)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }
                m_objLogFile.LogInformation(CLASS_NAME + "  --retryConnection-- In retryConnection method.");
                bool status = RETRY_Connection(ref sslStream);

                if (status)
                {
                    responseParams = new ReceiveResponseParams();
                    // After a reconnect, no mailbox is selected on the new session. The folder is
                    // selected again before any UID command is sent, because UID FETCH and UID
                    // STORE need a selected mailbox.
                    responseParams.command = "$ SELECT " + folderName + "\r\n";
                    responseParams.ssl = sslStream;
                    responseParams.bAppendDataTofile = false;

                    receiveResponse(responseParams);
                    return responseParams.result;
                }
                return false;
            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, " [retryConnection] ", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + "  --retryConnection-- Out retryConnection method.");
            // This is reached only after an exception. If RETRY_Connection never returned,
            // responseParams is still null here.
            return responseParams.result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ReceiveResponseParams retryDownloading(string uid, string folderName, string EmlFileName, ref TcpClient p_tcpClient, ref SslStream sslStream)
        {
            ReceiveResponseParams responseParams = null;
            try
            {
                bool isOpens = false;


                // An open, readable and writable stream is reused. Otherwise a full reconnect is
                // done before the folder is selected again.
                if (p_tcpClient.Connected && sslStream != null && sslStream.CanRead && sslStream.CanWrite)
                {
                    isOpens = true;
                }
                else
                {
                    isOpens = RETRY_Connection(ref sslStream);
                }

                if (isOpens)
                {
                    responseParams = new ReceiveResponseParams();
                    responseParams.command = "$ SELECT " + folderName + "\r\n";
                    responseParams.ssl = sslStream;
                    responseParams.bAppendDataTofile = false;
                    receiveResponseForEmail(ref p_tcpClient, responseParams);
                    // The same params object is reused for the fetch, so a failed SELECT is
                    // returned as it is and no fetch is sent.
                    if (!responseParams.result)
                    {
                        return responseParams;
                    }

                    responseParams.command = "$ UID FETCH " + uid + " body[]\r\n";
                    responseParams.ssl = sslStream;
                    responseParams.bAppendDataTofile = true;
                    responseParams.fileName = EmlFileName;
                    receiveResponseForEmail(ref p_tcpClient, responseParams);
                    return responseParams;
                }

            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, " [retryDownloading] ", ex);
            }
            return responseParams;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ApplyDateFilterBeforeDownloading(SslStream sslStream, string uid)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " ApplyDateFilterBeforeDownloading In ApplyDateFilterBeforeDownloading method.");
            ReceiveResponseParams responseParams = null;
            string ResultString = null;
            Chilkat.Email mail = null;
            bool isWithInDates = false;
            try
            {
                responseParams = null;
                responseParams = new ReceiveResponseParams();
                // Only the header is fetched, to read the mail's date. The date check uses the
                // local calendar date, and both bounds are inclusive. For example, a range of 1 to
                // 3 March keeps a mail from 3 March at 23:59.
                responseParams.command = "$ UID FETCH " + uid + " (FLAGS body[header])\r\n";// Request header
                responseParams.ssl = sslStream;
                responseParams.bAppendDataTofile = false;
                ResultString = receiveResponse(responseParams);
                // A failed header fetch counts as outside the range, so the mail is not
                // downloaded.
                if (!responseParams.result)
                    return isWithInDates;

                mail = new Chilkat.Email();
                mail.SetFromMimeText(ResultString);

                if (!(string.IsNullOrEmpty(m_downLoadParams.FromFilterDate)) && !(string.IsNullOrEmpty(m_downLoadParams.ToFilterDate)))
                {
                    // Convert.ToDateTime parses using the current culture. A date string that
                    // cannot be parsed throws, and the mail is then treated as outside the range.
                    DateTime filerDate = Convert.ToDateTime(m_downLoadParams.FromFilterDate);
                    DateTime toDate = Convert.ToDateTime(m_downLoadParams.ToFilterDate);
                   
                    if ((filerDate <= mail.LocalDate.Date)
                         && (mail.LocalDate.Date <= toDate))
                    {
                        isWithInDates = true;
                    }
                    else
                    {
                        m_objLogFile.LogInformation(CLASS_NAME + " ApplyDateFilterBeforeDownloading --Filter out by the date filter.");
                        isWithInDates = false;
                    }
                }


            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, " [ApplyDateFilterBeforeDownloading] ", ex);

            }
            responseParams = null;
            ResultString = null;
            if (mail != null)
            {
                mail.Dispose();
                mail = null;
            }

            m_objLogFile.LogInformation(CLASS_NAME + " ApplyDateFilterBeforeDownloading Out ApplyDateFilterBeforeDownloading method.");
            return isWithInDates;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string deleteTheMailAfterDownloadComplete(SslStream sslStream, string uid)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " deleteTheMail In deleteTheMail method.");
            ReceiveResponseParams responseParams = null;
            String ResultString = null;
            try
            {
                responseParams = null;
                responseParams = new ReceiveResponseParams();
                // Only the \Deleted flag is set. No EXPUNGE is sent here, so the mail stays in the
                // mailbox until another session expunges it.
                responseParams.command = "$ UID STORE " + uid + " +FLAGS.silent (\\Deleted)\r\n";   //  COMMAND FOR DELETEING THE MESSAGE
                responseParams.ssl = sslStream;
                responseParams.bAppendDataTofile = false;
                receiveResponse(responseParams);

                // After a forced close, reconnecting is tried up to RETRY_DOWNLOADING_COUNT times.
                // The STORE command is re-sent only if one of those attempts succeeded.
                if (responseParams.isForceFullyCloseConnection == true)
                {
                    bool result = false;
                    for (int i = 0; i < RETRY_DOWNLOADING_COUNT; i++)
                    {
                        result = RETRY_Connection(ref sslStream);

                        if (result == true)
                        {
                            break;
                        }
                    }
                    responseParams = new ReceiveResponseParams();
                    responseParams.command = "$ UID STORE " + uid + " +FLAGS.silent (\\Deleted)\r\n";   //  COMMAND FOR DELETEING THE MESSAGE
                    responseParams.ssl = sslStream;
                    responseParams.bAppendDataTofile = false;
                    if (result == true)
                    {
                        receiveResponse(responseParams);
                    }
                }

            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, "deleteTheMail", ex);
            }
            responseParams = null;
            m_objLogFile.LogInformation(CLASS_NAME + " deleteTheMail Out deleteTheMail method.");
            // ResultString is never assigned in this method, so null is always returned.
            return ResultString;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void deleteTheMail(SslStream sslStream, string uid)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " deleteTheMail In deleteTheMail method.");
            ReceiveResponseParams responseParams = null;
            String ResultString = null;
            string strCopiedUID = null;
            try
            {
                responseParams = null;
                responseParams = new ReceiveResponseParams();
                // The mail is first cleared of \Deleted so the copy to the trash is not affected
                // by an earlier flag, then it is copied to "[Gmail]/Trash".
                responseParams.command = "$ UID STORE " + uid + " -FLAGS.silent (\\Deleted)\r\n";
                responseParams.ssl = sslStream;
                responseParams.bAppendDataTofile = false;
                ResultString = receiveResponse(responseParams);

                responseParams = null;
                responseParams = new ReceiveResponseParams();
                responseParams.command = "$ UID COPY " + uid + " \"[Gmail]/Trash\"\r\n";  //  COMMAND TO COPY MESSAGE TO TRASH
                responseParams.ssl = sslStream;
                responseParams.bAppendDataTofile = false;
                ResultString = receiveResponse(responseParams);
                // The UID of the copy inside the trash folder is read from the COPY response, and
                // the STORE below uses it.
                strCopiedUID = RetriveTheCopiedUID(ResultString);

                responseParams = null;
                responseParams = new ReceiveResponseParams();
                ////gmail - trash folder
                try
                {
                    responseParams.command = "$ SELECT \"[Gmail]/Trash\"\r\n"; //  COMMAND TO SELECT THE TRASH FOLDER
                }
                catch (Exception ex)
                {
                    responseParams.command = "$ SELECT \"[Gmail]/Bin\"\r\n";  //  COMMAND TO SELECT THE TRASH FOLDER with [Gmail]/Bin 
                }
                responseParams.ssl = sslStream;
                responseParams.bAppendDataTofile = false;
                receiveResponse(responseParams);

                // An empty response to the trash SELECT is taken to mean the folder does not
                // exist, and a plain "Trash" folder is tried instead.
                if (string.IsNullOrEmpty(responseParams.DownloadingString))
                {
                    responseParams.command = "$ SELECT \"Trash\"\r\n";  //  COMMAND TO SELECT THE TRASH FOLDER with Trash 
                    receiveResponse(responseParams);
                }


                if (responseParams.result)
                {
                    responseParams = null;
                    responseParams = new ReceiveResponseParams();
                    // The copy inside the trash is marked deleted and seen, so the EXPUNGE below
                    // removes it from the trash as well.
                    responseParams.command = "$ UID STORE " + strCopiedUID + " +FLAGS.silent (\\Deleted \\Seen)\r\n";
                    responseParams.ssl = sslStream;
                    responseParams.bAppendDataTofile = false;
                    ResultString = receiveResponse(responseParams);
                }

                responseParams = null;
                responseParams = new ReceiveResponseParams();
                // EXPUNGE applies to the currently selected folder, which is now the trash, not
                // the original folder.
                responseParams.command = "$ EXPUNGE\r\n";
                responseParams.ssl = sslStream;
                responseParams.bAppendDataTofile = false;
                ResultString = receiveResponse(responseParams);


            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, "deleteTheMail", ex);
            }
            responseParams = null;
            ResultString = null;
            strCopiedUID = null;
            m_objLogFile.LogInformation(CLASS_NAME + " deleteTheMail Out deleteTheMail method.");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RetriveTheCopiedUID(string ResultString)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " RetriveTheCopiedUID In RetriveTheCopiedUID method.");
            string p_CopiedUID = null;
            string[] arrResult = null;
            int StartIndex;
            int EndIndex;
            try
            {
                // The text from the first "[" up to, but not including, the first "]" is split on
                // spaces, and the last token is taken as the copied UID. For example, "[COPYUID 5
                // 10 42]" gives "42". If either bracket is missing, Substring throws and null is
                // returned.
                StartIndex = ResultString.IndexOf("[");
                EndIndex = ResultString.IndexOf("]");

                string strResult = ResultString.Substring(StartIndex, (EndIndex - StartIndex));
                arrResult = strResult.Split(' ');

                p_CopiedUID = arrResult[arrResult.Length - 1];
                p_CopiedUID = p_CopiedUID.Trim();
            }
            catch (Exception p_ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "RetriveTheCopiedUID", p_ex);
            }
            arrResult = null;
            m_objLogFile.LogInformation(CLASS_NAME + " RetriveTheCopiedUID Out RetriveTheCopiedUID method.");
            return p_CopiedUID;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getMonthValue(int number)
        {
            // A number outside 1 to 12 matches no case, so null is returned.
            string monthValue = null;
            try
            {
                int value = number;

                switch (value)
                {
                    case 1:
                        monthValue = CloudMessage.January;
                        break;
                    case 2:
                        monthValue = CloudMessage.February;
                        break;

                    case 3:
                        monthValue = CloudMessage.March;
                        break;

                    case 4:
                        monthValue = CloudMessage.April;
                        break;

                    case 5:
                        monthValue = CloudMessage.May;
                        break;

                    case 6:
                        monthValue = CloudMessage.June;
                        break;

                    case 7:
                        monthValue = CloudMessage.July;
                        break;

                    case 8:
                        monthValue = CloudMessage.August;
                        break;

                    case 9:
                        monthValue = CloudMessage.September;
                        break;

                    case 10:
                        monthValue = CloudMessage.October;
                        break;

                    case 11:
                        monthValue = CloudMessage.November;
                        break;

                    case 12:
                        monthValue = CloudMessage.December;
                        break;

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "[ getMonthValue ] ", ex);
            }
            return monthValue;
        }


    }

}
