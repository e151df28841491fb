/*
 * Backs up a Gmail account over IMAP. A BackupEmail instance holds the credentials, port and
 * backup root; it connects, logs in, lists the mailboxes and, for each one except All Mail,
 * searches for message UIDs matching either a date filter or everything. Start walks every folder,
 * and StartResume does the same while skipping folders named as completed and trimming in-progress
 * ones to their unfinished tail. Each folder's UIDs go either to IterateHeaders, which fetches
 * parts of 50 and writes every message as an .eml file under Profile/<user>/<run>/<folder>, or to
 * IterateMails, which fetches caller-sized groups and hands each message to OnMailReadEvent.
 * Outcomes reach callers only through the events, and a static flag set by stopDownloading, or by
 * repeated empty fetches, halts every running instance at its next check.
 */
using Chilkat;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace GoogleMailDownloaderDataSource
{
    /// <summary>
    /// Backup Email Functionality 
    /// </summary>
    public class BackupEmail
    {
        /// <summary>
        /// Log file 
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("ErrorWarning");
        BackupEmail m_objBackUpEmail;
        /// <summary>
        /// Status text carried in folder and progress events; it starts empty, IterateHeaders sets
        /// it to "Downloading." and nothing here sets it back, so later events keep that text.
        /// </summary>
        private string m_strMessage;
        /// <summary>
        /// Used for the login, as the user segment of the Profile/&lt;user&gt; directory, and in
        /// the event arguments.
        /// </summary>
        private string m_strUserName;
        /// <summary>
        /// Kept in memory for the life of the instance because every reconnect after a dropped
        /// connection logs in again with it.
        /// </summary>
        private string m_strPassword;
        /// <summary>
        /// Holds the IMAP client's LastErrorText after a failed connect or login; LogIn, Start and
        /// StartResume set it to null first, so null afterwards means the call recorded no such
        /// failure.
        /// </summary>
        private string m_strErrorMessage;
        /// <summary>
        /// Root of the backup tree; the Profile folder and everything below it are created inside
        /// this directory.
        /// </summary>
        private string m_stractiveDir;
        /// <summary>
        /// Holds the last folder path built on disk by SaveEmptyFolder or generateEMLPath, is sent
        /// in every event, and is also the reference that Start and StartResume pass to
        /// getAllFolders; it is empty until one of the path builders runs.
        /// </summary>
        private string m_strNewPath;
        /// <summary>
        /// Scratch value reused for each path segment in turn and finally for the .eml file name;
        /// only the latest value survives a call.
        /// </summary>
        private string m_strNewFileName;
        /// <summary>
        /// Name of the mailbox currently being read. The reconnect paths in IterateMails and
        /// SaveEmlFromMSet reselect this mailbox, so it must be set before those run, which Start
        /// and StartResume do just before they call them.
        /// </summary>
        private string m_strFolderName;
        private bool m_bFlagsslBool;
        private bool m_bFlagHeaderAndBody;
        /// <summary>
        /// Static, so one value is shared by every instance: stopDownloading sets it, IterateMails
        /// sets it after repeated empty fetches, and the folder and message loops return as soon as
        /// they see it true. Nothing in Start or StartResume clears it.
        /// </summary>
        static private bool m_bFlagstopDownLoading = false;
        /// <summary>
        /// Applied to each new client by CreateImapClient before the connection is opened.
        /// </summary>
        private int m_PortNumber;
        /// <summary>
        /// Set by IterateHeaders to the number of whole parts of 50 plus one.
        /// </summary>
        private int totalParts;
        /// <summary>
        /// PercentageFolder is 100 divided by totalParts, so 230 messages give 5 parts and 20;
        /// PercentageWhole is the share of mailboxes reached, set per folder by Start and
        /// StartResume.
        /// </summary>
        private int PercentageFolder, PercentageWhole;
        /// <summary>
        /// Passed to generateEMLPath as the year, which that method replaces with the message's own
        /// year; nothing here assigns the field, so it stays 0.
        /// </summary>
        private int intYear = 0;
        /// <summary>
        /// Count of mailboxes listed under the current folder. It is set after the first folder
        /// event is raised, so that event still carries the previous folder's count.
        /// </summary>
        private int subfolderCount;
        /// <summary>
        /// Run folder name placed below Profile/&lt;user&gt;. Only Start and StartResume set it,
        /// and Path.Combine throws on a null segment, so SaveEmptyFolder and generateEMLPath must
        /// run after one of them.
        /// </summary>
        private string m_downloadStartTimeFactor;


        #region Events Area

        //******************
        // LOGIN
        //******************

        /// <summary>
        /// OnLoginSuccessEvent
        /// </summary>
        public event OnLoginSuccessEventHandler OnLoginSuccessEvent;

        /// <summary>
        /// OnLoginFailureEvent
        /// </summary>
        public event OnLoginFailureEventHandler OnLoginFailureEvent;

        /// <summary>
        /// ConnectionSuccessEvent
        /// </summary>
        public event ConnectionSuccessEventHandler ConnectionSuccessEvent;

        /// <summary>
        /// ConnectionFailureEvent
        /// </summary>
        public event ConnectionFailureEventHandler ConnectionFailureEvent;

        //*****************
        // DOWNLOAD
        //*****************

        /// <summary>
        /// OnFolderReadEvent
        /// </summary>
        public event OnFolderReadEventHandler OnFolderReadEvent;

        /// <summary>
        /// OnEmptyFolderReadEvent
        /// </summary>
        public event OnEmptyFolderReadEventHandler OnEmptyFolderReadEvent;

        /// <summary>
        /// OnMailReadEvent
        /// </summary>
        public event OnMailReadEventHandler OnMailReadEvent;

        /// <summary>
        /// OnMailDownloadErrorEvent
        /// </summary>
        public event OnMailDownloadErrorEventHandler OnMailDownloadErrorEvent;

        /// <summary>
        /// OnProgressEvent
        /// </summary>
        public event OnProgressEventHandler OnProgressEvent;

        /// <summary>
        /// OnMailboxReadEvent
        /// </summary>
        public event OnMailboxReadEventHandler OnMailboxReadEvent;

        /// <summary>
        /// Exposes m_strErrorMessage inside the assembly: null after a connect and login that
        /// succeeded, otherwise the client's error text from the failed step.
        /// </summary>
        internal string LastErrorMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_strErrorMessage;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_strErrorMessage = value;
            }
        }

        #endregion Events Area


        #region Events Thrower Delegates
        //******************
        // LOGIN
        //******************

        /// <summary>
        /// OnLoginSuccessEventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void OnLoginSuccessEventHandler(object sender, OnLoginSuccessEventArgs ee);

        /// <summary>
        /// OnLoginFailureEventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void OnLoginFailureEventHandler(object sender, OnLoginFailureEventArgs ee);

        /// <summary>
        /// ConnectionSuccessEventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void ConnectionSuccessEventHandler(object sender, ConnectionSuccessEventArgs ee);

        /// <summary>
        /// ConnectionFailureEventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void ConnectionFailureEventHandler(object sender, ConnectionFailureEventArgs ee);

        //*****************
        // DOWNLOAD
        //*****************

        /// <summary>
        /// OnFolderReadEventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void OnFolderReadEventHandler(object sender, OnFolderReadEventArgs ee);

        /// <summary>
        /// OnEmptyFolderReadEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void OnEmptyFolderReadEventHandler(object sender, OnEmptyFolderReadEventArgs ee);

        /// <summary>
        /// OnMailReadEventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void OnMailReadEventHandler(object sender, OnMailReadEventArgs ee);

        /// <summary>
        /// OnMailDownloadError
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void OnMailDownloadErrorEventHandler(object sender, OnMailDownloadErrorEventArgs ee);

        /// <summary>
        /// OnProgressEventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void OnProgressEventHandler(object sender, OnProgressEventArgs ee);

        /// <summary>
        /// OnMailboxReadEventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ee"></param>
        public delegate void OnMailboxReadEventHandler(object sender, OnMailboxReadEventArgs ee);

        #endregion Events Thrower Delegates


        /// <summary>
        /// Parameterized Constructor to set the mandatory values
        /// </summary>
        /// <param name="userName">User Id</param>
        /// <param name="password">Password</param>
        /// <param name="port">Port</param>
        /// <param name="ssl">Ssl Required</param>
        /// <param name="HAB">Whether the backup is only header or not</param>
        /// <param name="activeDir">Backup location</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BackupEmail(string userName, string password, int port, bool ssl, bool HAB, string activeDir)
        {
            // Each string field starts empty rather than null, so events that read path or message
            // fields before a download sets them get empty text; m_downloadStartTimeFactor is not
            // among them and stays null until Start or StartResume.
            m_strMessage = string.Empty;
            m_strUserName = string.Empty;
            m_strPassword = string.Empty;
            m_strErrorMessage = string.Empty;
            m_stractiveDir = string.Empty;
            m_strNewPath = string.Empty;
            m_strNewFileName = string.Empty;
            m_strFolderName = string.Empty;
            // Reads the log4net settings from the application configuration file so the
            // ErrorWarning logger works without a separate setup call; each new instance repeats
            // the configuration.
            log4net.Config.XmlConfigurator.Configure();
            m_strUserName = userName;
            m_strPassword = password;
            m_PortNumber = port;
            m_bFlagsslBool = ssl;
            m_bFlagHeaderAndBody = HAB;
            m_stractiveDir = activeDir;
            m_objLogFile.Error("Initialized");
        }


        #region Only for Download
        /// <summary>
        /// Always returns false, since result is never set to true; LogIn, Start and StartResume
        /// ignore the value. The out parameter replaces whatever client the caller held with a new
        /// one using the stored port, TLS switched on, and PeekMode so fetching a message does not
        /// mark it read on the server. If construction throws, the error is logged and the out
        /// value is null or the partly set client.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateImapClient(out Imap p_objClient)
        {
            bool result = false;
            p_objClient = null;

            try
            {
                p_objClient = new Imap();
                p_objClient.Port = m_PortNumber;
                p_objClient.Ssl = true;
                p_objClient.PeekMode = true;
            }
            catch (Exception ee)
            {
                m_objLogFile.Error("CreateImapClient", ee);
            }
            return result;
        }

        /// <summary>
        /// To LogIn and Create Connection
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LogIn(DateTime dtFromDate, DateTime dtToDate, bool headerandbody)
        {
            // Checks the stored credentials by connecting and logging in on a client that lives
            // only for this call, so the session is gone when it returns and Start connects again
            // on its own. It returns true when ConnectToImapServer reports success, which with
            // non-null credentials means both steps worked; the date and mode arguments do not
            // change the outcome, and an exception is logged as Fatal with false returned.
            bool result = false;

            m_strErrorMessage = null;
            Imap imapClient = new Imap();

            try
            {
                CreateImapClient(out imapClient);

                if (!ConnectToImapServer(ref imapClient, m_strUserName, m_strPassword))
                {
                    m_strErrorMessage = imapClient.LastErrorText;
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            catch (System.Exception ee)
            {
                m_objLogFile.Fatal("LogIn", ee);
            }
            return result;
        }

        /// <summary>
        /// To Download Mails
        /// </summary>
        /// <param name="dtFromDate">From Date</param>
        /// <param name="dtToDate">To Date</param>
        /// <param name="backupType">Backup Type</param>
        /// <param name="headerandbody">Only Header</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Start(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType)
        {
            // The run folder name is stored first because the path builders read it while files
            // are written. The method then connects, lists all mailboxes and raises
            // OnMailboxReadEvent with the list, which a handler can receive as null. It returns
            // false on a failed connection or a stop; otherwise it returns the value result last
            // received, either from a mailbox select or from a folder that was read to its end.
            m_downloadStartTimeFactor = f_downloadStartTimeFactor;
            bool result = false;
            m_strErrorMessage = null;
            Imap imapClient = null;
            try
            {
                CreateImapClient(out imapClient);
                if (!ConnectToImapServer(ref imapClient, m_strUserName, m_strPassword))
                {
                    m_strErrorMessage = imapClient.LastErrorText;
                    return false;
                }
                Mailboxes allFolders = getAllFolders(imapClient, m_strNewPath);
                if (OnMailboxReadEvent != null) { OnMailboxReadEvent(this, new OnMailboxReadEventArgs(allFolders)); }

                if (allFolders != null)
                {
                    // Each pass handles one mailbox: select, search, fetch, then events; the stop
                    // flag is checked here once per folder and again per message inside the
                    // iterate methods, so a stop takes effect at the next message.
                    for (int ifoldercount = 0; ifoldercount < allFolders.Count; ifoldercount++)
                    {
                        try
                        {
                            if (m_bFlagstopDownLoading)
                            {
                                m_objLogFile.Debug("Download stopped Explicity");
                                return false;
                            }
                            // Selecting the mailbox makes it the target of the Search below and of
                            // every fetch and flag call the iterate methods make.
                            result = imapClient.SelectMailbox(allFolders.GetName(ifoldercount).ToString());

                            m_strFolderName = allFolders.GetName(ifoldercount).ToString();
                            // All Mail lists every message of the account, including those shown
                            // in other folders, so skipping it keeps messages from being read
                            // twice.
                            if (m_strFolderName == "[Gmail]/All Mail")
                            {
                                continue;
                            }

                            // This first event reports the folder as starting; subfolderCount and
                            // PercentageFolder here still hold the values left by the previous
                            // folder.
                            if (OnFolderReadEvent != null)
                            {
                                OnFolderReadEvent(this, new OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, allFolders.Count, subfolderCount, m_strMessage, PercentageFolder));
                            }
                            // Integer share of folders reached, counting this one. Worked example:
                            // the third of 8 folders gives 100 * 3 / 8 = 37.
                            PercentageWhole = 100 * (ifoldercount + 1) / allFolders.Count;

                            // If the listing fails, getAllFolders returns null and reading Count
                            // throws; the catch below logs it and the loop moves to the next
                            // folder without searching this one.
                            Mailboxes subFolders = getAllFolders(imapClient, m_strFolderName);
                            subfolderCount = subFolders.Count;

                            bool uid = true; //useUid
                            string filterString = getFilterString(dtFromDate, dtToDate, backupType);

                            // With uid true, Search returns UIDs rather than sequence numbers,
                            // matching the UID-based FetchSingle calls in SaveEmlFromMSet.
                            MessageSet messageSet = imapClient.Search(filterString, uid);

                            if (messageSet.Count != 0 && messageSet != null)
                            {
                                // headerandbody false takes the header route, which still saves
                                // each message whole as an .eml file through SaveEmlFromMSet; true
                                // sends the full messages to OnMailReadEvent subscribers, and that
                                // route writes no files itself.
                                if (!headerandbody)
                                {
                                    retrieveHeaders(messageSet, imapClient, m_strFolderName);
                                }
                                else
                                {
                                    retrieveandCreateEmailClObject(messageSet, imapClient, m_strFolderName, downloadGroupCount);
                                }
                            }
                            else
                            {
                                if (OnEmptyFolderReadEvent != null)
                                {
                                    OnEmptyFolderReadEvent(this, new OnEmptyFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, allFolders.Count, subfolderCount, m_strMessage, PercentageFolder));
                                }
                            }
                            result = true;

                            // The Completed event is left out when a stop was requested while this
                            // folder was read, so a caller sees no completion for a partly read
                            // folder.
                            if (OnFolderReadEvent != null && !m_bFlagstopDownLoading)
                            {
                                OnFolderReadEvent(this, new OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, allFolders.Count, subfolderCount, "Completed", PercentageFolder));
                            }
                        }
                        catch (Exception ee)
                        {
                            // An exception in one folder is logged and the loop goes on with the
                            // next folder; the folder gets no Completed event.
                            m_objLogFile.Fatal(ee.Message);
                            m_objLogFile.Fatal(ee.StackTrace);
                        }
                    }
                    // After the loop, PercentageWhole is added to itself before it is reported;
                    // when the last folder set it to 100, the event carries 200.
                    if (OnProgressEvent != null) { OnProgressEvent(this, new OnProgressEventArgs(m_strUserName, m_strMessage, PercentageWhole = PercentageWhole + PercentageWhole)); }
                }
            }
            catch (Exception ee)
            {

                m_objLogFile.Fatal(ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// To Resume Last Interrupted Job
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StartResume(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType, Hashtable f_hashTableInProgressFolders, string f_CompletedFolders)
        {
            // Repeats Start's pass using two inputs from an earlier run: f_CompletedFolders, a
            // comma-separated list of mailbox names to skip, and f_hashTableInProgressFolders,
            // mapping a mailbox name to the number of its search results already handled. There is
            // no per-folder try here, so an exception in any folder ends the whole run, is logged,
            // and returns the last value of result.
            m_downloadStartTimeFactor = f_downloadStartTimeFactor;
            string[] objArray = null;
            ArrayList arryList = new ArrayList();
            if (f_CompletedFolders == null)
            {
                // A null list becomes " , ", which splits into two entries of a single space each,
                // so no ordinary mailbox name counts as completed.
                f_CompletedFolders = " , ";
            }
            string strCompltedFolder = f_CompletedFolders;
            // Entries are compared exactly, spaces included: "INBOX, Sent" yields "INBOX" and "
            // Sent", and the second does not match a folder named Sent, so the list should have no
            // spaces after the commas.
            objArray = strCompltedFolder.Split(',');
            if (objArray != null)
            {
                for (int n = 0; n < objArray.Length; n++)
                {
                    arryList.Add(objArray[n]);
                }
            }
            bool result = false;
            m_strErrorMessage = null;
            Imap imapClient = new Imap();

            try
            {
                CreateImapClient(out imapClient);

                if (!ConnectToImapServer(ref imapClient, m_strUserName, m_strPassword))
                {
                    m_strErrorMessage = imapClient.LastErrorText;
                    return false;
                }
                Mailboxes allFolders = getAllFolders(imapClient, m_strNewPath);
                // This first CallForResume event comes before any folder is selected, so it
                // carries the folder name, subfolder count and percentage left by earlier calls; a
                // null listing makes its allFolders.Count throw, which the outer catch logs, and
                // the method returns false.
                if (OnFolderReadEvent != null)
                {
                    string strToCall = "CallForResume";
                    OnFolderReadEvent(this, new OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, allFolders.Count, subfolderCount, strToCall, PercentageFolder));
                }

                if (allFolders != null)
                {
                    for (int ifoldercount = 0; ifoldercount < allFolders.Count; ifoldercount++)
                    {
                        if (m_bFlagstopDownLoading)
                        {
                            return false;
                        }
                        result = imapClient.SelectMailbox(allFolders.GetName(ifoldercount).ToString());
                        m_strFolderName = allFolders.GetName(ifoldercount).ToString();

                        if (m_strFolderName == "[Gmail]/All Mail")
                        {
                            continue;
                        }
                        // CallForResume is raised for every folder except All Mail, completed ones
                        // included; only folders missing from the completed list are searched and
                        // get a Completed event.
                        if (OnFolderReadEvent != null)
                        {
                            string strToCall = "CallForResume";
                            OnFolderReadEvent(this, new OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, allFolders.Count, subfolderCount, strToCall, PercentageFolder));
                        }
                        // ArrayList.Contains uses string equality here, so the match is
                        // case-sensitive.
                        if (!arryList.Contains(m_strFolderName))
                        {
                            PercentageWhole = 100 * (ifoldercount + 1) / allFolders.Count;

                            Mailboxes subFolders = getAllFolders(imapClient, m_strFolderName);
                            subfolderCount = subFolders.Count;
                            bool uid = true; //useUid

                            string filterString = getFilterString(dtFromDate, dtToDate, backupType);

                            MessageSet messageSet = imapClient.Search(filterString, uid);

                            //message resume
                            List<string> resumeItems = new List<string>();
                            int retval = 0;
                            // The table must not be null, because foreach over null throws and
                            // ends the run. Values go through Convert.ToInt32, so an int or a
                            // numeric string both work. Worked example: 120 search results and a
                            // stored value of 100 keep indexes 100 to 119, so 20 messages are
                            // fetched; a value of 120 or more leaves an empty set and raises
                            // OnEmptyFolderReadEvent instead.
                            foreach (DictionaryEntry kvp in f_hashTableInProgressFolders)
                            {
                                if (m_strFolderName == kvp.Key.ToString())
                                {
                                    retval = Convert.ToInt32(kvp.Value);

                                    MessageSet messageLst = new MessageSet();
                                    for (int i = retval; i <= messageSet.Count - 1; i++)
                                    {
                                        int x = messageSet.GetId(i);
                                        messageLst.InsertId(x);
                                    }
                                    messageSet = messageLst;
                                }
                            }

                            if (messageSet.Count != 0 && messageSet != null)
                            {
                                if (!headerandbody)
                                {
                                    retrieveHeaders(messageSet, imapClient, m_strFolderName);
                                }
                                else
                                {
                                    retrieveandCreateEmailClObject(messageSet, imapClient, m_strFolderName, downloadGroupCount);
                                }
                            }
                            else
                            {
                                if (OnEmptyFolderReadEvent != null)
                                {
                                    OnEmptyFolderReadEvent(this, new OnEmptyFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, allFolders.Count, subfolderCount, m_strMessage, PercentageFolder));
                                }
                            }
                            result = true;

                            if (OnFolderReadEvent != null && !m_bFlagstopDownLoading)
                            {
                                OnFolderReadEvent(this, new OnFolderReadEventArgs(m_strUserName, "imap.gmail.com", m_strFolderName, m_strNewPath, allFolders.Count, subfolderCount, "Completed", PercentageFolder));
                            }
                        }
                    }
                    if (OnProgressEvent != null) { OnProgressEvent(this, new OnProgressEventArgs(m_strUserName, m_strMessage, PercentageWhole = PercentageWhole + PercentageWhole)); }
                }
            }
            catch (Exception ee)
            {

                m_objLogFile.Fatal(ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Builds an IMAP SEARCH criterion. SINCE matches messages on or after the from-date and
        /// BEFORE those strictly before the to-date, so the to-date day itself is not included.
        /// Worked example: a from-date on the 3rd of January and a to-date on the 5th of February
        /// give "SINCE 3-JAN-" and "BEFORE 5-FEB-", each followed by its year. Any other
        /// backupType, including null or different letter case, gives ALL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getFilterString(DateTime dtFromDate, DateTime dtToDate, string backupType)
        {
            string filterstring = null;
            if (backupType == "RANGE" ||
                    backupType == "INCREMENTAL")
            {
                filterstring = "SINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-"
                    + dtFromDate.Date.Year.ToString() + " BEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-"
                    + dtToDate.Date.Year.ToString();
            }
            else
            {
                filterstring = "ALL";
            }
            return filterstring;
        }

        /// <summary>
        /// Iterate Through the Mails
        /// </summary>
        /// <param name="ms"></param>
        /// <param name="fName"></param>
        /// <param name="impClient"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IterateMails(MessageSet ms, string fName, Imap impClient, string UName, string PassWord, int downloadGroupCount)
        {
            // Reads ms in groups of downloadGroupCount. Each group is fetched twice, headers and
            // full messages, and every full message is handed to OnMailReadEvent. The first pass
            // of the outer while loop handles whole groups and the next pass handles the smaller
            // remainder. Worked example: 230 messages with groups of 100 give indexes 0 to 99,
            // then 100 to 199, then 200 to 229. A downloadGroupCount of 0 makes the division below
            // throw, and the exception reaches the caller.
            m_objLogFile.Debug("Iterate Mails");
            bool result = false;
            int msgCount = ms.Count;
            int perCount = 0;
            int noOfMessages = ms.Count;
            int noOfRecords = 0;
            // With PeekMode on, fetching does not mark messages read on the server, whichever code
            // created the client.
            impClient.PeekMode = true;
            while (noOfMessages > 0)
            {
                if (noOfMessages >= downloadGroupCount)
                {
                    int m_messageSetCount = ms.Count;

                    // Only whole groups are counted here; the remainder below one group is left in
                    // noOfMessages for the else branch.
                    int noOfLoops = noOfMessages / downloadGroupCount;

                    int startIndex = 0;
                    int endIndex = downloadGroupCount;
                    int fetchBundleRetries = 0;
                    m_objLogFile.Debug("Total loops " + noOfLoops.ToString());
                    for (int loopNo = 1; loopNo <= noOfLoops; loopNo++)
                    {
                        try
                        {

                            m_objLogFile.Debug("loops " + loopNo.ToString());
                            MessageSet messageSet = new MessageSet();
                            // Indexes run from startIndex up to but not including endIndex. An id
                            // of -1 is left out of the set, so a group can hold fewer ids than
                            // downloadGroupCount.
                            for (int i = startIndex; i < endIndex; i++)
                            {
                                try
                                {
                                    int messageId = ms.GetId(i);
                                    if (messageId == -1)
                                    {
                                        continue;
                                    }
                                    messageSet.InsertId(messageId);
                                }
                                catch (Exception)
                                {
                                    m_objLogFile.Debug(" for (int i = startIndex; i < endIndex; i++)" + noOfLoops.ToString());
                                }
                                noOfRecords++;
                            }
                            m_objLogFile.Debug("check 1 " + loopNo.ToString());
                            EmailBundle bundle = new EmailBundle();

                            EmailBundle bundleHdr = new EmailBundle();

                            // bundle receives headers only and bundleHdr the full messages; the
                            // loop below takes its count from bundleHdr and reads the header entry
                            // at the same index.
                            bundle = impClient.FetchHeaders(messageSet);
                            bundleHdr = impClient.FetchBundle(messageSet);

                            // The window moves forward before the fetch result is checked, so each
                            // retry path below must either undo the move or keep it.
                            startIndex = startIndex + downloadGroupCount;
                            endIndex = endIndex + downloadGroupCount;
                            // An empty full fetch counts as a network failure. The counter resets
                            // only after a non-empty fetch, so failures add up across groups: the
                            // first and second wait 20 seconds, reconnect and retry the same
                            // group; the third and fourth give up on the current group and move
                            // on; the fifth sets the stop flag and returns false. For example, a
                            // group that fails twice and then succeeds is read normally on its
                            // third try.
                            if (bundleHdr.MessageCount == 0)
                            {
                                Thread.Sleep(20000);
                                fetchBundleRetries++;
                                m_objLogFile.Debug("Total loops " + noOfLoops.ToString());
                                if (fetchBundleRetries <= 2)
                                {
                                    // Undoing the window move and lowering loopNo makes the for
                                    // loop's increment land on the same group again.
                                    startIndex = startIndex - downloadGroupCount;
                                    endIndex = endIndex - downloadGroupCount;
                                    loopNo--;
                                    m_objLogFile.Debug("fetchBundleRetries" + fetchBundleRetries);

                                    // Reconnecting, logging in and reselecting m_strFolderName
                                    // restore the session the next fetch needs; the return values
                                    // of these calls are not checked.
                                    impClient.Connect(Message.IMAP_SERVER_NAME);
                                    impClient.Login(UName, PassWord);
                                    impClient.SelectMailbox(m_strFolderName);

                                    continue;
                                }
                                else if (fetchBundleRetries < 5)
                                {
                                    // The window was already moved forward after the fetch, so
                                    // the next pass of the for loop takes the following group.
                                    if (OnMailReadEvent != null)
                                    {
                                        try
                                        {
                                            m_objLogFile.Debug("IN -> bundle.MessageCount == 0");
                                            // One NetworkInterrupt event with a null email is
                                            // raised for each message in the skipped group, so a
                                            // subscriber that counts events still sees
                                            // downloadGroupCount of them.
                                            for (int jIndex = 0; jIndex < downloadGroupCount; jIndex++)
                                            {
                                                OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, null, perCount, "NetworkInterrupt"));
                                            }
                                        }
                                        catch (Exception)
                                        { }
                                    }
                                    // Subtracts the skipped group from the remaining count so the
                                    // outer loop can still end.
                                    noOfMessages = noOfMessages - downloadGroupCount;
                                    m_objLogFile.Debug("fetchBundleRetries" + fetchBundleRetries);

                                    impClient.Connect(Message.IMAP_SERVER_NAME);
                                    impClient.Login(UName, PassWord);
                                    impClient.SelectMailbox(m_strFolderName);

                                    continue;
                                }
                                else
                                {
                                    if (OnMailReadEvent != null)
                                    {
                                        m_objLogFile.Debug("IN -> bundle.MessageCount == 0");
                                        OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, null, perCount, "NetworkInterrupt"));
                                    }
                                    m_objLogFile.Debug("IN -> m_stopDownLoading = true");
                                    // The static flag stops the loops of every instance, and it
                                    // stays set until stopDownloading(false) is called.
                                    m_bFlagstopDownLoading = true;
                                    return false;
                                }
                            }

                            int ind = 0;
                            string strExceptionMessage = null;
                            m_objLogFile.Debug("Else part");
                            // A non-empty fetch clears the failure count, so later groups start
                            // the retry ladder afresh.
                            fetchBundleRetries = 0;

                            int j = 0;
                            bool restartFromIndex = false;

                            // The while loop lets a reconnect resume the message loop at index ind
                            // instead of 0; it exits after a pass of the for loop ends without a
                            // reconnect.
                            while (true)
                            {
                                restartFromIndex = false;
                                for (int i = ind; i < bundleHdr.MessageCount; i++)
                                {
                                    try
                                    {
                                        if (m_bFlagstopDownLoading)
                                        {
                                            return false;
                                        }
                                        // noOfMessages drops for each message taken from the
                                        // bundle, whether or not reading it succeeds; the outer
                                        // while loop ends when it reaches 0.
                                        noOfMessages--;
                                        Email email = null;
                                        Email emailFull = null;
                                        try
                                        {
                                            try
                                            {
                                                email = bundle.GetEmail(i);
                                            }
                                            catch (Exception ee)
                                            {
                                                m_objLogFile.Error(ee.Message);
                                                m_objLogFile.Error(ee.StackTrace);
                                            }
                                            emailFull = bundleHdr.GetEmail(i);  // To get the Remaining Email parts

                                            //Unseen
                                            bool setmailflag = false;
                                            // A GetMailFlag result of 0 means the SEEN flag is not
                                            // set. The message is then flagged again as unseen, so
                                            // the backup leaves its read state as it was. A null
                                            // entry has no flags and is handled below.
                                            int retval = emailFull == null ? -1 : impClient.GetMailFlag(emailFull, "SEEN");
                                            if (retval == 0)
                                            {
                                                Console.WriteLine("This Is UnSeen Mail" + emailFull.Subject.ToString());
                                                setmailflag = impClient.SetMailFlag(emailFull, "UNSEEN", 0);
                                                if (setmailflag != true)
                                                {
                                                    Console.WriteLine(impClient.LastErrorText + "\r\n");
                                                }
                                            }
                                            // A null full message is taken as a dropped
                                            // connection: the header copy, which may itself be
                                            // null, is reported, and after a 20-second wait the
                                            // session is rebuilt and the for loop restarts at i +
                                            // 1. The rest of the group is still read from the
                                            // bundles already in memory; the reconnect only
                                            // readies the client for later fetches and flag calls.
                                            if (emailFull == null)
                                            {
                                                try
                                                {
                                                    if (OnMailReadEvent != null)
                                                    {
                                                        OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, email, perCount, strExceptionMessage));
                                                    }
                                                }
                                                catch (Exception ee)
                                                {

                                                    m_objLogFile.Error(ee.Message);
                                                    m_objLogFile.Error(ee.StackTrace);
                                                }
                                                j = i + 1;
                                                Thread.Sleep(20000);
                                                impClient.Connect(Message.IMAP_SERVER_NAME);
                                                impClient.Login(UName, PassWord);
                                                impClient.SelectMailbox(m_strFolderName);
                                                ind = j;
                                                restartFromIndex = true;
                                                break;
                                            }
                                        }
                                        catch (Exception ee)
                                        {
                                            // A failure reading a message does not skip it. The
                                            // error text travels with the OnMailReadEvent below,
                                            // and is cleared once reported.
                                            strExceptionMessage = ee.Message + "|" + ee.StackTrace;
                                        }
                                        if (OnMailReadEvent != null)
                                        {
                                            String strSubject = emailFull.Subject;
                                            OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, emailFull, perCount, strExceptionMessage));
                                            strExceptionMessage = null;
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        m_objLogFile.Error(ee.Message);
                                        m_objLogFile.Error(ee.StackTrace);
                                    }
                                }
                                if (!restartFromIndex)
                                {
                                    break;
                                }
                            }
                            // One progress event is raised per group, after all of its messages.
                            if (OnProgressEvent != null)
                            {
                                OnProgressEvent(this, new OnProgressEventArgs(m_strUserName, m_strMessage, perCount));
                            }
                        }
                        catch (Exception ee)
                        {
                            m_objLogFile.Error(ee.Message);
                            m_objLogFile.Error(ee.StackTrace);
                        }
                    }
                }
                else
                {
                    // Remainder branch: fewer messages are left than one full group, and the stop
                    // flag is checked before anything is fetched.
                    if (m_bFlagstopDownLoading)
                    {
                        return false;
                    }
                    try
                    {
                        MessageSet messageSet = new MessageSet();
                        // Starting at ms.Count - noOfMessages takes the tail the whole groups did
                        // not cover; with 230 messages and 30 left this is indexes 200 to 229.
                        for (int i = ms.Count - noOfMessages; i <= ms.Count - 1; i++)
                        {
                            try
                            {
                                int x = ms.GetId(i);
                                messageSet.InsertId(x);
                                noOfRecords++;
                            }
                            catch (Exception ee)
                            {
                                m_objLogFile.Error(ee.Message);
                                m_objLogFile.Error(ee.StackTrace);
                            }
                        }
                        EmailBundle bundle = new EmailBundle();

                        EmailBundle bundleFull = new EmailBundle();

                        // Here bundle holds headers and bundleFull the full messages; unlike the
                        // group branch, the emptiness check below looks at the header bundle.
                        bundle = impClient.FetchHeaders(messageSet);
                        bundleFull = impClient.FetchBundle(messageSet);

                        int fetchBundleRetries = 0;
                        while (true)
                        {
                            // Up to two empty header fetches are retried, each after a
                            // NetworkInterrupt event, a 20-second wait, a reconnect and a fresh
                            // fetch of both bundles; a third empty fetch sets the stop flag and
                            // returns true, not false.
                            if (bundle.MessageCount == 0)
                            {
                                fetchBundleRetries++;
                                if (fetchBundleRetries < 3)
                                {
                                    if (OnMailReadEvent != null)
                                    {
                                        try
                                        {
                                            m_objLogFile.Debug("IN -> bundle.MessageCount == 0");
                                            OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, null, perCount, "NetworkInterrupt"));
                                        }
                                        catch (Exception)
                                        { }
                                    }
                                    Thread.Sleep(20000);
                                    impClient.Connect(Message.IMAP_SERVER_NAME);
                                    impClient.Login(UName, PassWord);
                                    impClient.SelectMailbox(m_strFolderName);

                                    bundle = impClient.FetchHeaders(messageSet);
                                    bundleFull = impClient.FetchBundle(messageSet);
                                    continue;
                                }
                                else
                                {
                                    m_objLogFile.Debug("IN -> m_stopDownLoading_TWO = true");
                                    m_bFlagstopDownLoading = true;
                                    return true;
                                }
                            }

                            try
                            {
                                string strExceptionMessage = null;
                                int resumeIndex = 0;
                                bool restartFromIndex = false;
                                while (true)
                                {
                                    restartFromIndex = false;
                                    // Walks the full messages; when one is null, its header copy
                                    // at the same index is reported in its place.
                                    for (int i = resumeIndex; i < bundleFull.MessageCount; i++)
                                    {
                                        try
                                        {
                                            if (m_bFlagstopDownLoading)
                                            {
                                                return false;
                                            }
                                            Email email = null;
                                            Email email1 = null;
                                            try
                                            {
                                                noOfMessages--;
                                                email1 = bundle.GetEmail(i);
                                                email = bundleFull.GetEmail(i); // To get the Rest of the Email parts
                                                // A null full message reports its header copy with
                                                // no error text, then reconnects without waiting and
                                                // resumes the for loop at i + 1, still reading from
                                                // the bundles in memory.
                                                if (email == null)
                                                {
                                                    try
                                                    {
                                                        if (OnMailReadEvent != null)
                                                        {
                                                            OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, email1, perCount, null));
                                                        }
                                                    }
                                                    catch (Exception)
                                                    { }
                                                    noOfMessages--;

                                                    impClient.Connect(Message.IMAP_SERVER_NAME);
                                                    impClient.Login(UName, PassWord);
                                                    impClient.SelectMailbox(m_strFolderName);
                                                    resumeIndex = i + 1;
                                                    restartFromIndex = true;
                                                    break;
                                                }
                                            }
                                            catch (Exception ee)
                                            {
                                                strExceptionMessage = ee.Message + "|" + ee.StackTrace;
                                            }
                                            if (OnMailReadEvent != null)
                                            {
                                                String strSubject = email.Subject;
                                                OnMailReadEvent(this, new OnMailReadEventArgs(UName, "imap.gmail.com", fName, m_strNewPath, email, perCount, strExceptionMessage));
                                                // The error text is cleared after each report so it
                                                // does not stick to later messages.
                                                strExceptionMessage = null;
                                            }
                                        }
                                        catch (Exception ee)
                                        {

                                            m_objLogFile.Error(ee.Message);
                                            m_objLogFile.Error(ee.StackTrace);
                                        }
                                    }
                                    if (!restartFromIndex)
                                    {
                                        break;
                                    }
                                }
                            }
                            catch (Exception ee)
                            {
                                m_objLogFile.Error(ee.Message);
                                m_objLogFile.Error(ee.StackTrace);
                            }
                            if (OnProgressEvent != null)
                            {
                                OnProgressEvent(this, new OnProgressEventArgs(m_strUserName, m_strMessage, perCount));
                            }
                            // The break leaves the retry loop once the bundle has been walked; the
                            // outer while then tests noOfMessages again.
                            break;
                        }
                    }
                    catch (Exception ee)
                    {
                        m_objLogFile.Error(ee.Message);
                        m_objLogFile.Error(ee.StackTrace);
                    }
                }
                // Set after every pass, so the method returns true unless a stop, a fifth failed
                // group fetch or an empty ms leads to an earlier or different result.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Splits ms into parts of 50 indexes. Each part is fetched as headers only and passed to
        /// SaveEmlFromMSet, which fetches every message again in full and writes it to disk. The
        /// first pass of the while loop handles every whole part and the second handles the
        /// remainder. A header fetch that returns null ends the method with false, and any
        /// exception is logged and also gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IterateHeaders(MessageSet ms, string fName, Imap impClient, string UName, string PassWord)
        {
            bool result = false;
            int records = 0;
            int peritems = 0;
            
            EmailBundle Mybundle = new EmailBundle();

            int msgCount = ms.Count;
            int perTotalCount = 0;
            int noOfMessages = ms.Count;
            int noOfRecords = 0;
            try
            {
                while (noOfMessages > 0)
                {
                    // count is the number of whole parts; totalParts adds one even when nothing is
                    // left over, so 100 messages give count 2, totalParts 3 and PercentageFolder
                    // 33.
                    int count = noOfMessages / 50;
                    totalParts = count + 1;
                    PercentageFolder = 100 / totalParts;
                    m_strMessage = "Downloading.";

                    if (count == 0)
                    {

                        // With fewer than 50 messages the whole set is fetched in one request.
                        // After the parts of an earlier pass, only the messages they left are.
                        MessageSet partsRemaining = ms;
                        if (noOfMessages < msgCount)
                        {
                            partsRemaining = new MessageSet();
                            for (int k = msgCount - noOfMessages; k < msgCount; k++)
                                partsRemaining.InsertId(ms.GetId(k));
                        }
                        Mybundle = impClient.FetchHeaders(partsRemaining);
                        if (Mybundle == null)
                        {
                            return result;
                        }
                        SaveEmlFromMSet(impClient, Mybundle, fName, UName, PassWord, partsRemaining);
                        for (int i = 0; i < Mybundle.MessageCount; i++)
                        {
                            try
                            {
                                peritems = 100 * (i + 1) / Mybundle.MessageCount;
                                Email email = Mybundle.GetEmail(i);
                            }
                            catch (Exception)
                            {

                            }
                        }
                        if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new OnProgressEventArgs(m_strUserName, m_strMessage, PercentageWhole));
                        }

                        // Setting records to the full count makes noOfMessages 0 below, which ends
                        // the method.
                        records = ms.Count;
                    }
                    else
                    {
                        int perI = 0;
                        // The range carries across passes, so each part fetches the next 50
                        // indexes of ms.
                        int m_iMinRange = 0;
                        int m_iMaxRange = 49;
                        for (int j = 1; j <= count; j++)
                        {
                            MessageSet m_MilSet = new MessageSet();
                            // Both ends are inclusive: the first part takes indexes 0 to 49 and
                            // the second 50 to 99.
                            for (int k = m_iMinRange; k <= m_iMaxRange; k++)
                            {
                                int m_iMsgUID = ms.GetId(k);
                                m_MilSet.InsertId(m_iMsgUID);
                            }

                            Mybundle = impClient.FetchHeaders(m_MilSet);
                            if (Mybundle == null)
                            {
                                return result;
                            }
                            SaveEmlFromMSet(impClient, Mybundle, fName, UName, PassWord, m_MilSet);
                            for (int i = 0; i < Mybundle.MessageCount; i++)
                            {
                                // perI advances only while a mail-read handler is attached, so
                                // without one the reported progress stays 0. With one and 230
                                // messages, the last value after the first part is 100 * 49 / 230
                                // = 21.
                                peritems = 100 * (perI) / (ms.Count);
                                Email email = Mybundle.GetEmail(i);
                                if (OnMailReadEvent != null)
                                {
                                    perI++;
                                }
                            }
                            if (OnProgressEvent != null)
                            {
                                OnProgressEvent(this, new OnProgressEventArgs(m_strUserName, m_strMessage, peritems));
                            }
                            m_iMinRange = m_iMinRange + 50;
                            m_iMaxRange = m_iMaxRange + 50;
                        }
                        // Counts 50 records per part, as the parts are sized. Worked example:
                        // 230 messages give count = 4, records = 200 and a remaining count of 30.
                        records = count * 50;
                    }
                    noOfMessages = msgCount - records;
                    noOfRecords = noOfMessages;
                    // Every run with at least one message ends through this return with result
                    // still false; only an empty ms skips the loop and reaches result = true.
                    // retrieveHeaders discards the value.
                    if (noOfRecords == 0)
                    {
                        if (OnProgressEvent != null)
                        {
                            OnProgressEvent(this, new OnProgressEventArgs(fName, m_strMessage, PercentageWhole));
                        }
                        return result;
                    }
                    if (OnProgressEvent != null)
                    {
                        OnProgressEvent(this, new OnProgressEventArgs(fName, m_strMessage, PercentageWhole = PercentageWhole + PercentageWhole));
                    }
                }
                result = true;
            }
            catch (Exception ee)
            {
                result = false;
                m_objLogFile.Fatal(ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// To Save in Eml Format
        /// </summary>
        /// <param name="eBundle"></param>
        /// <param name="fname"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveEmlFromMSet(Imap ImapClient, EmailBundle eBundle, string fname, string userName, string passWord, MessageSet mSet)
        {
            // Walks positions 1 to eBundle.MessageCount and, for each one, fetches the message at
            // the same position of mSet again in full by UID, writes it with generateEMLPath and
            // raises OnMailReadEvent. The bundle supplies only the count, and its GetEmail result
            // is discarded. An empty bundle does nothing. When FetchSingle returns null the
            // session is rebuilt and the outer while restarts at the next position, so a null at
            // position 3 of 10 sets i to 4 and that message is not fetched again.
            int i = 1;
            bool reconnected = true;
            while (reconnected)
            {
                reconnected = false;
                if (eBundle.MessageCount != 0)
                {
                    for (int k = i; k <= eBundle.MessageCount; k++)
                    {
                        try
                        {
                            Email email = null;
                            try
                            {
                                eBundle.GetEmail(k);
                            }
                            catch { }
                            // The k-th mail of the set, by its UID.
                            email = ImapClient.FetchSingle(mSet.GetId(k - 1), true);

                            EmailClass emailClass = new EmailClass(email);
                            if (email == null)
                            {
                                try
                                {
                                }
                                finally
                                {
                                    ImapClient.Disconnect();
                                }
                                i = k + 1;

                                //Retry Login and Get the Object
                                ImapClient.Connect(Message.IMAP_SERVER_NAME);
                                ImapClient.Login(userName, passWord);
                                ImapClient.SelectMailbox(m_strFolderName);
                                reconnected = true;
                                break;
                            }

                            // intYear and m_strNewPath are passed in, but generateEMLPath rebuilds
                            // the location from the fields and fname, so the file lands under the
                            // current run and folder.
                            generateEMLPath(email, intYear, m_strNewPath, fname);
                            if (OnMailReadEvent != null)
                            {
                                // The progress passed here is PercentageWhole, the folder-level
                                // share, not a count of messages.
                                OnMailReadEvent(this, new OnMailReadEventArgs(userName, "imap.gmail.com", fname, m_strNewPath, email, PercentageWhole, null));
                            }
                        }
                        catch (Exception ee)
                        {
                            // An exception for one message, such as the IOException from the
                            // folder check, is logged and the loop moves on to the next position.
                            m_objLogFile.Fatal(ee.Message);
                            m_objLogFile.Fatal(ee.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To Create Empty Folders
        /// </summary>
        /// <param name="fname"></param>
        /// <param name="intYr"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveEmptyFolder(string fname, int intYr)
        {
            // Creates the same folder tree generateEMLPath uses, Profile/<user>/<run>/<fname>,
            // without writing a file, and leaves m_strNewPath pointing at it. The run segment
            // comes from m_downloadStartTimeFactor, so this must follow Start or StartResume.
            PercentageFolder = 100;
            intYr = intYear;
            m_strNewPath = Path.Combine(m_stractiveDir, "Profile");
            Directory.CreateDirectory(m_strNewPath);
            m_strNewFileName = m_strUserName;
            m_strNewPath = Path.Combine(m_strNewPath, m_strNewFileName);
            Directory.CreateDirectory(m_strNewPath);
            m_strNewFileName = m_downloadStartTimeFactor;
            m_strNewPath = Path.Combine(m_strNewPath, m_strNewFileName);
            Directory.CreateDirectory(m_strNewPath);

            string runFolder = m_strNewPath;
            m_strNewFileName = fname;
            string folderPath = Path.Combine(runFolder, m_strNewFileName);
            // A folder name such as ../x resolves above the run folder, so the check throws
            // IOException before that directory is created.
            if (!IsWithinFolder(runFolder, folderPath))
            {
                throw new IOException("The mail folder name resolves outside the backup folder.");
            }
            m_strNewPath = folderPath;
            Directory.CreateDirectory(m_strNewPath);
        }
        #endregion Only for Download

        /// <summary>
        /// Writes one message's full MIME text to
        /// &lt;activeDir&gt;/Profile/&lt;user&gt;/&lt;run&gt;/&lt;folderName&gt;/&lt;subject&gt;.eml,
        /// creating each directory on the way. The Path and Year parameters are overwritten before
        /// use, so only the fields and folderName decide the location. A mailbox name with a slash,
        /// such as those under [Gmail], becomes nested directories because '/' counts as a
        /// directory separator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void generateEMLPath(Chilkat.Email email, int Year, string Path, string folderName)
        {
            string subject = email.GetMime();

            StreamWriter writer;

            // parsing the eml to get the year from Date
            DateTime date = email.EmailDate;
            // The year is taken from the message date, but the path built below does not include
            // it.
            Year = date.Year;

            // The parameter named Path hides the System.IO.Path class inside this method, which is
            // why the class is written out in full on these lines.
            Path = Path = System.IO.Path.Combine(m_stractiveDir, "Profile");
            Directory.CreateDirectory(Path);
            m_strNewFileName = m_strUserName;
            Path = Path = System.IO.Path.Combine(Path, m_strNewFileName);
            Directory.CreateDirectory(Path);
            m_strNewFileName = m_downloadStartTimeFactor;
            Path = Path = System.IO.Path.Combine(Path, m_strNewFileName);
            Directory.CreateDirectory(Path);

            string runFolder = Path;
            m_strNewFileName = folderName;
            Path = Path = System.IO.Path.Combine(Path, m_strNewFileName);
            // The check is made against the run folder, so a mailbox name with .. segments that
            // climb out of it throws IOException, which SaveEmlFromMSet catches and logs.
            if (!IsWithinFolder(runFolder, Path))
            {
                throw new IOException("The mail folder name resolves outside the backup folder.");
            }
            Directory.CreateDirectory(Path);
            // Removes the characters Windows forbids in file names. For example, the subject "Re:
            // a/b?" gives "Re ab.eml".
            m_strNewFileName = System.Text.RegularExpressions.Regex.Replace((email.Subject.ToString() + ".eml"), "[\\\\/:*?\"<>|]", "");
            string folderPath = Path;
            // An empty subject gives the name .eml; GetFileNameWithoutExtension of that is empty,
            // so later messages with empty subjects become _1.eml, _2.eml and so on.
            Path = Path = System.IO.Path.Combine(Path, m_strNewFileName);
            // A second message with the same subject gets a numeric suffix: name_1.eml, then
            // name_2.eml, and so on, so each message has a file of its own.
            for (int iCheckLoopFlag = 1; File.Exists(Path); iCheckLoopFlag++)
                Path = System.IO.Path.Combine(folderPath, System.IO.Path.GetFileNameWithoutExtension(m_strNewFileName) + "_" + iCheckLoopFlag + ".eml");
            // The loop above has already picked a name that does not exist, so append mode creates
            // a new file here; WriteLine adds a line break after the MIME text.
            writer = new StreamWriter(Path, true);
            writer.WriteLine(email.GetMime());
            writer.Close();
        }

        #region Retieve Mails for the Profile
        /// <summary>
        /// To Retrieve Only the Header of the Mails
        /// </summary>
        /// <param name="messageSet"></param>
        /// <param name="imapClient"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void retrieveHeaders(MessageSet messageSet, Imap imapClient, string folderName)
        {
            // Passes the stored credentials so IterateHeaders and SaveEmlFromMSet can log in again
            // after a dropped connection; the boolean result is discarded.
            IterateHeaders(messageSet, folderName, imapClient, m_strUserName, m_strPassword);
        }

        /// <summary>
        /// To Retrieve Entire Mails for the Profile
        /// </summary>
        /// <param name="messageset"></param>
        /// <param name="imapClient"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void retrieveandCreateEmailClObject(MessageSet messageset, Imap imapClient, string folderName, int downloadGroupCount)
        {
            // Forwards to IterateMails with the stored credentials and discards its result; a
            // downloadGroupCount of 0 makes IterateMails throw, which the catch in Start or
            // StartResume logs.
            IterateMails(messageset, folderName, imapClient, m_strUserName, m_strPassword, downloadGroupCount);
        }
        #endregion Retieve Mails for the Profile

        #region Various Helpers
        /// <summary>
        /// To Get Month as string
        /// </summary>
        /// <param name="intnoOfMonth"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getMonthByName(int intnoOfMonth)
        {
            // Maps 1 to 12 onto the three-letter English month abbreviations that IMAP SEARCH
            // dates use, for example 9 to SEP, whatever the current culture; any other number
            // returns an empty string.
            string strMonth = "";
            try
            {
                switch (intnoOfMonth)
                {
                    case 1:
                        strMonth = "JAN";
                        break;
                    case 2:
                        strMonth = "FEB";
                        break;
                    case 3:
                        strMonth = "MAR";
                        break;
                    case 4:
                        strMonth = "APR";
                        break;
                    case 5:
                        strMonth = "MAY";
                        break;
                    case 6:
                        strMonth = "JUN";
                        break;
                    case 7:
                        strMonth = "JUL";
                        break;
                    case 8:
                        strMonth = "AUG";
                        break;
                    case 9:
                        strMonth = "SEP";
                        break;
                    case 10:
                        strMonth = "OCT";
                        break;
                    case 11:
                        strMonth = "NOV";
                        break;
                    case 12:
                        strMonth = "DEC";
                        break;
                }
            }
            catch (Exception ee)
            {
                m_objLogFile.Fatal(ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
            }
            return strMonth;
        }

        /// <summary>
        /// To get all the folders of the Mail Profile
        /// </summary>
        /// <param name="imap"></param>
        /// <param name="FPath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Mailboxes getAllFolders(Imap imap, string FPath)
        {
            Mailboxes Mailboxes = null;
            string refName = "*";
            string mBoxPattern = FPath;
            try
            {
                // FPath is passed as the reference and "*" as the mailbox pattern, so the listing
                // covers every mailbox below that reference. Start and StartResume pass
                // m_strNewPath for the top-level list and a folder name for its subfolders. A null
                // result and a logged exception both return null.
                Mailboxes = imap.ListMailboxes(mBoxPattern, refName);
                if (Mailboxes == null)
                {
                    return null;
                }
            }
            catch (Exception ee)
            {
                m_objLogFile.Fatal(ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
            }
            return Mailboxes;
        }

        /// <summary>
        /// To Connect To The Imap Server
        /// </summary>
        /// <param name="imapClient"></param>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConnectToImapServer(ref Chilkat.Imap imapClient, string Username, string Password)
        {
            // Opens the connection, raises ConnectionSuccessEvent, then logs in and raises the
            // login success or failure event. It returns false when the connect or the login
            // fails. If either credential is null, the login is skipped and the connect result is
            // returned, so true then means only that a connection is open.
            bool success = false;

            imapClient.Ssl = true;

            // The unlock call comes before Connect; its return value is not checked.
            imapClient.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");

            try
            {
                success = imapClient.Connect(Message.IMAP_SERVER_NAME);
                if (success)
                {
                    if (ConnectionSuccessEvent != null)
                    {
                        new BackupErrorMessages();
                        ConnectionSuccessEvent(this, new ConnectionSuccessEventArgs("imap.gmail.com", 3, BackupErrorMessages.CONNECTION_SUCCESS));
                    }
                    if (Username != null && Password != null)
                    {
                        success = imapClient.Login(Username, Password);
                        if (success)
                        {
                            if (OnLoginSuccessEvent != null)
                            {
                                new BackupErrorMessages();
                                OnLoginSuccessEvent(this, new OnLoginSuccessEventArgs(m_strUserName, 4, BackupErrorMessages.AUTHENTICATION_SUCCESS));
                            }
                        }
                        else
                        {
                            if (OnLoginFailureEvent != null)
                            {
                                new BackupErrorMessages();
                                OnLoginFailureEvent(this, new OnLoginFailureEventArgs(m_strUserName, 2, BackupErrorMessages.AUTHENTICATION_FAILED));
                            }
                        }
                    }
                }
                else
                {
                    // Only a failed connect records LastErrorText here; after a failed login, the
                    // callers copy LastErrorText themselves when this returns false.
                    m_strErrorMessage = imapClient.LastErrorText;

                    if (ConnectionFailureEvent != null)
                    {
                        new BackupErrorMessages();
                        ConnectionFailureEvent(this, new ConnectionFailureEventArgs("imap.gmail.com", 3, BackupErrorMessages.CONNECTION_FAILED));
                    }
                    m_objLogFile.Error("CONNECTION TO THE IMAP SERVER FAILED.");
                }
            }
            catch (Exception ee)
            {
                // Exceptions from event handlers are caught here too, and success is returned as
                // it stood, so a ConnectionSuccessEvent handler that throws skips the login and
                // still yields true.
                m_objLogFile.Fatal(ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
            }
            return success;
        }

        /// <summary>
        /// Unlike getMonthByName, the MMM format follows the current culture, so the month name
        /// need not be English.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getDateString(DateTime date)
        {
            return date.Day.ToString() + "-" + date.ToString("MMM") + "-" + date.Year.ToString();
        }

        /// <summary>
        /// Both paths are made absolute, resolving relative ones against the current directory,
        /// stripped of trailing separators and compared without regard to case. The candidate is
        /// inside when it equals the base or starts with the base plus a separator: for a base
        /// ending in run, run/INBOX passes, while run2 fails because the separator is required.
        /// </summary>
        private static bool IsWithinFolder(string basePath, string candidatePath)
        {
            string fullBase = System.IO.Path.GetFullPath(basePath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string fullCandidate = System.IO.Path.GetFullPath(candidatePath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            return string.Equals(fullCandidate, fullBase, StringComparison.OrdinalIgnoreCase)
                || fullCandidate.StartsWith(fullBase + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// To Stop Downloading
        /// </summary>
        /// <param name="f_stopDownloading"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool stopDownloading(bool f_stopDownloading)
        {
            // Static, so it affects every instance at once: true makes the loops return false at
            // their next check, and false must be passed before a later run, since neither Start
            // nor StartResume clears the flag. It returns the value just stored.
            m_bFlagstopDownLoading = f_stopDownloading;
            return m_bFlagstopDownLoading;
        }
        #endregion
    }
}
