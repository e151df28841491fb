/*
 * Backs up an IMAP mailbox to EML files or a PST file and records each run in a local database
 * through DataAccessManager. A start method logs in through a downloader data source and registers
 * its events; the login-success handler opens a history record and starts a background thread.
 * Downloaded mails go into a queue in OnMailReadEvent, and the thread drains it through
 * LogMailDetail, which writes log rows and saves each mail. The caller waits on two static flags.
 * m_downloadComplete says the download call has returned, and the thread sets m_saveComplete after
 * emptying the queue. Shared run state (profile, backup id, counts, paths, output format) lives in
 * the static ObjectHolder.
 */
using log4net;
using System;
using System.Collections;
using System.Data;
using System.Threading;
using GoogleMailDownloaderDataSource;
using GMailBackup.Common;
using GMailBackup.Entities;
using DataSource;
using DataSourceCommon;
using System.IO;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>
    /// Coordinates one backup session at a time, because the completion flags and the UI events are
    /// static and shared by every instance. The session fields m_objQue, m_backupID,
    /// m_objExportToPST and workerLoging belong to the instance that received the login-success
    /// event. The public query methods mostly pass through to m_objDAM and log and swallow their
    /// exceptions.
    /// </summary>
    class BusinessAccessLayer
    {
        /// <summary>
        /// Factory kept from the last CreateIDataSourceFactoryObject call, which replaces it on
        /// every backup start.
        /// </summary>
        GMailDownloaderDataSourceFactory m_objGMailFactory;
        /// <summary>
        /// Downloader built by the factory. RegisterEventsForFactory attaches this class's handlers
        /// to it, so it must be assigned first.
        /// </summary>
        IGMailDownloaderDataSource m_objGMailDownLoadDS;

        /// <summary>
        /// Raised through loadProgressControll so the UI can show its progress display; callers
        /// must subscribe before a backup starts.
        /// </summary>
        internal delegate void OnDownloadStart();
        internal static event OnDownloadStart DownloadStart;

        /// <summary>
        /// Raised after each mail is handled. The first argument is the saved-mail count, except in
        /// the download-error branch of LogMailDetail, where it is the error count. The second is a
        /// subject, cut to 100 characters plus "~" when longer. The third is the current output
        /// path.
        /// </summary>
        internal delegate void OnDisplayProgress(string mailCount, string subject, string finalMailSavingPath);
        internal static event OnDisplayProgress DisplayProgress;

        /// <summary>
        /// Raised at the end of OnLoginSuccessEvent, after the history record, the logging thread
        /// and any PST file have been set up.
        /// </summary>
        internal delegate void OnLoginSuccess();
        internal static event OnLoginSuccess LoginSuccess;

        /// <summary>
        /// Raised from OnLoginFailureEvent whenever the data source reports a failed login.
        /// </summary>
        internal delegate void OnLoginFailure();
        internal static event OnLoginFailure LoginFail;

        private ManualResetEvent m_doneEvent;
        /// <summary>
        /// Logger keyed on the Program type rather than this class, so these entries appear under
        /// that logger name.
        /// </summary>
        protected static readonly log4net.ILog m_log = LogManager.GetLogger(typeof(Program));


        #region variable declaration

        /// <summary>
        /// IMAP client used directly by CheckLoginDetails. Both startBackup overloads also hand it
        /// to getAllFolders and to the download info as SERVER_IMAP_OBJECT.
        /// </summary>
        Chilkat.Imap m_objImapCLient = null;
        string m_chilkutUnlockKey = null;

        /// <summary>
        /// Single data access object used for every profile, history, folder, log and error query
        /// in this class.
        /// </summary>
        DataAccessManager m_objDAM = new DataAccessManager();
        /// <summary>
        /// Id of the backup history row for the current run. OnLoginSuccessEvent sets it, either
        /// from ObjectHolder.BACKUPID on resume or from a new row, and OnFolderReadEvent stamps it
        /// on each folder row.
        /// </summary>
        int m_backupID;
        System.Threading.Thread workerLoging;

        /// <summary>
        /// Producer/consumer queue. The download callbacks add to it through InsertMailToQue, and
        /// the background thread in DoWorkInsertLog removes from it.
        /// </summary>
        DownloadedMailQue m_objQue = new DownloadedMailQue();


        GoogleMailDownloaderDataSource.BackupEmail m_objBMail;

        /// <summary>
        /// Set to true by the start methods once the download call returns, and by stopBackup. The
        /// logging thread keeps running until this is true and the queue is empty.
        /// </summary>
        private static Boolean m_downloadComplete = false;
        /// <summary>
        /// Set to true by DoWorkInsertLog when it finishes draining, and by stopBackup. The start
        /// methods poll it every 100 ms before resetting both flags to false for the next run.
        /// </summary>
        private static Boolean m_saveComplete = false;

        /// <summary>
        /// One exporter kept for the whole session. createPST, and every later saveEMLToPST call
        /// for mails and empty folders, go through this same instance.
        /// </summary>
        ExportManager m_objExportToPST = new ExportManager();

        ClsSourceCredentials m_objSourceCredentials;
        #endregion


        #region Functions
        /// <summary>
        /// Creates the IMAP client and stores the unlock key. Both CheckLoginDetails overloads pass
        /// that key to UnlockComponent before connecting.
        /// </summary>
        public BusinessAccessLayer()
        {
            m_objImapCLient = new Chilkat.Imap();
            m_chilkutUnlockKey = "CHILKAT_UNLOCK_KEY_PLACEHOLDER";
        }

        /// <summary>
        /// This method will check if the username and the password of the source account is correct or not.
        /// </summary>
        /// <param name="f_objEntProfile">
        /// PARAM NAME: f_objEntProfile
        /// PARAM TYPE: GMailBackup.Entities.EntProfile
        /// PARAM ACCEPTS: A class type object that contains the login information.
        /// PARAM DESCRIPTION:This is a class type object. whose value shold be inluded in except email field
        /// </param>
        /// <returns>
        /// RETURNS:
        /// RETURN TYPE:string
        /// RETURN DESCRIPTION: this method will return a message to caller function indicating if the username and passowrd is correct or not in the from of a string
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string CheckLoginDetails(GMailBackup.Entities.EntProfile f_objEntProfile)
        {
            // Stays null on success, so a null return means the server accepted the credentials.
            // If anything throws, the exception is logged and the method also returns null.
            string retVal = null;

            try
            {
                // The port must be set before Connect, because Connect uses the port already on
                // the client.
                m_objImapCLient.Port = f_objEntProfile.m_port;

                bool bUnlockStatus = m_objImapCLient.UnlockComponent(m_chilkutUnlockKey);

                //If component unlock fails
                if (!bUnlockStatus)
                {
                    // When the unlock fails, the library's own error text is returned instead of a
                    // fixed message, and no connection is attempted.
                    retVal = m_objImapCLient.LastErrorText;
                    return retVal;
                }

                // m_serverType is passed as the host to connect to. A false result is reported as
                // a server-type problem.
                bool bConnectStatus = m_objImapCLient.Connect(f_objEntProfile.m_serverType);

                if (!bConnectStatus)
                {
                    retVal = "Please check server type.";
                    return retVal;
                }

                //This is the most important operation whch check if the username and password is correct or not which is the main task of this method 
                bool bLoginStatus = m_objImapCLient.Login(f_objEntProfile.m_userName, f_objEntProfile.m_password);
                if (!bLoginStatus)
                {
                    // Unlike the parameterless overload, this one returns a fixed message on login
                    // failure, not LastErrorText.
                    retVal = "Please check user name and password." ;
                    return retVal;
                }
                //if there was no error that means username and password is correct than we simply logout from the account.
                m_objImapCLient.Logout();
            }
            catch (Exception ex)
            {
                logException("CheckLoginDetails", ex);
            }
            return retVal;
        }

        /// <summary>
        /// This method will check if the login infromation of the username and the password of the source account is correct or not.
        /// </summary>
        /// <returns>
        /// RETURNS:
        /// RETURN TYPE:string
        /// RETURN DESCRIPTION: this method will return a message to caller function indicating if the login details is correct or not in the from of a string
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public  string  CheckLoginDetails()
        {
            // Null on success, as in the other overload. Here the port and host come from
            // ConfigurationManager and the credentials come from ObjectHolder, not from a profile
            // object.
            string retVal = null;

            try
            {
                //fetching required info from the common object holder class
                m_objImapCLient.Port = Convert.ToInt32(ConfigurationManager.PORT);

                bool bUnlockStatus = m_objImapCLient.UnlockComponent(m_chilkutUnlockKey);

                if (!bUnlockStatus)
                {
                    retVal = m_objImapCLient.LastErrorText;
                    return retVal;
                }

                //Connect to the IMAP server.
                bool bConnectStatus = m_objImapCLient.Connect(ConfigurationManager.SERVER_TYPE);

                if (!bConnectStatus)
                {
                    retVal = "Please check server type.";
                    return retVal;
                }

                //This is the most important operation whch check if the username and password is correct or not which is the main task of this method 
                bool bLoginStatus =  m_objImapCLient.Login(ObjectHolder.USERNAME,ObjectHolder.PASSWORD);

                //If Login Fails.
                if (!bLoginStatus)
                {
                    // The library's error text is passed back unchanged, so the caller shows
                    // whatever reason the server or library reported.
                    retVal = m_objImapCLient.LastErrorText; //if login fails, fetch the error and send it back
                    return retVal;
                }

                //if there wa no error that means username and password is correct, we are sending a logout command to the source account.
                m_objImapCLient.Logout();
            }
            catch(Exception ex)
            {
                logException("CheckLoginDetails", ex);
            }

            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string encryptPassword(string f_password)
        {
            // Returns the Base64 text of the password's UTF-8 bytes. For example "abc" becomes
            // "YWJj". decryptPassword reverses this exactly. A null password throws on Length,
            // which is caught and logged, and null is returned.
            string str = null;
            try
            {
                byte[] encbuff = new byte[f_password.Length];
                // GetBytes returns a new array that replaces the one allocated just above, so the
                // array length comes from the UTF-8 byte count.
                encbuff = System.Text.Encoding.UTF8.GetBytes(f_password);
                str = Convert.ToBase64String(encbuff);

                return str;
            }
            catch (Exception ex)
            {
                logException("Error in base64Encode", ex);
            }
            return str;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string decryptPassword(string f_passwordEncrypted)
        {
            // Reverses encryptPassword by decoding Base64 back to UTF-8 text. There is no try
            // block, so text that is not Base64 throws a FormatException to the caller. In
            // startBackup that exception lands in its catch, and the method returns false.
            System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
            System.Text.Decoder utf8Decode = encoder.GetDecoder();

            byte[] todecodebyte = Convert.FromBase64String(f_passwordEncrypted);
            // The character count is measured first so that the char array has exactly the size
            // GetChars fills.
            int charCount = utf8Decode.GetCharCount(todecodebyte, 0, todecodebyte.Length);
            char[] decodedChar = new char[charCount];
            utf8Decode.GetChars(todecodebyte, 0, todecodebyte.Length, decodedChar, 0);
            string decodedPassword = new String(decodedChar);
            return decodedPassword;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int createProfile(EntProfile objEntProfile)
        {
            // The profile's password is stored as given. startBackup runs the PASSWORD column
            // through decryptPassword, so callers should pass the value produced by
            // encryptPassword.
            string profileName = objEntProfile.m_profileName;
            string serverType = objEntProfile.m_serverType;
            int port = objEntProfile.m_port;
            string backupPath = objEntProfile.m_backupPath;
            string userName = objEntProfile.m_userName;
            string password = objEntProfile.m_password;
            bool SSL = objEntProfile.m_SSL;

            // Field names and values are matched by position, so both arrays must keep the same
            // order and length when a column is added.
            string[] fields = { "PROFILENAME", "SERVERTYPE", "PORT", 
                                  "USERNAME", "PASSWORD", "ENABLESSL",
                                  "DESTINATIONFOLDER", "CREATIONDATETIME" };
            // The port and the SSL flag are stored as text, for example 993 becomes "993" and true
            // becomes "True". The creation time is the current local time.
            string[] values = { profileName, serverType, port.ToString(), userName, password, SSL.ToString(),
                                  backupPath, System.DateTime.Now.ToString() };

            // The licence state is passed on to InsertProfileDetail, which returns the integer
            // this method hands back.
            bool isFullVersion  = PrinoVex.Gadgets.Util.IsFullVersion();
            int retVal = m_objDAM.InsertProfileDetail(fields, values, isFullVersion);
            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int updateProfile(EntProfile objEntProfile)
        {
            string profileName = objEntProfile.m_profileName;
            string serverType = objEntProfile.m_serverType;
            int port = objEntProfile.m_port;
            string backupPath = objEntProfile.m_backupPath;
            string userName = objEntProfile.m_userName;
            string password = objEntProfile.m_password;
            bool SSL = objEntProfile.m_SSL;

            // This path uses bracketed column names, unlike the insert, and also overwrites
            // CREATIONDATETIME with the current time on every update.
            string[] fields = { "[PROFILENAME]", "[SERVERTYPE]", "[PORT]", 
                                  "[USERNAME]", "[PASSWORD]", "[ENABLESSL]",
                                  "[DESTINATIONFOLDER]", "[CREATIONDATETIME]" };
            string[] values = { profileName, serverType, port.ToString(), userName, password, SSL.ToString(),
                                  backupPath, System.DateTime.Now.ToString() };

            int retVal = m_objDAM.updateProfileDetail(fields, values);
            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean deleteProfile(int m_profileID)
        {
           // Child rows are removed before the profile itself. The history for the profile is read
           // first so its backup ids can be passed to the log and folder deletes.
           DataSet  dsHistory = m_objDAM.getHistoryLogForProfile(m_profileID.ToString());

           string strAllBackupId = null;
           // Builds a comma-separated id list with a trailing comma. For example backups 5 and 9
           // give "5,9,". With no history rows the list stays null.
           foreach (DataRow dr in dsHistory.Tables[0].Rows)
           {
               strAllBackupId += dr["BACKUPID"].ToString();
               strAllBackupId +=",";
           }

            m_objDAM.deleteLog(m_profileID, strAllBackupId);
            m_objDAM.deleteFolderLog(m_profileID,strAllBackupId);
            
            // The profile row is deleted last, and its Boolean result is the method's result. The
            // results of the two earlier deletes are not checked.
            return m_objDAM.deleteProfile(m_profileID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean checkIfProfileExist(string f_profileName, string callerFunct)
        {
            // callerFunct is passed through to the data access call. The profile exists when at
            // least one matching row comes back.
            DataTable dataTable = m_objDAM.getProfileDetailByName(f_profileName, callerFunct);
            bool retVal = false;
            if (dataTable.Rows.Count > 0)
            {
                retVal = true;
            }
            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataSet allProfileDetail()
        {
            // The licence state is passed through to the query, which decides which profile rows
            // to return.
            bool isFullVersion =  PrinoVex.Gadgets.Util.IsFullVersion();            
            return m_objDAM.getAllProfilesDetail(isFullVersion);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable getProfileDetail(string f_profileName)
        {
            // Returns null when the query throws, after logging it. startBackup indexes Rows[0] on
            // the result, so a missing profile ends in its catch.
            DataTable dataTable = null;
            try
            {
                dataTable = m_objDAM.getProfileDetailByName(f_profileName, "getProfileDetail");
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dataTable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean startBackup(DateTime dtStart, DateTime dtEnd )
        {

            // Runs a backup using the credentials already held in m_objSourceCredentials. The
            // other overload assigns that field, and this method always clears it in its finally
            // block. The method blocks until the logging thread finishes saving and returns the
            // download result. Exceptions are swallowed, and the method then returns false.
            Boolean val = false;
            try
            {
                // The data source must exist before its events are registered, and both must
                // happen before CreateImapClient and the login. Otherwise the login-success
                // handler would not run and no history row or logging thread would be set up.
                m_objGMailDownLoadDS = CreateIDataSourceFactoryObject(m_objSourceCredentials);

                RegisterEventsForFactory();

                //Call the DoWork function to load the information on the progress bar
                loadProgressControll();

                //Creates a new IMAP instance with the supplied credentials.
                bool bConnectStatus = m_objGMailDownLoadDS.CreateImapClient(m_objSourceCredentials);

                //If creation of the IMAP instance failed, exit all operations and return back to the caller function
                if (bConnectStatus==false)
                {
                    return false;
                }

                //Connect to the source IMAP account and get Login for the same.
                bool bLoginStatus = m_objGMailDownLoadDS.AuthenticateSourceUser(m_objSourceCredentials);

                //If login fails, exit all operations and return back to the caller function
                if (bLoginStatus == false)
                {
                    return false;
                }

                //Calls the var function getAllFolder to get all the list of all folders in the source IMAP account.
                Chilkat.Mailboxes folders = m_objGMailDownLoadDS.getAllFolders(m_objImapCLient, "");

                //This is the main object of type ClsGMailDownLoadInfo class which we will be passing to the StartDownloadingMail function.
                ClsGMailDownLoadInfo objclsGMailDownLoadInfo = new ClsGMailDownLoadInfo();
                objclsGMailDownLoadInfo.DATETIME_FROM = dtStart;
                objclsGMailDownLoadInfo.DATETIME_TO = dtEnd;
                objclsGMailDownLoadInfo.HAB = true;
                // The start-time folder name comes from ObjectHolder. This is the same value used
                // to build the PST file name and the folder paths in the event handlers.
                objclsGMailDownLoadInfo.DOWNLOAD_START_TIME = ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME;
                objclsGMailDownLoadInfo.DOWNLOAD_GROUP_COUNT = Constants.DOWNLOADGROUPCOUNT;
                objclsGMailDownLoadInfo.BACKUP_TYPE = ObjectHolder.BACKUPTYPE;
                objclsGMailDownLoadInfo.MAIL_BOX_COLLECTION = folders;
                objclsGMailDownLoadInfo.SERVER_IMAP_OBJECT = m_objImapCLient;

                //Attempts to get all required mail from the IMAP account.
                m_objImapCLient.PeekMode = true;
                val = m_objGMailDownLoadDS.StartDownladingMails(objclsGMailDownLoadInfo);
                // Set only after StartDownladingMails returns, which tells the logging thread that
                // no more mails will be added to the queue.
                m_downloadComplete = true;

                // Polls every 100 ms until DoWorkInsertLog has emptied the queue or stopBackup has
                // forced the flag.
                while (!m_saveComplete)
                {
                    System.Threading.Thread.Sleep(100);
                }

                // Both flags are reset so the next run starts with the thread loop and the wait in
                // their initial state.
                m_downloadComplete = false;
                m_saveComplete = false;

            }

             catch (Exception)
             {

             }
            finally
            {
                // Runs on every exit, including the early false returns, so a second call to this
                // overload has no credentials unless they are set again.
                m_objSourceCredentials = null;
            }
            return val;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean startBackup(string f_fromDate, string f_toDate, string f_downloadStartTimeFactor, string f_profileName)
        {
            // Looks up the named profile, copies its details into ObjectHolder, builds
            // credentials, then downloads and waits for saving as in the other overload. The flags
            // are cleared first so a stop or save left over from an earlier run cannot end this
            // run's wait early.
            m_downloadComplete = false;
            m_saveComplete = false;
            Boolean val = false;

            try
            {
                string userName = null;
                string passowrd = null;
                int port;
                string backupPath = null;
                //fetch the profile details
                DataTable dataTableProfile = getProfileDetail(f_profileName);
                // Only the first matching profile row is used. If the lookup returned null or no
                // rows, this throws, the exception is logged, and the method returns false.
                userName = dataTableProfile.Rows[0]["USERNAME"].ToString();
                passowrd = decryptPassword(dataTableProfile.Rows[0]["PASSWORD"].ToString());
                port = Convert.ToInt32(dataTableProfile.Rows[0]["PORT"]);
                backupPath = dataTableProfile.Rows[0]["DESTINATIONFOLDER"].ToString();

                // ObjectHolder is filled before any event fires, because the login, folder and
                // mail handlers read the profile id, account name and active directory from it.
                ObjectHolder.USERNAME = userName;
                ObjectHolder.PASSWORD = passowrd;
                ObjectHolder.PORT = port;
                ObjectHolder.ACTIVEDIR = backupPath;
                ObjectHolder.ACOUNTNAME = userName;
                ObjectHolder.PROFILEID = Convert.ToInt32(dataTableProfile.Rows[0]["PROFILEID"]);

                // The credentials use ObjectHolder.DESTINATION_FOLDER, not the profile's
                // DESTINATIONFOLDER column, which only goes to ACTIVEDIR.
                m_objSourceCredentials = new ClsSourceCredentials(null, ObjectHolder.USERNAME, ObjectHolder.PASSWORD, Convert.ToInt32(ObjectHolder.PORT), true, true, ObjectHolder.DESTINATION_FOLDER, m_doneEvent, null, null, null);

                m_objGMailDownLoadDS = CreateIDataSourceFactoryObject(m_objSourceCredentials);

                RegisterEventsForFactory();
                
                //Creates a new IMAP instance with the supplied credentials.
                bool bConnectStatus = m_objGMailDownLoadDS.CreateImapClient(m_objSourceCredentials);

                //If creation of the IMAP instance failed, exit all operations and return back to the caller function
                if (bConnectStatus == false)
                {
                    return false;
                }
                //Connect to the source IMAP account and get Login for the same.
                bool bLoginStatus = m_objGMailDownLoadDS.ConnectToImapServer(m_objSourceCredentials);

                //If login fails, exit all operations and return back to the caller function
                if (bLoginStatus == false)
                {
                    return false;
                }
                //Calls the var function getAllFolder to get all the list of all folders in the source IMAP account.
                Chilkat.Mailboxes folders = m_objGMailDownLoadDS.getAllFolders(m_objImapCLient, "");

                //This is the main object of type ClsGMailDownLoadInfo class which we will be passing to the StartDownloadingMail function.
                ClsGMailDownLoadInfo objclsGMailDownLoadInfo = new ClsGMailDownLoadInfo();
                // Convert.ToDateTime parses with the current culture, so the date strings must
                // match the machine's date format or the method logs an exception and returns
                // false.
                objclsGMailDownLoadInfo.DATETIME_FROM = Convert.ToDateTime(f_fromDate);
                objclsGMailDownLoadInfo.DATETIME_TO = Convert.ToDateTime(f_toDate);
                objclsGMailDownLoadInfo.HAB = true;
                // The caller's start-time factor is used here instead of
                // ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME. The handlers still build paths from
                // the ObjectHolder value, so the two should agree.
                objclsGMailDownLoadInfo.DOWNLOAD_START_TIME = f_downloadStartTimeFactor;
                objclsGMailDownLoadInfo.DOWNLOAD_GROUP_COUNT = Constants.DOWNLOADGROUPCOUNT;
                objclsGMailDownLoadInfo.BACKUP_TYPE = ObjectHolder.BACKUPTYPE;
                objclsGMailDownLoadInfo.MAIL_BOX_COLLECTION = folders;
                objclsGMailDownLoadInfo.SERVER_IMAP_OBJECT = m_objImapCLient;

                //Attempts to get all required mail from the IMAP account.
                val = m_objGMailDownLoadDS.StartDownladingMails(objclsGMailDownLoadInfo);

                //Call the DoWork function to load the information on the progress bar
                loadProgressControll();

                // Signals the logging thread that the download has ended. The loop below then
                // waits for it to empty the queue.
                m_downloadComplete = true;

                while (!m_saveComplete)
                {
                    System.Threading.Thread.Sleep(100);
                }
                m_downloadComplete = false;
                m_saveComplete = false;

            }
            catch (Exception ex)
            {
                logException("startBackup",ex);
            }
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterEventsForFactory()
        {
            // Each call adds another set of handlers to whatever object m_objGMailDownLoadDS
            // currently points to. This is why both start paths create a new data source just
            // before calling it.
            m_objGMailDownLoadDS.OnLoginSuccessEvent += new OnLoginSuccessEventHandler(OnLoginSuccessEvent);
            m_objGMailDownLoadDS.OnLoginFailureEvent += new OnLoginFailureEventHandler(OnLoginFailureEvent);
            m_objGMailDownLoadDS.OnFolderReadEvent += new OnFolderReadEventHandler(OnFolderReadEvent);
            m_objGMailDownLoadDS.OnEmptyFolderReadEvent += new OnEmptyFolderReadEventHandler(OnEmptyFolderReadEvent);
            m_objGMailDownLoadDS.OnMailReadEvent += new OnMailReadEventHandler(OnMailReadEvent);
            m_objGMailDownLoadDS.OnProgressEvent += new OnProgressEventHandler(OnProgressEvent);
            m_objGMailDownLoadDS.ConnectionSuccessEvent += new ConnectionSuccessEventHandler(ConnectionSuccessEvent);
            m_objGMailDownLoadDS.ConnectionFailureEvent += new ConnectionFailureEventHandler(ConnectionFailureEvent);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IGMailDownloaderDataSource CreateIDataSourceFactoryObject(ClsSourceCredentials p_objSourceCredentials)
        {
            // Creates a new factory and downloader for each run. If creation throws, the exception
            // is swallowed and the field keeps its previous value, which is then returned.
            try
            {
                //Create a new variable of GMailDownloaderDataSourceFactory class and call the method CreateInstance which
                //will return an IDataSourceFactory object that we will finally cast to the reqd interface which is IGMailDownloaderDataSource.
                m_objGMailFactory = new GMailDownloaderDataSourceFactory();
                // CreateInstance is called through the IDataSourceFactory interface with an empty
                // first argument, and the result is cast to the downloader interface. A wrong type
                // here throws an InvalidCastException, which the catch swallows.
                m_objGMailDownLoadDS = (IGMailDownloaderDataSource)((IDataSourceFactory)m_objGMailFactory).CreateInstance("", p_objSourceCredentials);
            }
            catch (Exception)
            {}
            return m_objGMailDownLoadDS;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean startBackupResume(string f_fromDate, string f_toDate, string f_downloadStartTimeFactor, string f_UserName, string f_Password, int f_Port, string f_activeDir, Hashtable f_hashTableFolder, string f_CompletedFolders)
        {
            // Resumes an earlier backup through BackupEmail instead of the factory data source.
            // The hashtable of folders and the completed-folder string are handed to StartResume.
            // Completion follows the same flag handshake as the start methods.
            m_downloadComplete = false;
            m_saveComplete = false;

            Boolean val = false;
            try
            {
                //Create an instance of the email class.
                m_objBMail = new BackupEmail(f_UserName, f_Password, f_Port, true, true, f_activeDir);

                //Register events for the email class.
                RegisterEvents();

                //Loads the information on the progress bar.
                loadProgressControll();

                //Call the StartResume method.
                val = m_objBMail.StartResume(Convert.ToDateTime(f_fromDate), Convert.ToDateTime(f_toDate), true, f_downloadStartTimeFactor, Constants.DOWNLOADGROUPCOUNT, ObjectHolder.BACKUPTYPE, f_hashTableFolder, f_CompletedFolders);
                
                // Tells the logging thread the resume download has ended, so it exits once the
                // queue is empty.
                m_downloadComplete = true;

                while (!m_saveComplete)
                {
                    System.Threading.Thread.Sleep(100);
                }
                m_downloadComplete = false;
                m_saveComplete = false;

            }
            catch (Exception ex)
            {
                logException("startBackupResume", ex);
            }
            return val;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean stopBackup()
        {
            // Stops the download through a static call on GMailDownloaderDataSource. It then
            // forces both flags to true, which ends DoWorkInsertLog's loop once the queue is empty
            // and releases the wait in the start methods.
            bool val = false;
            try
            {
                val = GMailDownloaderDataSource.stopDownloading(true);
                // Setting m_saveComplete here, instead of waiting for the thread, means a start
                // method can return while the logging thread still has queued mails to write.
                m_downloadComplete = true;
                m_saveComplete = true;

            }
            catch (Exception)
            {
            }


            return val;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean resetStopBackupFlag()
        {
            // Always returns true and changes no state.
            return true;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RegisterEvents()
        {
            // Attaches the same handlers as RegisterEventsForFactory, but through BackupEmail's
            // delegate types. It must run after m_objBMail is created, and a null m_objBMail is
            // caught and logged.
            try
            {
                //Register the interested events with the common email class
                #pragma warning disable
                m_objBMail.OnLoginSuccessEvent += new BackupEmail.OnLoginSuccessEventHandler(OnLoginSuccessEvent);
                m_objBMail.OnLoginFailureEvent += new BackupEmail.OnLoginFailureEventHandler(OnLoginFailureEvent);
                m_objBMail.OnFolderReadEvent += new BackupEmail.OnFolderReadEventHandler(OnFolderReadEvent);
                m_objBMail.OnEmptyFolderReadEvent += new BackupEmail.OnEmptyFolderReadEventHandler(OnEmptyFolderReadEvent);
                m_objBMail.OnMailReadEvent += new BackupEmail.OnMailReadEventHandler(OnMailReadEvent);
                m_objBMail.OnProgressEvent += new BackupEmail.OnProgressEventHandler(OnProgressEvent);
                m_objBMail.ConnectionSuccessEvent += new BackupEmail.ConnectionSuccessEventHandler(ConnectionSuccessEvent);
                m_objBMail.ConnectionFailureEvent += new BackupEmail.ConnectionFailureEventHandler(ConnectionFailureEvent);
                #pragma warning restore
            }
            catch (Exception ex)
            {
                logException("RegisterEvents", ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnLoginSuccessEvent(Object sender, GoogleMailDownloaderDataSource.Events.OnLoginSuccessEventArgs e)
        {
            try
            {
                // Starts the run's history record with status "In Progress", a mail count of 0,
                // and start and end both set to now. The from and to dates are parsed from
                // ObjectHolder with the current culture.
                EntBackupHistory objLogHistory = new EntBackupHistory();
                objLogHistory.m_profileID = ObjectHolder.PROFILEID.ToString();
                objLogHistory.m_activeDir = ObjectHolder.ACTIVEDIR;
                objLogHistory.m_mailCount = 0;
                objLogHistory.m_status = "In Progress";
                objLogHistory.m_startDate = DateTime.Now;
                objLogHistory.m_endDate = DateTime.Now;
                objLogHistory.m_backupType = ObjectHolder.BACKUPTYPE;
                objLogHistory.m_outputFormat = ObjectHolder.OUTPUTFORMAT;
                objLogHistory.m_fromDate = Convert.ToDateTime(ObjectHolder.FROMDATE);
                objLogHistory.m_toDate = Convert.ToDateTime(ObjectHolder.TODATE);


                //m_backupID      a class variable in the class file.  
                //if the user is resuming a backup operation, put the already retrieved backupID to m_backupID.
                //otherwise create a new record in the table and receive a new backupID in m_backupID
                if (ObjectHolder.ISRESUME)
                {
                    m_backupID =  ObjectHolder.BACKUPID;
                }
                else
                {
                    m_backupID = createLogHistory(objLogHistory);
                }

                // Written back before the logging thread starts, because LogMailDetail reads the
                // backup id from ObjectHolder and not from this field.
                ObjectHolder.BACKUPID = m_backupID;

                //starts the worker thread for inserting logs (Mail info on the screen is not displayed in this operation since displaying and logging are jointly done
                //in the same function.
                StartWorkerForLogingMails();

                //Only once per session ie when we are starting the conversion process we create a new PST File
                if (ObjectHolder.OUTPUTFORMAT == "PST")
                {
                    try
                    {
                        //Object holder variables
                        //1.PSTFILENAME  is added to display the finallysaved file path on the display finally.(on the extreme right most side)
                        //2.FINALPATH    is added so that user can navigate to the path of the saved file.

                        //This is the final destination to save the pst file.
                        string fileName = ObjectHolder.ACTIVEDIR + "\\Profile" + "\\" + ObjectHolder.USERNAME + "\\" + ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME + ".pst";
                        ObjectHolder.PSTFILENAME = fileName;
                        ObjectHolder.FINALPATH = fileName;
                        bool isResume = ObjectHolder.ISRESUME;

                        //calls the createPST function. after this function is called the pst file is created and is recdy for accepting the source file.
                        m_objExportToPST.createPST(fileName, isResume);
                    }
                    catch (Exception ex)
                    {
                        logException(@" m_objExportToPST.createPST()", ex);
                    }
                }
                // The UI is told only after the history row, logging thread and PST file are
                // ready. A failure inside the PST block is logged and does not stop this
                // notification.
                if (LoginSuccess !=null)
                LoginSuccess();
            }
            catch (Exception ex)
            {
                logException("OnLoginSuccessEvent", ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StartWorkerForLogingMails()
        {
            try
            {
                // The thread is a background thread so it cannot keep the process alive on exit.
                // It uses a single-threaded apartment before Start, because the apartment cannot
                // be changed once the thread is running.
                workerLoging = new System.Threading.Thread(new System.Threading.ThreadStart(DoWorkInsertLog));
                workerLoging.IsBackground = true;
                workerLoging.SetApartmentState(System.Threading.ApartmentState.STA);
                workerLoging.Start();
            }
            catch (Exception ex)
            {
               logException("StartWorkerForLogingMails", ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DoWorkInsertLog()
        {
            // Runs on the logging thread. It handles one queued mail per pass until the download
            // is flagged done and the queue is empty, then sets m_saveComplete to release the
            // waiting start method. The loop has no sleep, so it keeps checking even while the
            // queue is empty.
            int queueCount = 0;
            try
            {
                // The or-condition keeps draining after the download ends. For example, with
                // m_downloadComplete true and 3 mails left, it runs three more passes before
                // exiting.
                while (!m_downloadComplete || m_objQue.getMailCount() > 0)
                {
                    queueCount = m_objQue.getMailCount();
                    if (queueCount > 0)
                    {
                        LogMailDetail(m_objQue);
                    }
                }
                // Reached only when the loop ends normally. If LogMailDetail lets an exception
                // escape, the flag is never set and only stopBackup can release the waiting start
                // method.
                m_saveComplete = true;
            }
            catch (Exception ex)
            {
                logException("DoWorkInsertLog", ex);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnLoginFailureEvent(Object sender, GoogleMailDownloaderDataSource.Events.OnLoginFailureEventArgs e)
        {
            try
            {
                // Forwards the failure to the UI event when something is subscribed. The event
                // arguments are not passed on.
                if (LoginFail != null)
                    LoginFail();
            }
            catch (Exception)
            {}
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConnectionSuccessEvent(Object sender, GoogleMailDownloaderDataSource.Events.ConnectionSuccessEventArgs e)
        {
        }

        /// <summary>
        /// Shows an alert with the product name. Nothing else is recorded, so the start method
        /// relies on the false result of its connect or login call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConnectionFailureEvent(Object sender, GoogleMailDownloaderDataSource.Events.ConnectionFailureEventArgs e)
        {
            try
            {
                PrinoVex.Gadgets.Util.ShowAlert(Constants.PRODUCTNAME, "Connection to the IMAP Server failed.");
            }
            catch (Exception)
            {}
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnFolderReadEvent(Object sender, GoogleMailDownloaderDataSource.Events.OnFolderReadEventArgs e)
        {
            // A "Completed" message marks the folder row finished by name. Any other message
            // inserts a new folder row for the current profile and backup with status
            // "InProgress".
            try
            {
                if (e.Message == "Completed")
                {
                    string[] strFields = { "[STATUS]" };
                    string[] strValues = { "Completed" };
                    
                    m_objDAM.updateFolderStatus(strFields, strValues, e.FolderName);
                }
                else
                {                    
                    EntFolder objEntFolder = new EntFolder();

                    objEntFolder.m_FolderName = e.FolderName;
                    // When the source gives no path, one is built as active
                    // dir\Profile\account\start-time\folder. getRootFolderByBackupId later reads
                    // the start-time part back out of this layout.
                    if (e.FolderPath == null)
                    {
                        string folderpathprofiles = System.IO.Path.Combine(ObjectHolder.ACTIVEDIR, "Profile");
                        folderpathprofiles = System.IO.Path.Combine(folderpathprofiles, ObjectHolder.ACOUNTNAME);
                        string folderpathtime = System.IO.Path.Combine(folderpathprofiles, ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME);
                        objEntFolder.m_FolderPath = folderpathtime + "\\" + e.FolderName;
                    }
                    else
                    {
                        objEntFolder.m_FolderPath = e.FolderPath;
                    }
                    objEntFolder.m_profileID = ObjectHolder.PROFILEID.ToString();
                    objEntFolder.m_backupID = m_backupID.ToString();
                    LogFolderDetail(objEntFolder);
                }
            }
            catch (Exception)
            {}
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnEmptyFolderReadEvent(Object sender, GoogleMailDownloaderDataSource.Events.OnEmptyFolderReadEventArgs e)
        {
            // Copies the session values from ObjectHolder once, up front, for the EML branch.
            string activeDir = ObjectHolder.ACTIVEDIR;
            string accountname = ObjectHolder.ACOUNTNAME;
            string backupType = ObjectHolder.BACKUPTYPE;
            string downloadStartTime = ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME;

            try
            {
                if (ObjectHolder.OUTPUTFORMAT == "PST")
                {
                    try
                    {
                        // For PST output the mapped folder is passed with no email and log id 0.
                        // The path that comes back becomes the current PST file, so later mails
                        // are written to it.
                        string finalPSTFilenameWithPath = ObjectHolder.PSTFILENAME;
                        String returnFinalPSTFilenameWithPath = null;
                        string pstfolderName = MapGmailFoldersToPstFolders(e.FolderName);
                        m_objExportToPST.saveEMLToPST(null, pstfolderName, 0, finalPSTFilenameWithPath,out returnFinalPSTFilenameWithPath);
                        ObjectHolder.PSTFILENAME = returnFinalPSTFilenameWithPath;
                        ObjectHolder.FINALPATH = returnFinalPSTFilenameWithPath;

                    }
                    catch (Exception ex)
                    {
                        logException(@"m_objExportToPST.saveEMLToPST()", ex);
                    }

                }
                else if (ObjectHolder.OUTPUTFORMAT == "EML")
                {
                    // For EML output a separate exporter is used to write the empty folder under
                    // the same active-dir, account and start-time layout as saved mails.
                    ExportManager objExportManager = new ExportManager();
                    objExportManager.SaveEmptyFolder(e.FolderName, 0, activeDir, accountname, backupType, downloadStartTime);
                }
            }
            catch (Exception)
            {}
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string MapGmailFoldersToPstFolders(string folderName)
        {
            //strPSTFolderName has only one path . this is used later to createPST using a function passing strPSTFolderName.PSTWriter class don't create folder path to a pst. so we send only one folder name.

            string strPSTFolderName = folderName;

            if (folderName.Contains("[Gmail]"))
            {
                try
                {
                    if (folderName == "[Gmail]")
                    {
                        strPSTFolderName = null;
                    }
                    else
                    {
                        // Removes eight characters, which is the seven characters of "[Gmail]"
                        // plus the separator after them. A name shorter than 8 characters throws,
                        // which is logged, and the name is kept unchanged.
                        strPSTFolderName = folderName.Remove(0, 8);
                    }
                }
                catch (Exception ex)
                {
                    logException("", ex);
                }
            }

            // Sent Mail
            if (strPSTFolderName == "Sent Mail")
            {
                strPSTFolderName = "Sent Items";
            }
            //Trash
            if (strPSTFolderName == "Trash")
            {
                strPSTFolderName = "Deleted Items";
            }
            //Spam
            if (strPSTFolderName == "Spam")
            {
                strPSTFolderName = "Junk E-mail";
            }
            return strPSTFolderName;
        }



        //called by chilkut while downloading the mail
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnMailReadEvent(Object sender, GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs e)
        {
            try
            {
                // Runs on the download side. It only queues the mail and updates counters, leaving
                // all database and file work to the logging thread.
                InsertMailToQue(e, m_objQue);
            }
            catch (Exception)
            { }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnProgressEvent(Object sender, GoogleMailDownloaderDataSource.Events.OnProgressEventArgs e)
        {
            try
            {
                // At 100 percent or more, the message on the event arguments is replaced with
                // "Backup Completed".
                if (e.Percentage >= 100)
                    e.Message = "Backup Completed";
            }
            catch (Exception)
            {}
        }
        /// <summary>
        /// This function will alert the main UI to start the progress bar
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void loadProgressControll()
        {
            // Raises the event only when a subscriber is attached, so calling it before the UI
            // subscribes does nothing.
            if (DownloadStart != null)
                DownloadStart();
        }

        /// <summary>
        /// This function updates the status, mail count and end time of the current backup in the log history table.
        /// </summary>
        /// <returns>
        /// RETURNS: 1
        /// RETURN TYPE:int
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int updateLogHistory(DateTime f_downLoadComleteTime, int f_backupID, bool f_success)
        {
            // Always returns 1. Exceptions are logged, not reported. The mail count written is
            // ObjectHolder.MAILSAVEDCOUNT, not a count passed in.
            try
            {
                //record successfully copied.
                if (f_success)
                {
                    string[] fields = { "[STATUS]", "[MAILCOUNT]", "[ENDDATETIME]" };
                    string[] values = { "Completed", ObjectHolder.MAILSAVEDCOUNT.ToString(), f_downLoadComleteTime.ToString() };
                    m_objDAM.updateLogHistory(fields, values);
                }
                else
                {
                    //record cancelled midway
                    //if the copy is cancelled midway through the backup operation.

                    if (PrinoVex.Gadgets.Util.IsFullVersion())
                    {
                        string[] fields = { "[STATUS]", "[MAILCOUNT]", "[ENDDATETIME]" };
                        string[] values = { "Canceled", ObjectHolder.MAILSAVEDCOUNT.ToString(), f_downLoadComleteTime.ToString() };
                        m_objDAM.updateLogHistory(fields, values);
                    }
                    else
                    {
                        string strStatus = null;
                        // For example, if DEMOMAILCOUNT were 25, a demo run stopped at 25 saved
                        // mails is "Completed", and one stopped at 10 is "Canceled".
                        if (ObjectHolder.MAILSAVEDCOUNT >= Constants.DEMOMAILCOUNT)
                        {
                            strStatus = "Completed";
                        }
                        else
                        {
                            strStatus = "Canceled";
                        }

                        string[] fields = { "[STATUS]", "[MAILCOUNT]", "[ENDDATETIME]" };
                        string[] values = { strStatus, ObjectHolder.MAILSAVEDCOUNT.ToString(), f_downLoadComleteTime.ToString() };
                        m_objDAM.updateLogHistory(fields, values);
                    }
                }
            }
            catch (Exception ex)
            {
                logException("updateLogHistory", ex);
            }
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int updateLogHistoryOnFrmClosing(DateTime f_downLoadComleteTime, int f_backupID, bool f_success)
        {
            // Writes a "Canceled" record only when neither completion flag is set and at least one
            // mail was saved. Both flags are false while a start method is waiting on a download,
            // and again after it resets them at the end of a run.
            int mailSavedCount = ObjectHolder.MAILSAVEDCOUNT;
            try
            {
                //record cancelled midway
                //if the copy is cancelled midway through the backup operation.
                if(!m_saveComplete && !m_downloadComplete && mailSavedCount > 0)
                { 
                    string[] fields = { "[STATUS]", "[MAILCOUNT]", "[ENDDATETIME]" };
                    string[] values = { "Canceled", mailSavedCount.ToString(), f_downLoadComleteTime.ToString() };
                    m_objDAM.updateLogHistory(fields, values);
                }
            }
            catch (Exception ex)
            {
                logException("updateLogHistory", ex);
            }
            return 1;
        }

        /// <summary>
        /// This function will append the mail class object event e to the queue.
        /// </summary>
        /// <param name="e">
        /// PARAM NAME: e
        /// PARAM TYPE:ema class object
        /// PARAM ACCEPTS: mail object  
        /// PARAM DESCRIPTION: mail class object
        /// </param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InsertMailToQue(GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs e, DownloadedMailQue f_Que)
        {
            try
            {
                // The mail is queued first. The download count and current folder name in
                // ObjectHolder are then updated for the UI.
                f_Que.addMailToQue(e);
                ObjectHolder.MAILDOWNLOADCOUNT = ObjectHolder.MAILDOWNLOADCOUNT + 1;
                ObjectHolder.CURRENTFOLDER = e.FolderName;
            }
            catch (Exception ex)
            {
                logException(" ", ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs GetNextMailFromQue(DownloadedMailQue f_Que)
        {
            // Returns null if dequeuing throws, after logging it.
            GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs e = null;
            try
            {
                
                e = f_Que.getMailFromQue();
                
            }
            catch (Exception ex)
            {
                logException(" ", ex);
            }
            return e;
        }

        /// <summary>
        /// creates a log history.
        /// </summary>
        /// <param name="f_entLogHistory">
        /// PARAM NAME: f_entLogHistory
        /// PARAM TYPE: EntBackupHistory
        /// PARAM ACCEPTS: backup history details
        /// PARAM DESCRIPTION: profile id, destination folder, status, dates, backup type and output format of the backup.
        /// </param>
        /// <returns>
        /// RETURNS: the backupID of that particular backup operation
        /// RETURN TYPE:int
        /// RETURN DESCRIPTION: this method will return the backup id of that particular backup operation
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int createLogHistory(EntBackupHistory f_entLogHistory)
        {
            // Returns the id of the new history row, or 0 if reading the entity or inserting
            // threw. A null m_status or m_outputFormat throws on ToString and so gives 0.
            int backupID = 0;

            try
            {
                #region Get Values from passed in object and create array of fields and values
                string strProfileID = f_entLogHistory.m_profileID;
                string strActiveDir = f_entLogHistory.m_activeDir;
                string strStatus = f_entLogHistory.m_status.ToString();
                string strBackupType = f_entLogHistory.m_backupType;
                string strOutputFormat = f_entLogHistory.m_outputFormat;
                int intMailCount = f_entLogHistory.m_mailCount;
                DateTime intStartDate = f_entLogHistory.m_startDate;
                DateTime intEndDate = f_entLogHistory.m_endDate;
                DateTime intFromDate = f_entLogHistory.m_fromDate;
                DateTime intToDate = f_entLogHistory.m_toDate;




                // The ten field names line up by position with the ten values below. Dates are
                // written with the current culture's DateTime.ToString.
                string[] fields = { "PROFILEID", "ACTIVEDIR", "STATUS", "MAILCOUNT", 
                                      "STARTDATETIME", "ENDDATETIME", "BACKUPTYPE", "FROMDATE", "TODATE", "OUTPUTFORMAT"};
                string[] values = { strProfileID, strActiveDir, strStatus, intMailCount.ToString(), intStartDate.ToString(), 
                                        intEndDate.ToString(), strBackupType, intFromDate.ToString(), intToDate.ToString(), strOutputFormat.ToString() };
                #endregion
                // The third argument asks InsertBackupHistoryDetails to return an id, which
                // becomes the backup id used by every later folder, log and error row.
                backupID = m_objDAM.InsertBackupHistoryDetails(fields, values, true);
            }
            catch (Exception ex)
            {
                logException(" ", ex);
            }
            return backupID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int LogFolderDetail(EntFolder f_entFolder)
        {
            // Inserts one folder row with an empty folder type and status "InProgress".
            // OnFolderReadEvent later sets that status to "Completed" by folder name. Returns the
            // new row's id, or 0 on failure.
            int folderID = 0;
            try
            {


                string strProfileID = f_entFolder.m_profileID;
                string strFolderName = f_entFolder.m_FolderName;
                string strFolderPath = f_entFolder.m_FolderPath;
                string strBackupID = f_entFolder.m_backupID;


                string[] fields = {"PROFILEID", "BACKUPID", "FOLDERNAME", 
                                    "FOLDERPATH" , "FOLDERTYPE", "STATUS" };
                
                string[] values = {strProfileID, strBackupID, strFolderName, strFolderPath, "", "InProgress"};

                folderID = m_objDAM.InsertFolderDetails(fields, values,true);
            }
            catch (Exception ex)
            {
                logException(" ", ex);
            }
            return folderID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable getFolderDetailByProfileID(string f_profileID, string f_backupID, string f_folderName)
        {
            DataTable dataTable = null;
            try
            {
                // Returns the rows for one folder of one backup, or null if the query throws.
                // LogMailDetail reads FOLDERID and FOLDERPATH from the first row.
                dataTable = m_objDAM.getFolderDetailByProfileID(f_profileID, f_backupID, f_folderName);
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dataTable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int LogMailDetail(DownloadedMailQue f_Que)
        {
            // Handles exactly one queued mail per call. The caller must ensure the queue is not
            // empty, because the dequeued item is used without a null check. Always returns 1.
            bool isFullVersion = PrinoVex.Gadgets.Util.IsFullVersion();

            //Mails are created in Demo, but the progress bar status will display cancelled.
            if (!isFullVersion && ObjectHolder.MAILSAVEDCOUNT >= Constants.DEMOMAILCOUNT)
            {
                string msg = "The demo version allows you to download only " + Constants.DEMOMAILCOUNT + " Mails. ";
                PrinoVex.Gadgets.Util.ShowAlert(ConfigurationManager.PRODUCTNAME, msg);
                
                //To Stop the Download if already downloaded to que
                f_Que.ClearAllQue();
                stopBackup();
                return 1;
            }
            else
            {
                
                GoogleMailDownloaderDataSource.Events.OnMailReadEventArgs e =  null;
                e = f_Que.getMailFromQue();

                //email variable if null
                if (e.EmailCLS == null)
                {
                    try
                    {
                        // Counted as an error before any database write, so the count rises even
                        // if the inserts below fail.
                        ObjectHolder.ERRORCOUNT = ObjectHolder.ERRORCOUNT + 1;


                        //finally save in database
                        //fetching required informatiion and storing it
                        string strProfileID = ObjectHolder.PROFILEID.ToString();
                        string strBackupId = ObjectHolder.BACKUPID.ToString();
                        string strUnReadCount = "";

                        //USed for ui display
                        if (DisplayProgress != null)
                            DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), strUnReadCount, ObjectHolder.FINALPATH);
                        


                        //USed for db storage
                        string strFolderID = "";


                        //finallly mails are archived.
                        string[] strMailField = {"PROFILEID", "BACKUPID", "FOLDERID", 
                                                    "STATUS", "SUBJECT", "ATTACHMENTCOUNT", 
                                                    "FROM", "TO", "CC", "BCC", "FOLDERPATH",
                                                    "CREATIONDATETIME", "DOWNLOADTIME", "SIZE"
                                                };
                        // Most columns are single spaces because there is no email object to read.
                        // e.Error is converted with ToString, so a null error here throws and is
                        // caught below.
                        string[] strMailValue = {strProfileID.ToString(), ObjectHolder.BACKUPID.ToString(), strFolderID, e.Error.ToString(), " ", 
                                                    " ", " ", " ", " ", " ", "", " ", 
                                                    System.DateTime.Now.ToString() , " "
                                                };


                        //display that there was a error encountered while connecting the source account.
                        int retVal = m_objDAM.InsertLogDetail(strMailField, strMailValue, true);

                        //if log is created than insert into error table
                        if (retVal != 0)
                        {
                            //Error details
                            string[] strErrorField = {"LOGID", "ERRORTYPE", "ERRORTEXT", "STACKTRACE"};
                            string[] strErrorValue = { retVal.ToString(), "NetworkInterrupt", "NetworkInterrupt", "NetworkInterrupt" };

                            int nerrorcount = m_objDAM.InsertErrorDetail(strErrorField, strErrorValue, true);
                            if (nerrorcount != 0)
                            {
                                //USed for ui display
                                string strSubject = "";
                                if (DisplayProgress != null)
                                    DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), strSubject, ObjectHolder.FINALPATH);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logException("LogMailDetail", ex);
                    }
                }
                else if (e.Error == null)
                {
                    try
                    {
                        #region Perform the operations on the email object.

                        Chilkat.Email email = e.EmailCLS;
                        string strSubject = email.Subject;

                        String strProfileID = ObjectHolder.PROFILEID.ToString();
                        string strBackupId = ObjectHolder.BACKUPID.ToString();

                        //Other mail details required for storage.
                        string strFolderID = "";
                        string strMailStatus = "Downloaded";

                        //mail atatchment uncapturable type
                        string strFolderPath = ObjectHolder.DESTINATION_FOLDER;
                        string ccString = "";
                        string bccString = "";

                        // Builds comma-lists with a trailing comma. For example two CC addresses a
                        // and b give "a,b,". With none, the string stays empty.
                        if (email.NumCC > 0)
                        {
                            for (int i = 0; i < email.NumCC; i++)
                            {
                                ccString += email.GetCC(i);
                                ccString += ",";
                            }
                        }
                        if (email.NumBcc > 0)
                        {
                            for (int i = 0; i < email.NumBcc; i++)
                            {
                                bccString += email.GetBcc(i);
                                bccString += ",";
                            }
                        }

                        //Record to be inserted in the log table
                        string[] strMailField = {"PROFILEID", "BACKUPID", "FOLDERID", 
                                                    "STATUS", "SUBJECT", "ATTACHMENTCOUNT", 
                                                    "FROM", "TO", "CC", "BCC", "FOLDERPATH",
                                                    "CREATIONDATETIME", "DOWNLOADTIME", "SIZE"
                                                };
                        // The TO column is written as a single space, and FOLDERPATH is
                        // ObjectHolder.DESTINATION_FOLDER, not the folder being read.
                        string[] strMailValue = {strProfileID.ToString(), ObjectHolder.BACKUPID.ToString(), strFolderID, 
                                                    strMailStatus, email.Subject.ToString(), email.NumAttachments.ToString(), 
                                                    email.From.ToString(), " ", ccString.ToString(), bccString.ToString(), 
                                                    strFolderPath, email.EmailDate.ToString(),System.DateTime.Now.ToString(),
                                                    email.Size.ToString()
                                                };


                        // The log row is inserted before saving so its id can be passed to the
                        // exporter with the mail.
                        int logID = m_objDAM.InsertLogDetail(strMailField, strMailValue, true);

                        saveMailToParticularFormat(email, e.FolderName, logID);
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        logException(" ", ex);
                    }

                }
                else
                {
                    try
                    {
                        #region Ommittance due to corruption.

                        //that is the mail is not null but it did not complete the chilkut operation/ was not able to get by chilkut.

                        string strProfileID = ObjectHolder.PROFILEID.ToString();
                        string strBackupId = ObjectHolder.BACKUPID.ToString();



                        // The same folder query runs twice, once for each column. Both need at
                        // least one folder row for this profile, backup and folder name, or the
                        // index throws and is logged.
                        string strFolderID = getFolderDetailByProfileID(strProfileID, strBackupId, e.FolderName).Rows[0]["FOLDERID"].ToString();

                        string strFolderPath = getFolderDetailByProfileID(strProfileID, strBackupId, e.FolderName).Rows[0]["FOLDERPATH"].ToString();

                        //finally archieved                    
                        string[] strMailField = {"PROFILEID", "BACKUPID", "FOLDERID", 
                                                    "STATUS", "SUBJECT", "ATTACHMENTCOUNT", 
                                                    "FROM", "TO", "CC", "BCC", "FOLDERPATH",
                                                    "CREATIONDATETIME", "DOWNLOADTIME", "SIZE"
                                                };
                        string[] strMailValue = {   strProfileID.ToString(), ObjectHolder.BACKUPID.ToString(), strFolderID , "Error(Downloading)", 
                                                         " ", " ", " ", " ", " ", " ", strFolderPath, " ", System.DateTime.Now.ToString() ,
                                                        " "
                                                    };


                        int logID = m_objDAM.InsertLogDetail(strMailField, strMailValue, true);

                        if (logID != 0)
                        {

                            // The error text must hold a type and a stack trace separated by '|',
                            // for example "Timeout|at X". Without a '|', reading the second part
                            // throws and the error row is skipped.
                            string[] strErrors = e.Error.Split('|');
                            string ErrorType = strErrors[0];
                            string StrackTrace = strErrors[1];

                            string[] strErrorField = {"LOGID", "ERRORTYPE", "ERRORTEXT", "STACKTRACE"};
                            string[] strErrorValue = {logID.ToString(), "Error(Downloading)", ErrorType.ToString(),StrackTrace.ToString()};

                            int errorID = m_objDAM.InsertErrorDetail(strErrorField, strErrorValue, true);
                            if (errorID != 0)
                            {
                                ObjectHolder.ERRORCOUNT = ObjectHolder.ERRORCOUNT + 1;
                                string strSubject = e.EmailCLS.Subject;


                                // Here the first event argument is the error count, not the saved
                                // count.
                                if (DisplayProgress != null)
                                    DisplayProgress(ObjectHolder.ERRORCOUNT.ToString(), strSubject, ObjectHolder.FINALPATH);
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        logException(" ", ex);
                    }
                }
            }

            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void saveMailToParticularFormat(Chilkat.Email email, string f_folderName, int f_logID)
        {
            // Saves one mail in the session's output format. It increases MAILSAVEDCOUNT only when
            // the exporter reports success and updates FINALPATH from the exporter's returned
            // path. Any other format value does nothing.
            try
            {
                //getting the profile details
                string activeDir = ObjectHolder.ACTIVEDIR;
                string accountname = ObjectHolder.USERNAME;
                string backupType = ObjectHolder.BACKUPTYPE;
                string downloadStartTime = ObjectHolder.DOWNLOADSTARTTIME_FOLDERNAME;
                bool isResume = ObjectHolder.ISRESUME;

                //variable to store the return value of the file path
                String returnPath = null;

                if (ObjectHolder.OUTPUTFORMAT == "EML")
                {
                    ExportManager objExportManager = new ExportManager();
                    // Each EML save uses a new exporter with the active-dir, account, backup-type
                    // and start-time layout. The out path becomes FINALPATH whether or not the
                    // save succeeded.
                    System.Boolean val = objExportManager.SaveEML(email, 0, null, f_folderName, f_logID, activeDir, accountname, backupType, downloadStartTime, isResume, out returnPath);

                    ObjectHolder.FINALPATH = returnPath;

                    //increases the saved mail count
                    if (val == true)
                        ObjectHolder.MAILSAVEDCOUNT = ObjectHolder.MAILSAVEDCOUNT + 1;

                    //saves the subject of the mail to the var strSubject
                    string strSubject = email.Subject;

                    //if subject is more than 100 characters
                    if (strSubject.Length > 100)
                    {
                       strSubject = strSubject.Substring(0, 100)+"~";
                    }

                    //Update progress bar.
                    if (DisplayProgress != null)
                        DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), strSubject,ObjectHolder.FINALPATH.ToString());
                }
                else if (ObjectHolder.OUTPUTFORMAT == "PST")
                {
                    try
                    {
                        string pstToSaveFile = ObjectHolder.PSTFILENAME;
                        String returnPstToSaveFile = null;
                        // Folder names go through MapGmailFoldersToPstFolders so the mail lands in
                        // a single PST folder. The returned file name replaces PSTFILENAME, so
                        // later saves write to that file.
                        string pstfolderName = MapGmailFoldersToPstFolders(f_folderName);
                        System.Boolean val = m_objExportToPST.saveEMLToPST(email, pstfolderName, f_logID, pstToSaveFile, out returnPstToSaveFile);

                        ObjectHolder.PSTFILENAME = returnPstToSaveFile;
                        ObjectHolder.FINALPATH = returnPstToSaveFile;
                        string strSubject;
                        // On success the count rises and the UI is updated here, then again by the
                        // unconditional update below, so a saved mail produces two DisplayProgress
                        // calls and a failed one produces one.
                        if (val == true)
                        {
                            ObjectHolder.MAILSAVEDCOUNT = ObjectHolder.MAILSAVEDCOUNT + 1;
                            //saves the subject of the mail to the var strSubject
                            strSubject = email.Subject;

                            //if subject is more than 100 characters
                            if (strSubject.Length > 100)
                            {
                                strSubject = strSubject.Substring(0, 100)+"~";
                            }

                            if (DisplayProgress != null)
                                DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), strSubject, ObjectHolder.FINALPATH.ToString());
                        }

                        //Update the UI even for unsuccessful operation.
                        //saves the subject of the mail to the var strSubject
                        strSubject = email.Subject;

                        //if subject is more than 100 characters
                        if (strSubject.Length > 100)
                        {
                           strSubject = strSubject.Substring(0, 100)+"~";
                        }

                        //Update progress bar.
                        if (DisplayProgress != null)
                            DisplayProgress(ObjectHolder.MAILSAVEDCOUNT.ToString(), strSubject, ObjectHolder.FINALPATH.ToString());

                    }
                    catch (Exception ex)
                    {
                        logException("m_objExportToPST.saveEMLToPST(email, f_folderName)", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                logException("saveMailToPerticularFormat", ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getLastLogDate(int f_profileID)
        {
            DataSet dsLog = null;
            string toDate = null;

            try
            {
                // Reads the first row's TODATE as text. Returns null when the profile has no log
                // rows or the query throws.
                dsLog = m_objDAM.getlastlogDetailByProfileID(f_profileID);

                if (dsLog.Tables[0].Rows.Count == 0)
                {
                    toDate = null;
                }
                else
                {
                    toDate = Convert.ToString(dsLog.Tables[0].Rows[0]["TODATE"]);
                }
            }
            catch (Exception ex)
            {
                logException("getLastLogDate", ex);
            }
            return toDate;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable getCurrentBackupLogDetail(string f_backupID)
        {
            // Adds an "Error Count" column and fills it only on the first row, with the backup's
            // error count. This requires the log query to return at least one row. If the count
            // query throws, the column is still added with a count of 0.
            DataTable dataTable = null;
            int errorCount = 0;
            try
            {

                dataTable = m_objDAM.getCurrntBackupLog(f_backupID).Tables[0];

                errorCount = Convert.ToInt32(m_objDAM.getErrorCount(f_backupID).Rows[0][0]);


            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            dataTable.Columns.Add("Error Count");
            dataTable.Rows[0]["Error Count"] = errorCount;
            return dataTable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable getHistoryDetailForProfile(string f_profileID)
        {
            string backupID = null;
            DataTable dataTable = null;
            int errorCount = 0;
            try
            {

                // Adds a string "ErrorCount" column and fills it per backup row. A row whose count
                // query fails is logged and left empty, while the other rows are still filled.
                dataTable = m_objDAM.getHistoryLogForProfile(f_profileID).Tables[0];

                dataTable.Columns.Add("ErrorCount", typeof(string));

                foreach (DataRow dr in dataTable.Rows)
                {
                    try
                    {
                        backupID = dr["BACKUPID"].ToString();
                        errorCount = Convert.ToInt32(m_objDAM.getErrorCount(backupID).Rows[0][0]);
                        dr["ErrorCount"] = errorCount;
                    }
                    catch (Exception ex)
                    {
                        logException("getHistoryDetailForProfile", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dataTable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getRootFolderByBackupId(string f_backupID)
        {
            string backupID = null;


            try
            {

                backupID = m_objDAM.getRootFolder(f_backupID).Tables[0].Rows[0]["FOLDERPATH"].ToString();
                string[] items = backupID.Split('\\');
                int i = 0;
                foreach (string item in items)
                {
                    // The counter moves before the match test, so on a match i is the index after
                    // "Profile", here 3. Adding one more gives 4, which skips the account name.
                    i = i + 1;
                    if (item == "Profile")
                    {
                        break;
                    }
                }
                i = i + 1;
                backupID = items[i];

            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return backupID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable getHistoryDetailForResume(string f_backupID)
{
    DataTable dataTable = null;

    try
    {
        // Returns the first table of the resume history query, or null if it throws.
        dataTable = m_objDAM.getHistoryLogForResume(f_backupID).Tables[0];

    }
    catch (Exception ex)
    {
        logException("getProfileDetail", ex);
    }
    return dataTable;
}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable getInProgressFolderHistoryDetail(string f_backupID)
        {
            DataTable dataTable = null;

            try
            {
                // Returns the first table of the in-progress folder query, or null if it throws.
                dataTable = m_objDAM.getProgressFolderHistoryLog(f_backupID).Tables[0];

            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dataTable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getAlreadyDownloadMailCount(string f_backupID)
        {
            DataTable dataTable = null;
            int iAlreadyDownloadMailCount = 0;
            try
            {

                // Returns the first row's MAILCOUNT. If there is no row, the column is null, or
                // the query throws, the result is 0.
                dataTable = m_objDAM.getAlreadyDownloadMailCount(f_backupID).Tables[0];
                iAlreadyDownloadMailCount = Convert.ToInt32(dataTable.Rows[0]["MAILCOUNT"]);


            }
            catch (Exception ex)
            {
                logException("getAlreadyDownloadMailCount", ex);
            }
            return iAlreadyDownloadMailCount;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable getCompletedFolderHistoryLog(string f_backupID)
        {
            DataTable dataTable = null;

            try
            {
                // Returns the first table of the completed-folder query, or null if it throws.
                dataTable = m_objDAM.getCompletedFolderHistoryLog(f_backupID).Tables[0];

            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }
            return dataTable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable getCurrentBackupErrorDetail(string f_backupID)
        {
            DataTable dataTable = null;

            try
            {
                // Returns the error detail table for the backup, or null if the query throws.
                dataTable = m_objDAM.getErrorDetail(f_backupID);
            }
            catch (Exception ex)
            {
                logException("getProfileDetail", ex);
            }

            return dataTable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void logException(string methodName, Exception ex)
        {
            // Writes three separate error entries: method name, message and stack trace. Callers
            // such as InsertMailToQue pass a single space as the method name.
            m_log.Error("Method Name:" + methodName + Environment.NewLine);
            m_log.Error("Message:" + ex.Message + Environment.NewLine);
            m_log.Error("Stack Trace:" + ex.StackTrace);
        }
        #endregion
    }
}
