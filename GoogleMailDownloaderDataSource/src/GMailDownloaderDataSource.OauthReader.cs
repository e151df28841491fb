/*
 * Runs a Google account download through a cloud reader object and files what it returns on disk.
 * The constructor copies credentials and service-account settings into fields. IntializOauthReader
 * builds the scan parameters, attaches the reader's event handlers and calls Scan. It then turns
 * the reader's last error code into pause, complete, saved-state or login-failed outcomes. The
 * reader's callbacks write contacts, calendars and documents under the destination path in
 * Contacts, Calendar and Documents folders for each user, and raise count events. m_UserName is
 * overwritten by each callback, and m_StrSerializePath links the state saved by
 * IntializOauthReader to the reader rebuilt by ReIntializeReader.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.ReaderManager;
using TORTEZA.MailExaminerCommon;
using DataSource;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Events;
using Google.Apis.Calendar.v3.Data;
using Google.GData.Client;
using Google.GData.Contacts;
using Logger;
using System.Timers;


namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        /// <summary>
        /// Must run before IntializOauthReader, which reads the project name, service-account
        /// email, key password, key hex and From/To values stored here.
        /// </summary>
        public GMailDownloaderDataSource(ClsSourceCredentials p_objSourceCredentials, String p_ProjName, string emaildID, string p_p12Key, string p_p12FIleBytes, string p_csvFile, string p_From, string p_to)
        {
            String MethodName = "GMailDownloaderDataSource";
  
            // Loads the log4net setup from the application's configuration before any logging is
            // done.
            log4net.Config.XmlConfigurator.Configure();

            // The table gets two columns for pairing an original file path with a changed one.
            this.m_DataTableObj.Columns.Add("Original File Path", typeof(string));
            this.m_DataTableObj.Columns.Add("Changed File Path", typeof(string));
            m_objExceptionLogger = new ExceptionLogger("GMailDownloaderDataSource");
            m_UserName = p_objSourceCredentials.STR_USER_NAME;
            m_Password = p_objSourceCredentials.STR_USER_PASSWORD;
            m_PortNumber = p_objSourceCredentials.INT_PORT;
            m_sslBool = p_objSourceCredentials.BOOL_SSL;
            m_HeaderAndBody = p_objSourceCredentials.BOOL_HAB;
            m_DestiPath = p_objSourceCredentials.STR_DESTPATH;
            m_doneEvent = p_objSourceCredentials.DONE_EVENT;
            // The invalid file-name characters are cached once for later use in building names.
            m_objInvalidCharArray = Path.GetInvalidFileNameChars();

            // Both outcomes of loading the reader library are written through LogError, so the
            // error log records success as well.
            if (!LoadTheReaderDLLFromXML())
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", MethodName, "--->Unable To Load The DLL\n");
            }
            else
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", MethodName, "--->Success To Load The DLL\n");
            }

            m_objFileWriteManager = new FileWriterManager();
            m_projname = p_ProjName;
            m_SerEmailID = emaildID;
            m_p12Key = p_p12Key;
            m_p12FileBytes = p_p12FIleBytes;
            m_CSVfileapth = p_csvFile;
            m_From = p_From;
            m_To = p_to;
        }


        public string USER_NAME
        {
            get
            {
                return m_UserName;
            }
            set
            {
                m_UserName = value;
            }
        }

        public string USER_PASSWORD
        {
            get
            {
                return m_Password;
            }
            set
            {
                m_Password = value;
            }
        }
        /// <summary>
        /// Backed by m_strDestFolderPath, which is a different field from m_DestiPath. m_DestiPath
        /// comes from the credentials and is the root used for contacts, calendars and documents.
        /// </summary>
        public string DESTINATION_FOLDER
        {
            get
            {
                return m_strDestFolderPath;
            }
            set
            {
                m_strDestFolderPath = value;
            }
        }
        internal string LastErrorMessage
        {
            get
            {
                return m_ErrorMessage;
            }
            set
            {
                m_ErrorMessage = value;
            }
        }
        internal void CreateOutPutFileFromUserName(string p_strDestFolderwithUserName, OUTPUT_MAILSTORE_TYPE p_strOutputFormat)
        {
            string methodName = "CreateOutPutFileFromUserName";
            string l_strFileName = string.Empty;
            try
            {
                if (!Directory.Exists(p_strDestFolderwithUserName))
                {
                    Directory.CreateDirectory(p_strDestFolderwithUserName);
                }

                if (p_strOutputFormat.Equals(OUTPUT_MAILSTORE_TYPE.PST) || p_strOutputFormat.Equals(OUTPUT_MAILSTORE_TYPE.NSF))
                {
                    l_strFileName = p_strDestFolderwithUserName + "\\" + m_UserName + "." + p_strOutputFormat.ToString().ToLower();
                }

                Events.WriterEvents.OnWriteOutputFileFromUserName LWriteOutputFileFromUserName = new Events.WriterEvents.OnWriteOutputFileFromUserName(m_UserName, l_strFileName, p_strOutputFormat);
                // The write request is raised only when a handler is attached to m_WriteFileType;
                // otherwise nothing is written here.
                if (m_WriteFileType != null)
                {
                    m_WriteFileType(this, LWriteOutputFileFromUserName);
                }

                p_strDestFolderwithUserName = l_strFileName;
            }
            catch (Exception ex)
            {
                // Failures, such as being unable to create the folder, are logged and not
                // rethrown, so callers get no signal of them.
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, ex);
            }
           
        }

        /// <summary>
        /// Each export format comes from an appSettings key. A key that is missing from the
        /// configuration yields null for that format.
        /// </summary>
        private DocumentFormat getDocFormat()
        {
            DocumentFormat p_ObjDocFormat = new DocumentFormat();
            p_ObjDocFormat.SpreadsheetFormat = ConfigurationManager.AppSettings["SpreadsheetFormat"];
            p_ObjDocFormat.PDFFormat = ConfigurationManager.AppSettings["PDFFormat"];
            p_ObjDocFormat.DocFormat = ConfigurationManager.AppSettings["DocumentFormat"];
            p_ObjDocFormat.PresentationFormat = ConfigurationManager.AppSettings["PresentationFormat"];
            p_ObjDocFormat.DrawingFormat = ConfigurationManager.AppSettings["DrawingFormat"];
            p_ObjDocFormat.DefaultFormat = ConfigurationManager.AppSettings["DefaultExportFormat"];
            return p_ObjDocFormat;
        }


        /// <summary>
        /// After DownloadOther, a network failure takes priority. It clears the flag, leaves the
        /// user incomplete so a later resume runs again, reports status and notifies listeners.
        /// Otherwise the user is marked complete only when no pause was requested.
        /// </summary>
        public void ResumeOthers()
        {
            string methodName = "ResumeOthers";
            try
            {

                DownloadOther(m_objClassSourceCredentials, m_objClassDownLoadOptions);

                if (m_ISNetworkNotAvailable)
                {
                    //This condition has been added if the email pull get stopped becasue of network not availble then even if the email is complete it should go for ressumed proccess.
                    m_ISNetworkNotAvailable = false;
                    m_bIsCompleteUser = false;
                    if (m_Status != null)
                    {
                        m_Status("Network not available");
                    }
                    
                    
                        m_NetworkFail(m_UserName, "Network failure");

                    return;
                }

                    if (!m_bPause)
                    {

                        m_bIsCompleteUser = true;
                    }

                }
                catch (Exception ex)
                {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, ex);
                 }
         }
        /// <summary>
        /// Returns null in demo mode once m_demoCount reaches 100, or when creating the reader
        /// throws. Callers must check for null.
        /// </summary>
        public ICloudReader ReIntializeReader()
        {
            string methodName = "ReIntializeReader";
            ICloudReader l_Reader2Obj;
            l_Reader2Obj = null;
            try
            {
                if (m_bISDemoVersion && m_demoCount >= 100)
                {
                    return l_Reader2Obj;
                }
                CreateCloudParams cloudPara = new CreateCloudParams();

                // Reuses the .dat path chosen by IntializOauthReader. There the reader state is
                // serialized on error codes 1 and 3, so the new reader can pick up from that saved
                // state.
                cloudPara.m_strDeSerialiseFilePath = m_StrSerializePath;
                cloudPara.HostName = Classes.Message.IMAP_SERVER_NAME;
                // The port is fixed here and not taken from the port stored in the credentials.
                cloudPara.PortNumber = 993;
                string p_strCLSID = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
                object[] objArgs = new object[2];
                objArgs[0] = cloudPara;
                objArgs[1] = p_strCLSID;
                l_Reader2Obj = CreateReaderObject(objArgs);

                // Only the folder and mail handlers are attached to this reader; contact,
                // calendar, document and completion events are not wired.
                l_Reader2Obj.eGetFolder += new TORTEZA.Reader.FolderFound(this.f_Reader2Obj_eGetFolder);
                l_Reader2Obj.eGetMail += new MailFound(this.f_Reader2Obj_eGetMail);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, ex);
            }
            return l_Reader2Obj;
        }
        /// <summary>
        /// Resets the mail, document and contact counters, so counts reported during the scan start
        /// from zero for each call.
        /// </summary>
        internal void IntializOauthReader(ArrayList p_UserList)
        {
            string methodName = "IntializOauthReader";
            string l_ErrMsg = string.Empty;
            CreateCloudParams createCloudPara = new CreateCloudParams();
            object[] objArgs = new object[2];

            iMailsCount = 0;
            m_objiDocCount = 0;
            m_objiContactCount = 0;
            try
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, "In IntializOauthReader");
                CheckItemType checkItemType = new CheckItemType();
                DocumentFormat p_ObjDocFormat = new DocumentFormat();
                p_ObjDocFormat = getDocFormat();

                createCloudPara.ConsumerKey = m_objClassSourceCredentials.ConsumerKey;
                createCloudPara.ConsumerSecretKey = m_objClassSourceCredentials.ConsumerSecretKey;
                createCloudPara.UserName = m_objClassSourceCredentials.STR_USER_NAME;
                createCloudPara.Password = m_objClassSourceCredentials.STR_USER_PASSWORD;

                // Temporary downloads go to a TORTEZATemp folder next to this assembly, and
                // documents are later moved out of it into the user folder.
                var m_strTempFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\TORTEZATemp";

                if (!Directory.Exists(m_strTempFolderPath))
                {
                    Directory.CreateDirectory(m_strTempFolderPath);
                }
                createCloudPara.m_strDestinationPath = m_strTempFolderPath;
                createCloudPara.m_IsDemoVersion = m_bISDemoVersion;
                // Each call picks a fresh GUID-named .dat file in this folder, so saved reader
                // state from one run is not overwritten by the next.
                string test = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\CDTPLDAT";
                if (!Directory.Exists(test))
                {
                    Directory.CreateDirectory(test);
                }
                m_StrSerializePath = test + "\\" + System.Guid.NewGuid().ToString() + ".dat";

                createCloudPara.m_strDeSerialiseFilePath = m_StrSerializePath;
                objArgs[0] = createCloudPara;
                objArgs[1] = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
                // The same class identifier string as in ReIntializeReader selects the reader
                // implementation.
                m_Reader2Obj = CreateReaderObject(objArgs);

                if (m_Reader2Obj != null)
                {
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, "=======Reader Initailize========");
                }

                // Each handler is removed before it is added, so calling this method again on a
                // reader that already has the handler leaves one subscription and not two.
                m_Reader2Obj.eGetMailbox -= new MailboxFound(this.m_Reader2Obj_eGetMailbox);
                m_Reader2Obj.eGetMailbox += new MailboxFound(this.m_Reader2Obj_eGetMailbox);
                m_Reader2Obj.eGetFolder -= new TORTEZA.Reader.FolderFound(this.f_Reader2Obj_eGetFolder);
                m_Reader2Obj.eGetFolder += new TORTEZA.Reader.FolderFound(this.f_Reader2Obj_eGetFolder);
                m_Reader2Obj.eGetMail -= new MailFound(this.f_Reader2Obj_eGetMail);
                m_Reader2Obj.eGetMail += new MailFound(this.f_Reader2Obj_eGetMail);
                m_Reader2Obj.eventCalendarFound -= new CalendarFound(this.m_Reader2Obj_eventCalendarFound);
                m_Reader2Obj.eventCalendarFound += new CalendarFound(this.m_Reader2Obj_eventCalendarFound);
                m_Reader2Obj.eventContactFound -= new TORTEZA.Reader.Reader2.ContactFound(this.m_Reader2Obj_eventContactFound);
                m_Reader2Obj.eventContactFound += new TORTEZA.Reader.Reader2.ContactFound(this.m_Reader2Obj_eventContactFound);
                m_Reader2Obj.eventDocumentFound -= new DocumentFound(this.m_Reader2Obj_eventDocumentFound);
                m_Reader2Obj.eventDocumentFound += new DocumentFound(this.m_Reader2Obj_eventDocumentFound);
                m_Reader2Obj.eventDocumentFailure -= new DocumentFailure(this.m_Reader2Obj_eventDocumentFailure);
                m_Reader2Obj.eventDocumentFailure += new DocumentFailure(this.m_Reader2Obj_eventDocumentFailure);
                m_Reader2Obj.eventMailboxCompletion -= new MailboxCompletion(this.m_Reader2Obj_eventMailboxCompletion);
                m_Reader2Obj.eventMailboxCompletion += new MailboxCompletion(this.m_Reader2Obj_eventMailboxCompletion);
                m_Reader2Obj.eveDocumentdownload -= new Documentdownload(this.m_Reader2Obj_eveDocumentdownload);
                m_Reader2Obj.eveDocumentdownload += new Documentdownload(this.m_Reader2Obj_eveDocumentdownload);
                m_Reader2Obj.eveCalendarEntry -= new CalendarEntry(this.m_Reader2Obj_eveCalendarEntry);
                m_Reader2Obj.eveCalendarEntry += new CalendarEntry(this.m_Reader2Obj_eveCalendarEntry);
                m_Reader2Obj.eveContactEntry += new TORTEZA.Reader.Reader2.ICloudReader.ContactEntry(this.m_Reader2Obj_eveContactEntry);
                m_Reader2Obj.eveNetworkFailure -= new TORTEZA.Reader.Reader2.ICloudReader.NetworkFailure(this.m_Reader2Obj_eveNetworkFailure);
                m_Reader2Obj.eveNetworkFailure += new TORTEZA.Reader.Reader2.ICloudReader.NetworkFailure(this.m_Reader2Obj_eveNetworkFailure);
                DownloadParams p_cloudDownloadParams = new DownloadParams();

                #region -- common for oauth and service account
                p_cloudDownloadParams.m_objMode = Mode.EXTRACT;
                p_cloudDownloadParams.UserList = p_UserList;
                p_cloudDownloadParams.DocumentFormat = p_ObjDocFormat;
                p_cloudDownloadParams.Domain = m_objClassSourceCredentials.Domain;
                p_cloudDownloadParams.m_objScanType = ScanType.PRE;
                // Whether mails are removed from the server after download is decided by the
                // user's download options.
                p_cloudDownloadParams.IsDeleteTheServerMails = m_objClassDownLoadOptions.DELETE_AFTER_DOWNLOAD;//deletemail
                p_cloudDownloadParams.IsIncludeFolders = m_objClassDownLoadOptions.ISIncludeFolders;
                p_cloudDownloadParams.IncludeFoldrList = m_objClassDownLoadOptions.IncludeFolderList;

                //additional for filter
                if ((m_From != null) && (m_To != null))
                {
                    // Split on whitespace with empty entries dropped, and the time part is
                    // expected at index 1, so the value needs at least a date and a time token.
                    string[] emailfromarray = m_From.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    // Both values are split on whitespace and the second token is replaced with
                    // midnight, so each value must have at least two tokens. The rejoin starts
                    // from null and prefixes every token with a space. For example, the tokens D T
                    // PM become " D 00:00:00 PM", with a leading space.
                    string[] emailtoarray = m_To.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    emailfromarray[1] = "00:00:00";
                    emailtoarray[1] = "00:00:00";
                    // The fields themselves are rewritten, so a later call splits the already
                    // normalised strings.
                    m_From = null;
                    m_To = null;
                    for (int i = 0; i < emailfromarray.Length; i++)
                    {
                        m_From = m_From + " " + emailfromarray[i];
                    }
                    for (int j = 0; j < emailtoarray.Length; j++)
                    {
                        m_To = m_To + " " + emailtoarray[j];
                    }
                    p_cloudDownloadParams.FromFilterDate = m_From.ToString();
                    p_cloudDownloadParams.ToFilterDate = m_To.ToString();
                }
                else
                {
                    p_cloudDownloadParams.FromFilterDate = null;
                    p_cloudDownloadParams.ToFilterDate = null;
                }

                #endregion

                #region -- :service account specific
                POCParam sCloudCredentialsObj = new POCParam();
                sCloudCredentialsObj.GoogleDeveloperAppName = m_projname;
                sCloudCredentialsObj.ServiceAccountEmail = m_SerEmailID;
                sCloudCredentialsObj.ServiceAccountP12Pass = m_p12Key;
                // The key arrives as a hex string and is turned into raw bytes for the
                // service-account credentials.
                sCloudCredentialsObj.ServiceAccountP12Key = HexStringToByteArray(m_p12FileBytes);
                p_cloudDownloadParams.POCParamObject = sCloudCredentialsObj;

                // When both start and end dates are set in the download options, they replace any
                // From/To filter built above.
                if (m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME != DateTime.MinValue && m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME != DateTime.MinValue)
                {
                    p_cloudDownloadParams.FromFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME);
                    p_cloudDownloadParams.ToFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME);
                }

                #region demo

                if (m_bISDemoVersion)
                {
                    ItemDownloadlimit demolimit = new ItemDownloadlimit();
                    // Demo runs cap mails at 100, and contacts and documents at 25 each.
                    demolimit.Maildemolimit = 100;
                    demolimit.Contactdemolimit = 25;
                    demolimit.Docdemolimit = 25;

                    p_cloudDownloadParams.demolimit = demolimit;
                }

                #endregion

                #endregion

                checkItemType.bCkhMail = m_objClassDownLoadOptions.ISEMAIL;
                checkItemType.bCkhContact = m_objClassDownLoadOptions.ISCONTACT;
                checkItemType.bChkDoc = m_objClassDownLoadOptions.ISDOCUMENT;
                checkItemType.bCkhCalendar = m_objClassDownLoadOptions.ISCALENDER;

                // The "all" flag needs email, contact and document to be selected; calendar does
                // not affect it.
                if (m_objClassDownLoadOptions.ISEMAIL && m_objClassDownLoadOptions.ISCONTACT && m_objClassDownLoadOptions.ISDOCUMENT)
                {
                    checkItemType.bChkAll = true;
                }
                p_cloudDownloadParams.m_ObjScanObjectList = checkItemType;
                if (m_Status != null)
                {
                    m_Status("Downloading Started...");
                }


                m_Reader2Obj.Scan(p_cloudDownloadParams);

                // Signals m_CompletedEvent once Scan returns, before the error code is read and
                // handled.
                m_CompletedEvent.Set();
                int ErrCode = m_Reader2Obj.GetLastErrorCode(out l_ErrMsg);
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, l_ErrMsg, null);
                if (ErrCode != 0)
                {
                    m_iErrorCode = ErrCode;
                    // Code 5 pauses the user and leaves it incomplete, unless the stop was
                    // explicit.
                    if (m_iErrorCode == 5)
                    {
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, "stopexplicitly", null);
                        if (!m_bStopExplicitly)
                        {
                            m_bPause = true;
                            m_bIsCompleteUser = false;

                        }
                    }
                    else if (m_iErrorCode == 1 || m_iErrorCode == 3)
                    {
                        if (m_Status != null)
                        {
                            m_Status(l_ErrMsg);
                        }

                        m_Reader2Obj.Serialize(m_StrSerializePath);
                    }
                    else if (m_iErrorCode == 4)
                    {
                        // m_LoginFailed is raised with the current user name.
                        m_LoginFailed(m_UserName);
                    }
                    else if (m_iErrorCode == 2)
                    {
                        // Code 2 marks the user complete and clears any pause.
                        m_bIsCompleteUser = true;
                        m_bPause = false;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, ex);
            }


        }
        /// <summary>
        /// Each pair of characters makes one output byte. The first character of a pair supplies
        /// the high four bits and the second the low four. A character is looked up in HexValue by
        /// its upper-case code minus '0', so lower- and upper-case letters map alike. The output
        /// length is half the input length.
        /// </summary>
        internal byte[] HexStringToByteArray(string Hex)
        {
            byte[] Bytes = new byte[Hex.Length / 2];
            int[] HexValue = new int[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 
            0x08, 0x09, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x0A, 0x0B, 0x0C, 0x0D, 
            0x0E, 0x0F };

            for (int x = 0, i = 0; i < Hex.Length; i += 2, x += 1)
            {
                Bytes[x] = (byte)(HexValue[Char.ToUpper(Hex[i + 0]) - '0'] << 4 |
                                  HexValue[Char.ToUpper(Hex[i + 1]) - '0']);
            }

            return Bytes;
        }
        /// <summary>
        /// Forwards the reader's network failure only when a listener is attached.
        /// </summary>
        private void m_Reader2Obj_eveNetworkFailure(string p_uerName, string p_ErrorMess)
        {
            if (m_NetworkFail != null)
                m_NetworkFail(p_uerName, p_ErrorMess);
        }
        private void m_Reader2Obj_eveContactEntry(string p_strFileName, string p_UserName, DataTable p_objContactDataTable)
        {
            if (m_objClassDownLoadOptions.EMLFORMAT == OUTPUT_MAILSTORE_TYPE.PST)
            {
                m_isPST = true;
            }
            string l_strfilepath = m_DestiPath.TrimEnd('\\') + "\\" + p_UserName + "\\Contacts";
            m_UserName = p_UserName;
            Events.WriterEvents.OnWriteContactEntry LWriteContactEntry = new Events.WriterEvents.OnWriteContactEntry(p_strFileName, l_strfilepath, p_objContactDataTable, m_isPST);

            WriteContactEntry(LWriteContactEntry);
            // The running contact count is incremented before being reported, so the first contact
            // reports 1.
            ContactFound(m_objiContactCount = m_objiContactCount + 1);
        }
        /// <summary>
        /// Records the user from the callback in m_UserName, so later events and error reports use
        /// the latest user.
        /// </summary>
        private void m_Reader2Obj_eveCalendarEntry(object p_objCalendar, string p_strCalendarName, string p_Username)
        {
            m_UserName = p_Username;
            saveCalendar(p_objCalendar, p_strCalendarName, p_Username);
        }
        /// <summary>
        /// The calendar object must be a Google Calendar Events instance; a different type throws
        /// in the cast, and every exception here is swallowed.
        /// </summary>
        private void saveCalendar(object p_objCalendar, string p_strCalendarName, string p_Username)
        {
            try
            {
                if (m_objClassDownLoadOptions.EMLFORMAT == OUTPUT_MAILSTORE_TYPE.PST)
                {
                    m_isPST = true;
                }
                WriteCalendarEntry calobj = null;

                Google.Apis.Calendar.v3.Data.Events calEvents = (Google.Apis.Calendar.v3.Data.Events)p_objCalendar;

                string l_strfilepath = m_DestiPath.TrimEnd('\\') + "\\" + p_Username + "\\Calendar";
                calobj = new WriteCalendarEntry(p_strCalendarName, l_strfilepath, calEvents, m_isPST);


                // The calendar counter advances only when the write reports success.
                if (WriteCalenderEntry(calobj))
                {
                    // The count includes this calendar, so the first saved calendar reports 1.
                    m_objCalender_OnCalEvent(++m_CalCount);
                }
            }
            catch (Exception ex)
            {

            }
        }
        private void m_Reader2Obj_eveDocumentdownload(string p_tmpDocPath, string p_UserName, string p_OriFileName)
        {
            moveDocument(p_tmpDocPath, p_UserName, p_OriFileName);
        }
        private void moveDocument(string p_tmpDocPath, string p_UserName, string p_OriFileName)
        {
            string l_RootPath = null;
            string l_originalpath = null;
            string fileName = null;
            try
            {
                m_UserName = p_UserName;
                if (File.Exists(p_tmpDocPath))
                {

                    // A user's documents go beside the Contacts and Calendar folders that the
                    // contact and calendar handlers fill: <destination>\<user>\Documents.
                    l_RootPath = m_DestiPath.TrimEnd('\\') + "\\" + p_UserName + "\\Documents";
                    l_originalpath = p_tmpDocPath;
                    fileName = Path.GetFileName(l_originalpath);
                    // Uses the first occurrence of the user name in the temp path. The substring
                    // length equals everything after that name, so the remainder is appended
                    // whole.
                    l_RootPath = l_RootPath + l_originalpath.Substring(l_originalpath.IndexOf(p_UserName) + p_UserName.Length, (l_originalpath.Length - l_originalpath.IndexOf(p_UserName)) - p_UserName.Length);
                    // If the reader renamed the temp file, the original file name is put back on
                    // the target path.
                    if (fileName != p_OriFileName)
                    {
                        l_RootPath = Path.GetDirectoryName(l_RootPath) + "\\" + p_OriFileName;
                    }
                    // Targets of 255 characters or more are shortened by changeFilepath.
                    if (l_RootPath.Length >= 255)
                    {
                        l_RootPath = changeFilepath(l_RootPath, Path.GetExtension(p_tmpDocPath));
                    }
                    if (File.Exists(l_RootPath))
                    {
                        // An existing target is not overwritten; getFileName supplies the name
                        // used instead.
                        l_RootPath = getFileName(l_RootPath);
                    }
                    if (!(Directory.Exists(Path.GetDirectoryName(l_RootPath)))) //check Folder path for that User Name
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(l_RootPath));
                    }

                    // The move runs after the target folder exists. Only a completed move
                    // increments the document count and raises DocumentEntryFound.
                    File.Move(p_tmpDocPath, l_RootPath);
                    m_objiDocCount++;
                    DocumentEntryFound(m_objiDocCount, 0);
                }
            }
            catch (Exception ex)
            {
                // On failure, the free space is checked on the drive holding
                // m_strDestinationFolderPathWithUser. The integer division converts bytes to whole
                // megabytes before the float cast, so 9,437,184 free bytes give 9. That is below
                // 10, so m_DriveFull is raised.
                DriveInfo Hardisk = new DriveInfo(Path.GetPathRoot(this.m_strDestinationFolderPathWithUser));
                float num = ((float)(Hardisk.AvailableFreeSpace / 1048576L));

                if (num < 10)
                {
                    if (m_DriveFull != null)
                    {
                        m_DriveFull(m_UserName);
                    }
                }
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "moveDocument", ex);
            }
        }

        /// <summary>
        /// Cuts the path to its first 250 characters and appends the extension passed in. If that
        /// name exists, it tries Name_1, Name_2 and so on in the same folder until one is free. On
        /// any exception, the unchanged input path is returned.
        /// </summary>
        private string changeFilepath(string f_File_Desti_Path, string f_FileExtenstion)
        {


            try
            {
                string Path_of_dest_file = null;
                int i = 1;
                // Callers pass paths of 255 or more characters, so Substring(0, 250) never runs
                // past the end here.
                Path_of_dest_file = f_File_Desti_Path.Substring(0, 250);
                if (f_FileExtenstion != null)
                    Path_of_dest_file = Path_of_dest_file + "." + f_FileExtenstion;
                if (File.Exists(Path_of_dest_file))
                {
                    string Folder_Path = Path.GetDirectoryName(Path_of_dest_file);
                    string File_Name = Path.GetFileNameWithoutExtension(Path_of_dest_file);
                    string long_path = Path_of_dest_file;
                    while (File.Exists(long_path))
                    {

                        long_path = Folder_Path + "\\" + File_Name + "_" + i + "." + f_FileExtenstion;
                        i++;
                    }

                    f_File_Desti_Path = long_path;
                }
                else
                    f_File_Desti_Path = Path_of_dest_file;

            }
            catch (Exception ex)
            {

            }
            return f_File_Desti_Path;
        }


        /// <summary>
        /// Hands the finished mailbox's user name and error code to OnUserComplete.
        /// </summary>
        private void m_Reader2Obj_eventMailboxCompletion(TORTEZA.MailExaminerCommon.ClsMailboxCompletion p_MailboxComplParams)
        {

            OnUserComplete(p_MailboxComplParams.UserName, p_MailboxComplParams.ErrorCode);


        }


    }
}
