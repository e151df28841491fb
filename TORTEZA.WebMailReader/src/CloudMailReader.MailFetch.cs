using Chilkat;
using TORTEZA.MessagingHelper;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using Logger;
using System.Threading;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader;

namespace TORTEZA.WebMailReader
{
    public partial class CloudMailReader : ICloudReader
    {
        #region IMAP Email Implementation
        #region iterateMailIDList

        /// <summary>
        /// Runs on a worker thread for one folder: selects the folder over IMAP, then fetches each
        /// UID in the thread data's mail ID dictionary in turn. The finally block always logs out
        /// and closes the stream and socket, even after an early return.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void iterateMailIDList(object p_ThreadObj)
        {
            int retryCount;
            TcpClient p_tcpClient = null; string folderName = null; SslStream ssl = null;
            FolderID objNewFolder = null; ReceiveResponseParams objParam = null;
            string strConnectionLog = null; string p_destinationPath = null; MailManipulator objMailManipulator = null; MailID objMailID = null;
            Dictionary<string, string> mailIDList = new Dictionary<string, string>();

            try
            {
                // The state object must be a ThreadData; any other type throws at the cast and
                // goes to the outer catch, which only logs it.
                objNewFolder = ((ThreadData)p_ThreadObj).folderId;
                folderName = ((ThreadData)p_ThreadObj).folderName;
                p_destinationPath = ((ThreadData)p_ThreadObj).folderPath;
                // m_DestinationPath and m_downLoadParams are instance fields, so they take the
                // values of whichever thread assigned them last.
                m_DestinationPath = ((ThreadData)p_ThreadObj).destinationPath;
                m_downLoadParams = ((ThreadData)p_ThreadObj).downLoadParams;
                mailIDList = ((ThreadData)p_ThreadObj).mailIDDictionary;
                Boolean resumeDownload = ((ThreadData)p_ThreadObj).ResumeDownload;
                // The demo cap is checked before any connection is opened, so once 100 mails have
                // been counted no socket is created.
                if (m_IsDemo)
                    if (m_DemoMailCount >= 100)
                    {
                        LastErrorCode = ErrorCode_Messages.DEMO_COMPLETED;
                        return;

                    }
                CreateTCPForEmails(ref p_tcpClient);

                // A socket that is not connected goes through the retry path. A connected one is
                // wrapped in SSL and logged in here with a two-minute read timeout.
                if (p_tcpClient == null || !p_tcpClient.Connected)
                {
                    retryTCPConnectionEmail(ref p_tcpClient, ref ssl);
                }
                else
                {
                    ssl = new SslStream(p_tcpClient.GetStream());
                    ssl.ReadTimeout = 120000;
                    if (!AuthenticateAndLoginforEmail(ref p_tcpClient, ref ssl))
                        return;
                }
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.EXE_TERMINATED;
                    return;
                }
                // The stop request is checked before connectivity, so a stop leaves EXE_TERMINATED
                // rather than NO_INTERNET_CONNECTION.
                if (!InternetConnectionCheck())
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " iterateMailIDList : :: NetworkNotAvaliable");
                    LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                    return;
                }
                if (p_tcpClient == null || !p_tcpClient.Connected)
                {
                    // The later checks read ssl.CanRead, so when the retry cannot produce a
                    // readable stream on a connected socket the method returns at once.
                    if (!(retryTCPConnectionEmail(ref p_tcpClient, ref ssl) && ssl.CanRead && p_tcpClient.Connected))
                        return;
                }
                if (p_tcpClient.Connected && ssl.CanRead)
                {
                    objParam = new ReceiveResponseParams();
                    // The folder name arrives quoted (FolderContainEntry.DownloadFolderName), so it
                    // goes into the command as it stands.
                    objParam.command = "$ SELECT " + folderName + "\r\n";
                    objParam.ssl = ssl;
                    objParam.bAppendDataTofile = false;
                    objParam.ssl.ReadTimeout = 120000;

                    receiveResponseForEmail(ref p_tcpClient, objParam);

                    if (!objParam.result)
                    {
                        // SELECT is re-sent up to three more times, stopping early on success or
                        // on lost connectivity. If all three fail, the loop still runs and each
                        // FETCH goes out against an unselected folder.
                        for (retryCount = 0; retryCount < 3; retryCount++)
                        {
                            if (!InternetConnectionCheck())
                            {
                                m_objLogFile.LogInformation(CLASS_NAME + " iterateMailIDList : :: NetworkNotAvaliable");
                                LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                                return;
                            }
                            receiveResponseForEmail(ref p_tcpClient, objParam);
                            if (objParam.result)
                                break;

                        }
                    }
                    // Each key is an IMAP UID, and its value is the flag text used below to tell
                    // read mail from unread mail.
                    foreach (var UID in mailIDList.Keys)
                    {
                        try
                        {
                            // These checks repeat for every UID because the demo count, the stop
                            // flag and connectivity can change while earlier mails are
                            // downloading.
                            if (m_IsDemo)
                                if (m_DemoMailCount >= 100)
                                {
                                    LastErrorCode = ErrorCode_Messages.DEMO_COMPLETED;
                                    break;

                                }
                            m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails" +
                                          " Current UID IS --->" + UID);

                            if (m_bStopProcess)
                            {
                                LastErrorCode = ErrorCode_Messages.EXE_TERMINATED;
                                break;
                            }
                            checkInternet();

                            // checkInternet may set LastErrorCode or clear m_bInternetConnection.
                            // Either one ends the whole folder, not just this UID.
                            if (LastErrorCode == ErrorCode_Messages.NO_INTERNET_CONNECTION || LastErrorCode == ErrorCode_Messages.CLOUD_ERROR)
                            {
                                break;
                            }
                            if (!m_bInternetConnection)
                            {
                                break;
                            }
                            if (!p_tcpClient.Connected)
                            {
                                // If reconnecting fails, only this UID is skipped and the loop
                                // goes on to the next one.
                                if (!(retryTCPConnectionEmail(ref p_tcpClient, ref ssl) && ssl.CanRead && p_tcpClient.Connected))
                                    continue;
                            }
                            if (m_folderList != null)
                            {
                                // This indexer throws when m_folderList has no entry for the
                                // folder. The inner catch logs that and moves to the next UID.
                                if (m_folderList[objNewFolder.m_strFolderID].SkippedUids != null)
                                {
                                    if (m_folderList[objNewFolder.m_strFolderID].SkippedUids.Contains(UID))
                                        continue;
                                }
                            }

                            try
                            {
                                String strMailUniqueID = null,strFolderUniqueID=null,strReaderMailboxEntryID=null;
                                Boolean IsUnRead = false,isEntryFound=false;
                                strConnectionLog = null;
                                // The temporary file name joins the reader ID, the folder ID and
                                // the UID. The parts are not separated, so the same characters
                                // split differently can collide; for example, "A1" + "2" + "3" and
                                // "A" + "12" + "3" both give "A123.eml".
                                strConnectionLog = Path.Combine(m_DestinationPath, objNewFolder.m_objMailboxId.m_strReaderID + objNewFolder.m_strFolderID + UID) + ".eml";
                                try
                                {
                                    // Downloads append to this file, so any leftover copy from an
                                    // earlier attempt must be deleted first. The delete is tried a
                                    // second time if the first attempt throws.
                                    if (File.Exists(strConnectionLog))
                                    {
                                        File.Delete(strConnectionLog);
                                    }
                                }
                                catch (Exception ex) 
                                {
                                    try
                                    {
                                        if (File.Exists(strConnectionLog))
                                        {
                                            File.Delete(strConnectionLog);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // The names are inverted here. IsUnRead is false when the stored
                                // flag equals Flags.Unread, and true otherwise. The rest of the
                                // method follows this inverted meaning.
                                if (mailIDList[UID].Equals(Flags.Unread.ToString()))
                                {
                                    IsUnRead = false;
                               }
                                else
                                {
                                    IsUnRead = true;
                                }
                                if(IsUnRead)
                                {
                                     // The entry ID carries the read state as a suffix, so one UID
                                     // gives two different unique IDs. For example, UID 57 becomes
                                     // "57-1" or "57-0", and a change in read state is not caught
                                     // by the duplicate check below.
                                     strReaderMailboxEntryID = UID + "-1";
                                }
                                else
                                {
                                     strReaderMailboxEntryID = UID + "-0";
                                }
                                objMailID = new MailID(m_objMailbox.m_objMailboxID.m_strReaderID,m_objMailbox.m_objMailboxID.m_strMailboxID, objNewFolder.m_strFolderID, strReaderMailboxEntryID);
                                strMailUniqueID = objMailID.GetUniqueID();
                                strFolderUniqueID = objMailID.m_objFolderID.m_strFolderID;
                                if (m_folderList != null)
                                {
                                    if (m_folderList.ContainsKey(strFolderUniqueID))
                                    {
                                        if (m_folderList[strFolderUniqueID].MailList != null)
                                        {
                                            // Mails already recorded for this folder are skipped
                                            // before any data is fetched.
                                            if (m_folderList[strFolderUniqueID].MailList.ContainsKey(strMailUniqueID))
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }
                                if (!m_downLoadParams.DownloadOnlyHeaders)
                                {
                                    objParam = null;
                                    objParam = new ReceiveResponseParams();
                                    if (!string.IsNullOrEmpty(m_downLoadParams.FromFilterDate) && !string.IsNullOrEmpty(m_downLoadParams.ToFilterDate))
                                    {
                                        // The date filter only runs when both bounds are set. If
                                        // the filter rejects the mail, it is skipped without being
                                        // downloaded or recorded.
                                        Boolean resultflag = ApplyDateFilterBeforeDownloading(ssl,UID);
                                        if (!resultflag)
                                        {
                                            continue;
                                        }
                                    }
                                    // BODY[] returns the whole raw message, and it is appended to
                                    // the temporary file.
                                    objParam.command = "$ UID FETCH " + UID + " body[]\r\n";
                                    objParam.ssl = ssl;
                                    objParam.bAppendDataTofile = true;
                                    objParam.fileName = strConnectionLog;
                                    receiveResponseForEmail(ref p_tcpClient, objParam);
                                    retryCount = 0;
                                    ReceiveResponseParams resRCV_AfterDownload = null;
                                    // A server "System Error" reply sets this flag. The connection
                                    // is rebuilt and the download is tried once. If that attempt
                                    // returns nothing, the retry loop below is armed.
                                    if (objParam.isForceFullyCloseConnection)
                                    {
                                        retryTCPConnectionEmail(ref p_tcpClient, ref ssl);
                                        resRCV_AfterDownload = retryDownloading(UID, folderName, strConnectionLog, ref p_tcpClient, ref ssl);

                                        if (resRCV_AfterDownload != null)
                                        {
                                            objParam = resRCV_AfterDownload;
                                        }
                                        else
                                        {
                                            objParam.RetryDownloading = true;
                                        }
                                    }
                                    // This loop runs only while the socket is down and a retry is
                                    // wanted. A UID is added to SkippedUids only after
                                    // RETRY_DOWNLOADING_COUNT failed attempts, and only when that
                                    // list exists.
                                    while (!p_tcpClient.Connected && objParam.RetryDownloading)
                                    {
                                        if (!InternetConnectionCheck())
                                        {
                                            m_objLogFile.LogInformation(CLASS_NAME + " iterateMailIDList : :: NetworkNotAvaliable");
                                            LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                                            return;
                                        }
                                        retryCount++;
                                        if (retryCount > RETRY_DOWNLOADING_COUNT)
                                        {
                                            if (!objParam.result && m_folderList != null && m_folderList[objNewFolder.m_strFolderID].SkippedUids != null)
                                            {
                                                m_folderList[objNewFolder.m_strFolderID].SkippedUids.Add(UID);
                                            }
                                            break;
                                        }
                                        resRCV_AfterDownload = retryDownloading(UID, folderName, strConnectionLog, ref p_tcpClient, ref ssl);
                                        if (resRCV_AfterDownload != null)
                                        {
                                            objParam = resRCV_AfterDownload;
                                        }
                                        else
                                        {
                                            objParam.RetryDownloading = true;
                                        }
                                    }
                                }
                                else
                                {
                                    objParam = null;
                                    objParam = new ReceiveResponseParams();
                                    // In header-only mode only the flags and header are fetched. A
                                    // failed fetch skips the mail without adding it to the invalid
                                    // list.
                                    objParam.command = "$ UID FETCH " + UID + " (FLAGS body[header])\r\n";
                                    objParam.ssl = ssl;
                                    objParam.bAppendDataTofile = true;
                                    objParam.fileName = strConnectionLog;
                                    if (!InternetConnectionCheck())
                                    {
                                        LastErrorCode = ErrorCode_Messages.CLOUD_ERROR;
                                        return;
                                    }
                                    receiveResponseForEmail(ref p_tcpClient, objParam);
                                    if (!objParam.result)
                                    {
                                        m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails" +
                                           " Downloading for mail id failed.:" + UID);
                                         continue;                                        
                                    }
                                   
                                }
                                objMailManipulator = new MailManipulator();
                                // The handler is removed before it is added, so it is never
                                // attached twice to the manipulator.
                                objMailManipulator.eGetAttachment -= new AttachmentFound1(m_objMailManipulator_eGetAttachment);
                                objMailManipulator.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);
                                objMailManipulator.m_objMail = new Mail();
                                // Under the inverted flag this branch handles mail stored as
                                // unread. Fetching BODY[] sets \Seen on the server, so the flag is
                                // cleared again here to keep the mail unread.
                                if (!IsUnRead)
                                {
                                    objMailManipulator.m_objMail.UnRead = true;
                                    objParam = null;
                                    objParam = new ReceiveResponseParams();
                                    objParam.command = "$ UID STORE " + UID + " -FLAGS (\\Seen)\r\n";
                                    objParam.ssl = ssl;
                                    objParam.bAppendDataTofile = false;
                                    // The STORE reply is not written to the file, because
                                    // bAppendDataTofile is false. objParam is replaced here, so
                                    // the checks of result and isMailProper further down look at
                                    // the STORE reply and not at the fetch.
                                    objParam.fileName = strConnectionLog;
                                    if (!InternetConnectionCheck())
                                    {
                                        m_objLogFile.LogInformation(CLASS_NAME + " iterateMailIDList : :: NetworkNotAvaliable");
                                        LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                                        return;
                                    }
                                    receiveResponseForEmail(ref p_tcpClient, objParam);                                   
                                }
                                else
                                {
                                    objMailManipulator.m_objMail.UnRead = false;
                                }

                                // A fetch that produced no file marks the mail as improper. It is
                                // then not passed on, and it is added to the invalid list when
                                // objMailItem is not null.
                                if (!File.Exists(strConnectionLog))
                                {
                                    objParam.isMailProper = false;
                                }

                                 Mail objMailItem = ProcessMail(strConnectionLog, p_destinationPath, objMailID, true, null, m_downLoadParams.DownloadOnlyHeaders, objMailManipulator,out isEntryFound);

                                // v is the consumer callback. A mail is passed on only when
                                // processing succeeded and the last server reply was accepted.
                                if (m_MailFound != null && isEntryFound != false && objMailItem != null && objParam.isMailProper && objParam.result)
                                {
                                    if (m_IsDemo)
                                        if (m_DemoMailCount >= 100)
                                        {
                                            LastErrorCode = ErrorCode_Messages.DEMO_COMPLETED;
                                            break;
                                        }
                                    MailEntry objMailEntry = new MailEntry();
                                    objMailEntry.Mail_Uid = UID;
                                    if (m_bStopProcess)
                                    {
                                        // A stop request here only sets the code. The mail already
                                        // downloaded is still passed on, and the loop ends at the
                                        // next UID.
                                        LastErrorCode = ErrorCode_Messages.EXE_TERMINATED;
                                    }
                                    if (m_IsDemo)
                                           if (m_DemoMailCount >= 100)
                                        {
                                            LastErrorCode = ErrorCode_Messages.DEMO_COMPLETED;
                                               break;
                                       }

                                    if (m_MailFound != null)
                                    {
                                        // The counter goes up before the cap check, so in demo
                                        // mode the 101st mail is counted but never passed on. The
                                        // worker threads share it, so it goes up in one step.
                                        if (Interlocked.Increment(ref m_DemoMailCount) > 100 && m_IsDemo)
                                        {
                                            LastErrorCode = ErrorCode_Messages.DEMO_COMPLETED;
                                            break;
                                        }

                                        m_MailFound(objMailItem);
                     
                                    }
                                    // Only mails that were passed on are recorded as downloaded.
                                    // LastDownloadedUID then follows the order of the dictionary
                                    // keys.
                                    if (m_folderList.ContainsKey(objMailID.m_objFolderID.m_strFolderID))
                                    {
                                        if (m_folderList[objMailID.m_objFolderID.m_strFolderID].MailList == null)
                                        {                                                       
                                            m_folderList[objMailID.m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();
                                        }
                                        if (!m_folderList[objMailID.m_objFolderID.m_strFolderID].MailList.ContainsKey(objMailID.GetUniqueID()))
                                        {
                                            m_folderList[objMailID.m_objFolderID.m_strFolderID].MailList.Add(objMailID.GetUniqueID(), objMailEntry);
                                        }
                                        m_folderList[objMailID.m_objFolderID.m_strFolderID].LastDownloadedUID = UID;
                                    }   
                                     strMailUniqueID = objMailID.GetUniqueID();
                                    // m_InvalidMailList is locked because other folder threads
                                    // share it. A mail that now succeeded is removed from the
                                    // failures it was listed under earlier.
                                    lock (m_InvalidMailList)
                                    {
                                        if (m_InvalidMailList != null)
                                        {
                                            if (m_InvalidMailList.ContainsKey(strMailUniqueID))
                                            {
                                                m_InvalidMailList.Remove(strMailUniqueID);
                                            }
                                        }
                                    }
                                    strMailUniqueID = null;
                                    // A successful mail resets the over-quota counter that
                                    // GetDownloadedStringEmail increases.
                                    m_iLimitReach_MailCount = 0;
                                }
                                else
                                {
                                    isEntryFound= false;
                                }                                    
                                // Failures are recorded only when a Mail object exists. If
                                // ProcessMail returned null, for example because of a stop request
                                // or lost connectivity, nothing is recorded.
                                if (!(objParam.isMailProper && isEntryFound))
                                {
                                    if (objMailItem != null)
                                    {
                                        ImproperMailInfo objImproperMailInfo = new ImproperMailInfo();
                                        String strUniqueID = null;
                                        try
                                        {
                                            objImproperMailInfo.EMLPath = objMailItem.m_strEMLFilePath;
                                            objImproperMailInfo.Subject = objMailItem.Subject;
                                            objImproperMailInfo.UID = UID;
                                            objImproperMailInfo.FolderName = folderName;
                                            objImproperMailInfo.FolderId = objNewFolder;
                                            objImproperMailInfo.FolderPath = objMailItem.m_strFolderPath;
                                            objImproperMailInfo.Unread = objMailItem.UnRead;

                                            strUniqueID = objMailID.GetUniqueID();
                                            lock (m_InvalidMailList)
                                            {
                                                if (!m_InvalidMailList.ContainsKey(strUniqueID))
                                                {
                                                    m_InvalidMailList.Add(strUniqueID, objImproperMailInfo);
                                                }
                                            }
                                            objImproperMailInfo = null;
                                            strUniqueID = null;
                                            

                                        }
                                        catch (Exception ex)
                                        {
                                            m_objLogFile.LogError(CLASS_NAME, " [iterateMailIDList: While adding improper mail to list] ", ex);
                                        }
                                    }
                                    
                                }
                            
                                objMailItem = null;
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, " [iterateMailIDList] ", ex);
                                // Any exception while handling one UID records that UID as
                                // invalid, and the loop then carries on.
                                AddUidInvalidList(folderName, objNewFolder, strConnectionLog, objMailID, UID);
                            }
                            objMailID = null;
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, " iterateMailIDList::forach loop :: ", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " iterateMailIDList:::: ", ex);

            }
            finally
            {
                ///* Closing SSL and TCP stream and connctions */
                try
                {
                  // Logout comes first so the server closes the session before the stream and
                  // socket are torn down.
                  logout(ssl, 1);
                  if (ssl != null)
                  {
                      ssl.Close();
                      ssl.Dispose();
                      ssl = null;
                  }
                  CloseTCPForEmail(ref p_tcpClient);
                  objParam = null;
                  mailIDList = null;
                  objMailManipulator = null;
                  p_ThreadObj = null;
                  objMailID = null;
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, " iterateMailIDList::finally:: ", ex);

                }
            }
        }
        #endregion



        #region CloseTCPForEmail
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseTCPForEmail(ref TcpClient p_tcpClient)
        {
            String FUN_NAME = "[ CloseTCPForEmail ] ";
            try
            {
                if (p_tcpClient != null)
                {
                    if (!p_tcpClient.Connected)
                    {
                        p_tcpClient.Client.Close();
                    }
                }
                if (p_tcpClient != null)
                {
                    if (p_tcpClient.Connected)
                    {
                        p_tcpClient.Client.Disconnect(false);
                        p_tcpClient.Client.Close();
                        p_tcpClient.GetStream().Close();
                        p_tcpClient.Close();
                        p_tcpClient = null;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUN_NAME, ex);
                // If closing fails, the reference is still dropped so the caller does not reuse a
                // broken client.
                p_tcpClient = null;
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mail ProcessMail(string emlFileName, string folderName, MailID mailid, 
            bool raiseEvent, AttachFilterOptions filterOption, bool DownloadOnlyHeaders, MailManipulator mailProcessing, out Boolean IsSuccess)
        {
            Mail objMail = null;
            IsSuccess = false;
            try
            {
              
                if (m_bStopProcess)
                {
                    IsSuccess = false;
                    LastErrorCode = ErrorCode_Messages.EXE_TERMINATED;
                    return null;
                }
                if (LastErrorCode == ErrorCode_Messages.NO_INTERNET_CONNECTION || LastErrorCode == ErrorCode_Messages.CLOUD_ERROR)
                {
                    return null;
                }
                if (!m_bInternetConnection)
                {
                    return null;
                }
                       
                mailProcessing.m_objMail.m_objMailID = mailid;
                mailProcessing.m_objMail.m_strEMLFilePath = emlFileName;
                mailProcessing.m_objMail.m_objIPMClassType = IPMClassType.IMAPEmail;
               
                    mailProcessing.MailHeaderPropertiesMapping(emlFileName, folderName, m_DestinationPath, filterOption);
               

                objMail = mailProcessing.m_objMail;
                mailProcessing.m_objMail = null;
                objMail.m_strFolderPath = folderName;
                IsSuccess = true;
                
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ProcessMail] ", ex);
            }
            mailProcessing = null;
            return objMail;
        }

        #region startIteration
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void startIteration(object state)
        {
            String FUN_NAME = "startIteration() :";
            
            try
            {
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.EXE_TERMINATED;
                    return;
                }
                if (!InternetConnectionCheck())
                {
                    LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                    return;
                }
                if (m_IsDemo)
                    if (m_DemoMailCount >= 100)
                    {
                        LastErrorCode = ErrorCode_Messages.DEMO_COMPLETED;
                        return;

                    }

                iterateMailIDList(state);

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUN_NAME, ex);
            }
            finally
            {
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.EXE_TERMINATED;
                }
                Interlocked.Decrement(ref m_intThreadCounter);
                m_ManualResetEvent.Set();
            }
        }

