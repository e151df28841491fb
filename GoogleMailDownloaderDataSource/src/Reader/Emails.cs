/*
 * Downloads a Gmail mailbox in one of two ways and passes the results to the caller as events.
 * DownloadEmailsPST, DownloadEmailsMBOX and DownloadEmails() each start a BackupEmailProgress
 * session. DownloadEmails(OUTPUT_MAILSTORE_TYPE) instead loads a cloud reader from
 * WebMailReader.dll and scans with it. On either path, handlers in this class forward write,
 * folder, file-type and login-failure events through the public events at the end of the class,
 * and add to the running total in iMailsCount. The PST, MBOX, DownloadEmails() and reader paths
 * read m_objDownLoadOption or the ObjectHolder date strings, which only the options constructor
 * sets here. Most failures are logged through MessageClass.m_objLogFile, and connection or
 * per-folder problems are also appended as rows to EmailsError.csv.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.ReaderManager;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;

namespace GoogleMailDownloaderDataSource.Reader
{
    /// <summary>
    /// Holds one account's credentials and output settings. Subscribers attach to its events before
    /// a download method runs, because the download calls raise those events synchronously as mail
    /// is read.
    /// </summary>
    internal class Emails
    {
        /// <summary>
        /// The bool result comes back to objBMail_OnWriteFileType, which discards it, so a
        /// subscriber cannot stop the file creation through it.
        /// </summary>
        public delegate bool OnWiteFileTypeEventHandler(object sender, OnWriteOutputFileFromUserName ee);

        public delegate bool OnEmlWriteFolderEventHandler(object sender);

        /// <summary>
        /// The subscriber's bool is returned to BackupEmailProgress through objBMail_OnWriteEmail.
        /// The ConvertMailTo methods raise this same event but count the mail whatever it returns.
        /// </summary>
        public delegate bool OnEmlWriteEventHandler(object sender, OnWriteEmailEntry ee);

        /// <summary>
        /// iCount is the running iMailsCount total. rate carries ee.Error from a mail-read event,
        /// or null when a ConvertMailTo method raises it.
        /// </summary>
        public delegate void OnEmailsEventCreated(int iCount, string rate);

        /// <summary>
        /// Raised only when BackupEmailProgress reports a login failure with a non-empty error
        /// message.
        /// </summary>
        public delegate void OnLoginFailure(string p_uerName, string p_ErrorMess);

        /// <summary>
        /// Used in log text by the constructors; most methods declare their own local CLASS_NAME,
        /// which hides this field.
        /// </summary>
        private string CLASS_NAME;
        private string m_strUserName;
        private string m_strUserPassword;
        private string m_strDomain;
        private string m_strDestPath;
        private OUTPUT_MAILSTORE_TYPE m_enumOutputFormat;
        private string sDestinationFolder;
        /// <summary>
        /// Root for BackupEmailProgress output. The first constructor sets it to the given path
        /// plus "Emails", and the options constructor sets it to STR_DESTPATH.
        /// DownloadEmails(OUTPUT_MAILSTORE_TYPE) changes it in place, and later calls on the same
        /// instance see the changed value.
        /// </summary>
        private string sDownloadPath;
        /// <summary>
        /// Passed to the cloud reader as its destination path in CreateReader and
        /// DownloadEmails(OUTPUT_MAILSTORE_TYPE).
        /// </summary>
        private string m_strTempFolder;
        /// <summary>
        /// Incremented once per converted mail and once per successful mail-read event. Nothing
        /// shown resets it, so the count runs across every download started on this instance.
        /// </summary>
        private int iMailsCount;
        /// <summary>
        /// Stored from the options, but the reader path reads the throttle table from
        /// m_objDownLoadOption.ThrottleValue directly.
        /// </summary>
        private DataTable m_throtlevalue;
        private int m_throtlepercent;
        private char[] m_InvalidCharecterArray;
        private ClsSourceCredentials m_objSourceCredentials;
        private ClsGMailDownLoadOptions m_objDownLoadOption;
        private Hashtable m_HTfolderItems = new Hashtable();
        private FileWriterManager m_FileWriterManager = new FileWriterManager();
        /// <summary>
        /// Set by CreateReader or DownloadEmails(OUTPUT_MAILSTORE_TYPE). PauseResume dereferences
        /// it, so one of those must run first.
        /// </summary>
        private ICloudReader m_Reader2Obj;
        private int m_count;
        /// <summary>
        /// Both date bounds start at DateTime.MaxValue and are set from the download range by the
        /// options constructor. CreateReader and DownloadEmails(OUTPUT_MAILSTORE_TYPE) pass their
        /// short dates as the filter dates.
        /// </summary>
        private DateTime m_fromDate = DateTime.MaxValue;
        private DateTime m_ToDate = DateTime.MaxValue;

        /// <summary>
        /// Used for the plain credential path, which has an explicit domain. It leaves
        /// m_objDownLoadOption and the ObjectHolder dates unset, so it does not prepare this object
        /// for the PST, MBOX, DownloadEmails() or reader paths.
        /// </summary>
        internal Emails(string strUsername, string strPassword, string strDomain,
            DataSourceCommon.OUTPUT_MAILSTORE_TYPE sOutput, string sDownloadPath) // data path of source
        {
            CLASS_NAME = "Emails";

            try
            {
                m_strUserName = strUsername;
                m_strUserPassword = strPassword;
                m_strDomain = strDomain;
                m_enumOutputFormat = sOutput;
                this.sDownloadPath = sDownloadPath;
                // Output goes into an "Emails" subfolder: a download path "Out" becomes
                // "Out\Emails".
                this.sDownloadPath = Path.Combine(sDownloadPath, "Emails"); // destination folder for output file
                if (!Directory.Exists(this.sDownloadPath))
                {
                    Directory.CreateDirectory(this.sDownloadPath);
                }
                m_InvalidCharecterArray = Path.GetInvalidFileNameChars();
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" +
                                                "Emails(String strUsername, String strPassword, String strDomain, DataSourceCommon.OUTPUT_MAILSTORE_TYPE sOutput, String sDownloadPath)" +
                                                ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Fills every option-dependent field, and copies the delete flag and the date range into
        /// static ObjectHolder members that other instances share.
        /// </summary>
        internal Emails(ClsSourceCredentials p_objSourceCredentials,
            ClsGMailDownLoadOptions p_objDownLoadOption) // data path of source
        {
            CLASS_NAME = "Emails";
            try
            {
                // ObjectHolder is static, so this flag and the dates below overwrite whatever an
                // earlier instance stored.
                ObjectHolder.m_bDeleteAfterDownload = p_objDownLoadOption.DELETE_AFTER_DOWNLOAD;
                var FROM_DATE = p_objDownLoadOption.DOWN_LOAD_START_DATE_TIME;
                var TO_DATE = p_objDownLoadOption.DOWN_LOAD_END_DATE_TIME;
                m_fromDate = FROM_DATE;
                m_ToDate = TO_DATE;

                // The dates are kept as culture-formatted strings that include the time.
                // DownloadEmailsMBOX and DownloadEmails() parse them back with Convert.ToDateTime,
                // so both steps depend on the same current culture.
                ObjectHolder.strFromDate = FROM_DATE.ToString();
                ObjectHolder.strTodate = TO_DATE.ToString();


                m_strUserName = p_objSourceCredentials.STR_USER_NAME;
                m_strUserPassword = p_objSourceCredentials.STR_USER_PASSWORD;
                m_strDestPath = p_objSourceCredentials.STR_DESTPATH;
                m_enumOutputFormat = p_objDownLoadOption.EMLFORMAT;

                m_objSourceCredentials = p_objSourceCredentials;
                m_objDownLoadOption = p_objDownLoadOption;
                m_strTempFolder = p_objDownLoadOption.TempFolderPath;
                m_throtlevalue = p_objDownLoadOption.ThrottleValue;
                m_throtlepercent = p_objDownLoadOption.ThrottlePercent;
                // Unlike the first constructor, no "Emails" subfolder is added here; output goes
                // straight into STR_DESTPATH.
                sDownloadPath = p_objSourceCredentials.STR_DESTPATH;

                if (!Directory.Exists(sDownloadPath))
                {
                    Directory.CreateDirectory(sDownloadPath);
                }
                m_InvalidCharecterArray = Path.GetInvalidFileNameChars();
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" +
                                                "Emails(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials, DataSourceCommon.ClsGMailDownLoadOptions p_objDownLoadOption)" +
                                                ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }


        // to pst
        internal void DownloadEmailsPST()
        {
            var IsDownloaded = false;
            string CLASS_NAME = "Emails";
            BackupEmailProgress objBackUp = null;
            try
            {
                // A Temp folder beside the executing assembly serves as the session's working
                // folder.
                var TempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Temp\\";

                if (!Directory.Exists(TempPath))
                {
                    Directory.CreateDirectory(TempPath);
                }

                if (m_strUserName.EndsWith(".com"))
                {
                    objBackUp = new BackupEmailProgress(m_strUserName, m_strUserPassword, TempPath, sDownloadPath);
                }
                else
                {
                    objBackUp = new BackupEmailProgress(m_strUserName + "@" + m_strDomain, m_strUserPassword, TempPath,
                        sDownloadPath);
                }

                // Handlers are attached before Start because Start runs the download and raises
                // these events during the call.
                objBackUp.OnMailReadEvent += objBMail_OnMailReadEvent;
                objBackUp.OnWriteEmail += objBMail_OnWriteEmail;

                #region SERIES 2

                objBackUp.OnLoginFailureEvent += f_objBackUpProgressMail_OnLoginFailureEvent;
                objBackUp.OnWriteFileType += objBMail_OnWriteFileType;


                #endregion

                // The range comes straight from m_objDownLoadOption here, not from the
                // ObjectHolder strings used by the MBOX path.
                IsDownloaded = objBackUp.Start(m_objDownLoadOption.DOWN_LOAD_START_DATE_TIME,
                    m_objDownLoadOption.DOWN_LOAD_END_DATE_TIME, true, OUTPUT_MAILSTORE_TYPE.OUTLOOK,
                    m_objDownLoadOption.DELETE_AFTER_DOWNLOAD);
                // Start returning false adds a row to EmailsError.csv with empty subject and
                // folder columns.
                if (IsDownloaded == false)
                {
                    writeToFile(m_strUserName, "", "", "Connection to imap server failed");
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + "DownloadEmailsPST()" +
                                                ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Passes a login failure on to OnLoginFail with the user name and message. An event with a
        /// null or empty message is dropped silently.
        /// </summary>
        private void f_objBackUpProgressMail_OnLoginFailureEvent(object sender, OnLoginFailureEventArgs ee)
        {
            string CLASS_NAME = "Emails";

            try
            {
                if (!string.IsNullOrEmpty(ee.ErrorMessage))
                {
                    if (OnLoginFail != null)
                    {
                        OnLoginFail(ee.UserName, ee.ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" +
                                                "f_objBackUpProgressMail_OnLoginFailureEvent()" + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Forwards the output-file event with the original sender, which is the
        /// BackupEmailProgress instance, and ignores the subscriber's bool.
        /// </summary>
        private void objBMail_OnWriteFileType(object sender, OnWriteOutputFileFromUserName ee)
        {
            string CLASS_NAME = "Emails";
            try
            {
                if (OnWriteFileType != null)
                {
                    OnWriteFileType(sender, ee);
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" +
                                                "objBMail_OnWriteFileType()" + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        //MBOX
        internal void DownloadEmailsMBOX()
        {
            var CLASS_NAME = "Emails";
            try
            {
                BackupEmailProgress objBackUp = null;

                sDestinationFolder = sDownloadPath; // default path


                var TempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Temp\\";


                if (!Directory.Exists(TempPath))
                {
                    Directory.CreateDirectory(TempPath);
                }

                // This path treats any name containing "@" as a full address, unlike the ".com"
                // suffix test used by the PST path.
                if (m_strUserName.Contains("@"))
                {
                    objBackUp = new BackupEmailProgress(m_strUserName, m_strUserPassword, TempPath, sDownloadPath);
                }
                else
                {
                    objBackUp = new BackupEmailProgress(m_strUserName + "@" + m_strDomain, m_strUserPassword, TempPath,
                        sDownloadPath);
                }

                objBackUp.OnWriteEmail += objBMail_OnWriteEmail;
                objBackUp.OnMailReadEvent += objBMail_OnMailReadEvent;

                #region SERIES 2

                objBackUp.OnLoginFailureEvent += f_objBackUpProgressMail_OnLoginFailureEvent;
                objBackUp.OnWriteFileType += objBMail_OnWriteFileType;

                #endregion

                // The dates are parsed back from the strings the options constructor stored; a
                // string that fails to parse throws and is logged by the catch below.
                var IsDownloaded = objBackUp.Start(Convert.ToDateTime(ObjectHolder.strFromDate),
                    Convert.ToDateTime(ObjectHolder.strTodate), true, OUTPUT_MAILSTORE_TYPE.MBOX,
                    ObjectHolder.m_bDeleteAfterDownload);
                if (IsDownloaded == false)
                {
                    writeToFile(m_strUserName, "", "", "Connection to imap server failed");
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + "DownloadEmailsMBOX()" +
                                                ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        private void objBMail_OnFolderReadEvent(object sender, OnFolderReadEventArgs ee)
        {
        }

        /// <summary>
        /// Appends one row to EmailsError.csv in MessageClass.sDestination and writes the header
        /// line first when the file does not exist yet. Any failure is logged, and the writer is
        /// closed in the finally block either way.
        /// </summary>
        internal void writeToFile(string UserName, string Subject, string FolderName, string reason)
        {
            string CLASS_NAME = "Emails";
            TextWriter tw = null;
            try
            {
                string filenameother = null;
                // If sDestination is null, this ToString call throws and the catch logs it, so no
                // row is written.
                filenameother = MessageClass.sDestination.ToString();
                if (filenameother != null)
                {
                    filenameother = MessageClass.sDestination;
                    // A destination "Out" gives "Out\EmailsError.csv".
                    filenameother = filenameother + @"\" + "EmailsError" + ".csv";
                    if (!File.Exists(filenameother))
                    {
                        // This StreamWriter constructor creates the file, so the header is written
                        // only on the first row ever written.
                        tw = new StreamWriter(filenameother);
                        string strHeader = "UserName,FolderName,Subject,Reason";
                        tw.WriteLine(strHeader);
                    }
                    else
                    {
                        // The true argument opens the file in append mode, so earlier rows are
                        // kept.
                        tw = new StreamWriter(filenameother, true);
                    }
                    tw.WriteLine(UserName + "," + FolderName + "," + Subject + "," + reason);
                    tw.Flush();
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + "writeToFile()" +
                                                ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                if (tw != null)
                {
                    tw.Close();
                }
                tw = null;
            }
        }

        #region 2.4

        #region 2.4.1 create reader

        /// <summary>
        /// Builds the same connection and download parameters as
        /// DownloadEmails(OUTPUT_MAILSTORE_TYPE) and loads the reader. It attaches no event
        /// handlers and starts no scan. If loading fails, the exception is swallowed and the
        /// previous m_Reader2Obj value, possibly null, is returned.
        /// </summary>
        internal ICloudReader CreateReader()
        {
            var objCreateParams = new CreateCloudParams();
            // Gmail's IMAP host on port 993, the standard port for IMAP over TLS.
            objCreateParams.HostName = "imap.gmail.com";
            objCreateParams.PortNumber = 993;
            objCreateParams.m_strDestinationPath = m_strTempFolder;
            objCreateParams.UserName = m_strUserName;
            objCreateParams.Password = m_strUserPassword;


            // Check box. Which means to check all item to retrieve
            var chkItem = new CheckItemType();
            // Selects every item type and mail in particular for the scan.
            chkItem.bChkAll = true;
            chkItem.bCkhMail = true;

            // This consists of parameters like Number of threads created, Throttling Speed, Throttling Percentage, Download all items or filter,
            // Throttling time list, filter params, checkbox object to retrieve the required items from the mailbox
            var objDownLoadParams = new DownloadParams(800, 23, false);
            objDownLoadParams.m_objScanType = ScanType.Download;
            objDownLoadParams.m_objMode = Mode.Synchronous;
            // One pool thread in synchronous mode, so mail events arrive one at a time on the
            // scanning call.
            objDownLoadParams.m_iNumOfThreadsInPool = 1;
            objDownLoadParams.m_ObjScanObjectList = chkItem;

            // ToShortDateString uses the current culture, so the filter strings change format with
            // regional settings and drop the time of day.
            objDownLoadParams.FromFilterDate = m_fromDate.ToShortDateString();
            objDownLoadParams.ToFilterDate = m_ToDate.ToShortDateString();


            objDownLoadParams.IsUseTimeSloatThrottleList = true;

            // The array has one slot per throttle row, filled in order by iCounter.
            var objThrottlingOptions = new ThrottleOptions[m_objDownLoadOption.ThrottleValue.Rows.Count];
            var iCounter = 0;
            foreach (DataRow dr in m_objDownLoadOption.ThrottleValue.Rows)
            {
                // The casts are unboxing conversions, so each column must hold exactly DateTime,
                // long and float; an int stored in "Throttle Value" throws. A failing row is
                // skipped without advancing iCounter. With three rows and a bad second row, slots
                // 0 and 1 end up holding rows one and three and slot 2 stays null.
                try
                {
                    objThrottlingOptions[iCounter] = new ThrottleOptions();
                    objThrottlingOptions[iCounter].StartTime = (DateTime)dr["From Date"];
                    objThrottlingOptions[iCounter].EndTime = (DateTime)dr["To Date"];
                    objThrottlingOptions[iCounter].Throttlingkbps = (long)dr["Throttle Value"];
                    objThrottlingOptions[iCounter].ThrottlingPercentage = (float)dr["Internal Bandwidth"];
                    iCounter++;
                }
                catch (Exception ex)
                {
                }
            }

            objDownLoadParams.ThrottleValueList = objThrottlingOptions;

            var sGuid = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
            // The factory receives the create parameters and the identifier string together as its
            // argument array.
            object[] objLocalObjs = {objCreateParams, sGuid};

            var reader = new ReaderManager();
            try
            {
                // The reader assembly is loaded from the folder of the executing assembly.
                var asmPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                              "\\WebMailReader.dll";
                m_Reader2Obj =
                    (ICloudReader)reader.GetReader(asmPath, "CloudReaderFactory", objLocalObjs);
            }
            catch (Exception objException)
            {
            }
            return m_Reader2Obj;
        }

        #endregion

        #region 2.4.2 START

        /// <summary>
        /// Creates the output file for the user first, then, only when ISEMAIL is set, scans the
        /// mailbox through the cloud reader. Each mail then reaches f_Reader2Obj_eGetMail and is
        /// converted to the format in EMLFORMAT, not the parameter's format. Failures in here are
        /// swallowed; only a reader load or scan failure is logged.
        /// </summary>
        internal void DownloadEmails(OUTPUT_MAILSTORE_TYPE p_obj_OUTPUT_MAILSTORE_TYPE)
        {
            try
            {
                // Tracks whether the scan, or its single resume attempt, reported completion.
                var isScanCompleted = false;
                var objCreateParams = new CreateCloudParams();
                objCreateParams.HostName = "imap.gmail.com";
                objCreateParams.PortNumber = 993;
                objCreateParams.m_strDestinationPath = m_strTempFolder;
                objCreateParams.UserName = m_strUserName;
                objCreateParams.Password = m_strUserPassword;

                // Check box. Which means to check all item to retrieve
                var chkItem = new CheckItemType();
                chkItem.bChkAll = true;
                chkItem.bCkhMail = true;

                // Same thread, mode, filter and throttle setup as CreateReader; the two blocks
                // must be kept in step by hand.
                var objDownLoadParams = new DownloadParams(800, 23, false);
                objDownLoadParams.m_objScanType = ScanType.Download;
                objDownLoadParams.m_objMode = Mode.Synchronous;
                objDownLoadParams.m_iNumOfThreadsInPool = 1;
                objDownLoadParams.m_ObjScanObjectList = chkItem;

                objDownLoadParams.FromFilterDate = m_fromDate.ToShortDateString();
                objDownLoadParams.ToFilterDate = m_ToDate.ToShortDateString();

                objDownLoadParams.IsUseTimeSloatThrottleList = true;

                var objThrottlingOptions = new ThrottleOptions[m_objDownLoadOption.ThrottleValue.Rows.Count];
                var iCounter = 0;
                foreach (DataRow dr in m_objDownLoadOption.ThrottleValue.Rows)
                {
                    try
                    {
                        objThrottlingOptions[iCounter] = new ThrottleOptions();
                        objThrottlingOptions[iCounter].StartTime = (DateTime)dr["From Date"];
                        objThrottlingOptions[iCounter].EndTime = (DateTime)dr["To Date"];
                        objThrottlingOptions[iCounter].Throttlingkbps = (long)dr["Throttle Value"];
                        objThrottlingOptions[iCounter].ThrottlingPercentage = (float)dr["Internal Bandwidth"];
                        iCounter++;
                    }
                    catch (Exception ex)
                    {
                    }
                }

                objDownLoadParams.ThrottleValueList = objThrottlingOptions;

                var sGuid = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
                object[] objLocalObjs = {objCreateParams, sGuid};

                var reader = new ReaderManager();
                try
                {
                    BackupEmailProgress objBackUp = null;
                    var TempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Temp\\";

                    if (!Directory.Exists(TempPath))
                    {
                        Directory.CreateDirectory(TempPath);
                    }

                    sDownloadPath = sDownloadPath + "\\" + m_strUserName;
                    if (m_strUserName.EndsWith(".com"))
                    {
                        objBackUp = new BackupEmailProgress(m_strUserName, m_strUserPassword, TempPath, sDownloadPath);
                    }
                    else
                    {
                        objBackUp = new BackupEmailProgress(m_strUserName + "@" + m_strDomain, m_strUserPassword,
                            TempPath, sDownloadPath);
                    }

                    // Only the file-type event is subscribed here, so that the event raised while
                    // CreateOutPutFileFromUserName creates the user's file is relayed. A failure
                    // here is swallowed and the scan below still runs.
                    objBackUp.OnWriteFileType += objBMail_OnWriteFileType;
                    objBackUp.CreateOutPutFileFromUserName(m_strUserName, p_obj_OUTPUT_MAILSTORE_TYPE);
                }
                catch (Exception ex)
                {
                }

                if (m_objDownLoadOption.ISEMAIL)
                {
                    try
                    {
                        var asmPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                                      "\\WebMailReader.dll";
                        // The recovery file sits beside the executing assembly and holds the
                        // reader's state around the resume step.
                        var RecovaryFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                                           "\\eb1c9af6-f392-43af-9fa7-d6f151d56aa1.dat";
                        m_Reader2Obj =
                            (ICloudReader)reader.GetReader(asmPath, "CloudReaderFactory", objLocalObjs);

                        // All reader events are attached before Scan, because the synchronous scan
                        // raises them during the call.
                        m_Reader2Obj.eGetFolder += f_Reader2Obj_eGetFolder;
                        m_Reader2Obj.eGetPercentage += f_Reader2Obj_eGetPercentage;
                        m_Reader2Obj.eFolderItemsCompletion += f_Reader2Obj_eFolderItemsCompletion;
                        m_Reader2Obj.eGetMail += f_Reader2Obj_eGetMail;
                        m_Reader2Obj.eGetAttachment += f_Reader2Obj_eGetAttachment;
                        m_Reader2Obj.eGetMailbox += f_Reader2Obj_eGetMailbox;

                        m_Reader2Obj.GetReaderGuid();

                        isScanCompleted = m_Reader2Obj.Scan(objDownLoadParams);
                        // When Scan reports it did not finish, the reader's state is saved to the
                        // recovery file and Resume is tried once, then the state is loaded back
                        // from that file. There is no further retry.
                        if (!isScanCompleted)
                        {
                            m_Reader2Obj.Serialize(RecovaryFile);
                            isScanCompleted = m_Reader2Obj.Resume();
                            m_Reader2Obj.DeSerialize(RecovaryFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" +
                                                        "DownloadEmails(OUTPUT_MAILSTORE_TYPE)" + ex.Message);
                        MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region PAUSE RESUMEs

        /// <summary>
        /// A true argument calls StopProcess on the reader and false calls Resume, and the reader's
        /// result is returned. If no reader has been created yet, the resulting exception is logged
        /// and false is returned.
        /// </summary>
        internal bool PauseResume(bool p_IsToPause)
        {
            string CLASS_NAME = "Emails";
            var isTrue = false;
            try
            {
                if (p_IsToPause)
                {
                    isTrue = m_Reader2Obj.StopProcess();
                }
                else
                {
                    isTrue = m_Reader2Obj.Resume();
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + "PauseResume()" +
                                                ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            return isTrue;
        }

        #endregion

        #region 2.4.2 EVENTS

        private void f_Reader2Obj_eGetMailbox(object p_obj)
        {
            try
            {
            }
            catch (Exception objException)
            {
            }
        }

        private void f_Reader2Obj_eGetAttachment(object p_obj)
        {
        }

        /// <summary>
        /// Called by the reader for each mail. The object must be a Mail, and the cast throws
        /// otherwise. The writer is chosen from EMLFORMAT: for example MSG calls ConvertMailToMSG.
        /// Any format not listed returns without writing or counting.
        /// </summary>
        private void f_Reader2Obj_eGetMail(object p_MessageObj)
        {
            var objMail = (Mail)p_MessageObj;

            switch (m_objDownLoadOption.EMLFORMAT)
            {
                case OUTPUT_MAILSTORE_TYPE.EML:
                    ConvertMailToEml(objMail);
                    break;
                case OUTPUT_MAILSTORE_TYPE.MBOX:
                    ConvertMailToMBox(objMail);
                    break;
                case OUTPUT_MAILSTORE_TYPE.MSG:
                    ConvertMailToMSG(objMail);
                    break;
                case OUTPUT_MAILSTORE_TYPE.OUTLOOK:
                    ConvertMailToPST(objMail);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Passes DESTINATION_FOLDER_WITH_USER as a file name without extension, so every mail is
        /// aimed at the same output store. The MBOX and MSG paths use it as a folder path instead.
        /// Exceptions are rethrown to the reader that raised eGetMail.
        /// </summary>
        private void ConvertMailToPST(Mail f_objMail)
        {
            try
            {
                var createWriterParams = new CreateParams();
                createWriterParams.DestinationFileNameWithoutExtension =
                    m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER;
                createWriterParams.objGenericMsgItem = f_objMail;

                var ee = new OnWriteEmailEntry(f_objMail, m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER,
                    OUTPUT_MAILSTORE_TYPE.OUTLOOK);

                ee.CREATE_PARAMS_FOR_SINGLE_ITEM = createWriterParams;

                if (OnWriteEmail != null)
                {
                    OnWriteEmail(this, ee);
                }

                // The mail is counted even when no subscriber is attached or the subscriber
                // returns false.
                iMailsCount++;

                if (OnEmailsEvent != null)
                {
                    OnEmailsEvent(iMailsCount, null);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Gives the writer the mail both as SYS_MESSAGING_MAIL and in CreateParams, with
        /// DESTINATION_FOLDER_WITH_USER as the folder. Like the PST path, it rethrows failures.
        /// </summary>
        private void ConvertMailToMBox(Mail p_ObjMail)
        {
            try
            {
                var ee = new OnWriteEmailEntry(p_ObjMail, m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER,
                    OUTPUT_MAILSTORE_TYPE.MBOX);
                ee.SYS_MESSAGING_MAIL = p_ObjMail;
                var createWriterParams = new CreateParams();

                createWriterParams.objGenericMsgItem = p_ObjMail;
                createWriterParams.DestinationFolderPath = m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER;

                ee.CREATE_PARAMS_FOR_SINGLE_ITEM = createWriterParams;
                if (OnWriteEmail != null)
                {
                    OnWriteEmail(this, ee);
                }

                iMailsCount++;

                if (OnEmailsEvent != null)
                {
                    OnEmailsEvent(iMailsCount, null);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends only the mail, the folder and the format, with no CreateParams. Unlike the PST and
        /// MBOX paths, exceptions are swallowed, so a failing write does not reach the reader.
        /// </summary>
        private void ConvertMailToEml(Mail p_ObjMail)
        {
            try
            {
                var ee = new OnWriteEmailEntry(p_ObjMail, m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER,
                    OUTPUT_MAILSTORE_TYPE.EML);
                if (OnWriteEmail != null)
                {
                    OnWriteEmail(this, ee);
                }

                iMailsCount++;

                if (OnEmailsEvent != null)
                {
                    OnEmailsEvent(iMailsCount, null);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Names the output after the subject; a null or empty subject leaves the name as an empty
        /// string. A null mail is skipped and not counted, and exceptions are swallowed.
        /// </summary>
        private void ConvertMailToMSG(Mail p_ObjMail)
        {
            string strSubject = string.Empty;
            try
            {
                if (p_ObjMail != null)
                {
                    if (!string.IsNullOrEmpty(p_ObjMail.Subject))
                    {
                        strSubject = p_ObjMail.Subject;
                    }
                    var createWriterParams = new CreateParams();
                    createWriterParams.DestinationFileNameWithoutExtension = strSubject;
                    createWriterParams.objGenericMsgItem = p_ObjMail;
                    createWriterParams.DestinationFolderPath = m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER;

                    var ee = new OnWriteEmailEntry(p_ObjMail, m_objDownLoadOption.DESTINATION_FOLDER_WITH_USER,
                        OUTPUT_MAILSTORE_TYPE.MSG);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM = createWriterParams;
                    ee.SYS_MESSAGING_MAIL = p_ObjMail;

                    if (OnWriteEmail != null)
                    {
                        OnWriteEmail(this, ee);
                    }

                    iMailsCount++;

                    if (OnEmailsEvent != null)
                    {
                        OnEmailsEvent(iMailsCount, null);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void f_Reader2Obj_eFolderItemsCompletion(ClsFolderCompletion p_ClsFolderCompletion)
        {
        }


        private void f_Reader2Obj_eGetPercentage(int p_iPercentatge)
        {
        }

        /// <summary>
        /// Passes the reader's folder object on as the sender of OnWriteFolder and discards the
        /// subscriber's bool.
        /// </summary>
        private void f_Reader2Obj_eGetFolder(object p_FolderObj)
        {
            if (OnWriteFolder != null)
            {
                OnWriteFolder(p_FolderObj);
            }
        }

        /// <summary>
        /// Builds "&lt;reader id&gt;_&lt;folder id&gt;", for example "3_17" from reader ID "3" and
        /// folder ID "17". A null anywhere in the chain throws, the exception is swallowed and an
        /// empty string is returned.
        /// </summary>
        private string getUniqueFolderID(Folder p_FolderOBj)
        {
            var strReturn = string.Empty;
            try
            {
                if (p_FolderOBj != null)
                {
                    strReturn = p_FolderOBj.m_objFolderID.m_objMailboxId.m_strReaderID + "_" +
                                p_FolderOBj.m_objFolderID.m_strFolderID;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                p_FolderOBj = null;
            }

            return strReturn;
        }

        #endregion

        #endregion

        /// <summary>
        /// Runs a BackupEmailProgress session with EML output, using sDownloadPath as both working
        /// folder and destination. It does not subscribe OnWriteFileType, so file-type events from
        /// this session are not relayed.
        /// </summary>
        internal void DownloadEmails()
        {
            var CLASS_NAME = "Emails";
            var isMailReadCompleted = false;
            try
            {
                BackupEmailProgress objBackUp = null;

                if (!m_strUserName.Contains("@")) // if not having @ domain
                {
                    objBackUp = new BackupEmailProgress(m_strUserName + "@" + m_strDomain, m_strUserPassword,
                        sDownloadPath, sDownloadPath);
                }
                else
                {
                    objBackUp = new BackupEmailProgress(m_strUserName, m_strUserPassword, sDownloadPath, sDownloadPath);
                }

                objBackUp.OnMailReadEvent += objBMail_OnMailReadEvent;
                objBackUp.OnWriteEmail += objBMail_OnWriteEmail;

                #region SERIES 2

                objBackUp.OnLoginFailureEvent += f_objBackUpProgressMail_OnLoginFailureEvent;

                #endregion

                // The range and delete flag come from the ObjectHolder statics, as in
                // DownloadEmailsMBOX.
                isMailReadCompleted = objBackUp.Start(Convert.ToDateTime(ObjectHolder.strFromDate),
                    Convert.ToDateTime(ObjectHolder.strTodate), true, OUTPUT_MAILSTORE_TYPE.EML,
                    ObjectHolder.m_bDeleteAfterDownload);


                if (isMailReadCompleted == false)
                {
                    writeToFile(m_strUserName, "", "", "Connection to imap server failed");
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("CLASS : " + CLASS_NAME + "Method Name:" + "DownloadEmails()" +
                                                ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the subscriber's answer to BackupEmailProgress. It returns false when nobody is
        /// subscribed or the subscriber throws.
        /// </summary>
        private bool objBMail_OnWriteEmail(object sender, OnWriteEmailEntry ee)
        {
            var flag = false;
            try
            {
                if (OnWriteEmail != null)
                {
                    return OnWriteEmail(sender, ee);
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Sorts mail-read events by FolderPath. An empty path is ignored, and the
        /// "NetworkInterrupt" marker or an error marker writes a CSV row and returns. Only other
        /// events are counted and reported through OnEmailsEvent.
        /// </summary>
        private void objBMail_OnMailReadEvent(object sender, OnMailReadEventArgs ee)
        {
            try
            {
                if (string.IsNullOrEmpty(ee.FolderPath))
                {
                    return;
                }

                // The comparison is case-sensitive and exact, so it is checked before the
                // lower-cased error tests.
                if (ee.FolderPath == "NetworkInterrupt")
                {
                    writeToFile(m_strUserName, "", ee.FolderName,
                        "Some emails could not be retrieved due to internet connectivity failure.");
                    return;
                }
                // Either marker matches regardless of case here, but the branch inside compares
                // FOLDERERROR case-sensitively. A FOLDERERROR value in a different case therefore
                // gets the generic "Email could not be obtained" row.
                if (ee.FolderPath.ToLower() == "error" ||
                    ee.FolderPath.ToLower() == MessageClass.FOLDERERROR.ToLower())
                {
                    try
                    {
                        if (ee.FolderPath == MessageClass.FOLDERERROR) // for gmail
                        {
                            writeToFile(m_strUserName, "", ee.FolderName, "Error retrieving emails of this folder");
                            return;
                        }
                        // For a host other than imap.gmail.com, the host name goes into the
                        // Subject column of the CSV row.
                        if (ee.IMAPhostName != "imap.gmail.com")
                        {
                            writeToFile(m_strUserName, ee.IMAPhostName, ee.FolderName, "Email could not be obtained");
                        }
                        else
                        {
                            writeToFile(m_strUserName, "", ee.FolderName, "Email could not be obtained");
                        }

                        return;
                    }
                    catch (Exception ex1)
                    {
                        MessageClass.m_objLogFile.Error("Emails class -> objBMail_OnMailReadEvent 1() : " +
                                                        ex1.Message);
                        MessageClass.m_objLogFile.Error("Stack Strace :: " + ex1.StackTrace);
                        return;
                    }
                }

                // Error and interrupt events returned above, so only real mail reads add to the
                // count. The event's Error text is passed on as the rate argument.
                iMailsCount++;

                if (OnEmailsEvent != null)
                {
                    OnEmailsEvent(iMailsCount, ee.Error);
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Emails class -> objBMail_OnMailReadEvent() : " + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            return;
        }

        /// <summary>
        /// Subscribers attach to these before starting a download. Each raise checks for null
        /// first, so a missing subscriber means the event is simply skipped.
        /// </summary>
        public event OnWiteFileTypeEventHandler OnWriteFileType;

        public event OnEmlWriteFolderEventHandler OnWriteFolder;

        /// <summary>
        /// Raised both by the BackupEmailProgress relay and by the ConvertMailTo methods on the
        /// reader path.
        /// </summary>
        public event OnEmlWriteEventHandler OnWriteEmail;

        public event OnLoginFailure OnLoginFail;

        public event OnEmailsEventCreated OnEmailsEvent;
    }
}
