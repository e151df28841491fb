/*
 * Deletes already-downloaded mails from an IMAP server and downloads one folder's mails in
 * parallel batches for the partial CloudMailReader class. Deletion walks m_folderList, selects
 * each folder and passes every listed UID to deleteTheMailAfterDownloadComplete. The trash UIDs it
 * returns are then flagged \Deleted and expunged from the trash folder. Download selects a folder,
 * loads its UIDs into m_UidList, and splits them into batches of 10 to 25 UIDs (the last one may
 * be smaller). Each batch is queued to the thread pool through startIteration, throttled by the
 * shared m_intThreadCounter and m_ManualResetEvent, and entries left in m_InvalidMailList get up
 * to three more passes through downloadInvalidMails. Stop requests (m_bStopProcess), LastErrorCode
 * and m_bInternetConnection are checked between steps and decide whether a folder's
 * LastDownloadedUID becomes "COMPLETED".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader;
using Logger;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using ErrorCode_Messages = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages;

namespace TORTEZA.WebMailReader
{
    public partial class CloudMailReader : TORTEZA.Reader.Reader2.ICloudReader.ICloudReader, TORTEZA.Reader.Reader2.IReader2, TORTEZA.Reader.IReader
    {
        /// <summary>
        /// Deletes the downloaded mails on the server. When sslGlobalStream is null it opens a new
        /// TLS connection and logs in; otherwise it reuses the global stream. Errors are logged
        /// rather than thrown, and the exit is logged either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteServerMails()
        {
            // Used only for a connection opened here; stays null when the global stream is reused.
            SslStream sslStream = null;
            try
            {
                if (sslGlobalStream == null)
                {
                    //Create the connection
                    CreateTcpClient(1);

                    // isUse_Max_Value selects a 60000 ms (one minute) socket receive timeout;
                    // otherwise RECEIVE_tIMEOUT applies.
                    if (isUse_Max_Value)
                    {
                        m_tcpClient.ReceiveTimeout = 60000;
                    }
                    else
                    {
                        m_tcpClient.ReceiveTimeout = RECEIVE_tIMEOUT;
                    }

                    //connect to the server...
                    sslStream = new SslStream(m_tcpClient.GetStream());
                    // 3 * 60000 = 180000 ms, so a read on the TLS stream may block for up to three
                    // minutes.
                    sslStream.ReadTimeout = 3 * 60000;
                    // Passed by ref, so whichever stream the login step leaves in sslStream is the
                    // one used for deletion; nothing is deleted when login returns false.
                    if (AuthenticateAndLogin(ref sslStream))
                    {
                        DeleteDownloadedMails(sslStream);
                    }
                }
                else
                {
                    DeleteDownloadedMails(sslGlobalStream);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "DeleteServerMails", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteServerMails Out DeleteServerMails Method.");
        }

        /// <summary>
        /// For each folder in m_folderList that has a MailList, selects it on the server and passes
        /// each listed mail's Mail_Uid to deleteTheMailAfterDownloadComplete. The non-null UIDs it
        /// returns are collected and handed to DeleteMailsFromTrash on the same stream. Any
        /// exception ends the whole walk and is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteDownloadedMails(SslStream sslStream)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteDownloadedMails In DeleteDownloadedMails Method.");
            FolderContainEntry folderEntry = null;
            ReceiveResponseParams p_params = null;
            string Uid_InTrash = null;
            System.Collections.ArrayList Uid_InTrashList = null;
            try
            {
                foreach (string folderPath in m_folderList.Keys)
                {
                    // Reconnects before each folder when the socket is down or the stream is not
                    // writable. If all RETRY_DOWNLOADING_COUNT attempts fail, the SELECT below is
                    // still sent, and its result decides whether the folder is processed.
                    if (!(m_tcpClient.Connected && sslStream.CanWrite))
                    {
                        for (int intRetryCount = 0; intRetryCount < RETRY_DOWNLOADING_COUNT; intRetryCount++)
                        {
                            if (RETRY_Connection(ref sslStream))
                            {
                                break;
                            }
                        }
                    }
                    folderEntry = m_folderList[folderPath];
                    if (folderEntry.MailList != null)
                    {
                        p_params = null;
                        p_params = new ReceiveResponseParams();
                        // The command uses the IMAP tag "$". DownloadFolderName is inserted as is,
                        // so any quoting the server needs must already be part of it.
                        p_params.command = "$ SELECT " + folderEntry.DownloadFolderName + "\r\n";
                        p_params.ssl = sslStream;
                        p_params.bAppendDataTofile = false;
                        receiveResponse(p_params);
                        if (p_params.result == true)
                        {
                            // A fresh list per folder, so trash UIDs are flagged and expunged
                            // folder by folder.
                            Uid_InTrashList = new ArrayList();
                            foreach (string strUid in folderEntry.MailList.Keys)
                            {
                                bool bConnected = true;
                                // Checks the connection before each mail and retries the reconnect
                                // up to RETRY_DOWNLOADING_COUNT times.
                                if (!(m_tcpClient.Connected && p_params.ssl.CanWrite))
                                {
                                    bConnected = false;
                                    for (int intRetryCount = 0; intRetryCount < RETRY_DOWNLOADING_COUNT; intRetryCount++)
                                    {
                                        if (RETRY_Connection(ref p_params.ssl))
                                        {
                                            bConnected = true;
                                            break;
                                        }
                                    }
                                }
                                // If every reconnect failed, the rest of this folder's mails are
                                // skipped. The trash UIDs already collected still go to
                                // DeleteMailsFromTrash below.
                                if (bConnected == false)
                                {
                                    break;
                                }
                                // p_params.command still holds the folder's SELECT, so this
                                // re-selects the folder before each deletion. That keeps the
                                // folder selected after a reconnect, because IMAP selection
                                // belongs to a connection.
                                p_params.bAppendDataTofile = false;
                                receiveResponse(p_params);
                                // If the server closed the connection during that SELECT, it
                                // reconnects and sends the SELECT once more. The deletion below
                                // goes ahead even if no reconnect succeeded.
                                if (p_params.isForceFullyCloseConnection)
                                {
                                    for (int intRetryCount = 0; intRetryCount < RETRY_DOWNLOADING_COUNT; intRetryCount++)
                                    {
                                        if (RETRY_Connection(ref p_params.ssl))
                                        {
                                            bConnected = true;
                                            break;
                                        }
                                    }
                                    receiveResponse(p_params);
                                }
                                // The UID returned for the mail is kept for the trash purge; null
                                // results are not collected.
                                Uid_InTrash = deleteTheMailAfterDownloadComplete(p_params.ssl, folderEntry.MailList[strUid].Mail_Uid);
                                if (Uid_InTrash != null)
                                {
                                    Uid_InTrashList.Add(Uid_InTrash);
                                }
                            }
                            // Runs even for an empty list; DeleteMailsFromTrash then returns at
                            // once.
                            DeleteMailsFromTrash(Uid_InTrashList, p_params.ssl);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "DeleteDownloadedMails", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteDownloadedMails Out DeleteDownloadedMails Method.");
        }

        /// <summary>
        /// Selects the trash folder and sets \Deleted and \Seen on each collected UID with UID
        /// STORE. It then sends EXPUNGE so the server permanently removes the flagged messages. A
        /// forced close is answered by reconnecting and resending the command. For a null or empty
        /// list it returns without any server traffic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteMailsFromTrash(ArrayList Uid_InTrashList, SslStream sslStream)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteMailsFromTrash In DeleteMailsFromTrash Method.");
            ReceiveResponseParams p_params = null;
            try
            {
                if (Uid_InTrashList == null || Uid_InTrashList.Count == 0)
                {
                    return;
                }
                p_params = null;
                p_params = new ReceiveResponseParams();
                try
                {
                    // Gmail-style trash path, tried first.
                    p_params.command = "$ SELECT \"[Gmail]/Trash\"\r\n";
                }
                catch (Exception)
                {
                    p_params.command = "$ SELECT \"[Gmail]/Bin\"\r\n";
                }

                p_params.ssl = sslStream;
                p_params.bAppendDataTofile = false;
                receiveResponse(p_params);
                // The reply is compared character for character, including the "$" tag and CRLF,
                // against the server's TRYCREATE refusal. Only that exact text makes it try the
                // plain "Trash" folder.
                if (p_params.DownloadingString.Equals("$ NO [TRYCREATE] SELECT error - Folder does not exist or server encountered an error\r\n"))
                {
                    p_params.command = "$ SELECT \"Trash\"\r\n";
                    receiveResponse(p_params);
                }
                // p_params.result reflects the last SELECT sent, so UIDs are flagged only when a
                // trash folder was selected.
                if (p_params.result == true)
                {
                    foreach (string data in Uid_InTrashList)
                    {
                        // Reconnects before each UID when the socket is down or the stream is not
                        // writable; the stream that comes back is used for the STORE.
                        if (!(m_tcpClient.Connected && p_params.ssl.CanWrite))
                        {
                            for (int intRetryCount = 0; intRetryCount < RETRY_DOWNLOADING_COUNT; intRetryCount++)
                            {
                                if (RETRY_Connection(ref sslStream))
                                {
                                    break;
                                }
                            }
                        }
                        // A new params object per UID, so each reply is read into fresh state and
                        // an earlier result or force-close flag does not carry over.
                        p_params = new ReceiveResponseParams();
                        // +FLAGS.silent adds the flags without the server echoing the new flag
                        // list. For a UID of 42 the line sent is "$ UID STORE 42 +FLAGS.silent
                        // (\Deleted \Seen)".
                        p_params.command = "$ UID STORE " + data + " +FLAGS.silent (\\Deleted \\Seen)\r\n";
                        p_params.ssl = sslStream;
                        p_params.bAppendDataTofile = false;
                        receiveResponse(p_params);
                        // On a forced close the STORE is rebuilt on the reconnected stream. It is
                        // resent only when a reconnect succeeded.
                        if (p_params.isForceFullyCloseConnection)
                        {
                            bool bConnected = false;
                            for (int intRetryCount = 0; intRetryCount < RETRY_DOWNLOADING_COUNT; intRetryCount++)
                            {
                                if (RETRY_Connection(ref sslStream))
                                {
                                    bConnected = true;
                                    break;
                                }
                            }
                            p_params = new ReceiveResponseParams();
                            p_params.command = "$ UID STORE " + data + " +FLAGS.silent (\\Deleted \\Seen)\r\n";
                            p_params.ssl = sslStream;
                            p_params.bAppendDataTofile = false;
                            if (bConnected)
                            {
                                receiveResponse(p_params);
                            }
                        }
                    }
                    p_params = null;
                    p_params = new ReceiveResponseParams();
                    // EXPUNGE removes every message in the selected trash folder that carries
                    // \Deleted, including the ones just flagged.
                    p_params.command = "$ EXPUNGE\r\n";
                    p_params.ssl = sslStream;
                    p_params.bAppendDataTofile = false;
                    receiveResponse(p_params);
                    // If the connection was force-closed during EXPUNGE, it reconnects and sends
                    // EXPUNGE again on the new stream.
                    if (p_params.isForceFullyCloseConnection)
                    {
                        bool bConnected = false;
                        for (int intRetryCount = 0; intRetryCount < RETRY_DOWNLOADING_COUNT; intRetryCount++)
                        {
                            if (RETRY_Connection(ref sslStream))
                            {
                                bConnected = true;
                                break;
                            }
                        }
                        p_params = new ReceiveResponseParams();
                        p_params = new ReceiveResponseParams();
                        p_params.command = "$ EXPUNGE\r\n";
                        p_params.ssl = sslStream;
                        p_params.bAppendDataTofile = false;
                        receiveResponse(p_params);
                        if (bConnected)
                        {
                            receiveResponse(p_params);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "DeleteMailsFromTrash", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteMailsFromTrash Out DeleteMailsFromTrash Method.");
        }

        /// <summary>
        /// Decides whether a lost connection can be recovered. A stop request records
        /// DownloadingStopExplicitly. A null or disconnected client with internet available calls
        /// Resume when resume is true; otherwise it records NetConnectionDisconnected and clears
        /// m_bInternetConnection. No internet records NetworkNorAvaliable. It returns Resume's
        /// result, and false in every other case, including a client that is still connected or an
        /// exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkForConnection(ref TcpClient p_TCPClient, ref SslStream sslStream, bool resume)
        {
            Boolean _bResult = false;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " checkForConnection In checkForConnection Method.");
                if (m_bStopProcess == true)
                {
                    m_objLogFile.LogInformation("checkForConnectionError Set as : :: DownloadingStopExplicitly");
                    LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.DownloadingStopExplicitly;
                }
                else if (p_TCPClient == null || (p_TCPClient != null && p_TCPClient.Connected == false))
                {
                    if (InternetConnectionCheck() == true)
                    {
                        if (resume == true)
                        {
                            _bResult = Resume();
                        }
                        else
                        {
                            m_objLogFile.LogInformation("checkForConnection ::::Error Set as : :: NetConnectionDisconnected");
                            LastErrorCode = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages.NetConnectionDisconnected;
                            m_bInternetConnection = false;
                        }
                    }
                    else
                    {
                        m_objLogFile.LogInformation("checkForConnectionError Set as : :: NetworkNorAvaliable");
                        LastErrorCode = ErrorCode_Messages.NetworkNorAvaliable;
                        m_bInternetConnection = false;
                        _bResult = false;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "checkForConnection", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " checkForConnection Out checkForConnection Method.");
            return _bResult;
        }

        /// <summary>
        /// Downloads one folder: selects it, loads its UIDs into m_UidList, fans them out to the
        /// thread pool in batches, waits for all of them, retries failed mails, and then marks the
        /// folder under p_folderId.m_strFolderID. Errors are logged and the method simply returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadFolderMails(string folderName, SslStream sslStream, FolderID p_folderId, bool ResumeDownloading, string LastDownloadedUid, string folderPath)
        {
            ReceiveResponseParams p_params = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails Start Downloading for folder..." + folderName);
                // Created unsignaled for each folder. The throttling below and
                // downloadInvalidMails both wait on this same event, so it must exist before
                // either runs.
                m_ManualResetEvent = new ManualResetEvent(false);
                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation("DownloadFolderMailsError code set as ::: DownloadingStopExplicitly");
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return;
                }
                // Without internet it records NetworkNorAvaliable and returns before sending any
                // command.
                if (InternetConnectionCheck() == false)
                {
                    LastErrorCode = ErrorCode_Messages.NetworkNorAvaliable;
                    m_bInternetConnection = false;
                    return;
                }
                p_params = new ReceiveResponseParams();
                p_params.command = "$ SELECT " + folderName + "\r\n";
                p_params.ssl = sslStream;
                p_params.bAppendDataTofile = false;
                receiveResponse(p_params);
                // On a failed SELECT it resends once if the connection is still readable;
                // otherwise it reconnects through retryConnection. If neither succeeds, it gives
                // up on this folder without touching its LastDownloadedUID.
                if (p_params.result == false)
                {
                    bool bIsForceFullyClosed = false;
                    if (m_tcpClient.Connected && p_params.ssl.CanRead)
                    {
                        p_params = new ReceiveResponseParams();
                        p_params.command = "$ SELECT " + folderName + "\r\n";
                        p_params.ssl = sslStream;
                        p_params.bAppendDataTofile = false;
                        receiveResponse(p_params);
                        // Despite its name, bIsForceFullyClosed here holds whether the resent
                        // SELECT succeeded.
                        bIsForceFullyClosed = p_params.result;
                        m_objLogFile.LogInformation("Select folder is "+bIsForceFullyClosed);
                    }
                    else
                    {
                        bIsForceFullyClosed = retryConnection(folderName, ref sslStream);
                        m_objLogFile.LogInformation("Select folder retrying is " + bIsForceFullyClosed);
                    }
                    if (!bIsForceFullyClosed)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "DownloadFolderMails", "Selection process failed for the folder : " + folderName);
                        return;
                    }
                }
                else
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails Select folder successfully--->" + folderName);
                }
                UidList_Retried = false;
                m_UidList = new Dictionary<string, string>();
                // The empty dictionary made on the previous line is replaced at once by
                // GetUIDList's result, which takes the resume flag and LastDownloadedUid.
                m_UidList = GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);
                // Refetches only when the list came back null or empty and the socket has dropped;
                // an empty list on a live connection is taken as an empty folder. Each round
                // counts one attempt. After a successful reconnect intCount jumps to
                // RETRY_DOWNLOADING_COUNT, so only one refetch is made.
                if ((m_UidList == null || m_UidList.Count == 0) && m_tcpClient.Connected == false)
                {
                    m_objLogFile.LogInformation("DownloadFolderMailsRetry getting list of uids.");
                    int intCount = 0;
                    while (intCount < RETRY_DOWNLOADING_COUNT)
                    {
                        #region check for stop explicitly
                        if (m_bStopProcess == true)
                        {
                            m_objLogFile.LogInformation("DownloadFolderMailsError Set as : :: DownloadingStopExplicitly");
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }
                        #endregion
                        intCount = intCount + 1;
                        if (retryConnection(folderName, ref sslStream))
                        {
                            UidList_Retried = false;
                            m_UidList = GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);
                            intCount = RETRY_DOWNLOADING_COUNT;
                        }
                    }
                }
                if (m_UidList != null)
                {
                    m_objLogFile.LogError(CLASS_NAME, "DownloadFolderMails", m_sUserName + " " + folderName + " Count:" + m_UidList.Count.ToString());
                    m_objLogFile.LogInformation("Folder Name :: " + folderName);
                    m_objLogFile.LogInformation(CLASS_NAME + " DownloadFolderMails UID LIST IS --->" + m_UidList.Count);
                }
                else
                {
                    // A null list returns without marking the folder.
                    return;
                }
                // An empty folder is marked "COMPLETED" unless a stop was requested, even when a
                // network error is recorded.
                if (m_UidList.Count == 0)
                {
                    if (!m_bStopProcess)
                    {
                        m_folderList[p_folderId.m_strFolderID].LastDownloadedUID = "COMPLETED";
                    }
                    return;
                }
                // The batch size is a tenth of the UID count, clamped to 10..25. For example, 40
                // UIDs gives 4, raised to 10; 150 gives 15; 1000 gives 100, cut to 25.
                int intUidListCount = m_UidList.Keys.Count;
                int intDivideIterationCount = intUidListCount / 10;
                if (intDivideIterationCount > 25)
                {
                    intDivideIterationCount = 25;
                }
                if (intDivideIterationCount < 10)
                {
                    intDivideIterationCount = 10;
                }
                Dictionary<string, string> lstDummyUidlist = new Dictionary<string, string>();
                int intCount1 = 0;
                // Before each UID it checks for a stop request, a recorded network error, lost
                // internet or the demo cap of 100 mails. Any of these ends batching, but the
                // partial batch already built is still queued after the loop.
                foreach (string key in m_UidList.Keys)
                {
                    #region check for stop explicitly
                    try
                    {
                        if (m_bStopProcess == true)
                        {
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }
                        #endregion

                        if (LastErrorCode == ErrorCode_Messages.NetworkNorAvaliable || LastErrorCode == ErrorCode_Messages.NetConnectionDisconnected)
                        {
                            break;
                        }

                        if (!m_bInternetConnection)
                        {
                            break;
                        }

                        if (m_IsDemo && m_DemoMailCount >= 100)
                        {
                            LastErrorCode = ErrorCode_Messages.TotalDemoMessageExceed;
                            break;
                        }
                        lstDummyUidlist.Add(key, m_UidList[key]);
                        intCount1 = intCount1 + 1;
                        if (intCount1 == intDivideIterationCount)
                        {
                            System.Threading.WaitCallback StartIteration = null;
                            intCount1 = 0;
                            // m_intThreadCounter is raised before a batch is queued, so it counts
                            // batches not yet finished. When raising it reaches 5, the caller
                            // blocks on m_ManualResetEvent and rechecks until the count drops
                            // below 5, keeping at most four batches outstanding. Reset comes first
                            // so WaitOne blocks instead of spinning on an event left set.
                            if (Interlocked.Increment(ref m_intThreadCounter) >= 5)
                            {
                                m_ManualResetEvent.Reset();
                                while (m_intThreadCounter >= 5)
                                {
                                    m_ManualResetEvent.WaitOne();
                                }
                            }
                            ThreadData thData = new ThreadData();
                            thData.folderId = p_folderId;
                            thData.folderName = folderName;
                            thData.folderPath = folderPath;
                            // The worker gets its own copy of the batch, because lstDummyUidlist
                            // is cleared and refilled right after.
                            thData.mailIDDictionary = new Dictionary<string, string>(lstDummyUidlist);
                            lstDummyUidlist.Clear();
                            thData.destinationPath = m_DestinationPath;
                            thData.downLoadParams = m_downLoadParams;
                            thData.ResumeDownload = ResumeDownloading;
                            StartIteration = new System.Threading.WaitCallback(startIteration);
                            System.Threading.ThreadPool.QueueUserWorkItem(StartIteration, thData);
                            thData = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one UID is logged, and the loop moves on to the next.
                        m_objLogFile.LogError(CLASS_NAME, "DownloadFolderMailsforeach :::", ex);
                    }
                }
                // Queues whatever remains after the loop, under the same throttle.
                if (lstDummyUidlist.Count > 0)
                {
                    if (Interlocked.Increment(ref m_intThreadCounter) >= 5)
                    {
                        m_ManualResetEvent.Reset();
                        while (m_intThreadCounter >= 5)
                        {
                            m_ManualResetEvent.WaitOne();
                        }
                    }
                    ThreadData thData = new ThreadData();
                    thData.folderId = p_folderId;
                    thData.folderName = folderName;
                    thData.folderPath = folderPath;
                    thData.mailIDDictionary = new Dictionary<string, string>(lstDummyUidlist);
                    lstDummyUidlist.Clear();
                    thData.destinationPath = m_DestinationPath;
                    thData.downLoadParams = m_downLoadParams;
                    thData.ResumeDownload = ResumeDownloading;
                    System.Threading.WaitCallback StartIteration = new System.Threading.WaitCallback(startIteration);
                    System.Threading.ThreadPool.QueueUserWorkItem(StartIteration, thData);
                }
                // Waits until m_intThreadCounter is back to zero, meaning every queued batch has
                // finished, before retrying or marking the folder.
                m_ManualResetEvent.Reset();
                while (m_intThreadCounter > 0)
                {
                    m_ManualResetEvent.WaitOne();
                }
                // Runs up to three retry passes over m_InvalidMailList and stops early once it is
                // empty. It also stops on the demo cap, a stop request, a recorded network error
                // or lost internet. Between passes the thread sleeps one second while internet is
                // still flagged available.
                if (m_InvalidMailList != null && m_InvalidMailList.Count > 0)
                {
                    for (int intDownloadCount = 1; m_InvalidMailList.Count > 0 && intDownloadCount <= 3; intDownloadCount++)
                    {
                        // An exception inside a pass is swallowed, and the next pass starts.
                        try
                        {
                            if (m_IsDemo && m_DemoMailCount >= 100)
                            {
                                LastErrorCode = ErrorCode_Messages.TotalDemoMessageExceed;
                                break;
                            }

                            m_objLogFile.LogError(CLASS_NAME, "DownloadFolderMails()  ::", "Before Retry download the failed items from current folder " + folderName
                                 + "Retrycount = " + intDownloadCount);
                            m_objLogFile.LogError(CLASS_NAME, "DownloadFolderMails()  ::", folderName + "   InvalidIDcount ::" + m_InvalidMailList.Count);
                            #region check for stop explicitly
                            if (m_bStopProcess == true)
                            {
                                LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                                break;
                            }
                            #endregion
                            if (LastErrorCode == ErrorCode_Messages.NetworkNorAvaliable || LastErrorCode == ErrorCode_Messages.NetConnectionDisconnected)
                            {
                                break;
                            }
                            if (!m_bInternetConnection)
                            {
                                break;
                            }
                            // p_params from the SELECT step above is passed on and given to each
                            // retry batch as its _Params.
                            downloadInvalidMails(ref p_params, p_folderId, folderName, folderPath, ResumeDownloading);
                            if (m_InvalidMailList.Count > 0 && intDownloadCount <= 3 && m_bStopProcess == false)
                            {
                                if (LastErrorCode != ErrorCode_Messages.NetworkNorAvaliable && LastErrorCode != ErrorCode_Messages.NetConnectionDisconnected)
                                {
                                    if (m_bInternetConnection)
                                    {
                                        System.Threading.Thread.Sleep(1000);
                                    }
                                }

                            }
                        }
                        catch (Exception) { }
                    }
                    // Entries still listed after the passes are discarded when the run was neither
                    // stopped nor cut off from the network; otherwise they are kept.
                    if (!m_bStopProcess)
                    {
                        if (LastErrorCode != ErrorCode_Messages.NetworkNorAvaliable && LastErrorCode != ErrorCode_Messages.NetConnectionDisconnected)
                        {
                            if (m_bInternetConnection)
                            {
                                m_InvalidMailList.Clear();
                            }
                        }
                    }
                }
                // LastDownloadedUID becomes "COMPLETED" only when no stop, recorded network error
                // or internet loss has ended the run; otherwise it is left unchanged here.
                if (!m_bStopProcess)
                {
                    if (LastErrorCode != ErrorCode_Messages.NetworkNorAvaliable && LastErrorCode != ErrorCode_Messages.NetConnectionDisconnected)
                    {
                        if (m_bInternetConnection)
                        {
                            m_folderList[p_folderId.m_strFolderID].LastDownloadedUID = "COMPLETED";
                        }
                    }
                }
                // Drops the UID list once the folder is done; an exception before this line leaves
                // it set.
                m_UidList = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " [DownloadFolderMails] ", ex);
            }
            p_params = null;
            m_objLogFile.LogInformation("Out of DownloadFolderMails");
        }

        /// <summary>
        /// Re-queues the UIDs in m_InvalidMailList through startIteration, using the same 10-to-25
        /// batch size and four-batch throttle as DownloadFolderMails. It passes f_params as each
        /// batch's _Params and waits until m_intThreadCounter is zero. It relies on the
        /// m_ManualResetEvent created in DownloadFolderMails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void downloadInvalidMails(ref ReceiveResponseParams f_params, FolderID p_folderId, string folderName, string folderPath, bool ResumeDownloading)
        {
            try
            {
                string[] strUIDarr = null;
                strUIDarr = new string[m_InvalidMailList.Count];
                // The keys are copied into an array first, so the loop walks a fixed snapshot
                // rather than the live collection.
                m_InvalidMailList.Keys.CopyTo(strUIDarr, 0);
                int intUidListCount = m_InvalidMailList.Count;
                // Same clamp as before: 7 invalid mails gives 0, raised to 10, so all 7 are sent
                // in the final batch after the loop.
                int intDivideIterationCount = intUidListCount / 10;
                if (intDivideIterationCount > 25)
                {
                    intDivideIterationCount = 25;
                }
                if (intDivideIterationCount < 10)
                {
                    intDivideIterationCount = 10;
                }
                Dictionary<string, string> lstDummyUidlist = new Dictionary<string, string>();
                int intCount1 = 0;
                int intThreadCount = 0;
                foreach (string Uid in strUIDarr)
                {
                    try
                    {
                        ImproperMailInfo invalidInfo = new ImproperMailInfo();
                        invalidInfo = m_InvalidMailList[Uid];
                        if (m_IsDemo && m_DemoMailCount >= 100)
                        {
                            LastErrorCode = ErrorCode_Messages.TotalDemoMessageExceed;
                            break;
                        }
                        // Each batch entry is keyed by the stored entry's UID field rather than
                        // the dictionary key, with the read state as the text "Unread" or "Read".
                        // A duplicate UID makes Add throw; this is logged and that entry is
                        // skipped.
                        if (invalidInfo.Unread)
                        {
                            lstDummyUidlist.Add(invalidInfo.UID, "Unread");
                        }
                        else
                        {
                            lstDummyUidlist.Add(invalidInfo.UID, "Read");
                        }
                        intCount1 = intCount1 + 1;
                        if (intCount1 == intDivideIterationCount)
                        {
                            System.Threading.WaitCallback StartIteration = null;
                            intThreadCount++;
                            intCount1 = 0;
                            if (Interlocked.Increment(ref m_intThreadCounter) >= 5)
                            {
                                m_ManualResetEvent.Reset();
                                while (m_intThreadCounter >= 5)
                                {
                                    m_ManualResetEvent.WaitOne();
                                }
                            }
                            // After a slot is taken, a stop request gives the slot back by
                            // lowering the counter, records DownloadingStopExplicitly and leaves
                            // the loop.
                            if (m_bStopProcess)
                            {
                                m_objLogFile.LogInformation("downloadInvalidMails() ::::Error Set as : :: DownloadingStopExplicitly");
                                LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                                Interlocked.Decrement(ref m_intThreadCounter);
                                break;
                            }
                            ThreadData thData = new ThreadData();
                            thData._Params = f_params;
                            thData.folderId = p_folderId;
                            thData.folderName = folderName;
                            thData.folderPath = folderPath;
                            thData.mailIDDictionary = new Dictionary<string, string>(lstDummyUidlist);
                            lstDummyUidlist.Clear();
                            thData.destinationPath = m_DestinationPath;
                            thData.downLoadParams = m_downLoadParams;
                            thData.ResumeDownload = ResumeDownloading;
                            StartIteration = new System.Threading.WaitCallback(startIteration);
                            System.Threading.ThreadPool.QueueUserWorkItem(StartIteration, thData);
                        }
                        invalidInfo = null;
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "downloadInvalidMails()foreach :::", ex);
                    }
                }
                // Queues what is left in lstDummyUidlist after the loop, under the same throttle.
                if (lstDummyUidlist.Count > 0)
                {
                    if (Interlocked.Increment(ref m_intThreadCounter) >= 5)
                    {
                        m_ManualResetEvent.Reset();
                        while (m_intThreadCounter >= 5)
                        {
                            m_ManualResetEvent.WaitOne();
                        }
                    }
                    ThreadData thData = new ThreadData();
                    thData._Params = f_params;
                    thData.folderId = p_folderId;
                    thData.folderName = folderName;
                    thData.folderPath = folderPath;
                    thData.mailIDDictionary = new Dictionary<string, string>(lstDummyUidlist);
                    lstDummyUidlist.Clear();
                    thData.destinationPath = m_DestinationPath;
                    thData.downLoadParams = m_downLoadParams;
                    thData.ResumeDownload = ResumeDownloading;
                    System.Threading.WaitCallback StartIteration = new System.Threading.WaitCallback(startIteration);
                    System.Threading.ThreadPool.QueueUserWorkItem(StartIteration, thData);
                }
                // Blocks until every batch from this pass has finished, before DownloadFolderMails
                // checks m_InvalidMailList again.
                m_ManualResetEvent.Reset();
                while (m_intThreadCounter > 0)
                {
                    m_ManualResetEvent.WaitOne();
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and then its stack trace as a separate entry.
                m_objLogFile.LogError(CLASS_NAME, "downloadInvalidMails()", ex);
                m_objLogFile.LogError(CLASS_NAME, "downloadInvalidMails() :: StackTrace :: ", ex.StackTrace);
            }
        }

    }
}