        #endregion

        #region fetchEmail
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void fetchEmail(object p_objThreadData)
        {
            try
            {
                

            }  
            finally
            {
                Interlocked.Decrement(ref m_intThreadCounter);
                m_ManualResetEvent.Set();
            }
        }

        #endregion fetch emails

        #region AuthenticateAndLoginforEmail
        /// <summary>
        /// Function Authenticates Certificate and Login To IMAP Server
        /// </summary>
        /// <param name="p_tcpClient">Tcp connection to the server</param>
        /// <param name="p_SslStream">SslStream over the connection</param>
        /// <returns>True when the SSL authentication and the login succeeded</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AuthenticateAndLoginforEmail(ref TcpClient p_tcpClient, ref SslStream p_SslStream)
        {
            string strMethodName = "AuthenticateAndLoginforEmail";
            // A failed SSL handshake is tried once more. If the second attempt succeeds,
            // retryCount is set to the retry limit.
            int retryCount = 0;
            bool authenticated = false;
            string strReceiveResp = null;
            bool loggedIn = false;
            ReceiveResponseParams objParam = null;
            try
            {
                if (!InternetConnectionCheck())
                {
                    LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                    return loggedIn; 
                }
                // The method returns loggedIn, so the caller sees false when either the handshake
                // or the login fails.
                authenticated = AuthenticateASClient(ref p_SslStream, 1);

                if (!authenticated)
                {
                    retryCount++;

                    if (AuthenticateASClient(ref p_SslStream, 1))
                    {
                        authenticated = true;
                        retryCount = RETRY_DOWNLOADING_COUNT;
                    }
                }
                if (authenticated)
                {
                    // An empty command sends nothing. It only performs one read to consume the
                    // server's greeting before LOGIN.
                    objParam = new ReceiveResponseParams();
                    objParam.command = "";
                    objParam.ssl = p_SslStream;
                    objParam.bAppendDataTofile = false;
                    receiveResponseForEmail(ref p_tcpClient, objParam);
                    objParam = null;
                    objParam = new ReceiveResponseParams();
                    // The password is sent as a quoted IMAP string, so backslashes and quotes in
                    // it are escaped. The user name goes in unquoted.
                    objParam.command = "$ LOGIN " + m_sUserName + " " + "\"" + (m_sPassword ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" + "\r\n";
                    objParam.ssl = p_SslStream;
                    objParam.bAppendDataTofile = false;
                    strReceiveResp = receiveResponseForEmail(ref p_tcpClient, objParam);
                    loggedIn = chkForSuccessfulResponse(strReceiveResp);
                    if (!loggedIn)
                    {
                        m_objLogFile.LogError(CLASS_NAME, strMethodName, "XXXXXXXXXXXXXXXXXXXXXX  Login Failed XXXXXXXXXXXXXXXXXXXXXX");
                    }
                }
                else
                {
                    m_objLogFile.LogError(CLASS_NAME, strMethodName, "XXXXXXXXXXXXXXXXXXXXXX  AuthenticateASClient failed XXXXXXXXXXXXXXXXXXXXXX");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "AuthenticateAndLoginforEmail", ex);
                m_objLogFile.LogError(CLASS_NAME, "StackTrace :: ", ex.StackTrace);
            }
            return loggedIn;
        }

        #endregion AuthenticateAndLoginforEmail

        #region CreateTCPForEmails
        /// <summary>
        /// Function To Create TpcClient
        /// </summary>
        /// <param name="p_tcpClient">Tcp connection to be created</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateTCPForEmails(ref TcpClient p_tcpClient)
        {
            String FUN_NAME = "[ CreateTCPForEmils ] ";
            try
            {
                if (!InternetConnectionCheck())
                {
                    LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                    return; 
                }
               

                CloseTCPForEmail(ref p_tcpClient);
                // Any earlier client is closed before a new one is opened, so calling this again
                // does not leave the old socket open.
                p_tcpClient = new TcpClient(m_hostName, PortNumber);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUN_NAME, ex);
                // A failed connection re-runs the connectivity check, which can update the
                // connection state.
                InternetConnectionCheck();
            }
        }

