/*
 * Backs up a Gmail account over IMAP with the Chilkat library. Start connects and logs in, lists
 * every mailbox, selects each one in turn and searches it with a date filter. It then hands the
 * message set to either a header-only loop or a full-message loop. Those loops fetch in batches
 * and reconnect when a batch comes back short. Each email goes to a save method that works out a
 * unique .eml path, turns the email into a mail item and passes both to subscribers through the
 * write and read events. The class writes no message files itself; it creates folders, checks
 * whether files appear at the paths it computed and reports progress, rates and errors through its
 * events and two log4net loggers. Start fills shared state that the later methods read: the output
 * format, the invalid character set, the current folder and the folder cache. In delete mode,
 * saved mails are copied to the Gmail Trash, and the Trash is emptied after each folder.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using Chilkat;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using DataSourceCommon;
using System.Diagnostics;
using PrinoVex.Gadgets;


namespace GoogleMailDownloaderDataSource.Classes
{
    /// <summary>
    /// Backups Mails
    /// </summary>
    public class BackupEmailProgress
    {
        /// <summary>
        /// Static, so the deletion log numbering runs on across every instance and every Start in
        /// the process. It starts at 1 and goes up by one for each mail logged as deleted in either
        /// save method.
        /// </summary>
        public static ulong m_iDeleteCount = 1;
        #region PrivateVariables

        /// <summary>
        /// Two named log4net loggers shared by all instances. This one receives errors and
        /// exception details. The one below receives the step-by-step trace of each method, which
        /// is written at Error level throughout, so the configured threshold must let Error through
        /// to see the trace.
        /// </summary>
        public static log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("ErrorWarnings");
        public static log4net.ILog m_objAppLogFile = log4net.LogManager.GetLogger("AppLog");

        /// <summary>
        /// Output store kind chosen by Start. generateEMLPath reads it to choose between a folder
        /// tree per mailbox and the bare .eml root. SaveEmlFromMSetNew reads it to decide whether
        /// the mail still has to go through the OnWriteEmail handler.
        /// </summary>
        private DataSourceCommon.OUTPUT_MAILSTORE_TYPE f_strOutputFormat;

        private string f_strMessage;
        private string f_strUserName;
        private string f_strPassword;
        private string f_strErrorMessage;
        /// <summary>
        /// Root folder for .eml output, set by the four-argument constructor. generateEMLPath
        /// builds mailbox subfolders under it and falls back to its LongFolderPath subfolder when a
        /// path grows too long.
        /// </summary>
        private string f_strActiveDir;
        /// <summary>
        /// Starts empty, so Start lists mailboxes with an empty reference, which covers the whole
        /// account. SaveEmptyFolder overwrites it with the folder it creates, and that value then
        /// becomes the list reference of any later Start on this instance.
        /// </summary>
        private string f_strNewPath;
        private string f_strNewFileName;
        private string f_strMailBoxName;
        private string f_strFolderName;
        /// <summary>
        /// Folder for a PST or OST store. CreateOutPutFileFromUserName creates it and builds the
        /// store path inside it.
        /// </summary>
        private string f_strDestinationPSTFolder;
        private string m_strPSTCompleteFilePath;
        private string m_strPSTFileName;

        private int f_ThrottleVal;
        private int f_ThrottlePerc;

        private bool f_boolSSLFlag;
        private bool f_boolHeaderAndBody;
        private static int s_iThreadCounter = 0;
        /// <summary>
        /// Set by the five-argument Start overload. When true, IterateMails drops the bundle size
        /// to 1, and the save methods can report success, which is the only way a batch gets copied
        /// to the Trash.
        /// </summary>
        private bool f_bIsDelete;
        /// <summary>
        /// Set when Start cannot connect or log in, just before it returns false.
        /// </summary>
        private bool f_bInvalidCredentials;

        private int f_iPortNumber;
        /// <summary>
        /// Number of batches in the current pass of the message loops. It is one more than the
        /// count of full batches, so the remainder counts as a batch too.
        /// </summary>
        private int f_intTotalParts;
        /// <summary>
        /// Messages fetched per batch in IterateMails. It is 5 from either constructor and 1 once
        /// delete mode has been used.
        /// </summary>
        private int m_iBundelSize;
        private int f_iPercentageFolder;
        /// <summary>
        /// Share of mailboxes reached so far, from 0 to 100. Start computes it for each selected
        /// mailbox, and most read and progress events carry it.
        /// </summary>
        private int f_iPercentageWhole;
        private int f_iYear;
        private int f_iSubFolderCount;
        /// <summary>
        /// Mails counted since the current mailbox started. Start resets it to 0 for each mailbox,
        /// and every 25-mail limit check compares against it.
        /// </summary>
        private int m_iMailCount;
        private int m_iThreadCount;
        /// <summary>
        /// Last processing rate. It is sent as text in every read event and keeps its old value
        /// whenever a new rate cannot be worked out.
        /// </summary>
        private double m_dRate;
        /// <summary>
        /// Invalid file name characters, filled at the beginning of each Start. generateEMLPath
        /// replaces them in every folder segment; if Start has not run, the field is null and that
        /// method returns an empty path for .eml output.
        /// </summary>
        private char[] m_InvalidCharSet;

        public Hashtable m_htMailBoxMaintainer;
        /// <summary>
        /// Folder cache keyed by the cleaned backslash folder path, so mailboxes that map to the
        /// same key share one Folder object. Start makes a new one each run and sets it to null
        /// when the run ends.
        /// </summary>
        public Hashtable m_htChileParentFolderMaintainer;
        /// <summary>
        /// Root mailbox object for the current run. Start creates it with a fresh random ID, and
        /// every new Folder takes that ID as its parent.
        /// </summary>
        public TORTEZA.SysMessagingItems.Mailbox m_objGlobalMailBox;
        public TORTEZA.SysMessagingItems.MailboxID m_objGlobalMailBoxID;
        /// <summary>
        /// Folder object for the mailbox being processed. SaveEmlFromMSetNew hands it to the
        /// OnWriteEmail handler with each mail.
        /// </summary>
        public TORTEZA.SysMessagingItems.Folder m_objFoundFolder;
        public Guid m_GenerateGUID;



        #endregion PrivateVariables

        #region events
        /// <summary>
        /// Login events are raised only from ConnectToImapServer, and only when both the user name
        /// and the password are non-null.
        /// </summary>
        public event OnLoginSuccessEventHandler OnLoginSuccessEvent;
        public event OnLoginFailureEventHandler OnLoginFailureEvent;

        /// <summary>
        /// One of these is raised on each ConnectToImapServer call, depending on the result of
        /// Connect.
        /// </summary>
        public event ConnectionSuccessEventHandler ConnectionSuccessEvent;
        public event ConnectionFailureEventHandler ConnectionFailureEvent;

        /// <summary>
        /// Raised by Start after each mailbox it selected. It is also raised for a mailbox whose
        /// search found no messages, so such a mailbox produces two folder events.
        /// </summary>
        public event OnFolderReadEventHandler OnFolderReadEvent;
        /// <summary>
        /// Per-mail outcome. It carries the .eml path on success, or a marker such as Error,
        /// NetworkInterrupt or a folder error code in place of the path.
        /// </summary>
        public event OnMailReadEventHandler OnMailReadEvent;
        public event OnProgressEventHandler OnProgressEvent;
        /// <summary>
        /// The only event whose handler returns a value. SaveEmlFromMSetNew treats true as the mail
        /// having been written to the PST or OST store. With several subscribers, the multicast
        /// call returns the result of the last handler.
        /// </summary>
        public event OnEmlWriteEventHandler OnWriteEmail;
        /// <summary>
        /// Raised by CreateOutPutFileFromUserName with the store path. The path is empty for
        /// formats other than PST and OST.
        /// </summary>
        public event OnCreateFileTypeEventHandeler OnWriteFileType;

        #endregion events

        #region Constructors

        /// <summary>
        /// Leaves the credentials as empty strings and the port and SSL flag at their default
        /// values. Because empty strings are not null, Start on such an instance still attempts a
        /// login, using empty names. The PST folder also stays empty.
        /// </summary>
        public BackupEmailProgress()
        {
            this.f_strMessage = string.Empty;
            this.f_strUserName = string.Empty;
            this.f_strPassword = string.Empty;
            this.f_strErrorMessage = string.Empty;
            this.f_strActiveDir = string.Empty;
            this.f_strNewPath = string.Empty;
            this.f_strNewFileName = string.Empty;
            this.f_strMailBoxName = string.Empty;
            this.f_strFolderName = string.Empty;
            this.f_strDestinationPSTFolder = string.Empty;
            this.m_strPSTCompleteFilePath = string.Empty;
            this.m_strPSTFileName = string.Empty;
            this.m_iBundelSize = 5;
            this.m_htMailBoxMaintainer = new Hashtable();
            this.m_htChileParentFolderMaintainer = new Hashtable();
            this.m_GenerateGUID = new Guid();
            
            // Loads the log4net settings from the application configuration file.
            log4net.Config.XmlConfigurator.Configure();
        }
        /// <summary>
        /// Chains to the five-argument constructor with port 993, SSL on and full-message fetch. It
        /// then records the .eml root and the PST folder. Exceptions in this body are caught and
        /// dropped without logging.
        /// </summary>
        public BackupEmailProgress(String p_strUserName, String p_strPassword, String p_strDestinationEMLFolder, String p_strDestinationPSTFolder)
            : this(p_strUserName, p_strPassword, 993, true, true)
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
                m_objAppLogFile.Error("BackupEmailProgress -->BackupEmail(String userName, String password, String sDestinationFolder) Method Started.");
                this.f_strActiveDir = p_strDestinationEMLFolder;
                this.f_strDestinationPSTFolder = p_strDestinationPSTFolder;
                m_objAppLogFile.Error("BackupEmailProgress -->BackupEmail(String userName, String password, String sDestinationFolder) Sucessfully out from Method.");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Resets every string to empty and makes both hashtables again, as the parameterless
        /// constructor does, then stores the given credentials and options.
        /// </summary>
        public BackupEmailProgress(String p_strUserName, String p_strPassword, int p_iport, bool SSL, bool HAB)
        {
            this.f_strMessage = string.Empty;
            this.f_strUserName = string.Empty;
            this.f_strPassword = string.Empty;
            this.f_strErrorMessage = string.Empty;
            this.f_strActiveDir = string.Empty;
            this.f_strNewPath = string.Empty;
            this.f_strNewFileName = string.Empty;
            this.f_strMailBoxName = string.Empty;
            this.f_strFolderName = string.Empty;
            this.f_strDestinationPSTFolder = string.Empty;
            this.m_strPSTCompleteFilePath = string.Empty;
            this.m_strPSTFileName = string.Empty;
            this.m_iBundelSize = 5;
            this.m_htMailBoxMaintainer = new Hashtable();
            this.m_htChileParentFolderMaintainer = new Hashtable();
            this.m_GenerateGUID = new Guid();
            log4net.Config.XmlConfigurator.Configure();
            this.f_strUserName = p_strUserName;
            this.f_strPassword = p_strPassword;
            this.f_iPortNumber = p_iport;
            this.f_boolSSLFlag = SSL;
            this.f_boolHeaderAndBody = HAB;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Holds the client's last error text after a failed connection or login. Start sets it to
        /// null on entry, so it only ever describes the latest run.
        /// </summary>
        internal string LastErrorMessage
        {
            get { return this.f_strErrorMessage; }
            set
            {
                this.f_strErrorMessage = (value);
            }
        }
        #endregion Properties

        private void f_Reader2Obj_eGetMail(object p_obj)
        {
        }
        private void f_Reader2Obj_eGetFolder(object p_obj)
        {
        }
        /// <summary>
        /// Changes a backslash folder key for a Gmail system folder into the matching target folder
        /// name. The match is exact and case-sensitive, and any other key passes through unchanged.
        /// For example, two backslashes followed by [Gmail], a backslash and Spam becomes two
        /// backslashes followed by Junk E-mail.
        /// </summary>
        private void MappedGMailFolderWithOutlook(ref string m_strKey)
        {
            try
            {
                switch (m_strKey)
                {
                    case "\\\\[Gmail]\\Drafts":
                        m_strKey = "\\\\Drafts";
                        break;
                    case "\\\\[Gmail]\\Sent Mail":
                        m_strKey = "\\\\Sent Items";
                        break;
                    case "\\\\[Gmail]\\Trash":
                        m_strKey = "\\\\Deleted Items";
                        break;
                    case "\\\\[Gmail]\\Spam":
                        m_strKey = "\\\\Junk E-mail";
                        break;
                    case "\\\\[Gmail]\\Important":
                        m_strKey = "\\\\Important";
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        private void RemoveInvalideCharFromPathManuualy(ref string f_strFileName)
        {
            try
            {
                // Each character kind is replaced in turn, in place through the ref parameter: a
                // name like a:b<c> becomes a_b_c_.
                f_strFileName = f_strFileName.Replace(":", "_");
                f_strFileName = f_strFileName.Replace("?", "_");
                f_strFileName = f_strFileName.Replace("<", "_");
                f_strFileName = f_strFileName.Replace(">", "_");
                f_strFileName = f_strFileName.Replace(">", "|");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Replaces every character that the platform forbids in file names with an underscore. It
        /// uses one regex character class built from Path.GetInvalidFileNameChars, and Regex.Escape
        /// keeps characters such as the backslash and the question mark literal. For example, a:b?c
        /// becomes a_b_c. A null input makes Replace throw; the exception is swallowed and the
        /// value is left as it was.
        /// </summary>
        private void RemoveInvalidCharFromName(ref string f_strFileName)
        {
            string m_strAllInvalidChar = null;
            Regex objInvalidCharRegex = null;
            try
            {
                m_strAllInvalidChar = new string(System.IO.Path.GetInvalidFileNameChars());
                objInvalidCharRegex = new Regex(string.Format("[{0}]", Regex.Escape(m_strAllInvalidChar)));
                f_strFileName = objInvalidCharRegex.Replace(f_strFileName, "_");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Cleans a backslash-separated folder key one segment at a time. It then rebuilds the key
        /// with a leading double backslash and a backslash after every non-empty segment, and
        /// finally replaces invalid path characters. For example, two backslashes, [Gmail], a
        /// backslash and Sent Mail split into two empty segments, [Gmail] and Sent Mail. They come
        /// back as the same text plus a trailing backslash, which is the form used as the cache key
        /// and as Folder.m_folderPath.
        /// </summary>
        private void RemoveInvalidCharFromPath(ref string f_strFileName)
        {
            int index = 0;
            String strMethodName = "";
            String strFileName = f_strFileName;
            // The leading backslashes produce empty segments. These are skipped when the key is
            // rebuilt, so the fixed double-backslash prefix never grows.
            String[] split = strFileName.Split('\\');
            String[] splitShortFolderName = null;
            String fileNameWithoutInvalidPath = String.Empty;
            splitShortFolderName = new string[split.Length];
            foreach (var s in split)
            {
                var withoutInvalidFolder = s;
                this.RemoveInvalidCharFromName(ref withoutInvalidFolder);
                splitShortFolderName[index++] = withoutInvalidFolder;
            }
            fileNameWithoutInvalidPath = "\\\\";
            // Each non-empty segment gets its own trailing backslash, so the result always ends in
            // a backslash unless every segment was empty.
            foreach (var s in splitShortFolderName)
            {
                if (string.IsNullOrEmpty(s))
                    fileNameWithoutInvalidPath += s;
                else
                    fileNameWithoutInvalidPath += s + ("\\");
            }

            {
                // Second pass over the whole rebuilt string, using the platform's invalid path
                // characters. If it fails, the failure is logged and the result of the file name
                // pass is kept.
                var allInvalidChars = new string(Path.GetInvalidPathChars());
                Regex otherInvalidChar = null;
                try
                {

                    otherInvalidChar = new Regex(string.Format("[{0}]",
                       Regex.Escape(allInvalidChars)));
                    fileNameWithoutInvalidPath = otherInvalidChar.Replace(fileNameWithoutInvalidPath, "_");
                }
                catch (Exception ee)
                {
                    m_objLogFile.Fatal("BackupEmailProgress-->" + strMethodName + " Error while getting All folders due to:= " + ee.Message);
                }
            }
            f_strFileName = fileNameWithoutInvalidPath;
        }

        #region GmailFunctions And PST FUNCTIONS
        /// <summary>
        /// Works out where the PST or OST store for this user goes and announces it through
        /// OnWriteFileType. For PST and OST, the path is the PST folder, a backslash, the user name
        /// and the lower-cased format, so user1 with PST gives the PST folder plus user1.pst. Other
        /// formats send an empty path. The stored file name is built for every format. When the PST
        /// folder is empty, as after the parameterless constructor, creating it throws, so neither
        /// the event nor the stored values happen.
        /// </summary>
        internal void CreateOutPutFileFromUserName(string p_strUserName, OUTPUT_MAILSTORE_TYPE p_strOutputFormat)
        {
            string m_strPSTFilePath = string.Empty;
            try
            {
                if (!Directory.Exists(this.f_strDestinationPSTFolder))
                    Directory.CreateDirectory(this.f_strDestinationPSTFolder);

                if (p_strOutputFormat.Equals(OUTPUT_MAILSTORE_TYPE.PST) || p_strOutputFormat.Equals(OUTPUT_MAILSTORE_TYPE.OST))
                {
                    m_strPSTFilePath = this.f_strDestinationPSTFolder + ("\\") + p_strUserName + "." + p_strOutputFormat.ToString().ToLower();
                }

                OnWriteOutputFileFromUserName m_Event = new OnWriteOutputFileFromUserName(p_strUserName, m_strPSTFilePath, p_strOutputFormat);
                if (OnWriteFileType != null)
                    OnWriteFileType(this, m_Event);

                // Stored only after the event handlers return, so a handler that throws leaves the
                // earlier path in place.
                this.m_strPSTCompleteFilePath = m_strPSTFilePath;
                this.m_strPSTFileName = p_strUserName + "." + p_strOutputFormat.ToString().ToLower() ;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// this is a method to create Imap Client for all the operation.
        /// </summary>
        /// <param name="p_objClient">Pass null this will set username,password.</param>
        /// <returns>return value is either true or false, if false then error is there else not.</returns>
        public bool CreateImapClient(out Imap p_objClient)
        {
            bool m_bCheckVal = false;
            p_objClient = null;
            try
            {
                m_objAppLogFile.Error("BackupEmailProgress -->CreateImapClient(out Imap p_objClient) Method Started.");
                // Creates a client that is not yet connected. Connecting and logging in are left
                // to ConnectToImapServer.
                p_objClient = new Imap();

                // Port 993 with SSL is the standard IMAP over TLS setting, fixed here for every
                // client.
                p_objClient.Port = 993;
                p_objClient.Ssl = true;
                // The result turns true before PeekMode is set, so true only means that the client
                // object was created and configured this far.
                m_bCheckVal = true;
                // Peek mode fetches messages without setting the Seen flag, so downloading leaves
                // each mail's read state on the server unchanged.
                p_objClient.PeekMode = true;
                m_objAppLogFile.Error("BackupEmailProgress -->CreateImapClient(out Imap p_objClient) Succesfully out.");
            }
            catch (Exception ee)
            {
                m_objAppLogFile.Error("BackupEmailProgress -->CreateImapClient(out Imap p_objClient) Error in method.");
                m_objLogFile.Error("BackupEmailProgress-->CreateImapClient()", ee);
            }
            return m_bCheckVal;
        }

        /// <summary>
        /// this is a  mehtod to get search string from the date.
        /// </summary>
        /// <param name="dtFromDate">dtFromDate is to pass from date.</param>
        /// <param name="dtToDate">dtToDate is to pass to date.</param>
        /// <returns>we will return the search string.. ex. BEFORE 02-OCT-2006.</returns>
        public string getFilterString(DateTime dtFromDate, DateTime dtToDate)
        {
            string strReturn = null;
            try
            {
                m_objAppLogFile.Error("BackupEmailProgress -->getFilterString Method Started.");

                // CompareTo compares the full DateTime, including the time of day. So the
                // single-day SENTON form needs both arguments to be identical, while two different
                // times on the same day take the range form. For example, 5 Oct 2006 for both
                // gives SENTON 5-OCT-2006.
                if (dtFromDate.CompareTo(dtToDate) == 0)
                {
                    strReturn = "SENTON " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year.ToString();
                }
                else
                {
                    // In IMAP, BEFORE excludes the named day. A range from 5 Oct 2006 to 7 Oct
                    // 2006 gives SINCE 5-OCT-2006 BEFORE 7-OCT-2006, which matches mails of the
                    // 5th and 6th only.
                    strReturn = "SINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year.ToString()
                                + " BEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year.ToString();
                }
                m_objAppLogFile.Error("BackupEmailProgress -->getFilterString Sucessfully Out from Method ");
            }
            catch (Exception ee)
            {
                m_objAppLogFile.Error("BackupEmailProgress -->getFilterString Error in Method.");
                m_objLogFile.Error("BackupEmailProgress-->getFilterString()  Error due to:-" + ee.Message);
                m_objLogFile.Error(ee.StackTrace);
            }
            return strReturn;
        }
        /// <summary>
        /// this is an overloaded method for the start ,which will delete the mails as when it is downloaded.
        /// </summary>
        /// <param name="dtFromDate">pass the from date.</param>
        /// <param name="dtToDate">pass the to date.</param>
        /// <param name="headerandbody">pass false, if only headers are to be processed.</param>
        /// <param name="DeleteFlag">pass true, if mails are to be deleted once downloaded.</param>
        /// <returns>it will return true,if operatin is successful.</returns>
        public bool Start(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, OUTPUT_MAILSTORE_TYPE sOutputFormat, bool DeleteFlag)
        {
            try
            {
                // The flag stays set on the instance after this call, so a later four-argument
                // Start on the same instance also runs in delete mode.
                this.f_bIsDelete = DeleteFlag;
                return this.Start(dtFromDate, dtToDate, headerandbody, sOutputFormat);
            }
            catch (Exception ee)
            {
                m_objLogFile.Error("BackupEmailProgress-->Start()  Error due to:-" + ee.Message);
            }
            return false;
        }


        /// <summary>
        /// this is a method to start the Backup process.
        /// </summary>
        /// <param name="dtFromDate">the start of the date range.</param>
        /// <param name="dtToDate">the end of the date range.</param>
        /// <param name="headerandbody">pass false, if only headers are to be processed.</param>
        /// <returns>returns true if everything goes fine, else returns false.</returns>
        public bool Start(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, OUTPUT_MAILSTORE_TYPE sOutputFormat)
        {
            bool success = false;
            // Cleared on entry, so LastErrorMessage only reflects what this run records.
            f_strErrorMessage = null;
            Imap imapClient = null;
            // Stored on the instance for generateEMLPath and SaveEmlFromMSetNew, which run later
            // within this call.
            f_strOutputFormat = sOutputFormat;
            //this is use to create folders path.
            m_InvalidCharSet = System.IO.Path.GetInvalidFileNameChars();


            try
            {
                try
                {
                    m_objAppLogFile.Error("BackupEmailProgress -->Start() Method Started.");
                    CreateImapClient(out imapClient);
                    // A failed connection or login ends the run before anything is listed. The
                    // finally block below still runs on this path.
                    if (!ConnectToImapServer(ref imapClient, this.f_strUserName, f_strPassword))
                    {
                        f_strErrorMessage = imapClient.LastErrorText;
                        m_objLogFile.Error("BackupEmailProgressStart()Unable to Connect To Server");
                        f_bInvalidCredentials = true;
                        return false;
                    }
                    // Runs after a successful login, so the store path event only fires for an
                    // account that connected.
                    CreateOutPutFileFromUserName(this.f_strUserName, sOutputFormat);

                    // Each run builds a new root mailbox with a random ID, so folders from
                    // different runs never share a parent ID.
                    this.m_objGlobalMailBoxID = new MailboxID();
                    this.m_objGlobalMailBoxID.m_strMailboxID = Guid.NewGuid().ToString();
                    this.m_objGlobalMailBoxID.m_strReaderID = "";
                    this.m_objGlobalMailBox = new Mailbox(this.m_objGlobalMailBoxID, "Personel Folder");
                    // An earlier Start released the folder caches when it ended.
                    this.m_htMailBoxMaintainer = new Hashtable();
                    this.m_htChileParentFolderMaintainer = new Hashtable();

                    //To get Folders   
                    Mailboxes mailBoxNames = getAllFolders(imapClient, f_strNewPath);
                    // A null top-level listing skips all mailbox work, and the method returns the
                    // initial success value, false.
                    if (mailBoxNames != null)
                    {
                        m_objAppLogFile.Error("BackupEmailProgress -->Start() All folder Retrived sucessfully.");

                        // Each mailbox has its own try block. An exception in one mailbox raises a
                        // folder error for it, and the loop moves on to the next.
                        for (int i = 0; i < mailBoxNames.Count; i++)
                        {
                            // Counts reconnect attempts for selecting this mailbox, up to 10.
                            int iSendeTry = 0;
                            try
                            {
                                // The count starts again at zero for each mailbox, so the 25-mail
                                // limit applies to each mailbox separately.
                                m_iMailCount = 0;
                                f_strFolderName = null;
                                bool bFolderSelected = false;
                                // Loops until the mailbox is selected, skipped or given up on.
                                // Only a successful select sets bFolderSelected and lets the
                                // mailbox be processed.
                                while (true)
                                {
                                    f_strFolderName = mailBoxNames.GetName(i).ToString();
                                    success = imapClient.SelectMailbox(f_strFolderName);
                                    m_objAppLogFile.Error("BackupEmailProgress -->Start() *******************************************************************");
                                    m_objAppLogFile.Error("BackupEmailProgress -->Start() Selected mail box =: " + f_strFolderName);
                                    // The All Mail folder is always skipped, whether or not it was
                                    // selected. Both sides are lower-cased, so the match ignores
                                    // case.
                                    if (f_strFolderName.ToLower().Contains("[Gmail]/All Mail".ToLower()))
                                    {
                                        break;
                                    }
                                    else if (success == false)
                                    {
                                        m_objAppLogFile.Error("BackupEmailProgress -->Start() fail to open the mail box =: " + mailBoxNames.GetName(i).ToString());
                                        try
                                        {
                                            // A failed select of the bare [Gmail] parent ends the
                                            // loop quietly, with no retry and no error event.
                                            if (!f_strFolderName.Equals("[Gmail]"))
                                            {
                                                // Up to 10 retries. Each one sleeps, reconnects,
                                                // logs in again and goes back to the select. If
                                                // reconnecting throws, the attempts stop at once and
                                                // no folder error event is raised.
                                                if (iSendeTry < 10)
                                                {
                                                    try
                                                    {
                                                        m_objLogFile.Debug("Sleeping for 1 second");
                                                        Thread.Sleep(100);
                                                        iSendeTry++;
                                                        imapClient.Connect(Message.IMAP_SERVER_NAME);
                                                        imapClient.Login(f_strUserName, f_strPassword);
                                                        m_objLogFile.Debug("Attempt to reconnect to IMAP in start :" + iSendeTry);
                                                        continue;
                                                    }
                                                    catch (Exception ee)
                                                    {
                                                        m_objAppLogFile.Error("BackupEmailProgress -->Start() Selected mail box =: " + mailBoxNames.GetName(i).ToString());
                                                        m_objLogFile.Error("BackupEmailProgress-->Start()  Error due to:-  " + ee);
                                                        break;
                                                    }
                                                }

                                                // Reached once the 10 retries are used up. The
                                                // mailbox is reported as a folder error, its last
                                                // error text is logged, and the mailbox is skipped.
                                                if (OnMailReadEvent != null)
                                                    OnMailReadEvent(this, new OnMailReadEventArgs(f_strUserName, "imap.gmail.com", f_strFolderName, MessageClass.FOLDERERROR, null, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                                m_objLogFile.Error(imapClient.LastErrorText);
                                            }
                                            break;
                                        }
                                        catch (Exception ee)
                                        {
                                            m_objLogFile.Fatal("BackupEmailProgress-->Start()" + "Error in catch block 1 of Start()" + ee.Message);
                                            m_objLogFile.Fatal("Error in catch block 1 of Start()" + ee.StackTrace);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        bFolderSelected = true;
                                        break;
                                    }
                                }
                                // Mailboxes that were skipped or could not be selected move on to
                                // the next one without changing any progress figure.
                                if (!bFolderSelected)
                                    continue;

                                // Integer share of the mailboxes reached. The third of 8 mailboxes
                                // (i = 2) gives 100 * 3 / 8 = 37.
                                f_iPercentageWhole = (100 * (i + 1)) / mailBoxNames.Count;
                                // Lists the selected mailbox's subfolders only to report how many
                                // there are in the folder event.
                                Mailboxes allSubFolders = getAllFolders(imapClient, f_strFolderName);
                                this.f_iSubFolderCount = allSubFolders.Count;
                                // UIDs, unlike sequence numbers, keep naming the same messages
                                // across the reconnects that the fetch loops may perform.
                                bool uidRequired = true;
                                string searchString = "";

                                // A range of zero or more whole days is searched by date, and a To
                                // date more than a day before the From date searches ALL.
                                // TimeSpan.Days truncates, so a To date only a few hours earlier
                                // still counts as 0 days and uses the date filter.
                                TimeSpan tsRangeDate = dtToDate.Subtract(dtFromDate);
                                if (tsRangeDate.Days >= 0)
                                {
                                    searchString = getFilterString(dtFromDate, dtToDate);
                                }
                                else
                                {
                                    searchString = "ALL";
                                }
                                try
                                {
                                    bool bMakeFilterLarge = false;
                                    MessageSet opoMessageSet = null;
                                    // For a single day, the whole mailbox is searched as ALL
                                    // first. Only at 500 messages or more is that set replaced by
                                    // the server-side SENTON search. For example, a mailbox of 120
                                    // messages keeps the ALL set, and IterateMails then checks
                                    // each email's day itself.
                                    if (searchString.Contains("SENTON"))
                                    {
                                        opoMessageSet = imapClient.Search("ALL", uidRequired);
                                        if (opoMessageSet.Count >= 500)
                                        {
                                            bMakeFilterLarge = true;
                                            opoMessageSet = imapClient.Search(searchString, uidRequired);
                                        }
                                    }
                                    else
                                    {
                                        opoMessageSet = imapClient.Search(searchString, uidRequired);
                                    }

                                    // A null set means the search failed and is reported as a
                                    // folder error. An empty set instead gets a folder read event.
                                    if (opoMessageSet != null)
                                    {
                                        m_objAppLogFile.Error("BackupEmailProgress -->Start() All mails retrived sucessfully. total count= " + opoMessageSet.Count);
                                        if (opoMessageSet.Count != 0)
                                        {

                                            // Builds the folder key from the IMAP name by
                                            // prefixing two backslashes and turning each slash
                                            // into a backslash. For example, Work/Projects becomes
                                            // two backslashes, Work, a backslash and Projects.
                                            String folderNameKeyForMap = "\\\\" + f_strFolderName.Replace("/", "\\");

                                            //this will mapped the outlook and gamil misssing folder
                                            //GMAIL                                                         OUTLOOK
                                            // \\[Gmail]\Drafts                                          ( \\Drafts)	
                                            // \\[Gmail]\Sent Mail										 ( \\Sent Items)
                                            // \\[Gmail]\Trash											 ( \\Deleted Items)
                                            // \\[Gmail]\Spam											 ( \\Junk E-mail)
                                            // \\[Gmail]\Important										 ( \\Important)
                                            MappedGMailFolderWithOutlook(ref folderNameKeyForMap);

                                            // After this the key ends in a backslash and holds no
                                            // invalid path characters. This one form serves as
                                            // both the cache key and the Folder path.
                                            RemoveInvalidCharFromPath(ref folderNameKeyForMap);

                                            try
                                            {
                                                // Keeps only the last segment as the display name,
                                                // so [Gmail]/Sent Mail becomes Sent Mail. When there
                                                // is no slash, LastIndexOf gives -1, the start index
                                                // becomes 0 and the whole name is kept.
                                                f_strFolderName = f_strFolderName.Substring(f_strFolderName.LastIndexOf("/") + 1);
                                            }
                                            catch (Exception)
                                            {
                                                f_strFolderName = f_strFolderName;
                                            }

                                            // The display name is cleaned separately because it is
                                            // passed down to generateEMLPath, which uses it as a
                                            // folder name on disk for .eml output.
                                            RemoveInvalidCharFromName(ref f_strFolderName);
                                            // An existing Folder for the same key is reused, so
                                            // two mailboxes that map to one key feed one Folder
                                            // object.
                                            if (this.m_htChileParentFolderMaintainer.Contains(folderNameKeyForMap))
                                                this.m_objFoundFolder = (Folder)this.m_htChileParentFolderMaintainer[folderNameKeyForMap];
                                            else
                                            {
                                                //craete new FolderID and folder
                                                FolderID m_objFolderID = new FolderID();
                                                // New folders hang directly under the run's root
                                                // mailbox. The nesting is kept only in the backslash
                                                // path, not in the parent IDs.
                                                m_objFolderID.m_objMailboxId = this.m_objGlobalMailBox.m_objMailboxID;
                                                m_objFolderID.m_strFolderID = Guid.NewGuid().ToString();


                                                this.m_objFoundFolder = new TORTEZA.SysMessagingItems.Folder();
                                                m_objFoundFolder.m_folderPath = folderNameKeyForMap;
                                                m_objFoundFolder.m_FolderType = FolderType.ORDINARY;
                                                m_objFoundFolder.m_objFolderID = m_objFolderID;
                                                m_objFoundFolder.m_parentFolderID = this.m_objGlobalMailBox.m_objMailboxID.m_strMailboxID;
                                                m_objFoundFolder.m_strFolderName = f_strFolderName;
                                                m_objFoundFolder.m_strMailboxName = m_objGlobalMailBox.m_strMailboxName;
                                                m_htChileParentFolderMaintainer.Add(this.m_objFoundFolder.m_folderPath, this.m_objFoundFolder);
                                            }

                                            // Picks the loop. Headers-only runs use the header
                                            // loop. A single day still held as the ALL set uses
                                            // the per-email day check. Everything else, including
                                            // a large single day already filtered by the server,
                                            // uses the plain loop.
                                            if (headerandbody == false)
                                            {
                                                retrieveHeaders(opoMessageSet, imapClient, f_strFolderName);

                                            }
                                            else if (searchString.Contains("SENTON") && bMakeFilterLarge == false)
                                            {
                                                retrieveandCreateEmailClObject(opoMessageSet, imapClient, f_strFolderName, dtFromDate);
                                            }
                                            else
                                            {
                                                retrieveandCreateEmailClObject(opoMessageSet, imapClient, f_strFolderName);
                                            }
                                        }
                                        else
                                        {
                                            // Raised for a mailbox with no matching messages, in
                                            // addition to the folder event raised after this try
                                            // block.
                                            if (OnFolderReadEvent != null)
                                            {
                                                OnFolderReadEvent(this, new OnFolderReadEventArgs(f_strUserName, "imap.gmail.com", f_strFolderName, f_strNewPath, mailBoxNames.Count, f_iSubFolderCount, f_strMessage, f_iPercentageFolder += f_iPercentageFolder));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (OnMailReadEvent != null)
                                            OnMailReadEvent(this, new OnMailReadEventArgs(f_strUserName, "imap.gmail.com", f_strFolderName, MessageClass.FOLDERERROR, null, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                    }
                                }
                                catch (Exception ee)
                                {
                                    m_objLogFile.Fatal("BackupEmailProgress-->Start()" + "   Error in for loop of dates on start" + ee.Message);
                                    m_objLogFile.Fatal("BackupEmailProgress-->Start()" + "  Error in for loop of dates on start" + ee.StackTrace);

                                }
                                // Set after every selected mailbox, even when its search or
                                // download failed inside the inner try.
                                success = true;

                                if (OnFolderReadEvent != null)
                                {
                                    OnFolderReadEvent(this, new OnFolderReadEventArgs(f_strUserName, "imap.gmail.com", f_strFolderName, f_strNewPath, mailBoxNames.Count, f_iSubFolderCount, f_strMessage, f_iPercentageFolder));
                                }
                            }
                            catch (Exception ee)
                            {
                                m_objLogFile.Fatal("BackupEmailProgress-->Start()" + "Error in for loop on start" + ee.Message);
                                m_objLogFile.Fatal("BackupEmailProgress-->Start()" + "Error in for loop on start" + ee.StackTrace);

                                try
                                {
                                    String strFolderName = "";
                                    strFolderName = mailBoxNames.GetName(i).ToString();

                                    if (OnMailReadEvent != null)
                                        OnMailReadEvent(this, new OnMailReadEventArgs(f_strUserName, "imap.gmail.com", strFolderName, MessageClass.FOLDERERROR, null, f_iPercentageWhole, Convert.ToString(m_dRate)));

                                }
                                catch (Exception sss)
                                {
                                    m_objLogFile.Fatal("BackupEmailProgress-->Start()" + "Error in catch block of Start()" + sss.Message);
                                    m_objLogFile.Fatal("BackupEmailProgress-->Start()" + "Error in catch block of Start()" + sss.StackTrace);
                                }
                            }
                        }
                        // One closing progress event after the mailbox loop, sent only when the
                        // listing was not null.
                        if (OnProgressEvent != null)
                            OnProgressEvent(this, new OnProgressEventArgs(f_strUserName, f_strMessage, f_iPercentageWhole += f_iPercentageWhole));
                    }

                    m_objAppLogFile.Error("BackupEmailProgress -->Start() Sucessfully out from Method.");

                }
                catch (Exception ee)
                {
                    m_objAppLogFile.Error("BackupEmailProgress -->Start() Error in last Try catch.");
                    m_objLogFile.Fatal("BackupEmailProgress-->Start()" + ee.Message);
                    m_objLogFile.Fatal("BackupEmailProgress-->Start()" + ee.StackTrace);
                }
            }
            finally
            {
                // Runs on every exit, including a failed login. Afterwards the hashtables and
                // mailbox objects are null until the next Start makes them again.
                this.m_objGlobalMailBox = null;
                this.m_objGlobalMailBoxID = null;
                this.m_htChileParentFolderMaintainer = null;
                this.m_htMailBoxMaintainer = null;
                this.m_objFoundFolder = null;
                imapClient.Disconnect();
            }
            // A failed login has already returned false. Otherwise the result is whatever the last
            // mailbox in the list left behind: true after a processed mailbox, or the
            // SelectMailbox result for one that was skipped or could not be opened.
            return success;
        }
        internal Mailboxes getAllFolders(Imap imap, string FPath)
        {
            Mailboxes mailBoxNames = null;
            string FP, FRef;
            // In IMAP LIST, the * wildcard matches any characters, including the hierarchy
            // separator, so every level below the reference is listed. With an empty reference,
            // every mailbox in the account is returned.
            FP = "*";
            FRef = FPath;

            try
            {
                // A failed listing is logged and returns null. Start tests for null only on the
                // top-level listing.
                mailBoxNames = imap.ListMailboxes(FRef, FP);
                if (mailBoxNames == null)
                    return null;


            }
            catch (Exception ee)
            {
                m_objLogFile.Fatal("BackupEmailProgress-->getAllFolders() Error while getting All folders due to:= " + ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);

            }
            return mailBoxNames;
        }

        private void BackupEmail_OnFolderReadEvent(Object sender, OnFolderReadEventArgs ee)
        {
            // Passes a folder read event on to this instance's subscribers and logs any exception
            // a handler throws instead of passing it on.
            try
            {
                if (OnFolderReadEvent != null)
                    OnFolderReadEvent(sender, ee);

            }
            catch (Exception ee1)
            {
                m_objLogFile.Fatal("BackupEmailProgress-->BackupEmail_OnFolderReadEvent()" + "  Error due to:- " + ee1.Message);
            }
        }
        #endregion GmailFunctions And PST FUNCTIONS

        #region IterateMails
        /// <summary>
        /// this Method will return true if mails are saved sucessfully.
        /// </summary>
        /// <param name="ms">it will pass message set to fetch mail. </param>
        /// <param name="fName">folder name.</param>
        /// <param name="impClient">intilize connection Imapobject. it must be connected</param>
        /// <param name="UName">user name</param>
        /// <param name="PassWord">password</param>
        /// <returns></returns>
        public bool IterateMails(MessageSet ms, string fName, Imap impClient, String UName, String PassWord)
        {
            try
            {
                // Calls the full overload with the one-day filter switched off, so the date passed
                // is never compared. Any exception is logged and reported as false.
                DateTime nonCheckToDate = new DateTime(1985, 07, 23);
                return IterateMails(ms, fName, impClient, UName, PassWord, false, nonCheckToDate);
            }
            catch (Exception ee)
            {
                m_objLogFile.Fatal("BackupEmailProgress-->IterateMails()" + ee.Message);
                m_objLogFile.Fatal("BackupEmailProgress-->IterateMails()" + ee.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// this Method will return true if mails are saved sucessfully.
        /// </summary>
        /// <param name="p_InputMessageSet">it will pass message set to fetch mail. </param>
        /// <param name="p_FolderToProcess">folder name.</param>
        /// <param name="p_ImpClient">intilize connection Imapobject. it must be connected</param>
        /// <param name="p_strUsreName">user name</param>
        /// <param name="p_strPassWord">password</param>
        /// <returns></returns>
        public bool IterateMails(MessageSet p_InputMessageSet, string p_FolderToProcess, Imap p_ImpClient, String p_strUsreName, String p_strPassWord, bool p_bOnlyOneDay, DateTime p_dtOneDay)
        {
            {
                // On the normal finish the method returns through the n == 0 branch below while
                // this is still false. It is set true only when the outer loop ends by itself,
                // which happens when the input is empty or when every remaining message was
                // filtered out.
                bool bRetValue = false;
                // The input set is never changed here, so its count also serves as the total from
                // which the remaining count is worked out.
                int originalTotalCount = p_InputMessageSet.Count;
                int n = p_InputMessageSet.Count;

                // Never increased, so full-batch progress events always send 10 and the remainder
                // branch sends 0.
                var EmailsBundleDownloaded = 0;

                // Index of the next unprocessed message in the input set. It carries over from the
                // full-batch pass into the remainder pass.
                int starts = 0;

                // Delete mode handles one message per batch, so each copy to the Trash covers a
                // single mail. The smaller size stays on the instance for later calls.
                if (f_bIsDelete == true) m_iBundelSize = 1;
                int i;
                EmailBundle emailBundle = new EmailBundle();
                Email email = null;
                int totalParts;
                int ends;
                int j;
                try
                {
                    m_objAppLogFile.Error("BackupEmailProgress -->IterateMails(MessageSet ms, string fName, Imap impClient, String UName, String PassWord , bool onlyOneDay , DateTime dtOneDay ) Method started.");
                    // Each pass runs either all full batches or the remainder. With 12 messages
                    // and batches of 5, the first pass fetches indexes 0 to 4 and 5 to 9, leaving
                    // n = 12 - 10 = 2. The second pass fetches 10 and 11 from starts and ends with
                    // n = 0.
                    while (n > 0)
                    {
                        try
                        {
                            emailBundle = new EmailBundle();
                            email = null;
                            // When n is below the batch size, this is 0 and the remainder branch
                            // runs.
                            totalParts = n / m_iBundelSize;
                            f_intTotalParts = totalParts + 1;
                            // Integer share per batch. With 12 messages, totalParts is 2,
                            // f_intTotalParts is 3, and 5 / 3 gives 1.
                            f_iPercentageFolder = m_iBundelSize / f_intTotalParts;
                            f_strMessage = "Downloading.";

                            if (totalParts == 0)
                            {
                                int iSendeTry = 0;
                                bool bNothingToProcess = false;
                                MessageSet partsToProcess1 = null;
                                EmailBundle emailBundleHeader = null;
                                EmailBundle emailBundleBody = null;

                                // Builds the remainder set from starts again on every retry, so a
                                // reconnect begins again with the same messages.
                                while (true)
                                {
                                    partsToProcess1 = new MessageSet();
                                    i = p_InputMessageSet.Count;
                                    for (j = starts; j < i; j++)
                                    {
                                        int k = p_InputMessageSet.GetId(j);
                                        partsToProcess1.InsertId(k);
                                    }

                                    // Fetches the bundle once to read the dates, then removes
                                    // every id whose email falls on a different calendar day. The
                                    // oo-th email of the bundle is paired with the m-th id of the
                                    // input set. An error while checking is logged and leaves the
                                    // set partly filtered.
                                    if (p_bOnlyOneDay)
                                    {
                                        int oo = 0;
                                        try
                                        {
                                            emailBundle = p_ImpClient.FetchBundle(partsToProcess1);
                                            for (int m = starts; m < i; m++, oo++)
                                            {
                                                email = emailBundle.GetEmail(oo);
                                                if (email.EmailDate.Day == p_dtOneDay.Day
                                                    && email.EmailDate.Month == p_dtOneDay.Month
                                                    && email.EmailDate.Year == p_dtOneDay.Year)
                                                {
                                                    continue;
                                                }
                                                partsToProcess1.RemoveId(p_InputMessageSet.GetId(m));
                                            }
                                        }
                                        catch (Exception EE)
                                        {
                                            m_objLogFile.Error("BackupEmailProgressIterateMails(MessageSet ms, string fName, Imap impClient, String UName, String PassWord , bool onlyOneDay , DateTime dtOneDay )" + " " + " Error due to :-" + EE.Message);
                                        }
                                    }

                                    emailBundleHeader = new EmailBundle();
                                    emailBundleBody = new EmailBundle();
                                    // Every message was filtered out. n becomes the original count
                                    // minus the full count, which is 0, so the continue below ends
                                    // the outer loop.
                                    if (partsToProcess1.Count == 0)
                                    {
                                        i = p_InputMessageSet.Count;
                                        n = originalTotalCount - i;
                                        bNothingToProcess = true;
                                        break;
                                    }

                                    // Headers and full bodies are fetched separately. The header
                                    // bundle drives the save loop and supplies the subject when a
                                    // body is missing.
                                    emailBundleHeader = p_ImpClient.FetchHeaders(partsToProcess1);
                                    emailBundleBody = p_ImpClient.FetchBundle(partsToProcess1);
                                    // An empty or short body bundle is treated as a dropped
                                    // connection. Up to 10 times, the client reconnects, logs in,
                                    // selects the current mailbox again and fetches again. After
                                    // that, a NetworkInterrupt event is raised and whatever
                                    // arrived is still saved.
                                    if (emailBundleBody.MessageCount == 0 || (emailBundleBody.MessageCount < emailBundleHeader.MessageCount))
                                    {
                                        if (iSendeTry < 10)
                                        {
                                            m_objLogFile.Debug("Sleeping for 1 second");
                                            Thread.Sleep(100);
                                            iSendeTry++;
                                            p_ImpClient.Connect(Message.IMAP_SERVER_NAME);
                                            p_ImpClient.Login(p_strUsreName, p_strPassWord);
                                            p_ImpClient.SelectMailbox(f_strFolderName);
                                            m_objLogFile.Debug("Attempt to reconnect to IMAP:" + iSendeTry);
                                            continue;
                                        }
                                        if (OnMailReadEvent != null)
                                            OnMailReadEvent(this, new OnMailReadEventArgs(p_strUsreName, "imap.gmail.com", f_strFolderName, "NetworkInterrupt", null, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                    }
                                    break;
                                }
                                if (bNothingToProcess)
                                    continue;

                                //this is to limit it to 25 mails.
                                if (PrinoVex.Gadgets.Util.IsFullVersion() == false && m_iMailCount > 25)
                                    return true;

                                // The whole input set is passed along, but saving walks only the
                                // two fetched bundles.
                                bool bWriteOK = SaveEmlFromMSetNew(p_ImpClient, emailBundleBody, p_FolderToProcess, p_strUsreName, p_strPassWord, p_InputMessageSet, emailBundleHeader);

                                // Only a true result copies the batch to the Trash, and the save
                                // method can only return true in delete mode. The copy covers
                                // every id in the batch.
                                if (bWriteOK)
                                    CopyMailsToTrash(partsToProcess1, p_ImpClient);

                                if (OnProgressEvent != null)
                                    OnProgressEvent(this, new OnProgressEventArgs(f_strUserName, f_strMessage, EmailsBundleDownloaded));
                                // Sets i to the full count, so the calculation below leaves n at 0
                                // and this folder finishes.
                                i = p_InputMessageSet.Count;
                            }
                            else
                            {
                                int iSendeTry = 0;
                                // Tracks which batch the retry count belongs to. Retries of the
                                // same batch keep counting, and a new batch starts again from 0.
                                int iLoopTry = 0;
                                for (int loopIndex = 1; loopIndex <= totalParts; loopIndex++)
                                {
                                    if (iLoopTry != loopIndex)
                                        iSendeTry = 0;

                                    iLoopTry = loopIndex;

                                    // Exclusive end index of this batch. With starts at 5 and a
                                    // size of 5, the batch covers indexes 5 to 9.
                                    i = starts + m_iBundelSize;

                                    MessageSet partsToProcessVersion2 = new MessageSet();
                                    MessageSet ms1 = new MessageSet();
                                    for (j = starts; j < i; j++)
                                    {
                                        int k = p_InputMessageSet.GetId(j);
                                        partsToProcessVersion2.InsertId(k);
                                        try
                                        {
                                            ms1.InsertId(k);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                    // Same day filter as in the remainder branch, except that
                                    // errors here are ignored without logging.
                                    if (p_bOnlyOneDay)
                                    {
                                        int oo = 0;
                                        try
                                        {
                                            emailBundle = p_ImpClient.FetchBundle(partsToProcessVersion2);
                                            for (int m = starts; m < i; m++, oo++)
                                            {
                                                email = emailBundle.GetEmail(oo);
                                                if (email.EmailDate.Day == p_dtOneDay.Day
                                                    && email.EmailDate.Month == p_dtOneDay.Month
                                                    && email.EmailDate.Year == p_dtOneDay.Year)
                                                {
                                                    continue;
                                                }
                                                partsToProcessVersion2.RemoveId(p_InputMessageSet.GetId(m));
                                                ms1.RemoveId(p_InputMessageSet.GetId(m));
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    EmailBundle emailBundleHeader = new EmailBundle();
                                    EmailBundle emailBundleBody = new EmailBundle();
                                    // A batch emptied by the day filter is skipped by moving
                                    // starts past it, with no fetch and no save.
                                    if (partsToProcessVersion2.Count == 0)
                                    {
                                        starts = i;
                                        continue;
                                    }

                                    emailBundleHeader = p_ImpClient.FetchHeaders(partsToProcessVersion2);
                                    emailBundleBody = p_ImpClient.FetchBundle(partsToProcessVersion2);
                                    //this is to check the network connection.
                                    if (emailBundleBody.MessageCount == 0 || (emailBundleBody.MessageCount < emailBundleHeader.MessageCount))
                                    {
                                        // A retry reuses the same batch, because loopIndex is
                                        // decreased before the continue, and the pause here is 5
                                        // seconds. After 10 tries the batch is saved as fetched,
                                        // together with a NetworkInterrupt event.
                                        if (iSendeTry < 10)
                                        {
                                            m_objLogFile.Debug("Sleeping for 1 second");
                                            Thread.Sleep(5000);
                                            loopIndex--;
                                            iSendeTry++;
                                            p_ImpClient.Connect(Message.IMAP_SERVER_NAME);
                                            p_ImpClient.Login(p_strUsreName, p_strPassWord);
                                            p_ImpClient.SelectMailbox(f_strFolderName);
                                            m_objLogFile.Debug("Attempt to reconnect to IMAP:" + iSendeTry);
                                            continue;
                                        }
                                        if (OnMailReadEvent != null)
                                            OnMailReadEvent(this, new OnMailReadEventArgs(p_strUsreName, "imap.gmail.com", f_strFolderName, "NetworkInterrupt", null, f_iPercentageWhole, Convert.ToString(m_dRate)));

                                    }
                                    bool bWriteOK = SaveEmlFromMSetNew(p_ImpClient, emailBundleBody, p_FolderToProcess, p_strUsreName, p_strPassWord, p_InputMessageSet, emailBundleHeader);
                                    if (bWriteOK)
                                        CopyMailsToTrash(partsToProcessVersion2, p_ImpClient);

                                    //putting Ends=start, its important because I assume that all the mails in a bundle are proccessed
                                    ends = i;
                                    starts = ends;
                                    //this is to limit it to 25 mails.
                                    if (PrinoVex.Gadgets.Util.IsFullVersion() == false && m_iMailCount > 25)
                                        return true;

                                    if (OnProgressEvent != null)
                                    {
                                        if (EmailsBundleDownloaded < 10)
                                            OnProgressEvent(this, new OnProgressEventArgs(f_strUserName, f_strMessage, 10));
                                        else
                                            OnProgressEvent(this, new OnProgressEventArgs(f_strUserName, f_strMessage, EmailsBundleDownloaded));
                                    }
                                }

                                // Number of messages covered by the full batches. The remainder
                                // pass starts from there; with 12 messages and a size of 5, that
                                // is 2 * 5 = 10.
                                i = (int)totalParts * m_iBundelSize;
                            }
                            // Messages left after this pass. Zero means the folder is finished and
                            // the method returns.
                            n = originalTotalCount - i;
                            i = n;
                            if (i == 0)
                            {
                                if (OnProgressEvent != null)
                                    OnProgressEvent(this, new OnProgressEventArgs(p_FolderToProcess, f_strMessage, f_iPercentageWhole));
                                return bRetValue;
                            }
                            if (OnProgressEvent != null)
                                OnProgressEvent(this, new OnProgressEventArgs(p_FolderToProcess, f_strMessage, f_iPercentageWhole += f_iPercentageWhole));

                        }
                        catch (Exception ee)
                        {
                            // An exception during a pass is reported as a folder error and logged,
                            // and the outer loop carries on with n unchanged.
                            bRetValue = false;
                            try
                            {
                                if (OnMailReadEvent != null)
                                    OnMailReadEvent(this, new OnMailReadEventArgs(f_strUserName, "imap.gmail.com", p_FolderToProcess, MessageClass.FOLDERERROR, null, f_iPercentageWhole, Convert.ToString(m_dRate)));
                            }
                            catch (Exception yy)
                            {
                                m_objLogFile.Fatal("BackupEmailProgress-->IterateMails(MessageSet ms, string fName, Imap impClient, String UName, String PassWord , bool onlyOneDay , DateTime dtOneDay )" + yy.Message);
                                m_objLogFile.Fatal(yy.StackTrace);
                            }
                            m_objLogFile.Fatal("BackupEmailProgress-->IterateMails(MessageSet ms, string fName, Imap impClient, String UName, String PassWord , bool onlyOneDay , DateTime dtOneDay )" + ee.Message);
                            m_objLogFile.Fatal(ee.StackTrace);
                        }
                    }
                    bRetValue = true;
                }
                catch (Exception ee)
                {
                    bRetValue = false;
                    try
                    {
                        if (OnMailReadEvent != null)
                            OnMailReadEvent(this, new OnMailReadEventArgs(f_strUserName, "imap.gmail.com", p_FolderToProcess, MessageClass.FOLDERERROR, null, f_iPercentageWhole, Convert.ToString(m_dRate)));
                    }
                    catch (Exception erere)
                    {
                        m_objLogFile.Fatal("BackupEmailProgress-->IterateMails(MessageSet ms, string fName, Imap impClient, String UName, String PassWord , bool onlyOneDay , DateTime dtOneDay )" + "  Error while generating OnMailReadEvent due to:-" + erere.Message);
                        m_objLogFile.Fatal(erere.StackTrace);
                    }
                    m_objLogFile.Fatal("BackupEmailProgress-->IterateMails(MessageSet ms, string fName, Imap impClient, String UName, String PassWord , bool onlyOneDay , DateTime dtOneDay )" + "  Error while iterating emails due to:-" + ee.Message);
                    m_objLogFile.Fatal(ee.StackTrace);
                }
                return bRetValue;

            }

        }

        /// <summary>
        /// This Method will retrieve only header . It will neither set seen no or unseen.
        /// </summary>
        /// <param name="ms">Pass message set.</param>
        /// <param name="fName">Pass folder name</param>
        /// <param name="impClient">Pass the connected Imap object.</param>
        /// <returns></returns>
        public bool IterateHeaders(MessageSet ms, string fName, Imap impClient, String UName, String PassWord)
        {


            // On the normal finish the method returns through the n == 0 branch while this is
            // still false. Only an empty input set skips the loop and returns true. A null header
            // bundle returns false at once.
            bool loopResult = false;
            EmailBundle emailBundleHeader = new EmailBundle();
            int headerOriginal = ms.Count;
            int n = ms.Count;

            try
            {
                m_objAppLogFile.Error("BackupEmailProgress -->IterateHeaders() Method started.");
                while (n > 0)
                {

                    // Headers are fetched 50 at a time. With 120 messages, the first pass fetches
                    // indexes 0 to 49 and 50 to 99, leaving n = 120 - 100 = 20. The second pass
                    // fetches 100 to 119 and ends the loop.
                    int totalParts = n / 50;
                    f_intTotalParts = totalParts + 1;
                    // Integer percent per batch. With 120 messages, f_intTotalParts is 3 and 100 /
                    // 3 gives 33.
                    f_iPercentageFolder = 100 / f_intTotalParts;

                    f_strMessage = "Downloading.";

                    int i;
                    if (totalParts == 0)
                    {
                        // After the batches of an earlier pass, only the messages they left are fetched.
                        MessageSet partsRemaining = ms;
                        if (n < headerOriginal)
                        {
                            partsRemaining = new MessageSet();
                            for (int j = headerOriginal - n; j < headerOriginal; j++)
                                partsRemaining.InsertId(ms.GetId(j));
                        }
                        emailBundleHeader = impClient.FetchHeaders(partsRemaining);
                        // A null header bundle ends the whole method with false and skips the
                        // closing progress event.
                        if (emailBundleHeader == null) { return loopResult; }
                        bool bWriteOK = SaveEmlFromMSet(impClient, emailBundleHeader, fName, UName, PassWord, ms);
                        if (bWriteOK)
                            CopyMailsToTrash(partsRemaining, impClient);


                        if (PrinoVex.Gadgets.Util.IsFullVersion() == false && m_iMailCount > 25)
                            return true;

                        if (OnProgressEvent != null)
                            OnProgressEvent(this, new OnProgressEventArgs(f_strUserName, f_strMessage, f_iPercentageWhole));

                        //to get the number of messages that have been processed
                        i = ms.Count;


                    }
                    else
                    {

                        // The range carries across batches, so each batch fetches the next 50
                        // indexes of ms.
                        int starts = 0; int ends = 49;
                        for (int loopIndex = 1; loopIndex <= totalParts; loopIndex++)
                        {
                            MessageSet partsToProcess = new MessageSet();
                            for (int j = starts; j <= ends; j++)
                            {
                                int k = ms.GetId(j);
                                partsToProcess.InsertId(k);
                            }
                            emailBundleHeader = impClient.FetchHeaders(partsToProcess);

                            if (emailBundleHeader == null) { return loopResult; }

                            // Each batch of 50 is copied to the Trash only after a true save
                            // result. The save may stop early at the 25-mail limit and return
                            // false, in which case that batch is not copied.
                            bool bWriteOK = SaveEmlFromMSet(impClient, emailBundleHeader, fName, UName, PassWord, partsToProcess);
                            if (bWriteOK)
                                CopyMailsToTrash(partsToProcess, impClient);

                            if (PrinoVex.Gadgets.Util.IsFullVersion() == false && m_iMailCount > 25)
                                return true;

                            if (OnProgressEvent != null)
                                OnProgressEvent(this, new OnProgressEventArgs(f_strUserName, f_strMessage, starts));

                            starts = starts + 50;
                            ends = ends + 50;

                        }


                        // All full batches are done, so fewer than 50 messages are left for the
                        // next pass.
                        i = totalParts * 50;
                    }
                    n = headerOriginal - i;
                    i = n;
                    //if i is zero then all the messages have been processed
                    if (i == 0)
                    {
                        if (OnProgressEvent != null)
                            OnProgressEvent(this, new OnProgressEventArgs(fName, f_strMessage, f_iPercentageWhole));
                        return loopResult;
                    }

                    if (OnProgressEvent != null)
                        OnProgressEvent(this, new OnProgressEventArgs(fName, f_strMessage, f_iPercentageWhole += f_iPercentageWhole));


                }
                m_objAppLogFile.Error("BackupEmailProgress-->IterateHeaders() Sucessfully out from method.");
                loopResult = true;

            }
            catch (Exception ee)
            {
                loopResult = false;
                m_objAppLogFile.Error("BackupEmailProgress -->IterateHeaders() Sucessfully out from method.");
                m_objLogFile.Fatal("BackupEmailProgress-->IterateHeaders()" + " " + " Error while iterating emails due to " + ee.Message);
                m_objLogFile.Fatal("BackupEmailProgress-->IterateHeaders()" + "  StackStrace while iterating emails due to " + ee.StackTrace);

            }
            return loopResult;
        }
        /// <summary>
        /// this method is to save eml file.
        /// </summary>
        /// <param name="eBundle">this will pass eBundle. we get the eml file from this bundle object.</param>
        /// <param name="fname">the folder name to process.</param>
        /// <param name="userName">username and this will help us to generate eml path.</param>
        /// <param name="passWord">password.</param>
        /// <returns></returns>
        public bool SaveEmlFromMSet(Imap ImapClient, EmailBundle eBundle, string fname, String userName, String passWord, MessageSet mSet)
        {
            // Becomes true only in delete mode, once any mail reaches the deletion log line. After
            // that it stays true for the rest of the call unless the 25-mail limit returns false.
            bool bReturnValue = false;
            try
            {
                m_objAppLogFile.Error("BackupEmailProgress -->SaveEmlFromMSet() Method sterted.");
                int i = 0;

                // A single pass: the while loop always breaks after the for loop. A missing email
                // therefore leads to a reconnect and a skip, not a retry of that email.
                while (true)
                {
                    if (eBundle.MessageCount != 0)
                    {
                        for (int eBundleCount = i; eBundleCount < eBundle.MessageCount; eBundleCount++)
                        {
                            Boolean blError = false;
                            Email email = null;
                            Email emailMatch = null;
                            try
                            {
                                emailMatch = null;
                                email = null;
                                Stopwatch watch = new Stopwatch();
                                watch.Start();
                                try
                                {
                                    emailMatch = eBundle.GetEmail(eBundleCount);
                                    email = eBundle.GetEmail(eBundleCount);
                                }
                                catch (Exception EE)
                                {
                                    m_objAppLogFile.Error("BackupEmailProgress -->SaveEmlFromMSet() Error in Reading Email:- " + EE.Message);
                                    m_objLogFile.Error("BackupEmailProgress -->SaveEmlFromMSet() Error in Reading Email:- " + EE.Message);
                                }

                                // A null email means reading it from the bundle failed. The client
                                // connects and logs in again, and the loop moves on to the next
                                // email without a read event.
                                if (email == null)
                                {
                                    i = eBundleCount + 1;
                                    ImapClient.Connect(Message.IMAP_SERVER_NAME);
                                    ImapClient.Login(userName, passWord);
                                    continue;
                                }

                                EmailClass clInput = new EmailClass(email);
                                blError = false;
                                // Working out the path also raises OnWriteEmail with the EML type,
                                // so handlers see each header mail before it is counted.
                                string destinationPath3 = generateEMLPath(email, f_iYear, f_strNewPath, fname);
                                try
                                {
                                    if (f_bIsDelete == true)
                                    {
                                        {
                                            m_objLogFile.Fatal("Deleting Mail :-       count= "+ "(" + m_iDeleteCount++.ToString() + ")" + "    subject=" + email.Subject.ToString());
                                            bReturnValue = true;
                                        }
                                    }
                                }
                                catch (Exception ee)
                                {
                                    m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSet()" + "  Error while daleting emails due to " + ee.Message);
                                    m_objLogFile.Fatal(ee.StackTrace);
                                }
                                // Counts every mail that got this far, whether or not delete mode
                                // is on.
                                m_iMailCount++;
                                watch.Stop();
                                //this is to limit it to 25 mails.
                                if (PrinoVex.Gadgets.Util.IsFullVersion() == false && m_iMailCount > 25)
                                {
                                    // Stopping here returns false even in delete mode, so the
                                    // batch that crossed the limit is not copied to the Trash.
                                    return false;
                                }
                                try
                                {
                                    // Uses integer division: twice the MIME length in thousands,
                                    // divided by the elapsed whole seconds. A 40,000-character
                                    // MIME over 2,000 ms gives 80 / 2 = 40. Under 1,000 ms the
                                    // divisor is 0, which throws, is logged below and keeps the
                                    // previous rate.
                                    double currentProcessRate = ((email.GetMime().Length * 2) / 1000) / (watch.ElapsedMilliseconds / 1000);
                                    if (!Double.IsNaN(currentProcessRate) && !Double.IsInfinity(currentProcessRate))
                                        m_dRate = currentProcessRate;
                                }
                                catch (Exception ee)
                                {
                                    m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSet()" + "  Error while Updating rate count due to " + ee.Message);
                                }
                                if (OnMailReadEvent != null)
                                {
                                    // blError records that the read event went out, so the catch
                                    // below does not raise a second event for the same mail.
                                    blError = true;
                                    OnMailReadEvent(this, new OnMailReadEventArgs(userName, "imap.gmail.com", fname, destinationPath3, email, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                }

                            }
                            catch (Exception ee)
                            {
                                m_objAppLogFile.Error("BackupEmailProgress -->SaveEmlFromMSet() Error in inner catch block.");
                                try
                                {
                                    // The error event carries the subject in place of the server
                                    // name when the email was read and has a non-empty subject.
                                    if (blError == false)
                                    {
                                        if (OnMailReadEvent != null)
                                        {
                                            blError = true;
                                            string filesubject = "";
                                            if (emailMatch != null)
                                                filesubject = emailMatch.Subject;
                                            if (filesubject != "")
                                                OnMailReadEvent(this, new OnMailReadEventArgs(userName, filesubject, fname, "Error", email, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                            else
                                                OnMailReadEvent(this, new OnMailReadEventArgs(userName, "imap.gmail.com", fname, "Error", email, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                        }

                                    }
                                }
                                catch (Exception iee)
                                {
                                    m_objAppLogFile.Error("BackupEmailProgress -->SaveEmlFromMSet() Error in nexted try catch block.");
                                    m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSet()" + "  Error onReadMailEvent due to " + iee.Message);
                                    m_objLogFile.Error(iee.StackTrace);
                                }

                                m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSet()" + "Error due to " + ee.Message);
                                m_objLogFile.Fatal(ee.StackTrace);
                            }
                        }

                    }
                    break;
                }
                m_objAppLogFile.Error("BackupEmailProgress -->SaveEmlFromMSet() Sucessfully out from method.");
            }
            catch (Exception ee)
            {
                m_objAppLogFile.Error("BackupEmailProgress -->SaveEmlFromMSet() Error in last catch Block.");
                m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSet()" + "  Error due to " + ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
            }
            return bReturnValue;

        }



        /// <summary>
        /// this method is to save eml file.
        /// </summary>
        /// <param name="p_eBundle">this will pass eBundle. we get the eml file from this bundle object.</param>
        /// <param name="p_FolderNameToProces">the folder name to process.</param>
        /// <param name="p_strUserName">username and this will help us to generate eml path.</param>
        /// <param name="p_strUserPassWord">password.</param>
        /// <returns></returns>
        public bool SaveEmlFromMSetNew(Imap p_objImapClient, EmailBundle p_eBundle, string p_FolderNameToProces, String p_strUserName, String p_strUserPassWord, MessageSet p_MessageSetCollection, EmailBundle p_eBundleHeaders)
        {
            {
                // True only in delete mode, and only when the .eml file exists for the last mail
                // that set it. A failed PST or OST hand-off sets it back to false. IterateMails
                // copies the batch to the Trash only on true.
                bool bReturnValue = false;
                TORTEZA.Writer.CreateParams objParam = null;
                GenericMessageItem objGenericMessageItem = null;
                try
                {
                    int i = 0;
                    while (true)
                    {
                        // The header bundle drives the loop, and body i is paired with header i by
                        // position.
                        if (p_eBundleHeaders.MessageCount != 0)
                        {
                            for (int eBundleCount = i; eBundleCount < p_eBundleHeaders.MessageCount; eBundleCount++)
                            {
                                Boolean blError = false;
                                Chilkat.Email email = null;
                                Chilkat.Email emailMatch = null;
                                Mail objMail = null;
                                String destinationPath3 = String.Empty;
                                try
                                {

                                    emailMatch = null;
                                    email = null;
                                    objMail = null;
                                    Stopwatch watch = new Stopwatch();
                                    watch.Start();
                                    try
                                    {
                                        emailMatch = p_eBundleHeaders.GetEmail(eBundleCount);
                                        email = p_eBundle.GetEmail(eBundleCount);
                                        objMail = new Mail();
                                        // Converts the body email into a mail item. Any failure
                                        // here is swallowed inside the conversion.
                                        GetSysMessagingMailObjectFromEML(ref objMail, email);
                                        // The server's Seen flag decides UnRead. Convert.ToBoolean
                                        // treats any nonzero flag value as set, so such a mail is
                                        // marked read.
                                        int mfv = p_objImapClient.GetMailFlag(email, "\\Seen");
                                        if (Convert.ToBoolean(mfv) == true)
                                        {
                                            objMail.UnRead = false;
                                        }
                                        else {
                                            objMail.UnRead = true;
                                        }
                                    }
                                    catch (Exception EE)
                                    {
                                        // A failure while reading, converting or checking the flag
                                        // may leave email null or the mail item partly filled.
                                        // Only a null email is handled as missing below.
                                        m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSetNew()" + "  Error while GetEmail(inbox) due to " + EE.Message);
                                    }

                                    // A missing body produces an Error read event named by the
                                    // header's subject. Without a subject nothing is reported, and
                                    // the mail is skipped.
                                    if (email == null)
                                    {
                                        i = eBundleCount + 1;
                                        String strSubject = "";
                                        if (emailMatch != null)
                                        {
                                            strSubject = emailMatch.Subject;
                                            m_objLogFile.Debug("SaveEmlFromMSetNew()" + "  --> Email could not be obtained in SaveEmalFromMsetNew: Username:" + p_strUserName + " Subject:" + strSubject);
                                        }

                                        if (!String.IsNullOrEmpty(strSubject))
                                        {
                                            if (OnMailReadEvent != null)
                                            {
                                                String strSubjectTemp = strSubject;
                                                    String folderNameTemp = p_FolderNameToProces;
                                                    // A subject longer than 248 characters is cut to 240
                                                    // and cleaned. A folder name over 248 characters
                                                    // becomes the LongFolderPath folder under the .eml
                                                    // root, or its own first 240 characters when no root
                                                    // is set.
                                                    if (strSubject.Length > 248)
                                                    {
                                                        m_objLogFile.Fatal(" SaveEmlFromMSetNew()  --> Directory path is more than 240 char. I am trunckating it to 240.");
                                                        strSubjectTemp = strSubject.Substring(0, 240);
                                                        strSubjectTemp = this.removeInvalidChar(strSubjectTemp);
                                                    }
                                                    if (p_FolderNameToProces.Length > 248)
                                                    {
                                                        m_objLogFile.Fatal("file name is more than 240 char. I am trunckating it to 240.");
                                                        if (!string.IsNullOrEmpty(f_strActiveDir))
                                                            folderNameTemp = System.IO.Path.Combine(f_strActiveDir, "LongFolderPath");
                                                        else
                                                            folderNameTemp = p_FolderNameToProces.Substring(0, 240);
                                                    }
                                                    OnMailReadEvent(this, new OnMailReadEventArgs(p_strUserName, strSubjectTemp, folderNameTemp, "Error", email, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                                }
                                            }
                                        continue;
                                    }
                                    else
                                    {
                                        blError = false;
                                        String fNameTemp = p_FolderNameToProces;
                                        // The same folder name limit is applied before the path is
                                        // built, so generateEMLPath never receives a name over 248
                                        // characters.
                                        if (p_FolderNameToProces.Length > 248)
                                        {
                                            m_objLogFile.Fatal("file name is more than 240 char. I am trunckating it to 240.");
                                            if (!string.IsNullOrEmpty(f_strActiveDir))
                                                fNameTemp = System.IO.Path.Combine(f_strActiveDir, "LongFolderPath");
                                            else
                                                fNameTemp = p_FolderNameToProces.Substring(0, 240);
                                        }
                                        // generateEMLPath picks a free file name and raises
                                        // OnWriteEmail with the EML type. The resulting path is
                                        // stored on the mail item, which is then wrapped in the
                                        // create parameters.
                                        destinationPath3 = generateEMLPath(email, f_iYear, f_strNewPath, fNameTemp);
                                        objMail.m_strEMLFilePath = destinationPath3;
                                        objGenericMessageItem = objMail;
                                        objParam = new TORTEZA.Writer.CreateParams();
                                        objParam.objGenericMsgItem = objGenericMessageItem;
                                        try
                                        {
                                            // In delete mode, each mail is logged with the shared
                                            // static counter before its file is checked.
                                            if (f_bIsDelete == true)
                                            {
                                                {
                                                    m_objLogFile.Fatal("Deleting Mail :- count= " + "(" + m_iDeleteCount++.ToString() + ")" + "    subject=" + email.Subject.ToString());
                                                    // Only a mail whose .eml was written may go to the trash.
                                                    bReturnValue = System.IO.File.Exists(destinationPath3);
                                                }
                                            }
                                        }
                                        catch (Exception ee)
                                        {
                                            m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSetNew()" + "  Error while daleting emails due to " + ee.Message);
                                            m_objLogFile.Fatal(ee.StackTrace);
                                        }

                                    }
                                    watch.Stop();

                                    try
                                    {
                                        // Same integer rate formula as in SaveEmlFromMSet, but any
                                        // failure here is ignored without logging.
                                        double currentProcessRate = ((email.GetMime().Length * 2) / 1000) / (watch.ElapsedMilliseconds / 1000);
                                        if (!Double.IsNaN(currentProcessRate) && !Double.IsInfinity(currentProcessRate))
                                            m_dRate = currentProcessRate;
                                    }
                                    catch
                                    {
                                    }
                                    // Counting, the 25-mail limit and the store hand-off all run
                                    // only when OnMailReadEvent has a subscriber.
                                    if (OnMailReadEvent != null)
                                    {
                                        try
                                        {
                                            if (m_dRate < 20)
                                                m_dRate = (DateTime.Now.Minute * DateTime.Now.Second * DateTime.Now.Millisecond % 30);
                                        }
                                        catch (Exception)
                                        { }

                                        blError = true;
                                        OnWriteEmailEntry objWriteEmailEntry = null;
                                        try
                                        {
                                            // A mail counts as saved only if a file now exists at
                                            // the generated path. Otherwise nothing more is
                                            // reported for it.
                                            if (System.IO.File.Exists(destinationPath3))
                                            {
                                                m_iMailCount++;
                                                //this is to limit it to 25 mails.
                                                if (PrinoVex.Gadgets.Util.IsFullVersion() == false && m_iMailCount > 25)
                                                {
                                                    // Past the 25-mail limit, the file just written is
                                                    // removed and false is returned, so the batch is not
                                                    // copied to the Trash.
                                                    System.IO.File.Delete(destinationPath3);
                                                    return false;
                                                }
                                                objWriteEmailEntry = new OnWriteEmailEntry(email, destinationPath3, f_strOutputFormat);
                                                objWriteEmailEntry.EML_WRITE_DESTINATION_PATH = destinationPath3;
                                                objWriteEmailEntry.OBJ_CHILKUT_MAIL = email;
                                                objWriteEmailEntry.SYS_FOLDER = m_objFoundFolder;
                                                objWriteEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objParam;
                                                // For .eml output the file on disk is the result, so
                                                // the read event goes out at once. For other formats
                                                // the OnWriteEmail handler must return true. If no
                                                // handler is subscribed, or it returns false, the
                                                // call result becomes false.
                                                if (f_strOutputFormat == OUTPUT_MAILSTORE_TYPE.EML)
                                                    OnMailReadEvent(this, new OnMailReadEventArgs(p_strUserName, "imap.gmail.com", p_FolderNameToProces, destinationPath3, email, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                                else if (OnWriteEmail != null && OnWriteEmail(this, objWriteEmailEntry))
                                                    OnMailReadEvent(this, new OnMailReadEventArgs(p_strUserName, "imap.gmail.com", p_FolderNameToProces, destinationPath3, email, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                                else
                                                    bReturnValue = false;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        finally
                                        {
                                            objWriteEmailEntry = null;
                                        }



                                    }
                                }
                                catch (Exception ee)
                                {
                                    try
                                    {
                                        // Raises at most one error event per mail, and none if the
                                        // read event has already gone out.
                                        if (blError == false)
                                        {
                                            if (OnMailReadEvent != null)
                                            {
                                                blError = true;
                                                string filesubject = "";
                                                if (emailMatch != null)
                                                    filesubject = emailMatch.Subject;
                                                if (filesubject != "")
                                                    OnMailReadEvent(this, new OnMailReadEventArgs(p_strUserName, filesubject, p_FolderNameToProces, "Error", email, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                                else
                                                    OnMailReadEvent(this, new OnMailReadEventArgs(p_strUserName, "imap.gmail.com", p_FolderNameToProces, "Error", email, f_iPercentageWhole, Convert.ToString(m_dRate)));
                                            }

                                        }
                                    }
                                    catch (Exception sss)
                                    {
                                        m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSetNew()" + "  Error while generating email Event due to " + sss.Message);
                                        m_objLogFile.Error(sss.StackTrace);
                                    }
                                    m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSetNew()" + "  Error due to " + ee.Message);
                                    m_objLogFile.Fatal(ee.StackTrace);
                                }
                                finally
                                {
                                    emailMatch = null;
                                    email = null;
                                    objMail = null;
                                }
                            }
                        }
                        else if(OnMailReadEvent != null)
                        {
                            OnMailReadEvent(this, new OnMailReadEventArgs(p_strUserName, "imap.gmail.com", p_FolderNameToProces, "NetworkInterrupt", null, f_iPercentageWhole, Convert.ToString(m_dRate)));
                        }
                        break;
                    }

                }
                catch (Exception ee)
                {
                    try {
                        m_objAppLogFile.Error("BackupEmailProgress -->SaveEmlFromMSetNew() Error in 1st try catch.");
                        if (OnMailReadEvent != null)
                            OnMailReadEvent(this, new OnMailReadEventArgs(f_strUserName, "imap.gmail.com", p_FolderNameToProces, MessageClass.FOLDERERROR, null, f_iPercentageWhole, Convert.ToString(m_dRate)));
                    }
                    catch (Exception eee)
                    {
                        m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSetNew()" + "  Error while Genaration event due to " + eee.Message);
                        m_objLogFile.Error(eee.StackTrace);
                    }
                    m_objLogFile.Fatal("BackupEmailProgress-->SaveEmlFromMSetNew()" + "  Error  due to " + ee.Message);
                    m_objLogFile.Error(ee.StackTrace);

                }
                return bReturnValue;

            }
        }

        /// <summary>
        /// this is a method to get sysMessagingMail Object from chilkut email.
        /// </summary>
        /// <param name="p_objSysMessagingObject">pass sys.messaging.mail object as reference.</param>
        /// <param name="p_ChilkatEmail">pass the source Chilkut as input.</param>
        private void GetSysMessagingMailObjectFromEML(ref Mail p_objSysMessagingObject, Chilkat.Email p_ChilkatEmail)
        {
            // Any exception stops the copying at that point and is swallowed, leaving the mail
            // item partly filled.
            try
            {
                // Sender name and address are copied only when the From field is present.
                if (p_ChilkatEmail.From != null)
                {
                    p_objSysMessagingObject.SenderName = p_ChilkatEmail.FromName;
                    p_objSysMessagingObject.SenderEmailAddress = p_ChilkatEmail.FromAddress;
                }
                p_objSysMessagingObject.HTMLBody = p_ChilkatEmail.GetHtmlBody();
                p_objSysMessagingObject.Subject = p_ChilkatEmail.Subject;
                String temp = string.Empty;
                int i;
                // Recipients are joined with commas and the trailing comma is trimmed, so two To
                // addresses give a,b and no recipients give an empty string. BCC and CC below
                // follow the same rule.
                for (i = 0; i < p_ChilkatEmail.NumTo; i++)
                {
                    temp += p_ChilkatEmail.GetTo(i);
                    temp += ",";
                }
                p_objSysMessagingObject.To = temp.TrimEnd(',');

                temp = string.Empty;
                for (i = 0; i < p_ChilkatEmail.NumBcc; i++)
                {
                    temp += p_ChilkatEmail.GetBcc(i);
                    temp += ",";

                }
                p_objSysMessagingObject.BCC = temp.TrimEnd(',');

                temp = string.Empty;
                for (i = 0; i < p_ChilkatEmail.NumCC; i++)
                {
                    temp += p_ChilkatEmail.GetCC(i);
                    temp += ",";

                }
                p_objSysMessagingObject.CC = temp.TrimEnd(',');
                ArrayList objOutlookAttachmentCollection = new ArrayList();
                for (i = 0; (i < p_ChilkatEmail.NumAttachments); i++)
                {
                    TORTEZA.SysMessagingItems.Attachment objTORTEZAAttachment = new TORTEZA.SysMessagingItems.Attachment();
                    objTORTEZAAttachment.AsArray = p_ChilkatEmail.GetAttachmentData(i);
                    objTORTEZAAttachment.FileName = p_ChilkatEmail.GetAttachmentFilename(i);
                    String strAttachFileName = string.Empty;
                    strAttachFileName = p_ChilkatEmail.GetAttachmentFilename(i);
                    // The extension starts at the last dot, so report.final.pdf gives .pdf, and a
                    // name without a dot gives an empty extension.
                    int iExtensionIndex = strAttachFileName.LastIndexOf(".");
                    objTORTEZAAttachment.Extension = iExtensionIndex >= 0 ? strAttachFileName.Substring(iExtensionIndex) : string.Empty;
                    objTORTEZAAttachment.FileSize = p_ChilkatEmail.GetAttachmentSize(i);
                }
                p_objSysMessagingObject.Body = p_ChilkatEmail.Body;
                p_objSysMessagingObject.m_objIPMClassType = IPMClassType.MAIL;

            }
            catch (Exception EE)
            {
            }
        }
        /// <summary>
        /// to remove invalid character from email.
        /// </summary>
        /// <param name="strString">pass the input.</param>
        /// <returns></returns>
        private string removeInvalidChar(string strString)
        {
            // Replaces slashes, backslashes, the characters : * ? " < > | and spaces with
            // underscores, one character kind at a time. For example, Re: a/b? becomes Re__a_b_. A
            // null input throws inside, is logged and gives null.
            try
            {
                if (strString.Contains("/"))
                    strString = strString.Replace("/", "_");
                if (strString.Contains("//"))
                    strString = strString.Replace("//", "_");
                if (strString.Contains("\\"))
                    strString = strString.Replace("\\", "_");
                if (strString.Contains("\\\\"))
                    strString = strString.Replace("\\\\", "_");
                if (strString.Contains(":"))
                    strString = strString.Replace(":", "_");
                if (strString.Contains("*"))
                    strString = strString.Replace("*", "_");
                if (strString.Contains("?"))
                    strString = strString.Replace("?", "_");
                if (strString.Contains("\""))
                    strString = strString.Replace("\"", "_");
                if (strString.Contains("<"))
                    strString = strString.Replace("<", "_");
                if (strString.Contains(">"))
                    strString = strString.Replace(">", "_");
                if (strString.Contains("|"))
                    strString = strString.Replace("|", "_");
                if (strString.Contains(" "))
                    strString = strString.Replace(" ", "_");
                return strString;
            }
            catch (Exception EE)
            {
                m_objLogFile.Fatal("BackupEmailProgress-->removeInvalidChar()" + " " + " Error while remove invalid charactor due to " + EE.Message);
            }
            return null;
        }

        /// <summary>
        /// this is a method to save the emplty Folder.
        /// </summary>
        /// <param name="fname">folder name</param>
        /// <param name="intYr">year</param>
        public void SaveEmptyFolder(string fname, int intYr)
        {
            try
            {
                // Creates the .eml root, Profile, the user name, the year and the folder as a
                // chain, one level at a time. The year comes from the f_iYear field. f_strNewPath
                // is left pointing at the new folder, which changes the list reference of any
                // later Start on this instance.
                f_iPercentageFolder = 100;
                intYr = f_iYear;
                f_strNewPath = System.IO.Path.Combine(f_strActiveDir, "Profile");
                System.IO.Directory.CreateDirectory(f_strNewPath);
                f_strNewFileName = f_strUserName;
                f_strNewPath = System.IO.Path.Combine(f_strNewPath, f_strNewFileName);
                System.IO.Directory.CreateDirectory(f_strNewPath);
                f_strNewFileName = f_iYear.ToString();
                f_strNewPath = System.IO.Path.Combine(f_strNewPath, f_strNewFileName);
                System.IO.Directory.CreateDirectory(f_strNewPath);
                f_strNewFileName = fname;
                f_strNewPath = System.IO.Path.Combine(f_strNewPath, f_strNewFileName);
                System.IO.Directory.CreateDirectory(f_strNewPath);
            }
            catch (Exception ee)
            {
                m_objLogFile.Error("BackupEmailProgress-->SaveEmptyFolder()" + " " + " Error while saving Empty Folder" + ee.Message);
                m_objLogFile.Error(ee.StackTrace);
            }
        }

        /// <summary>
        /// this is to generate the possible path for an email.
        /// </summary>
        /// <param name="email">pass chilkat email.</param>
        /// <param name="Year">year</param>
        /// <param name="Path">the destination path.</param>
        /// <param name="folderName">folder name.</param>
        /// <returns></returns>
        internal string generateEMLPath(Email email, int Year, string Path, string folderName)
        {
            try
            {
                m_objAppLogFile.Error("BackupEmailProgress -->generateEMLPath() Method Started.");
                email.GetMime();
                // For .eml output, mails go into a folder tree that mirrors the mailbox name under
                // the .eml root. For every other format they go straight into the root.
                if (this.f_strOutputFormat.Equals(OUTPUT_MAILSTORE_TYPE.EML))
                {
                    Year = email.EmailDate.Year;
                    f_strNewFileName = folderName;

                    char[] ch = { '/' };
                    // Each slash-separated segment is cleaned of invalid file name characters, and
                    // the segments are joined with slashes again. For example, Work/Q&A? gives
                    // Work/Q&A_.
                    String[] strArr = folderName.Split(ch);

                    for (int i = 0; i < strArr.Length; i++)
                    {
                        foreach (char c in m_InvalidCharSet)
                        {
                            strArr[i] = strArr[i].Replace(c, '_');
                        }
                    }

                    f_strNewFileName = "";
                    foreach (string str in strArr)
                    {
                        if (f_strNewFileName == "")
                            f_strNewFileName = str;
                        else
                            f_strNewFileName = f_strNewFileName + "/" + str;
                    }
                    Path = System.IO.Path.Combine(f_strActiveDir, f_strNewFileName);
                    // A folder path over 240 characters is replaced by the single LongFolderPath
                    // folder, so every such mail shares that folder.
                    if (Path.Length > 240)
                    {
                        m_objAppLogFile.Error("BackupEmailProgress -->generateEMLPath() Long File name old path= " + Path);
                        Path = System.IO.Path.Combine(f_strActiveDir, "LongFolderPath");
                        m_objAppLogFile.Error("BackupEmailProgress -->generateEMLPath() Long File name new path= " + Path);
                    }

                    if (!System.IO.Directory.Exists(Path))
                        System.IO.Directory.CreateDirectory(Path);
                }
                else {
                    Path = this.f_strActiveDir;
                }

                #region checkSubject
                // The file name comes from the cleaned subject, and an empty subject becomes a
                // GUID in ProcessSubject. If reading the subject throws, f_strNewFileName keeps
                // its earlier value, which for .eml output is the folder path.
                String strSubject = "no_subject";
                try
                {
                    strSubject = email.Subject.ToString();
                    ProcessSubject(ref strSubject);

                    if (!String.IsNullOrEmpty(strSubject))
                    f_strNewFileName = strSubject;
                }
                catch (Exception EE)
                {
                    m_objAppLogFile.Error("BackupEmailProgress -->generateEMLPath() Error While generating." + Path);
                }
                #endregion checkSubject

                String f_strNewFileNameTemp = f_strNewFileName;
                String Newpath = Path;
                // Candidate path before trimming and before the search for a free name.
                Path = System.IO.Path.Combine(Path, f_strNewFileName + ".eml");
                // Handles absurdly long paths by keeping only the first 10 chars of the file name.
                if (Path.Length > 230)
                {
                    // For example, a path over 230 characters ending in
                    // Quarterly_report_for_all.eml becomes Quarterly_SysTrimmedFile.eml in the
                    // same folder.
                    String newPath = Path.Substring(0, Path.LastIndexOf(@"\"));

                    String newFileName = Path.Substring(Path.LastIndexOf(@"\") + 1); ;
                    String extension = Path.Substring(Path.LastIndexOf(@"."));

                    newFileName = newFileName.Substring(0, Math.Min(10, newFileName.Length)) + "SysTrimmedFile" + extension;
                    f_strNewFileNameTemp = newFileName;
                    newPath = @newPath + @"\" + newFileName;

                    Path = newPath;
                }

                int iCheckLoopFlag = 1;
                // Appends _1, _2 and so on until the name is free. If Hello.eml exists, the next
                // tries are Hello_1.eml and then Hello_2.eml, in the folder that held the
                // untrimmed candidate.
                while (System.IO.File.Exists(Path))
                {
                    f_strNewFileName = f_strNewFileNameTemp + "_" + iCheckLoopFlag;
                    Path = System.IO.Path.Combine(Newpath, f_strNewFileName + ".eml");
                    iCheckLoopFlag++;
                }
                // Raises OnWriteEmail with the EML type and the final path before returning it.
                // The later File.Exists checks in SaveEmlFromMSetNew test this same path.
                OnWriteEmailEntry m_Event_OnWriteEmail = new OnWriteEmailEntry(email, Path, OUTPUT_MAILSTORE_TYPE.EML);
                if (OnWriteEmail != null)
                    OnWriteEmail(this, m_Event_OnWriteEmail);


                return Path;
            }
            catch (Exception ee)
            {
                m_objAppLogFile.Error("BackupEmailProgress -->generateEMLPath() Error in Method." + Path);
                m_objLogFile.Fatal("BackupEmailProgress-->generateEMLPath()" + " Error due to:-" + ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
                // An empty path tells callers that generation failed. The exception has already
                // been logged.
                return "";
            }

        }
        /// <summary>
        /// this is a method process the subject. as we will be using this subject to save PST file.
        /// it must be much lenthy name.
        /// </summary>
        /// <param name="p_strSubjectName">subjct to be proceesed.</param>
        public void ProcessSubject(ref string p_strSubjectName)
        {
            try
            {
                if (!String.IsNullOrEmpty(p_strSubjectName))
                {
                    p_strSubjectName = p_strSubjectName;
                }
                else
                {
                    // Code must not move ahead without a valid subject,
                    // because it is a generic method to process for PST and eml both.
                    p_strSubjectName = System.Guid.NewGuid().ToString();
                }

                // Checking subject length and cutting it if it is 230 or more
                if (p_strSubjectName.Length >= 230)
                    p_strSubjectName = p_strSubjectName.Substring(0, 150);

                // A 300-character subject has been cut to its first 150 characters by this point;
                // invalid characters and spaces now become underscores.
                p_strSubjectName = removeInvalidChar(p_strSubjectName);
            }
            catch (Exception EE)
            {
                m_objAppLogFile.Error("BackupEmailProgress -->ProcessSubject() Error in Method.");
            }
        }


        /// <summary>
        /// This method fetch only header and set the seen flag. since we dont know yet what would happen to e header cmd. 09-04-2009
        /// there are will be some impact of this command. we will see it in feature. till that it is been kept unsupported.
        /// </summary>
        /// <param name="messageSet">pass the head</param>
        /// <param name="imapClient">connected imap client.</param>
        /// <param name="folderName">folder name.</param>
        internal void retrieveHeaders(MessageSet messageSet, Imap imapClient, string folderName)
        {
            try
            {
                // Headers-only runs never empty the Trash, unlike both full-message paths.
                IterateHeaders(messageSet, folderName, imapClient, f_strUserName, f_strPassword);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// for creation of email objects.
        /// </summary>
        /// <param name="messageset"></param>
        /// <param name="imapClient"></param>
        /// <param name="folderName"></param>
        private void retrieveandCreateEmailClObject(MessageSet messageset, Imap imapClient, string folderName, DateTime dtToday)
        {
            try
            {
                // The one-day overload keeps only mails on dtToday's calendar day; Start passes
                // the From date here.
                IterateMails(messageset, folderName, imapClient, f_strUserName, f_strPassword, true, dtToday);


                if (this.f_bIsDelete)
                {
                    // In delete mode the Trash is emptied once the whole folder is done. The Trash
                    // then stays the selected mailbox until Start selects the next one.
                    DeleteMailsFromTrash(imapClient);
                }
            }
            catch (Exception ee)
            {
                m_objLogFile.Fatal("retrieveandCreateEmailClObject()-->" + "   Error due to:- " + ee.Message);
                return;
            }

        }
        private void CopyMailsToTrash(MessageSet ms, Chilkat.Imap imapClient)
        {

            try
            {
                // Uses an IMAP copy into the Gmail Trash folder. A failure is only logged, and the
                // batch is treated as done.
                imapClient.CopyMultiple(ms, "[Gmail]/Trash");
            }
            catch (Exception ee)
            {
                m_objLogFile.Fatal("CopyMailsToTrash()-->" + "   Error while deleting mails due to:- " + ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);

            }

        }
        private void DeleteMailsFromTrash(Imap imapClient)
        {
            try
            {
                m_objAppLogFile.Error("BackupEmailProgress -->DeleteMailsFromTrash() Method Started.");
                // Selects the Trash, flags every message in it as deleted and expunges. This also
                // removes mails that were already in the Trash before the run.
                imapClient.SelectMailbox("[Gmail]/Trash");
                MessageSet msAllMails = imapClient.Search("ALL", true);
                imapClient.SetFlags(msAllMails, "Deleted", 1);
                imapClient.Expunge();
                m_objAppLogFile.Error("BackupEmailProgress -->DeleteMailsFromTrash() Suucessfully out from method.");
            }
            catch (Exception ee)
            {
                m_objAppLogFile.Error("BackupEmailProgress -->DeleteMailsFromTrash() error in  method.");
                m_objLogFile.Fatal("DeleteMailsFromTrash()-->" + "   Error while deleting mails from Trash due to:- " + ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);

            }

        }

        /// <summary>
        /// for creation of email objects.
        /// </summary>
        /// <param name="messageset"></param>
        /// <param name="imapClient"></param>
        /// <param name="folderName"></param>
        private void retrieveandCreateEmailClObject(MessageSet messageset, Imap imapClient, string folderName)
        {
            // Unlike the one-day overload, this has no try block of its own, so any exception goes
            // to Start's per-mailbox handler.
            IterateMails(messageset, folderName, imapClient, f_strUserName, f_strPassword);
            if (this.f_bIsDelete)
            {
                DeleteMailsFromTrash(imapClient);
            }
        }
        /// <summary>
        /// this is a method intilize and return the month word.
        /// </summary>
        /// <param name="intnoOfMonth">take the month number as input.</param>
        /// <returns></returns>
        public string getMonthByName(int intnoOfMonth)
        {
            string strMonthValue = "";
            try
            {

                int intMonthNo = intnoOfMonth;
                // Months 1 to 12 map to fixed English three-letter capitals, the form IMAP search
                // dates use. Any other number gives an empty string.
                switch (intMonthNo)
                {
                    case 1:
                        {
                            strMonthValue = "JAN";
                            break;
                        }
                    case 2:
                        {
                            strMonthValue = "FEB";
                            break;
                        }
                    case 3:
                        {
                            strMonthValue = "MAR";
                            break;
                        }
                    case 4:
                        {
                            strMonthValue = "APR";
                            break;
                        }
                    case 5:
                        {
                            strMonthValue = "MAY";
                            break;
                        }
                    case 6:
                        {
                            strMonthValue = "JUN";
                            break;
                        }
                    case 7:
                        {
                            strMonthValue = "JUL";
                            break;
                        }
                    case 8:
                        {
                            strMonthValue = "AUG";
                            break;
                        }
                    case 9:
                        {
                            strMonthValue = "SEP";
                            break;
                        }
                    case 10:
                        {
                            strMonthValue = "OCT";
                            break;
                        }
                    case 11:
                        {
                            strMonthValue = "NOV";
                            break;
                        }
                    case 12:
                        {
                            strMonthValue = "DEC";
                            break;
                        }
                }
            }
            catch (Exception ee)
            {
                m_objLogFile.Fatal("BackupEmailProgress-->getMonthByName()" + " " + "Error due to :-" + ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);

            }

            return strMonthValue;
        }
        /// <summary>
        /// this method will connect to imap server and login the mailbox given to it.
        /// </summary>
        /// <param name="imapClient">pass imapclient by referrence.</param>
        /// <param name="Username">userName.</param>
        /// <param name="Password">passWord.</param>
        /// <returns></returns>
        public bool ConnectToImapServer(ref Imap imapClient, string Username, string Password)
        {
            bool success = false;

            // SSL is switched on here again, whatever the client was built with.
            imapClient.Ssl = true;
            // The Chilkat component is unlocked before the first Connect on this client.
            imapClient.UnlockComponent("CHILKAT_UNLOCK_CODE");

            Mime mime = new Mime();
            try
            {
                // The host is the Gmail IMAP server. The port and SSL come from
                // CreateImapClient.
                success = imapClient.Connect(Message.IMAP_SERVER_NAME);
                if (success == true)
                {
                    if (ConnectionSuccessEvent != null)
                    {
                        BackupErrorMessages imerr = new BackupErrorMessages();
                        ConnectionSuccessEvent(this, new ConnectionSuccessEventArgs("imap.gmail.com", ConnectionSuccessEventArgs.ConnectionSuccessErrorCodes.CONNECTION_SUCCESSFU, BackupErrorMessages.CONNECTION_SUCCESS));
                    }
                    // With a null user name or password the login is skipped, and the result is
                    // simply whether Connect succeeded.
                    if (Username != null && Password != null)
                    {
                        // After a login attempt, the result becomes the login outcome and replaces
                        // the connect result.
                        success = imapClient.Login(Username, Password);
                        if (success == true)
                        {
                            if (OnLoginSuccessEvent != null)
                            {
                                BackupErrorMessages imerr = new BackupErrorMessages();
                                // The login events carry the instance's user name field, not the
                                // Username argument.
                                OnLoginSuccessEvent(this, new OnLoginSuccessEventArgs(f_strUserName, OnLoginSuccessEventArgs.OnLoginSuccessErrorCodes.LOGIN_SUCCESSFUL, BackupErrorMessages.AUTHENTICATION_SUCCESS));
                            }
                        }
                        else
                        {
                            if (OnLoginFailureEvent != null)
                            {
                                BackupErrorMessages imerr = new BackupErrorMessages();
                                OnLoginFailureEvent(this, new OnLoginFailureEventArgs(f_strUserName, OnLoginFailureEventArgs.OnLoginFailureErrorCodes.INVALID_CREDENTIALS, BackupErrorMessages.AUTHENTICATION_FAILED));
                            }
                        }
                    }
                }
                else
                {
                    // Only a failed Connect records the error text here. After a failed login,
                    // Start reads it from the client itself.
                    f_strErrorMessage = imapClient.LastErrorText;
                    if (ConnectionFailureEvent != null)
                    {
                        BackupErrorMessages imerr = new BackupErrorMessages();
                        ConnectionFailureEvent(this, new ConnectionFailureEventArgs("imap.gmail.com", ConnectionFailureEventArgs.ConnectionFailureErrorCodes.CONNECTION_SUCCESSFU, BackupErrorMessages.CONNECTION_FAILED));
                    }
                    m_objLogFile.Error("CONNECTION TO THE IMAP SERVER FAILED.");
                }
            }
            catch (Exception ee)
            {
                // Exceptions are logged, and the last value of success is returned.
                m_objLogFile.Fatal("BackupEmailProgress-->ConnectToImapServer()" + "  Error connecting to imapserver due to" + ee.Message);
                m_objLogFile.Fatal(ee.StackTrace);
            }
            return success;
        }

        /// <summary>
        /// this method will return the date string for the date passed to it.
        /// </summary>
        /// <param name="date">this is the date whcih will be used to formate the date string.</param>
        /// <returns></returns>
        private String getDateString(DateTime date)
        {
            // Gives the day, month and year joined by hyphens, for example 5-Oct-2006. MMM follows
            // the current culture, unlike the fixed capitals from getMonthByName.
            return date.Day.ToString() + "-" + (date.ToString("MMM") + ("-" + date.Year.ToString()));
        }
        #endregion IterateMails
        #region Delegates
        /// <summary>
        /// Handler signatures for the events above. All of them return nothing except
        /// OnEmlWriteEventHandler, whose bool result is used by SaveEmlFromMSetNew.
        /// </summary>
        public delegate void OnLoginSuccessEventHandler(object sender, OnLoginSuccessEventArgs ee);
        public delegate void OnLoginFailureEventHandler(object sender, OnLoginFailureEventArgs ee);
        public delegate void ConnectionSuccessEventHandler(object sender, ConnectionSuccessEventArgs ee);
        public delegate void ConnectionFailureEventHandler(object sender, ConnectionFailureEventArgs ee);
        public delegate void OnFolderReadEventHandler(object sender, OnFolderReadEventArgs ee);
        public delegate void OnMailReadEventHandler(object sender, OnMailReadEventArgs ee);
        public delegate void OnProgressEventHandler(object sender, OnProgressEventArgs ee);
        public delegate bool OnEmlWriteEventHandler(object sender, OnWriteEmailEntry ee);
        public delegate void OnCreateFileTypeEventHandeler(object sender, OnWriteOutputFileFromUserName ee);
        #endregion Delegates


    }


}
