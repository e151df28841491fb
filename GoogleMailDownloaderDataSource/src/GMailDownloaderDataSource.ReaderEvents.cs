/*
 * Drives a reader object through one download run and turns its callbacks into files, counts and
 * status messages. Setup builds create and download parameters from the source credentials and the
 * download options, creates the reader, attaches handlers and calls Scan. While Scan runs, the
 * reader raises mailbox, folder, mail, contact and document events back into this class. After
 * Scan returns, its last error code decides whether to wait for the network, report a failed login
 * or finish the user. The handlers share m_UserName, the item counters, m_iErrorCode and the pause
 * and stop flags, and several take lockobj around writer and user-list state.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using log4net;
using Logger;
using TORTEZA;
using System.Configuration;
using System.Collections;
using DataSource;
using TORTEZA.SysMessagingItems;
using DataSourceCommon;
using Google.Apis.Auth.OAuth2;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using TORTEZA.MailExaminerCommon;
using System.Runtime.CompilerServices;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, DataSource.IDataSource
    {
        #region Functions

        #region IntializOauthReader
        /// <summary>
        /// Intializes the Reader for using oauth , 
        /// This method will be called for gmail
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void IntializOauthReaderBackup(ArrayList p_UserList)
        {
            string strFunctionName = "IntializOauthReader";
            string strErrorMsg = string.Empty;
            var createCloudParams = new CreateCloudParams();
            Object[] objArgs = new Object[2];
            // The item counters are reset before anything is scanned, so the numbers that the
            // document and contact handlers report begin again for this run.
            iMailsCount = 0;
            m_objiDocCount = 0;
            m_objiContactCount = 0;

            try
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, "In IntializOauthReader");

                CheckItemType objItemsToScan = new CheckItemType();
                DocumentFormat objFilerFormat = new DocumentFormat();
                objFilerFormat = getDocFormat();
                createCloudParams.ConsumerKey = m_objClassSourceCredentials.ConsumerKey;
                createCloudParams.ConsumerSecretKey = m_objClassSourceCredentials.ConsumerSecretKey;

                // Downloads are staged in a TORTEZATemp folder beside the running assembly; the
                // folder is created on first use, so the reader is always given an existing path.
                string strDestinationPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\TORTEZATemp";

                if (!Directory.Exists(strDestinationPath))
                {
                    Directory.CreateDirectory(strDestinationPath);
                }
                createCloudParams.m_strDestinationPath = strDestinationPath;

                string strDeserialisePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\CDTPLDAT";
                if (!Directory.Exists(strDeserialisePath))
                {
                    Directory.CreateDirectory(strDeserialisePath);
                }
                // Each run gets a new GUID-named .dat file under CDTPLDAT, so two runs never share
                // a file; the same path is kept in m_StrSerializePath and handed to the reader as
                // its deserialise path.
                m_StrSerializePath = strDeserialisePath + "\\" + System.Guid.NewGuid().ToString() + ".dat";
                createCloudParams.m_strDeSerialiseFilePath = m_StrSerializePath;

                // The reader is built from a two-slot argument array: the cloud parameters first,
                // then a fixed identifier string.
                objArgs[0] = createCloudParams;

                objArgs[1] = @"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";


                m_Reader2Obj = CreateReaderObject(objArgs);

                if (m_Reader2Obj != null)
                {

                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, "reader obj not null");

                }

                // Each handler is removed before it is added, so even if CreateReaderObject
                // returns an object that already has these handlers, each event ends up with
                // exactly one subscription and an item is not handled twice.
                m_Reader2Obj.eGetMailbox -= m_Reader2Obj_eGetMailbox;
                m_Reader2Obj.eGetMailbox += new TORTEZA.Reader.MailboxFound(m_Reader2Obj_eGetMailbox);
                m_Reader2Obj.eGetFolder -= f_Reader2Obj_eGetFolder;
                m_Reader2Obj.eGetFolder += new TORTEZA.Reader.FolderFound(f_Reader2Obj_eGetFolder);
                m_Reader2Obj.eGetMail -= f_Reader2Obj_eGetMail;
                m_Reader2Obj.eGetMail += new TORTEZA.Reader.MailFound(f_Reader2Obj_eGetMail);
                m_Reader2Obj.eventCalendarFound -= m_Reader2Obj_eventCalendarFound;
                m_Reader2Obj.eventCalendarFound += new TORTEZA.Reader.Reader2.CalendarFound(m_Reader2Obj_eventCalendarFound);
                m_Reader2Obj.eventContactFound -= m_Reader2Obj_eventContactFound;
                m_Reader2Obj.eventContactFound += new TORTEZA.Reader.Reader2.ContactFound(m_Reader2Obj_eventContactFound);
                m_Reader2Obj.eventDocumentFound -= m_Reader2Obj_eventDocumentFound;
                m_Reader2Obj.eventDocumentFound += new TORTEZA.Reader.Reader2.ICloudReader.DocumentFound(m_Reader2Obj_eventDocumentFound);
                m_Reader2Obj.eventDocumentFailure -= m_Reader2Obj_eventDocumentFailure;
                m_Reader2Obj.eventDocumentFailure += new TORTEZA.Reader.Reader2.ICloudReader.DocumentFailure(m_Reader2Obj_eventDocumentFailure);
                DownloadParams objDownloadParams = new DownloadParams();
                objDownloadParams.m_objMode = Mode.DOWNLOAD;
                objDownloadParams.m_objScanType = ScanType.NORMAL_SCAN;
                objDownloadParams.UserList = p_UserList;
                objDownloadParams.DocumentFormat = objFilerFormat;
                objDownloadParams.Domain = m_objClassSourceCredentials.Domain;
                objDownloadParams.IsDeleteTheServerMails = m_objClassDownLoadOptions.DELETE_AFTER_DOWNLOAD;
                // The date filter is applied only when both start and end are set; if only one
                // date is given, no filter dates are passed at all.
                if (m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME != DateTime.MinValue && m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME != DateTime.MinValue)
                {
                    objDownloadParams.FromFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME);
                    objDownloadParams.ToFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME);
                }
                // In demo mode the download parameters carry caps of 100 mails, 25 contacts and 25
                // documents.
                if (m_bISDemoVersion == true)
                {

                    ItemDownloadlimit obj = new ItemDownloadlimit();
                    obj.Maildemolimit = 100;
                    obj.Contactdemolimit = 25;
                    obj.Docdemolimit = 25;
                    objDownloadParams.demolimit = obj;
                }
                objItemsToScan.bCkhMail = m_objClassDownLoadOptions.ISEMAIL;
                objItemsToScan.bCkhContact = m_objClassDownLoadOptions.ISCONTACT;
                objItemsToScan.bChkDoc = m_objClassDownLoadOptions.ISDOCUMENT;
                // bChkAll is set only when all three item kinds are chosen; with mail and contacts
                // but not documents, only the individual flags are set.
                if (m_objClassDownLoadOptions.ISEMAIL && m_objClassDownLoadOptions.ISCONTACT && m_objClassDownLoadOptions.ISDOCUMENT)
                {
                    objItemsToScan.bChkAll = true;
                }
                objDownloadParams.m_ObjScanObjectList = objItemsToScan;


                if (m_Status != null)
                    m_Status("Downloading Started...");
                m_Reader2Obj.Scan(objDownloadParams);
                // The result code is read only after Scan returns, and every branch that follows
                // depends on it.
                m_iErrorCode = m_Reader2Obj.GetLastErrorCode(out strErrorMsg);

                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, strErrorMsg, null);

                // For codes 1 and 3 the run is marked paused and not complete, and
                // CheckInternetConnection blocks while it retries; its result replaces
                // m_iErrorCode, so a 2 from the retry loop falls through to the completion branch
                // below.
                if (m_iErrorCode == 1 || m_iErrorCode == 3)
                {
                    if (m_Status != null)
                        m_Status(strErrorMsg);
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, "NetworkNorAvaliable", null);

                    m_bPause = true;
                    m_bIsCompleteUser = false;
                    int iErrorCode = CheckInternetConnection();
                    m_iErrorCode = iErrorCode;

                    // m_NetworkFail receives the code as text, for example "1"; a result of 2 or 5
                    // from the retry loop skips this call.
                    if (iErrorCode == 0 || iErrorCode == 1 || iErrorCode == 3)
                    {
                        if (m_NetworkFail != null)
                        {
                            m_objExceptionLogger.LogInformation("OnNetworkFail");

                            m_NetworkFail(m_UserName, m_iErrorCode.ToString());
                        }
                    }
                }
                // Code 4 is reported through m_LoginFailed with the user name. m_LoginFailed is called without a null
                // check, so it must be set before a scan reaches this point.
                if (m_iErrorCode == 4)
                {

                    m_LoginFailed(m_UserName);
                }
                // Code 2 finishes the user: OnUserComplete releases writers and reports progress,
                // and m_bIsCompleteUser is set again here after it returns.
                if (m_iErrorCode == 2)
                {
                    OnUserComplete(m_UserName, m_iErrorCode);
                    m_bIsCompleteUser = true;
                }

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
            }
        }
        #endregion

        /// <summary>
        /// Each failed document is recorded through writeToFile with its user, document name and
        /// reason; an exception there is logged and the handler returns normally to the reader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eventDocumentFailure(string p_UserName, string p_DocName, string p_Reason)
        {
            try
            {
                writeToFile(p_UserName, p_DocName, p_Reason);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "m_Reader2Obj_eventDocumentFailure", ex);
            }
        }

        /// <summary>
        /// m_NetworkFail is called without a null check and always with the text "Network Failure",
        /// and p_ErrorMsg is not passed on; if no handler is set, the exception is caught and only
        /// logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reader2Obj_eventNetWorkFailure(string p_UserName, string p_ErrorMsg)
        {
            try
            {
                m_NetworkFail(p_UserName, "Network Failure");
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "Reader2Obj_eventNetWorkFailure", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnUserComplete(string p_UserName, int p_ErrorCode)
        {
            string strFunctionName = "OnUserComplete";
            string strErrorMsg = string.Empty;
            TORTEZA.Writer.IWriter objWriter = null;

            try
            {
                // The user is marked complete and the mail and contact counters are reset before
                // the code is tested, so this happens for every code passed in; the document
                // counter is left as it is.
                m_bIsCompleteUser = true;
                iMailsCount = 0;
                m_objiContactCount = 0;
                m_iErrorCode = p_ErrorCode;
                // Only code 2 counts as a finished user. Any other code passed in is reported
                // through m_NetworkFail as a network failure.
                if (m_iErrorCode == 2)
                {
                    if (m_objClassDownLoadOptions.EMLFORMAT == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MS_OFFICE_MAILBOX || m_objClassDownLoadOptions.EMLFORMAT == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.PST_FORMAT)
                    {

                        // lockobj also guards the mailbox and contact handlers, so a writer
                        // release cannot interleave with them; the map entry is set to null rather
                        // than removed, so the user's key stays in the map.
                        lock (lockobj)
                        {
                            if (m_objFileWriteManager.m_UserNWriterObj.ContainsKey(p_UserName))
                            {
                                objWriter = (TORTEZA.Writer.IWriter)m_objFileWriteManager.m_UserNWriterObj[p_UserName];
                            }
                            if (objWriter != null)
                            {
                                objWriter.Release();
                                objWriter = null;
                                m_objFileWriteManager.m_UserNWriterObj[p_UserName] = objWriter;
                            }
                        }
                    }
                    // Progress is reported for every code-2 completion, whatever the output
                    // format, with m_DestiPath as the location.
                    progressUpdate(p_UserName, m_DestiPath);
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, "UserComplete" + p_UserName);
                }
                else if (m_NetworkFail != null)
                {
                    m_NetworkFail(p_UserName, "Network Failure");
                }



            }
            catch (Exception exception)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, exception);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eventDocumentFound(DocumentItem p_objDocItem)
        {
            string strFunctionName = "m_Reader2Obj_eventDocumentFound";
            try
            {
                bool write = false;
                string mailBoxId = p_objDocItem.Doc_ID.m_objFolderID.m_objMailboxId.m_strMailboxID;
                // The owning user is the last ':'-separated part of the mailbox ID, so
                // "a:b:user@x" gives "user@x" and an ID without ':' is used whole; that name also
                // overwrites the shared m_UserName.
                string[] Split = mailBoxId.Split(new char[] { ':' });
                string _UserName = Split[Split.Length - 1];
                m_UserName = _UserName;
                // Documents go under the destination folder, then the user's folder, then
                // Documents; the folder is created on demand.
                string strDestinationFolderPathPerUser = m_strDestinationFolderPathWithUser + "\\" + _UserName + "\\Documents";
                if (!Directory.Exists(strDestinationFolderPathPerUser))
                {
                    Directory.CreateDirectory(strDestinationFolderPathPerUser);
                }
                write = m_objFileWriteManager.WriteDocByOauth(p_objDocItem, strDestinationFolderPathPerUser);
                if (write)
                {
                    // The counter is increased inside the call, so the first document written is
                    // reported as 1; a document that WriteDocByOauth does not write leaves the
                    // counter unchanged.
                    DocumentEntryFound(m_objiDocCount = m_objiDocCount + 1, 10);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eventContactFound(ContactItem p_objContact)
        {
            string strFunctionName = "m_Reader2Obj_eventContactFound";
            bool write = false;
            try
            {
                // All contact handling runs under lockobj, so m_UserName and the contact counter
                // are updated for one contact at a time.
                lock (lockobj)
                {
                    string mailBoxId = p_objContact.Contact_ID.m_objFolderID.m_objMailboxId.m_strMailboxID;
                    string[] Split = mailBoxId.Split(new char[] { ':' });
                    string _UserName = Split[Split.Length - 1];
                    m_UserName = _UserName;

                    // Contacts are written with the output format and the base destination folder;
                    // no per-user subfolder is built here, unlike for documents.
                    write = m_objFileWriteManager.WriteConatctByoauth(p_objContact, m_objClassDownLoadOptions.EMLFORMAT, m_strDestinationFolderPathWithUser);
                    if (write)
                    {
                        ContactFound(m_objiContactCount = m_objiContactCount + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eventCalendarFound(AppointmentItem p_objAppointment)
        {
        }


        #region m_Reader2Obj_eGetMailbox
        /// <summary>
        /// Registers each mailbox ID against its name in m_UserIDList, which the mail handler later
        /// reads to find the user for OAuth mails, so a mailbox must be reported before its mail. A
        /// writer is then set up for that mailbox name in the configured output format. The method
        /// has no catch, so an exception from the cast or from IntializeWriter goes back to the
        /// reader, and lockobj is released as the exception leaves the lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_Reader2Obj_eGetMailbox(object p_obj)
        {
            Mailbox objMailbox;
            lock (lockobj)
            {
                if (m_UserIDList != null)
                {

                    m_UserIDList.Add(((Mailbox)p_obj).m_objMailboxID.m_strMailboxID, ((Mailbox)p_obj).m_strMailboxName);
                }
                objMailbox = (Mailbox)p_obj;
                if (m_objClassDownLoadOptions.EMLFORMAT == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.IBM_VERSE)
                {
                    IntializeWriter(m_strDestinationFolderPathWithUser, m_objClassDownLoadOptions.EMLFORMAT, objMailbox.m_strMailboxName);
                }
                else
                {
                    IntializeWriter(m_strDestinationFolderPathWithUser, m_objClassDownLoadOptions.EMLFORMAT, objMailbox.m_strMailboxName);
                }

                // m_MailboxFound is told the mailbox name only after the writer for that mailbox has been set
                // up.
                if (m_MailboxFound != null)
                {
                    m_MailboxFound(objMailbox.m_strMailboxName);
                }
            }

        }

        #endregion m_Reader2Obj_eGetMailbox
        #region CheckInternetConnection


        /// <summary>
        /// Waits for the network in fixed steps and returns the error code that ends the wait.
        /// TimeIntervel sets the step in minutes (60000 ms each) and TimeSpan the total time. For
        /// example, TimeIntervel 5 and TimeSpan 30 give up to 30 / 5 = 6 tries, each after a 300000
        /// ms sleep.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CheckInternetConnection()
        {
            try
            {
                DateTime dStart = System.DateTime.Now;
                int iScanDuration = 0;
                int iIntervalDuration = 0;
                int iHourToSeconds = 60000;
                if (System.Configuration.ConfigurationManager.AppSettings["TimeIntervel"] != null)
                    iScanDuration = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["TimeIntervel"].ToString());
                if (System.Configuration.ConfigurationManager.AppSettings["TimeSpan"] != null)
                    iIntervalDuration = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["TimeSpan"].ToString());

                int iScanDurationIntervel = iHourToSeconds * iScanDuration;
                // The division is done on integers before the result becomes a float, so 25 / 10
                // gives 2 tries, not 2.5. A TimeSpan below TimeIntervel gives 0, the loop never
                // runs, and m_iErrorCode is returned unchanged. A missing or zero TimeIntervel
                // makes the division throw, and after the catch the current m_iErrorCode is
                // returned.
                float iforLoop = iIntervalDuration / iScanDuration;

                for (int i = 0; i < iforLoop; i++)
                {
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CheckInternetConnection", i.ToString());
                    SleepForInterval(iScanDurationIntervel);
                    // A restored connection wins over whatever the reader last reported: the code
                    // is reset to 0 and the wait ends.
                    if (CheckForInternetConnection())
                    {
                        if (m_Status != null)
                            m_Status("Downloading Started...");
                        m_iErrorCode = 0;
                        break;
                    }

                    m_iErrorCode = m_Reader2Obj.GetLastErrorCode(out m_ErrorMessage);
                    // Code 2 clears the pause and ends the wait; any other code is shown through
                    // m_Status and the loop goes on to its next sleep.
                    if (m_iErrorCode == 2)
                    {
                        m_bPause = false;
                        break;
                    }
                    if (m_Status != null)
                        m_Status(m_ErrorMessage);
                    // The loop stops early on code 5 only after an explicit stop and only for
                    // non-OAuth downloads; under OAuth it keeps waiting until the tries run out.
                    if (m_bStopExplicitly && m_iErrorCode == 5 && !m_objClassDownLoadOptions.IsOauthCredential)
                    {
                        break;
                    }

                }
            }
            catch (Exception exp)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CheckInternetConnection", exp);
            }

            return m_iErrorCode;

        }
        #endregion
        #region ResumeThread

        /// <summary>
        /// Asks the current reader to resume its work; if no reader exists yet, the exception is
        /// caught and logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResumeThread()
        {
            string strFunctionName = "ResumeThread()";
            try
            {

                ClsStopProcessParams objStopProcessParams = new ClsStopProcessParams();
                objStopProcessParams.UserName = m_strUserName;
                m_Reader2Obj.Resume();

            }
            catch (Exception exp)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, exp);
            }

        }
        #endregion
        #region SleppForInterval

        /// <summary>
        /// Sleeps the Thread in steps of 10 milliseconds until the given interval has passed
        /// </summary>
        /// <param name="val">interval in milliseconds</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SleepForInterval(int val)
        {
            // With val 25, sleeps run at i = 10 and i = 20, then i = 30 ends the loop, for 20 ms
            // in total; any val below 10 does not sleep at all.
            int iFlag = 10;
            int i = iFlag;
            try
            {
                while (i <= val)
                {
                    Thread.Sleep(iFlag);
                    i += iFlag;

                }
            }
            catch (Exception exp)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "SleppForInterval", exp);
            }
        }
        #endregion
        #region Initialize Reader

        /// <summary>
        /// Sets up a username-and-password download on port 993 with a single pool thread, and runs
        /// it only when mail is selected. It hooks just the folder and mail events. After the scan,
        /// the result code decides whether the run is paused, Serialize is called or a failed login
        /// is reported.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void IntializeReader()
        {
            string strFunctionName = "IntializeReader";
            string strErrorMsg = string.Empty;
            string _strFolderPath = string.Empty;
            TORTEZA.MailExaminerCommon.CreateParam objReaderParams = new TORTEZA.MailExaminerCommon.CreateParam();
            var createCloudParams = new CreateCloudParams();
            string strDestinationPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\TORTEZATemp";
            if (!Directory.Exists(strDestinationPath))
            {
                Directory.CreateDirectory(strDestinationPath);
            }
            ThrottleOptions[] objTrottle = null;
            createCloudParams.HostName = Classes.Message.IMAP_SERVER_NAME;
            createCloudParams.PortNumber = 993;
            createCloudParams.m_strDestinationPath = strDestinationPath;
            createCloudParams.UserName = m_objClassSourceCredentials.STR_USER_NAME;
            createCloudParams.Password = m_objClassSourceCredentials.STR_USER_PASSWORD;
            createCloudParams.m_IsDemoVersion = m_bISDemoVersion;
            CheckItemType objItemsToScan = new CheckItemType();
            // bChkAll is forced on here together with mail, whatever the contact and document
            // options say.
            objItemsToScan.bChkAll = true;
            objItemsToScan.bCkhMail = true;
            DownloadParams objDownloadParams = new DownloadParams();
            objDownloadParams.m_objScanType = ScanType.NORMAL_SCAN;
            objDownloadParams.m_objMode = Mode.DOWNLOAD;
            objDownloadParams.m_iNumOfThreadsInPool = 1;

            objDownloadParams.m_ObjScanObjectList = objItemsToScan;
            objDownloadParams.DownloadOnlyHeaders = false;
            objDownloadParams.IsDeleteTheServerMails = m_objClassDownLoadOptions.DELETE_AFTER_DOWNLOAD;
            objDownloadParams.IsDownloadAll_MAIL = true;
            objDownloadParams.IsIncludeFolders = m_objClassDownLoadOptions.ISIncludeFolders;
            objDownloadParams.IncludeFoldrList = m_objClassDownLoadOptions.IncludeFolderList;
            if (m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME != DateTime.MinValue && m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME != DateTime.MinValue)
            {
                objDownloadParams.FromFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_START_DATE_TIME);
                objDownloadParams.ToFilterDate = getDateString(m_objClassDownLoadOptions.DOWN_LOAD_END_DATE_TIME);
            }
            // Each throttle row needs exact boxed types: DateTime for both dates, long for the
            // bandwidth and float for the throttle value. A row that fails a cast is logged and
            // skipped, and j is not advanced, so the next good row fills that slot.
            if (m_objClassDownLoadOptions.ThrottleValue != null)
            {
                objTrottle = new ThrottleOptions[m_objClassDownLoadOptions.ThrottleValue.Rows.Count];
                // An empty throttle table leaves IsUseTimeSloatThrottleList unset, while a
                // zero-length array is still assigned to ThrottleValueList below.
                if (m_objClassDownLoadOptions.ThrottleValue.Rows.Count > 0)
                {
                    int j = 0;
                    foreach (DataRow row in m_objClassDownLoadOptions.ThrottleValue.Rows)
                    {
                        try
                        {
                            objTrottle[j] = new ThrottleOptions();
                            objTrottle[j].StartTime = (DateTime)row["From Date"];
                            objTrottle[j].EndTime = (DateTime)row["To Date"];
                            objTrottle[j].Throttlingkbps = (long)row["Internal Bandwidth"];
                            objTrottle[j].ThrottlingPercentage = (float)row["Throttle Value"];
                            j++;
                        }
                        catch (Exception ex)
                        {
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
                        }
                    }
                    objDownloadParams.IsUseTimeSloatThrottleList = true;
                    objDownloadParams.ThrottleValueList = objTrottle;
                }
            }

            objDownloadParams.ThrottleValueList = objTrottle;

            Object[] objArgs;
            objArgs = new Object[2];
            objArgs[0] = createCloudParams;
            objArgs[1] = @"{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";

            // When mail is not selected, the method returns without creating a reader or scanning.
            if (m_objClassDownLoadOptions.ISEMAIL)
            {
                try
                {
                    string CDTPLDATpath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\CDTPLDAT";
                    if (!Directory.Exists(CDTPLDATpath))
                    {
                        Directory.CreateDirectory(CDTPLDATpath);
                    }
                    // This .dat path is not placed in the create parameters here; it is used only
                    // for the Serialize call after a scan that ends with 0, 1 or 3.
                    m_StrSerializePath = CDTPLDATpath + "\\" + System.Guid.NewGuid().ToString() + ".dat";
                    m_Reader2Obj = CreateReaderObject(objArgs);

                    m_Reader2Obj.eGetFolder -= f_Reader2Obj_eGetFolder;
                    m_Reader2Obj.eGetFolder += new TORTEZA.Reader.FolderFound(f_Reader2Obj_eGetFolder);
                    m_Reader2Obj.eGetMail -= f_Reader2Obj_eGetMail;
                    m_Reader2Obj.eGetMail += new TORTEZA.Reader.MailFound(f_Reader2Obj_eGetMail);

                    Guid g = m_Reader2Obj.GetReaderGuid();
                    string strid = g.ToString();
                    // The reader is stored in m_HTUserNameNReaderObj keyed by the source user
                    // name.
                    m_HTUserNameNReaderObj.Add(m_objClassSourceCredentials.STR_USER_NAME, m_Reader2Obj);
                    if (m_Status != null)
                        m_Status("Downloading Started...");

                    m_Reader2Obj.Scan(objDownloadParams);
                    m_iErrorCode = m_Reader2Obj.GetLastErrorCode(out strErrorMsg);
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, m_iErrorCode.ToString(), null);
                    // Code 5 marks the run paused and incomplete only if stop() has not set
                    // m_bStopExplicitly; after an explicit stop both flags are left as they are.
                    if (m_iErrorCode == 5)
                    {
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, "stopexplicitly", null);

                        if (!m_bStopExplicitly)
                        {
                            m_bPause = true;
                            m_bIsCompleteUser = false;
                        }
                    }
                    // For codes 0, 1 and 3 the message is shown and Serialize is called with the
                    // per-run .dat path; a failure in this step is logged and does not affect the
                    // login check that follows.
                    if (m_iErrorCode == 1 || m_iErrorCode == 3 || m_iErrorCode == 0)
                    {
                        try
                        {
                            if (m_Status != null)
                                m_Status(strErrorMsg);
                            m_Reader2Obj.Serialize(m_StrSerializePath);
                        }
                        catch (Exception exp)
                        {
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, exp);
                        }
                    }
                    if (m_iErrorCode == 4)
                    {
                        // m_LoginFailed is called without a null check; if it is not set, the
                        // outer catch logs the exception.
                        m_LoginFailed(m_objClassSourceCredentials.STR_USER_NAME);
                    }
                }
                catch (Exception ex)
                {
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
                }
            }

        }

        #endregion
        #region changeDateTimeFormat
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void changeDateTimeFormat(DateTime p_date)
        {

            string strFunctionName = "changeDateTimeFormat";
            string strDate = string.Empty;

        }
        #endregion

        /// <summary>
        /// Folder events are passed straight to m_objEmail_OnWriteFolder; any exception from it is
        /// logged and does not reach the reader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void f_Reader2Obj_eGetFolder(object p_FolderObj)
        {
            string strFunctionName = "f_Reader2Obj_eGetFolder";
            try
            {
                m_objEmail_OnWriteFolder(p_FolderObj);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
            }
        }

        #region f_Reader2Obj_eGetMail

        /// <summary>
        /// Sends each mail to the converter for the configured output format. A format that has no
        /// case in the switch is not written, but m_demoCount is still increased for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void f_Reader2Obj_eGetMail(object p_MessageObj)
        {
            string strFunctionName = "f_Reader2Obj_eGetMail";
            try
            {
                Mail objMail = (Mail)p_MessageObj;

                // Once m_demoCount reaches 100 in a non-OAuth demo, each further mail is dropped
                // and starts a new thread that calls stop(), so the handler returns without
                // waiting for StopProcess. A converter that throws skips the increment below.
                if (m_bISDemoVersion == true && m_objClassDownLoadOptions.IsOauthCredential == false && m_demoCount >= 100)
                {
                    Thread trd = new Thread(new ThreadStart(stop));
                    trd.Start();
                    return;
                }

                if (m_objClassDownLoadOptions.IsOauthCredential == true)
                {
                    // Under OAuth the user is looked up by mailbox ID in m_UserIDList, which
                    // eGetMailbox fills, so the mailbox event for that ID must arrive before its
                    // mails.
                    string mailBoxId = objMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strMailboxID;
                    m_UserName = m_UserIDList[mailBoxId].ToString();
                }
                switch (m_objClassDownLoadOptions.EMLFORMAT)
                {

                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML_FORMAT:
                        ConvertMailToEml(objMail);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MBOX_FORMAT:
                        ConvertMailToMBox(objMail);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MSG_FORMAT:
                        ConvertMailToMSG(objMail);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.PST_FORMAT:
                        ConvertMailToPST(objMail);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MS_OFFICE_MAILBOX:
                        ConvertMailToOffice365(objMail);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.IBM_VERSE:
                        ConvertMailtoIBMVerse(objMail);
                        break;


                }
                m_demoCount++;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
            }

        }
        #endregion f_Reader2Obj_eGetMail
        #region ConvertMailToIBMVerse
        /// <summary>
        /// This method writes the incoming mail to the IBM Verse destination
        /// </summary>
        /// <param name="f_objMail"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMailtoIBMVerse(Mail f_objMail)
        {
            string strFunctionName = "ConvertMailtoIBMVerse";
            try
            {
                // The mail is carried both in the single-item create parameters and in the write
                // entry, which targets the per-user destination folder; WriteMail performs the
                // write.
                TORTEZA.Writer.CreateParams m_objWriterParams = new TORTEZA.Writer.CreateParams();
                m_objWriterParams.objGenericMsgItem = f_objMail;
                GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteEmailEntry write = new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteEmailEntry(f_objMail, m_strDestinationFolderPathWithUser, DataSourceCommon.OUTPUT_MAILSTORE_TYPE.IBM_VERSE);
                write.CREATE_PARAMS_FOR_SINGLE_ITEM = m_objWriterParams;
                WriteMail(write);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
            }

        }
        #endregion ConvertMailToIBMVerse

        /// <summary>
        /// StopProcess runs first, so m_bStopExplicitly is set only if that call returns without
        /// throwing. CheckInternetConnection and IntializeReader read this flag to tell a requested
        /// stop apart from other code-5 results.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void stop()
        {
            string strFunctionName = "stop";
            try
            {
                m_Reader2Obj.StopProcess();
                m_bStopExplicitly = true;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", strFunctionName, ex);
            }

        }
        #region RemoveInvalidChar
        /// <summary>
        /// Replaces nine path-unsafe characters with '_' one kind at a time, so "a/b:c?" becomes
        /// "a_b_c_". A null input throws inside the try, and null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RemoveInvalidChar(string strString)
        {
            try
            {
                if (strString.Contains("/"))
                {
                    strString = strString.Replace("/", "_");
                }
                if (strString.Contains(@"\"))
                {
                    strString = strString.Replace(@"\", "_");
                }
                if (strString.Contains(":"))
                {
                    strString = strString.Replace(":", "_");
                }
                if (strString.Contains("*"))
                {
                    strString = strString.Replace("*", "_");
                }
                if (strString.Contains("?"))
                {
                    strString = strString.Replace("?", "_");
                }
                if (strString.Contains("\""))
                {
                    strString = strString.Replace("\"", "_");
                }
                if (strString.Contains("<"))
                {
                    strString = strString.Replace("<", "_");
                }
                if (strString.Contains(">"))
                {
                    strString = strString.Replace(">", "_");
                }
                if (strString.Contains("|"))
                {
                    strString = strString.Replace("|", "_");
                }

                return strString;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Uses the platform's set of invalid file-name characters, which also includes control
        /// characters, so it replaces more than RemoveInvalidChar does; for example "x|y" becomes
        /// "x_y". A null or empty name returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string removeInvalidChar(string fileName)
        {
            try
            {
                char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                if (string.IsNullOrEmpty(fileName)) { return null; }
                foreach (char invalidFileNameChar in invalidFileNameChars)
                {
                    fileName = fileName.Replace(invalidFileNameChar, '_');
                }
                return fileName;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion removeInvalidChar
        #endregion Functions
    }

}