        #endregion CreateTCPForEmails

        #region receiveResponseForEmail
        /// <summary>
        /// Function To Get Response For A Command Sent
        /// </summary>
        /// <param name="p_tcpClient">Tcp connection to the server</param>
        /// <param name="p_responseParams">Command, stream and download settings</param>
        /// <returns>Response string received</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string receiveResponseForEmail(ref TcpClient p_tcpClient, ReceiveResponseParams p_responseParams)
        {
            String FUN_NAME = "[ receiveResponseForEmail ]";

            Byte[] bytes;
            try
            {
                // An empty command skips the write and goes straight to reading.
                if (p_responseParams.command != "")
                {
                    if (!InternetConnectionCheck())
                    {
                        LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                        return null;
                    }
                    if (p_tcpClient.Connected && p_responseParams.ssl.CanWrite)
                    {
                        bytes = System.Text.Encoding.ASCII.GetBytes(p_responseParams.command);
                        if (p_responseParams.ssl.CanWrite)
                        {
                            p_responseParams.ssl.Write(bytes, 0, bytes.Length);
                        }
                    }
                    else
                    {

                        InternetConnectionCheck();
                        p_responseParams.result = false;
                        return null;
                    }
                }

                p_responseParams.ssl.Flush();
                // chkforOK_MSG is false only for the greeting read. That read takes a single chunk
                // and does not wait for "$ OK".
                if (p_responseParams.command != "")
                {
                    p_responseParams.chkforOK_MSG = true;
                }
                else
                {
                    p_responseParams.chkforOK_MSG = false;
                }
                bool readMoreData = false;

                // Once the demo cap is reached nothing is read, so the command just written is
                // left without its reply being consumed.
                if (m_IsDemo)
                    if (m_DemoMailCount >= 100)
                    {
                        LastErrorCode = ErrorCode_Messages.DEMO_COMPLETED;
                        return p_responseParams.DownloadingString;
                    }
                GetDownloadedStringEmail(ref p_tcpClient, p_responseParams, out readMoreData);
            }
            catch (Exception ex)
            {
                p_responseParams.result = false;
                m_objLogFile.LogError(CLASS_NAME, FUN_NAME, ex);
            }
            bytes = null;
            return p_responseParams.DownloadingString;
        }
        #endregion 

        #region GetDownloadedStringEmail
        /// <summary>
        /// Function To Get Response String Of A Command Sent
        /// </summary>
        /// <param name="p_tcpClient">TcpClient Connection Object</param>
        /// <param name="p_param">Command, stream and download settings</param>
        /// <param name="p_ReadMore">Bool passed to to further return</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetDownloadedStringEmail(ref TcpClient p_tcpClient, ReceiveResponseParams p_param, out bool p_ReadMore)
        {
            String FUN_NAME = "[ GetDownloadedStringEmail ] ";
            Byte[] bytes;
            String replyString = null;
            StreamWriter sw = null;
            int readBytes = -1;
            int bufSize = 0;
            p_ReadMore = false;
            FileInfo fi = null;
            StringBuilder strBuilder = new StringBuilder();

            try
            {

                bufSize = 1024000;
                bytes = new Byte[bufSize];
                while (p_param.ssl.CanRead)
                {

                    replyString = null;
                    replyString = string.Empty;
                    if (m_IsDemo)
                        if (m_DemoMailCount >= 100)
                        {
                            LastErrorCode = ErrorCode_Messages.DEMO_COMPLETED;
                            return;

                        }
                    if (p_param.ssl.CanRead)
                    {
                        if (!InternetConnectionCheck())
                        {
                            LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                            return;
                        }
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.EXE_TERMINATED;
                            return;
                        }

                       
                        
                        readBytes = p_param.ssl.Read(bytes, 0, bufSize);
                    }

                    if (!p_param.chkforOK_MSG)
                    {
                        break;
                    }

                    if (readBytes > 0)
                    {
                        replyString = Encoding.GetEncoding("ISO-8859-1").GetString(bytes, 0, readBytes);
                        strBuilder.Append(replyString);
                        // The tag "$" is matched as plain text. A message body that contains "$
                        // OK" or "$ BAD" can end the read early.
                        if (strBuilder.ToString(Math.Max(0, strBuilder.Length - readBytes - 3), Math.Min(strBuilder.Length, readBytes + 3)).Contains("$ OK"))
                        {
                            break;
                        }
                        else if (replyString.Contains("$ BAD Invalid Arguments") || replyString.Contains("$ BAD ") || replyString.ToLower().Contains("$ no"))
                        {
                            m_objLogFile.LogError(CLASS_NAME,
                                                      "GetDownloadedStringEmail() :: replyString ::  ", replyString);
                            p_param.result = false;
                            break;
                        }
                        else if (replyString.Contains("BYE [OVERQUOTA] Account exceeded command or bandwidth limits"))
                        {
                            // Over-quota replies increase a counter shared across mails. Both
                            // branches stop reading, so passing 3 makes no difference to what
                            // happens here.
                            m_iLimitReach_MailCount++;
                            m_objLogFile.LogError(CLASS_NAME,
                                    "GetDownloadedStringEmail() :: replyString ::  ", replyString);
                            p_param.isMailProper = false;
                            if (m_iLimitReach_MailCount > 3)
                            {

                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (replyString.Contains("* BYE System Error") || replyString.Contains("NO System Error (Failure)"))
                        {
                            m_objLogFile.LogError(CLASS_NAME,
                                                       "GetDownloadedStringEmail() :: replyString ::", replyString);
                            // A server system error asks the caller to rebuild the connection and
                            // retry, and it marks the mail as improper.
                            p_param.isForceFullyCloseConnection = true;
                            p_param.isMailProper = false;
                            break;
                        }


                    }
                    else
                    {
                        // A zero-byte read on a connected socket is counted rather than treated as
                        // the end. Once the count reaches DETECT_BAD_DATA_ATTEMPT_COUNT the mail
                        // is marked improper and the counter resets.
                        if (p_tcpClient.Connected && readBytes == 0)
                        {
                            m_NumberOf_Zero_Bytes_occur++;

                            if (m_NumberOf_Zero_Bytes_occur >= DETECT_BAD_DATA_ATTEMPT_COUNT)
                            {
                                m_NumberOf_Zero_Bytes_occur = 0;
                                m_objLogFile.LogError(CLASS_NAME, FUN_NAME + "[Mail Skip because of zero bytes read::] ", "");
                                p_param.isMailProper = false;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    Array.Clear(bytes, 0, bytes.Length);

                }
                // Only replies that succeeded and are meant for a file get written. In that case
                // DownloadingString is not updated.
                if (p_param.bAppendDataTofile && p_param.isMailProper && p_param.result)
                {

                    // The server's closing status text is cut from the collected reply before it
                    // is saved. Only its last occurrence is removed, and only the known forms
                    // listed here; the untagged FETCH prefix stays in the file.
                    if (strBuilder.ToString().Contains("$ OK Completed"))
                    {
                        strBuilder.Remove(strBuilder.ToString().LastIndexOf("$ OK Completed"), "$ OK Completed".Length);
                    }
                    if (strBuilder.ToString().Contains(")$ OK Success"))
                    {
                        strBuilder.Remove(strBuilder.ToString().LastIndexOf(")$ OK Success"), ")$ OK Success".Length);
                    }
                    else if (strBuilder.ToString().Contains(")\r\n$ OK Success"))
                    {
                        strBuilder.Remove(strBuilder.ToString().LastIndexOf(")\r\n$ OK Success"), ")\r\n$ OK Success".Length);
                    }
                    else if (strBuilder.ToString().Contains(")\r\n$ OK UID FETCH completed"))
                    {
                        strBuilder.Remove(strBuilder.ToString().LastIndexOf(")\r\n$ OK UID FETCH completed"), ")\r\n$ OK UID FETCH completed".Length);
                    }

                    if (strBuilder.ToString().Contains("[THROTTLED]"))
                    {
                        strBuilder.Remove(strBuilder.ToString().LastIndexOf("[THROTTLED]"), "[THROTTLED]".Length);
                    }

                    if (strBuilder.ToString().Contains("$ OK FETCH Completed"))
                    {
                        strBuilder.Remove(strBuilder.ToString().LastIndexOf("$ OK FETCH Completed"), "$ OK FETCH Completed".Length);
                    }

                    if (strBuilder.ToString().Contains("$ OK Fetch completed.\r\n"))
                    {
                        strBuilder.Remove(strBuilder.ToString().LastIndexOf("$ OK Fetch completed.\r\n"), "$ OK Fetch completed.\r\n".Length);
                    }

                    try
                    {
                        fi = new FileInfo(p_param.fileName);
                        if (!fi.Directory.Exists)
                        {
                            Directory.CreateDirectory(fi.Directory.FullName);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, FUN_NAME + "[while creating the directory at temporary]", ex);
                    }
                    // The file is opened for append, which is why the caller deletes any existing
                    // copy before downloading.
                    sw = new StreamWriter(p_param.fileName, true, Encoding.GetEncoding("ISO-8859-1"));
                    sw.Write(strBuilder.ToString());
                    sw.Flush();
                    sw.BaseStream.Flush();
                    sw.Close();
                    sw.Dispose();
                    fi = null;
                    sw = null;
                    GC.Collect();
                }
                else
                {
                    p_param.DownloadingString = strBuilder.ToString();
                }
            }
            catch (System.IO.IOException ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUN_NAME + "__IOException", ex);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUN_NAME, ex);
                bytes = null;
                p_param.result = false;
                p_ReadMore = false;
                p_param.RetryDownloading = true;


            }
            finally
            {
                strBuilder = null;
                bytes = null;
                replyString = null;
                sw = null;
            }
        }
        #endregion  

        #region f_ObjEmailEngine_eve_CheckPreviousMailDownload
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool f_ObjEmailEngine_eve_CheckPreviousMailDownload(string p_MailID, string p_FoldeID)
        {
            string strMailUniquID = null;
            
            Boolean result = false;
            try
            {                
                strMailUniquID = p_MailID;
                if (m_folderList != null)
                {
                    if (m_folderList.ContainsKey(p_FoldeID))
                    {                        
                    }                    
                }
                if (m_folderList[p_FoldeID].MailList != null)
                {
                    if (m_folderList[p_FoldeID].MailList.ContainsKey(strMailUniquID))
                    {                    
                        result = true;                    
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckPreviousMailDownload  :", ex);
            }
            p_MailID = null;            
            p_FoldeID = null;
            strMailUniquID = null;
            return result;
            
        }
        #endregion

        #region f_ObjEmailEngine_eve_CheckLogout
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool f_ObjEmailEngine_eve_CheckLogout()
        {
            return m_bStopProcess;
        }
        #endregion
        #endregion IMAP Email Implementation
    }
}
