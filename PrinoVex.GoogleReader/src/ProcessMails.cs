/*
 * Downloads users' Gmail mail as .eml files through a service account, and reports mailboxes,
 * folders, mails, other items and progress through events. ReadMailbox takes each user through
 * ReadUser. ReadUser reads contacts, calendars and documents, then runs GetMailsForUser_. That
 * method turns labels into folder entries in m_UserLIst, hands each label's message list to
 * DwonloadLabelMails, and sends each message through CallDownloadMail and DownloadMail. A stop or
 * lost network leaves a folder's unhandled messages in MesgIdList_to_Resume and keeps its ID in
 * the user's incomplete list. Serialize and DeSerialize write and read this state in one fixed
 * order, and Resume continues from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.GData.Contacts;
using Contacs = Google.Contacts;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Services;
using Google.Apis.Requests;
using System.Security.Cryptography;
using System.IO;
using Message = Google.Apis.Gmail.v1.Data.Message;
using System.Data.SqlTypes;
using System.Threading;
using System.Security;
using System.Security.Permissions;
using System.Collections;
using GData = Google.GData.Contacts;
using AtomEntry = Google.GData.Contacts.ContactEntry;
using Google.Apis.Util.Store;
using System.Web.Script.Serialization;
using Logger;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader.Reader2;
using ErrorCode_Messages = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages;
using Object = System.Object;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using Google.Apis.Util;
using System.Xml;
using Google.GData.Client;
using ThreadState = System.Threading.ThreadState;
using Google.GData.Extensions;
using Google.Contacts;
using System.Runtime;

namespace PrinoVex.GoogleReader
{
	/// <summary>
	/// Its fields are shared by ReadMailbox, Resume, Serialize and DeSerialize with no locking, so
	/// those calls run one at a time. StopProcess works with a running read only through the stop
	/// flag, the volatile running flag and StopPrcoessEvent.
	/// </summary>
	class ProcessMailBox
    {
        /// <summary>
        /// Raised by CallDownloadMail for each mail that DownloadMail built, with the mail's ID
        /// string, its folder ID and the path of the saved .eml file. The mail object is disposed
        /// as soon as the handlers return, so they must not keep it. Without a handler,
        /// CallDownloadMail reports every mail as not downloaded.
        /// </summary>
        internal delegate void MailDownload(TORTEZA.SysMessagingItems.GenericMessageItem p_MailObj, string p_MailID, string p_FolderID, string p_FilePath);
        internal event MailDownload OnMailDownload;
        /// <summary>
        /// Raised when a user's mailbox pass ends, with the user's address and LastErrorCode as an
        /// int. GetMailsForUser_ and Resume skip it when a stop was requested, so a stopped user
        /// gets no completion event.
        /// </summary>
        internal delegate void UserComplete(string p_UserName, int p_ErrorCode);
        internal event UserComplete OnUserComplete;
        /// <summary>
        /// Raised by DownloadMail only after the last retry fails. It passes a POCParam with the
        /// message and user IDs plus the service-account fields, and the exception text.
        /// DownloadMail then rethrows into its own catch and returns null.
        /// </summary>
        internal delegate void ItemDownloadError(POCParam f_objPOCParam, string reason);
        internal event ItemDownloadError eventItemDownloadError;
        /// <summary>
        /// Raised for each folder that generateFolderObject creates, parents before children. It is
        /// raised again for every folder of a mailbox through GetAllFolders, and the argument is
        /// the Folder object.
        /// </summary>
        internal delegate void FolderFound(Object folder);
        internal event FolderFound eGetFolder;
        /// <summary>
        /// Raised when GetMailsForUser_ creates a user's mailbox entry, before any label is listed,
        /// and for every saved mailbox through GetAllMailbpxes.
        /// </summary>
        internal delegate void MailboxFound(Object Mailbox);
        internal event MailboxFound eGetMailbox;
        /// <summary>
        /// Receives running totals, not increments. ReadMailbox and Resume add each user's integer
        /// share of 100. GetMailsForUser_ reports its own sum of folder parts, which starts from
        /// zero for each user.
        /// </summary>
        internal event UpdatePercentage eUpdatePercentage;
        internal delegate void UpdatePercentage(int percentage);
        /// <summary>
        /// Raised when DocumentManager reports a failed download. The user is m_strOtherItemsUser
        /// and the document name is null, because the manager's event carries no arguments.
        /// </summary>
        internal delegate void DocumentError(string p_UserName, string p_DocumentName, string p_Reason);
        internal event DocumentError eveDocumentError;
        /// <summary>
        /// Raised for each document DocumentManager downloads, with the temporary path under the
        /// destination folder, the user and the document's original file name.
        /// </summary>
        internal delegate void ReadDocument(string p_tmpDocPath, string p_User, string p_OriFileName);
        internal event ReadDocument eveReadingDocument;
        /// <summary>
        /// Raised for each calendar entry CalendarManager finds, forwarded unchanged with its name
        /// and user.
        /// </summary>
        internal delegate void OnCalendarEntry(object p_objCalendar, string p_strCalendarName, string p_User);
        internal event OnCalendarEntry eveOnCalendarEntry;
        /// <summary>
        /// Raised for each contact result ContactManager produces, forwarded unchanged with its
        /// file name, user and table of contact data.
        /// </summary>
        internal delegate void OnContactEntry(string p_strFileName, string p_strUserName, System.Data.DataTable p_objContactDataTable);
        internal event OnContactEntry eveOnContactEntry;
        /// <summary>
        /// Raised at the end of ReadMailbox when connectivity was lost and no stop was requested.
        /// It carries the last user the loop reached and a fixed message.
        /// </summary>
        internal delegate void NetworkFailure(string p_UserName, string p_ErrorMsg);
        internal event NetworkFailure eveNetworkFailure;
        /// <summary>Bytes of mail downloaded so far.</summary>
        public long m_TotalDownloadsize;
        /// <summary>Mails of the current user taken so far, against the demo's cap (DownloadParams.demolimit).</summary>
        internal int m_DemoMailCount;
        /// <summary>Mails whose download failed.</summary>
        internal ArrayList m_SkippedMailList = new ArrayList();
        /// <summary>The user whose contacts, calendars and documents ReadOtherItems reads.</summary>
        string m_strOtherItemsUser;
        /// <summary>
        /// Written first to the state file and restored first. ReadUser copies it into each user's
        /// data, where it becomes the reader part of every new mailbox ID.
        /// </summary>
        public Guid m_ReaderID;
        int ActiveWorkerCount;
        int ResumeUserThreadCount;
        int ActiveUserWorkerCount;
        ManualResetEvent AllWorkerCompletedEvent;
        ManualResetEvent AllUserWorkerCompletedEvent;
        /// <summary>
        /// Only StopProcess creates it, and only StopProcess sets m_StopProcess to true. Every Set
        /// in this class happens after that flag is true, so the event exists whenever a loop sets
        /// it.
        /// </summary>
        ManualResetEvent StopPrcoessEvent;
        int PauseReadingCount;
        int ResumeReadingCount;
        int UserThreadCount;
        /// <summary>
        /// Supplies the destination folder for .eml files and downloaded documents. The constructor
        /// or DeSerialize must set it before ReadMailbox or Resume saves any mail.
        /// </summary>
        public CreateCloudParams m_CloudParmsObj;
        /// <summary>
        /// Static, so every instance of this class logs through the same logger.
        /// </summary>
        public static ExceptionLogger m_objLogFile = new ExceptionLogger("ProcessMails");
        /// <summary>
        /// Counts CallDownloadMail calls between forced garbage collections; it is reset to zero
        /// after each collection.
        /// </summary>
        int callGCCount = 0;
        /// <summary>
        /// Keyed by mailbox ID, a fresh GUID string for each user read, not by address. Each entry
        /// holds the mailbox, its folders keyed by folder ID with their saved mails, and the unique
        /// IDs of folders not yet finished. It also holds flags for label-list and mailbox
        /// completion. Serialize saves the whole map for Resume.
        /// </summary>
        Dictionary<string, MailBoxContainEntry> m_UserLIst;
        /// <summary>
        /// Keyed by a folder's unique ID. The value is the part of that folder's message list not
        /// yet handled when a stop or lost network cut the folder short. A folder finished cleanly
        /// is removed, so an empty map means no folder is half done.
        /// </summary>
        Dictionary<string, List<Message>> MesgIdList_to_Resume;
        /// <summary>
        /// Set by StopProcess and cleared only by reset. Every loop and download step polls it and
        /// stops at its next check.
        /// </summary>
        bool m_StopProcess = false;
        // Set while ReadMailbox or Resume runs; only a running read answers a stop.
        volatile bool m_IsProcessRunning = false;
        /// <summary>
        /// Set whenever a connectivity check fails during a read. No method here clears it, so it
        /// stays set for later runs on this instance and makes them report lost network.
        /// </summary>
        bool m_IsNetConnectionNotAvailable = false;
        /// <summary>
        /// Starts at the enum's default value. Reads overwrite it as they go, and the ends of
        /// ReadMailbox and Resume settle the final code that GetLastErrorCode reports.
        /// </summary>
        ErrorCode_Messages LastErrorCode;
        /// <summary>
        /// Message of the last failed credential or service creation, possibly from an earlier
        /// user. GetLastErrorCode appends it only to the invalid-credential text.
        /// </summary>
        string exceptionMsg = null;
        /// <summary>
        /// Set by ReadMailbox and by DeSerialize. CallDownloadMail reads its demo limit and Resume
        /// its user list, so it must be set before either runs.
        /// </summary>
        DownloadParams m_DownloadParams;
        /// <summary>
        /// Last running total sent through eUpdatePercentage. Serialize saves it, and Resume
        /// divides it among the saved mailboxes.
        /// </summary>
        int LastPercentage = 0;
        #region "PUBLIC FUNCITONS"
        /// <summary>
        /// Requests a stop and, when a read is running, blocks until a loop or the read's finally
        /// block sets StopPrcoessEvent. Calling it from an event handler raised during a read
        /// blocks that read's own thread, so the event is never set.
        /// </summary>
        [SecuritySafeCritical]
        internal void StopProcess()
        {
            // A request already pending makes later calls return at once, without a new event or a
            // second wait.
            if (!m_StopProcess)
            {
                // Created before the flag is set, so a loop that sees the flag always finds an
                // event to set.
                StopPrcoessEvent = new ManualResetEvent(false);
                m_StopProcess = true;
                // When no read runs there is nothing to wait for. The flag alone makes the next
                // ReadMailbox or Resume stop at its first check, until reset is called.
                if (m_IsProcessRunning)
                    StopPrcoessEvent.WaitOne();
            }
        }
        [SecuritySafeCritical]
        internal void reset()
        {
            m_StopProcess = false;
        }
        [SecuritySafeCritical]
        internal int GetLastErrorCode(out string ErrorMsg)
        {
            m_objLogFile.LogDebug("-----In GetLastErrorCode");
            ErrorMsg = null;
            ErrorCode_Messages resultCode = 0;
            try
            {
                switch (LastErrorCode)
                {
                    case ErrorCode_Messages.DOWNLOAD_COMPLETE_SUCCESS:
                        ErrorMsg = " Download completed successfully.";
                        resultCode = ErrorCode_Messages.DOWNLOAD_COMPLETE_SUCCESS;
                        break;

                    case ErrorCode_Messages.DOWNLOAD_ERROR_INVALID_CREDENTIAL:
                        ErrorMsg = " Incorrect credentials entered. Please try again.";
                        // Only the credential message carries details; exceptionMsg may hold text
                        // from a failure of an earlier user.
                        if (!String.IsNullOrEmpty(exceptionMsg))
                        {
                            ErrorMsg = ErrorMsg + "/n DETAILS:" + exceptionMsg;
                        }
                        resultCode = ErrorCode_Messages.DOWNLOAD_ERROR_INVALID_CREDENTIAL;
                        break;

                    case ErrorCode_Messages.DOWNLOAD_ERROR_SERVER_DISCONNECTED:
                        ErrorMsg = " Server connection disconnected.";
                        resultCode = ErrorCode_Messages.DOWNLOAD_ERROR_SERVER_DISCONNECTED;
                        break;

                    case ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY:
                        ErrorMsg = " Network not available.";
                        resultCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                        break;

                    case ErrorCode_Messages.DOWNLOAD_ERROR_STOP_FORCEFULLY:
                        ErrorMsg = " Downloading stopped forcefully.";
                        resultCode = ErrorCode_Messages.DOWNLOAD_ERROR_STOP_FORCEFULLY;
                        break;

                    case ErrorCode_Messages.DOWNLOAD_ERROR_UNKNOWN_ERROR:
                        ErrorMsg = " Unknown error.";
                        resultCode = ErrorCode_Messages.DOWNLOAD_ERROR_UNKNOWN_ERROR;
                        break;

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "[GetLastErrorCode] ", ex);
            }
            m_objLogFile.LogDebug("-----Out GetLastErrorCode");
            return (int)resultCode;
        }
        /// <summary>
        /// To return count of folders
        /// </summary>
        [SecuritySafeCritical]
        internal uint GetAllFolders(MailboxID p_objMailBoxId)
        {
            m_objLogFile.LogDebug("-----In  GetAllFolders");
            uint count = 0;
            try
            {
                // Raises eGetFolder for each folder of the mailbox and counts them. An unknown
                // mailbox ID or a missing handler throws inside the try. The error is logged and
                // the count reached so far is returned, which is zero for an unknown mailbox.
                foreach (String key in m_UserLIst[p_objMailBoxId.m_strMailboxID].FolderList.Keys)
                {
                    eGetFolder(m_UserLIst[p_objMailBoxId.m_strMailboxID].FolderList[key].objFolder);
                    count++;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " GetAllFolders ", ex);
            }
            m_objLogFile.LogDebug("-----Out  GetAllFolders");
            return count;
        }
        /// <summary>
        /// To return count of mailboxes
        /// </summary>
        [SecuritySafeCritical]
        internal uint GetAllMailbpxes()
        {
            m_objLogFile.LogDebug("-----In  GetAllMailbpxes");
            uint count = 0;
            try
            {
                // Raises one eGetMailbox per saved entry in dictionary order. It returns how many
                // were raised before any error, such as a missing handler.
                foreach (String key in m_UserLIst.Keys)
                {
                    eGetMailbox(m_UserLIst[key].mailbox);
                    count++;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " GetAllMailbpxes ", ex);
            }
            m_objLogFile.LogDebug("-----Out  GetAllMailbpxes");
            return count;
        }
        /// <summary>
        /// constructor for Scan Process class
        /// </summary>
        [SecuritySafeCritical]
        internal ProcessMailBox(CreateCloudParams p_CloudParmsObj)
        {
            ResumeUserThreadCount = 1;
            AllWorkerCompletedEvent = new ManualResetEvent(false);
            AllUserWorkerCompletedEvent = new ManualResetEvent(false);
            m_objLogFile.LogDebug("-----In  ProcessMails");
            // With a null parameter object the dictionaries stay null until DeSerialize fills
            // them, and Resume returns false at once.
            if (p_CloudParmsObj != null)
            {
                PauseReadingCount = p_CloudParmsObj.PauseReadingCount;
                ResumeReadingCount = p_CloudParmsObj.ResumeReadingCount;
                UserThreadCount = p_CloudParmsObj.UserThreadCount;
                m_CloudParmsObj = p_CloudParmsObj;
                m_UserLIst = new Dictionary<string, MailBoxContainEntry>();
                MesgIdList_to_Resume = new Dictionary<string, List<Message>>();
            }
            m_objLogFile.LogDebug("-----Out  ProcessMails");
        }
        /// <summary>
        /// Read Mails 
        /// </summary>
        [SecuritySafeCritical]
        internal bool ReadMailbox(DownloadParams p_objScanParams)
        {
            m_objLogFile.LogDebug("-----In  ReadMails");
            // Set before any work so that StopProcess waits; the finally block clears it on every
            // exit path.
            m_IsProcessRunning = true;
            m_DownloadParams = p_objScanParams;
            DownloadParams objDownloadParamsTemp = null;
            String userEmail = "";
            int perUserPercentage = 0;
            int PerScanPercentage = 0;
            bool isDownLoadComplete = false;

            try
            {
                objDownloadParamsTemp = p_objScanParams;
                // Each user gets the same integer share of 100. With 3 users the share is 33, and
                // the total reported after the last user is 99. A null parameter object or user
                // list throws here, and the outer catch returns false.
                if (objDownloadParamsTemp.UserList.Count > 0)
                {
                    perUserPercentage = 100 / objDownloadParamsTemp.UserList.Count;
                }
                if (objDownloadParamsTemp != null && objDownloadParamsTemp.UserList != null && objDownloadParamsTemp.UserList.Count > 0)
                {
                    for (int i = 0; i < objDownloadParamsTemp.UserList.Count; i++)
                    {
                        try
                        {
                            // A stop seen between users sets the event at once, so a waiting
                            // StopProcess can return before the finally block runs.
                            if (m_StopProcess)
                            {
                                StopPrcoessEvent.Set();
                                break;
                            }
                            // Checked before each user. A lost network ends the whole loop, and
                            // the finally block raises eveNetworkFailure for the last user
                            // reached.
                            if (!MessageClass.CheckInternetConnection())
                            {
                                LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                                m_IsNetConnectionNotAvailable = true;
                                break;
                            }
                            userEmail = objDownloadParamsTemp.UserList[i] as String;
                            // One user's failure is caught inside the loop, so the remaining users
                            // are still read; the percentage then skips that user's share.
                            ReadUser(userEmail, p_objScanParams, perUserPercentage);
                            PerScanPercentage += perUserPercentage;
                            LastPercentage = PerScanPercentage;
                            if (eUpdatePercentage != null)
                            {
                                eUpdatePercentage(PerScanPercentage);
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError("ProcessMails", "ReadMails", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "ReadMails", ex);
            }
            finally
            {
                // Cleared before the stop event is set, so a caller released from StopProcess
                // never sees the read as still running.
                m_IsProcessRunning = false;
                // A stop outranks every other result, and the method then returns false.
                if (m_StopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_STOP_FORCEFULLY;
                    StopPrcoessEvent.Set();
                }
                else
                {
                    // Lost network replaces whatever the users' reads left, including success.
                    // That code then fails the check below, so false is returned.
                    if (m_IsNetConnectionNotAvailable)
                    {
                        LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                        if (eveNetworkFailure != null)
                            eveNetworkFailure(userEmail, "Network not available.");
                    }
                    // The users' reads leave the code at success once a mailbox is read whole.
                    if (LastErrorCode == ErrorCode_Messages.DOWNLOAD_ERROR_UNKNOWN_ERROR || LastErrorCode == ErrorCode_Messages.DOWNLOAD_COMPLETE_SUCCESS)
                    {
                        LastErrorCode = ErrorCode_Messages.DOWNLOAD_COMPLETE_SUCCESS;
                        isDownLoadComplete = true;
                    }
                }
                GC.Collect();
            }
            // True only without a stop, and only when LastErrorCode ends as success or unknown
            // error. Any other code left by the last user's read, such as invalid credentials,
            // gives false.
            return isDownLoadComplete;
        }
        /// <summary>
        /// Reads one user of the scan: contacts, calendars and documents, then the mailbox. The
        /// demo's cap is per user, so the user's mails are counted from the first.
        /// </summary>
        [SecuritySafeCritical]
        private void ReadUser(String userEmail, DownloadParams p_objScanParams, int perUserPercentage)
        {
            // The per-user data carries the reader ID, address, scan parameters and the user's
            // share of the percentage. It goes into the item managers and GetMailsForUser_.
            ThreadUSerData obj = new ThreadUSerData();
            obj.ReaderId = m_ReaderID.ToString();
            obj.UserEmail = userEmail;
            obj.p_objDownloadParams = p_objScanParams;
            obj.PerUserPercentage = perUserPercentage;
            m_DemoMailCount = 0;
            // Other items come first. A stop requested while they run makes GetMailsForUser_
            // return at its first check and set the stop event.
            ReadOtherItems(obj);
            GetMailsForUser_(obj);
        }
        /// <summary>
        /// Takes the user's contacts, calendars and Drive documents, as the scan's item types ask,
        /// through their managers, and hands each on through this reader's events.
        /// </summary>
        [SecuritySafeCritical]
        private void ReadOtherItems(ThreadUSerData p_objUserData)
        {
            CheckItemType objItems = p_objUserData.p_objDownloadParams.m_ObjScanObjectList;
            // Any non-null demolimit puts every manager in demo mode.
            bool bIsDemo = p_objUserData.p_objDownloadParams.demolimit != null;
            try
            {
                // With no item-type selection, or a pending stop, no other items are read; the
                // caller still goes on to the mailbox.
                if (objItems == null || m_StopProcess)
                    return;
                // Stored because the document error event carries no user;
                // objDocuments_eveDocumentDownloadError reports this one.
                m_strOtherItemsUser = p_objUserData.UserEmail;
                // bChkAll selects every item type; otherwise each type has its own flag.
                if (objItems.bChkAll || objItems.bCkhContact)
                {
                    // Each manager is made per user and subscribed before its read call, because
                    // entries reach listeners only through these handlers.
                    ContactManager objContacts = new ContactManager(p_objUserData, bIsDemo);
                    objContacts.eveContactEntryFound += new ContactManager.OnContactEntryFoundEvent(this.objContacts_eveContactEntryFound);
                    objContacts.ReadContacts();
                }
                if (objItems.bChkAll || objItems.bCkhCalendar)
                {
                    CalendarManager objCalendars = new CalendarManager(p_objUserData, bIsDemo);
                    objCalendars.eveCalendarEntryFound += new CalendarManager.CalendarEntryFound(this.objCalendars_eveCalendarEntryFound);
                    objCalendars.readCalendaras();
                }
                if (objItems.bChkAll || objItems.bChkDoc)
                {
                    DocumentManager objDocuments = new DocumentManager(p_objUserData, bIsDemo);
                    // Documents are saved under the same destination folder as the mail files.
                    objDocuments.m_TempFolderPath = m_CloudParmsObj.m_strDestinationPath;
                    objDocuments.eveOnDocumentDownload += new DocumentManager.OnDocumentDownload(this.objDocuments_eveOnDocumentDownload);
                    objDocuments.eveDocumentDownloadError += new DocumentManager.DocumentDownloadError(this.objDocuments_eveDocumentDownloadError);
                    objDocuments.readDocuments();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "ReadOtherItems", ex);
            }
        }
        private void objContacts_eveContactEntryFound(string p_strFileName, string p_strUserName, System.Data.DataTable p_objContactDataTable)
        {
            if (eveOnContactEntry != null)
                eveOnContactEntry(p_strFileName, p_strUserName, p_objContactDataTable);
        }
        private void objCalendars_eveCalendarEntryFound(object p_objCalendar, string p_strCalendarName, string p_User)
        {
            if (eveOnCalendarEntry != null)
                eveOnCalendarEntry(p_objCalendar, p_strCalendarName, p_User);
        }
        /// <summary>
        /// The document ID is dropped; listeners get the downloaded path, the user and the original
        /// file name.
        /// </summary>
        private void objDocuments_eveOnDocumentDownload(string p_DownloadPath, string p_DocID, string p_User, string p_OriFileName)
        {
            if (eveReadingDocument != null)
                eveReadingDocument(p_DownloadPath, p_User, p_OriFileName);
        }
        /// <summary>
        /// Reports the user stored by ReadOtherItems, with a null document name.
        /// </summary>
        private void objDocuments_eveDocumentDownloadError()
        {
            if (eveDocumentError != null)
                eveDocumentError(m_strOtherItemsUser, null, "Document download failed.");
        }
        [SecuritySafeCritical]
        public bool DeSerialize(String p_strDeSerialiseFilePath, out string pDestinationPath, out string UserName)
        {
            String MethodName = "DeSerialize";
            FileStream fileStrem = null;
            BinaryFormatter binaryFormatter = null;
            pDestinationPath = null;
            UserName = null;
            try
            {
                m_objLogFile.LogError("ProcessMails", MethodName, "In DeSerialize Method.");
                binaryFormatter = new BinaryFormatter();
                // Only the types of a reader's state are read back from the file.
                binaryFormatter.Binder = new StateFileBinder(typeof(ProcessMailBox).Assembly);
                // A missing file returns false before anything is cleared, so the current state is
                // kept.
                if (!File.Exists(p_strDeSerialiseFilePath))
                {
                    return false;
                }
                fileStrem = File.Open(p_strDeSerialiseFilePath, FileMode.Open);
                // State is cleared before reading. A file that fails part way leaves these fields
                // null or partly restored, and the method returns false. m_ReaderID is not cleared
                // and keeps its value until the first read replaces it.
                m_DownloadParams = null;
                m_CloudParmsObj = null;
                m_UserLIst = null;
                MesgIdList_to_Resume = null;
                LastPercentage = 0;
                // Values are read in exactly the order Serialize wrote them: reader ID, download
                // parameters, cloud parameters, user list, percentage, then the resume map as JSON
                // text. Any change to one method needs the same change in the other.
                m_ReaderID = (Guid)binaryFormatter.Deserialize(fileStrem);
                m_DownloadParams = (DownloadParams)binaryFormatter.Deserialize(fileStrem);
                m_CloudParmsObj = (CreateCloudParams)binaryFormatter.Deserialize(fileStrem);
                m_UserLIst = (Dictionary<string, MailBoxContainEntry>)binaryFormatter.Deserialize(fileStrem);
                LastPercentage = (int)binaryFormatter.Deserialize(fileStrem);
                // The resume map is stored as JSON text; JavaScriptSerializer rebuilds the Gmail
                // Message objects from their public properties.
                string strMesgIdList_to_Resume = (string)binaryFormatter.Deserialize(fileStrem);
                var js = new JavaScriptSerializer();
                MesgIdList_to_Resume = (Dictionary<string, List<Message>>)(js.Deserialize(
                                                strMesgIdList_to_Resume, typeof(Dictionary<string, List<Message>>)));
                
                // Outputs are the saved destination folder and the first user of the saved scan.
                // An empty user list throws here, and the method returns false.
                pDestinationPath = m_CloudParmsObj.m_strDestinationPath;
                UserName = (String)m_DownloadParams.UserList[0];
                m_objLogFile.LogDebug("In DeSerailization: Remaining Folder(Labels)  count: " + m_UserLIst.Values.Sum(entry => entry.FolderDownloadIncompletedList.Count) + "----Resume folder item count " + MesgIdList_to_Resume.Values.Sum(list => list.Count));
                m_objLogFile.LogDebug("DeSerailization file name : " + p_strDeSerialiseFilePath);
                if (m_UserLIst != null)
                {
                    m_objLogFile.LogInformation("m_UserLIst count" + m_UserLIst.Count);
                }
                return true;
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError("ProcessMails", MethodName, exc);
                return false;
            }
            finally
            {
                if (fileStrem != null)
                {
                    fileStrem.Close();
                }
                m_objLogFile.LogError("ProcessMails", "Serialize", "Out DeSerialize Method.");
            }
        }
        [SecuritySafeCritical]
        internal bool Serialize(String p_strSerialiseFilePath)
        {
            String MethodName = "Serialize";
            Stream stream = null;
            BinaryFormatter binaryFormatter = null;
            try
            {
                m_objLogFile.LogError("ProcessMails", "Serialize", "In Serialize Method.");
                binaryFormatter = new BinaryFormatter();
                // An empty path is refused before any file is touched.
                if (String.IsNullOrEmpty(p_strSerialiseFilePath))
                {
                    m_objLogFile.LogError("ProcessMails", MethodName, "SerializeFilePath is null.");
                    return false;
                }
                // The old file is deleted before the new one is created. A failure after this
                // point leaves either no state file or a partial one, and the method returns
                // false.
                if (File.Exists(p_strSerialiseFilePath))
                {
                    File.Delete(p_strSerialiseFilePath);
                }
                stream = File.Open(p_strSerialiseFilePath, FileMode.Create);
                // Write order must match DeSerialize's read order exactly. The dictionaries and
                // parameter objects go through BinaryFormatter, so their types must be
                // serializable.
                binaryFormatter.Serialize(stream, m_ReaderID);
                binaryFormatter.Serialize(stream, m_DownloadParams);
                binaryFormatter.Serialize(stream, m_CloudParmsObj);
                binaryFormatter.Serialize(stream, m_UserLIst);
                binaryFormatter.Serialize(stream, LastPercentage);
                var js = new JavaScriptSerializer();
                // The resume map is turned into JSON text before the log line and written last.
                // Both dictionaries must be non-null here, as the log line sums over them before
                // the text is written.
                string strMesgIdList_to_Resume = js.Serialize(MesgIdList_to_Resume);

                m_objLogFile.LogDebug("In Serailization: Remaining Folder(Labels)  count: " + m_UserLIst.Values.Sum(entry => entry.FolderDownloadIncompletedList.Count) + "----Resume folder item count " + MesgIdList_to_Resume.Values.Sum(list => list.Count));
                m_objLogFile.LogDebug("Serailization file name : " + p_strSerialiseFilePath);
                binaryFormatter.Serialize(stream, strMesgIdList_to_Resume);
                return true;
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError("ProcessMails", MethodName, exc);
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                m_objLogFile.LogError("ProcessMails", "Serialize", "Out Serialize Method.");
            }
        }
        [SecuritySafeCritical]
        internal bool Resume()
        {
            m_objLogFile.LogDebug("-----In  Resume");
            // Set before any work so StopProcess waits. The finally block clears it, and the
            // nested ReadMailbox calls below clear it too.
            m_IsProcessRunning = true;
            FolderID folderId = null;
            bool IsFolderResume = false;
            Boolean retVal = false;
            int perUserPercentage = 0;
            int PerScanPercentage = 0;
            int perlabelProcessedCount = 0;
            int LabelproceessedCount = 0;
            GmailService gmailServiceObj = null;
            ResumeParams resumeParams;
            List<string> Temp_IncompleteFolderList;
            String strFolderId;
            try
            {
                if (m_UserLIst == null)
                {
                    m_objLogFile.LogDebug("----m_UserLIst is null. ");
                    return retVal;
                }
                // The percentage share is split over the saved mailboxes. The count is forced to 1
                // when there are none, so the division is never by zero.
                LabelproceessedCount = m_UserLIst.Keys.Count;
                if (m_UserLIst.Keys.Count == 0)
                {
                    LabelproceessedCount = 1;
                }
                // The share comes from the last reported percentage when there is one: a
                // LastPercentage of 60 over 3 mailboxes gives 20 each. With nothing reported yet,
                // 100 over 3 gives 33.
                if (LastPercentage > 0)
                {
                    perUserPercentage = (LastPercentage) / (LabelproceessedCount);
                }
                else
                {
                    perUserPercentage = (100) / (LabelproceessedCount);
                }
                // No saved mailbox means no mail read had begun. The full scan then runs again
                // through ReadMailbox, and its result is returned.
                if (m_UserLIst.Keys.Count == 0)
                {
                    m_objLogFile.LogDebug("-----User list is empty.");
                    return ReadMailbox(m_DownloadParams);
                }

                foreach (String userName in m_UserLIst.Keys)
                {
                    if (m_StopProcess)
                    {
                        break;
                    }
                    if (!MessageClass.CheckInternetConnection())
                    {
                        m_IsNetConnectionNotAvailable = true;
                        break;
                    }
                    // Each incomplete folder gets an equal part of the user's share: a share of 20
                    // over 4 folders gives 5 each. With no incomplete folder the whole share is
                    // used.
                    if (m_UserLIst[userName].FolderDownloadIncompletedList.Count > 0)
                    {
                        perlabelProcessedCount = (perUserPercentage) / (m_UserLIst[userName].FolderDownloadIncompletedList.Count);
                    }
                    else
                    {
                        perlabelProcessedCount = perUserPercentage;
                    }
                    // A mailbox already finished is skipped, but it still adds its share to the
                    // progress below.
                    if (!m_UserLIst[userName].IsMailboxDownloadCompleted)
                    {
                        // Without a label list the saved folders are not complete. The whole scan
                        // starts over through ReadMailbox, and its result ends Resume, whatever
                        // users come after.
                        if (!m_UserLIst[userName].IsLabelListDownloaded)
                        {
                            m_objLogFile.LogDebug("-----Folder list is not there for this user so start from begining to download mails ");
                            return ReadMailbox(m_DownloadParams);
                        }
                        // One Gmail service per user, built from the saved address and the saved
                        // parameters' service-account key. A null service makes later requests
                        // fail inside their own catches.
                        gmailServiceObj = GetGmailServiceObject(m_UserLIst[userName].mailbox.m_strMailboxName, m_DownloadParams);
                        // The resume list is empty once its folder was finished for an earlier user.
                        if (MesgIdList_to_Resume != null && MesgIdList_to_Resume.Count > 0)
                        {
                            m_objLogFile.LogError("ProcessMails", " REsume folder id :" + MesgIdList_to_Resume.First().Key, "");
                            // Only the first saved folder is finished here, from its saved message
                            // list, and it is looked up among this user's folders.
                            downloadResumeFodler(gmailServiceObj, userName, MesgIdList_to_Resume.First().Key);
                        }
                        m_objLogFile.LogDebug("INCOMPLETE COUNT OF " + m_UserLIst[userName].FolderDownloadIncompletedList.Count);
                        // The incomplete list is copied first because DwonloadLabelMails removes
                        // each finished folder from it while this loop runs. The copy is taken
                        // after the half-done folder was handled, so a folder finished there is
                        // not read twice.
                        int Temp_IncompleteFolderListCount = m_UserLIst[userName].FolderDownloadIncompletedList.Count;
                        var Temp_IncompleteFolderListArray = new string[m_UserLIst[userName].FolderDownloadIncompletedList.Count];
                        m_UserLIst[userName].FolderDownloadIncompletedList.CopyTo(Temp_IncompleteFolderListArray);
                        Temp_IncompleteFolderList = Temp_IncompleteFolderListArray.ToList();
                        for (int j = 0; j < Temp_IncompleteFolderListCount; j++)
                        {
                            m_objLogFile.LogError("ProcessMails", " Temp_IncompleteFolderList count:" + Temp_IncompleteFolderList.Count, "");
                            strFolderId = Temp_IncompleteFolderList[j];
                            if (m_StopProcess)
                            {
                                break;
                            }
                            if (!MessageClass.CheckInternetConnection())
                            {
                                m_IsNetConnectionNotAvailable = true;
                                break;
                            }
                            folderId = null;
                            folderId = FolderID.GetFolderObject(strFolderId);
                            IsFolderResume = false;
                            String unique_folderId = folderId.GetUniqueFolderID();
                            // A folder that still has a saved message list here was cut short
                            // again, so it is only logged. Every other incomplete folder is listed
                            // afresh from Gmail with IsFolderResume false.
                            if (MesgIdList_to_Resume.ContainsKey(unique_folderId))
                            {
                                m_objLogFile.LogError("ProcessMails", " REsume folder id :" + unique_folderId, "");
                            }
                            else
                            {
                                m_objLogFile.LogError("ProcessMails", " ++++++++++++++++++++Download folder+++++++++++++++++++++++== :" + unique_folderId + "Folder Name is :: " + m_UserLIst[userName].FolderList[folderId.m_strFolderID].FolderLabelId, "");
                                resumeParams = new ResumeParams();
                                resumeParams.p_MailboxId = m_UserLIst[userName].mailbox.m_objMailboxID.m_strMailboxID;
                                resumeParams.label = m_UserLIst[userName].FolderList[folderId.m_strFolderID].FolderLabelId;
                                resumeParams.folderId = folderId;
                                resumeParams.IsFolderResume = IsFolderResume;
                                resumeParams.f_GmailService = gmailServiceObj;
                                ResumeDownloadingUserMails(resumeParams);
                                // Progress grows by one folder part only after a folder ends
                                // without a stop or network loss.
                                if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                                {
                                    PerScanPercentage += perlabelProcessedCount;
                                    LastPercentage = PerScanPercentage;
                                    if (eUpdatePercentage != null)
                                    {
                                        eUpdatePercentage(PerScanPercentage);
                                    }
                                }
                            }
                        }
                        // Set here as well so StopProcess can return before the finally block.
                        if (m_StopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_STOP_FORCEFULLY;
                            StopPrcoessEvent.Set();
                        }
                        // A lost network outranks success; otherwise the user's code is success.
                        if (m_IsNetConnectionNotAvailable)
                        {
                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                        }
                        else
                        {
                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_COMPLETE_SUCCESS;
                        }
                        // A stopped user gets no completion event.
                        if (!m_StopProcess)
                        {
                            if (OnUserComplete != null)
                            {
                                OnUserComplete(m_UserLIst[userName].mailbox.m_strMailboxName, Convert.ToInt32(LastErrorCode));
                            }
                        }
                    }
                    // Each saved mailbox adds perUserPercentage once more after its folders,
                    // unless a stop or lost network happened.
                    if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                    {
                        PerScanPercentage += perUserPercentage;
                        LastPercentage = PerScanPercentage;
                        if (eUpdatePercentage != null)
                        {
                            eUpdatePercentage(PerScanPercentage);
                        }
                    }
                }
                // The users of the run that the pause came before have no mailbox yet: they are
                // read now, as ReadMailbox reads each user.
                foreach (String userEmail in m_DownloadParams.UserList)
                {
                    if (m_StopProcess || m_IsNetConnectionNotAvailable)
                    {
                        break;
                    }
                    // A user counts as already read when any saved mailbox carries that name,
                    // whether or not its download finished.
                    if (m_UserLIst.Values.Any(entry => entry.mailbox.m_strMailboxName == userEmail))
                    {
                        continue;
                    }
                    // Users left out of the saved run go through ReadUser as in a fresh scan, with
                    // the same share as the saved mailboxes.
                    ReadUser(userEmail, m_DownloadParams, perUserPercentage);
                }
                // True once the loops end without an exception, even when they broke off for a
                // stop or lost network; the error code tells those cases apart.
                retVal = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " Resume", ex);
            }
            finally
            {
                m_IsProcessRunning = false;
                // Same final mapping as ReadMailbox, with one difference: an unknown error becomes
                // success, while invalid credentials stay as they are.
                if (m_StopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_STOP_FORCEFULLY;
                    StopPrcoessEvent.Set();
                }
                if (m_IsNetConnectionNotAvailable)
                {
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                }
                else if (LastErrorCode == ErrorCode_Messages.DOWNLOAD_ERROR_UNKNOWN_ERROR)
                {
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_COMPLETE_SUCCESS;
                }
            }

            m_objLogFile.LogDebug("-----Out  Resume");
            return retVal;
        }
        [SecuritySafeCritical]
        private void downloadResumeFodler(GmailService f_GmailService, string user, string f_folderid)
        {
            m_objLogFile.LogDebug("---IN downloadResumeFodler ");
            ResumeParams resumeParams = null;
            bool IsFolderResume = false;
            FolderID folderId = null;
            int PerScanPercentage = 0;
            int perlabelProcessedCount = 0;
            try
            {
                if (m_StopProcess)
                {
                    return;
                }
                if (!MessageClass.CheckInternetConnection())
                {
                    m_IsNetConnectionNotAvailable = true;
                    return;
                }
                folderId = null;
                // f_folderid is a folder's unique ID string, a key of MesgIdList_to_Resume.
                // GetFolderObject turns it into a FolderID whose m_strFolderID keys the user's
                // FolderList.
                folderId = FolderID.GetFolderObject(f_folderid);
                // IsFolderResume is true whatever the check below finds.
                // ResumeDownloadingUserMails therefore reads this folder's saved message list
                // instead of listing the label again.
                IsFolderResume = true;
                String unique_folderId = folderId.GetUniqueFolderID();
                if (MesgIdList_to_Resume.ContainsKey(unique_folderId))
                {
                    IsFolderResume = true;
                }
                m_objLogFile.LogError("ProcessMails", "---Resume Folder Name  : " + m_UserLIst[user].FolderList[folderId.m_strFolderID].FolderLabelId, "");
                resumeParams = new ResumeParams();
                resumeParams.p_MailboxId = m_UserLIst[user].mailbox.m_objMailboxID.m_strMailboxID;
                resumeParams.label = m_UserLIst[user].FolderList[folderId.m_strFolderID].FolderLabelId;
                resumeParams.folderId = folderId;
                resumeParams.IsFolderResume = IsFolderResume;
                resumeParams.f_GmailService = f_GmailService;
                ResumeDownloadingUserMails(resumeParams);
                if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                {
                    PerScanPercentage += perlabelProcessedCount;
                    LastPercentage = PerScanPercentage;
                    if (eUpdatePercentage != null)
                    {
                        eUpdatePercentage(PerScanPercentage);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " downloadResumeFodler ", ex);
            }
            m_objLogFile.LogDebug("---OUT downloadResumeFodler ");
        }
        /// <summary>
        /// To read a mail from a cloud
        /// </summary>
        [SecuritySafeCritical]
        internal Mail GetMail(DownloadParams p_oDownloadParams, string MailID)
        {
            string userEmail = "";
            GmailService gmailServiceObj = null;
            string MethodName = "GetMail";
            String messageID = "";
            Mail mailobj = null;
            try
            {
                // Downloads a single mail by message ID outside a scan, for the first user of the
                // parameters. It uses a Gmail service made for this call alone and disposed at the
                // end.
                userEmail = p_oDownloadParams.UserList[0].ToString();
                // The service-account key comes as PKCS#12 bytes with its password. MachineKeySet
                // keeps the private key in the machine key store rather than a user profile.
                X509Certificate2 p12Certificate = new X509Certificate2(p_oDownloadParams.POCParamObject.ServiceAccountP12Key, p_oDownloadParams.POCParamObject.ServiceAccountP12Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
                // The credential acts for the user named in User through the service account's
                // domain-wide delegation, with full mail scope.
                ServiceAccountCredential credential = new ServiceAccountCredential(
                    new ServiceAccountCredential.Initializer(p_oDownloadParams.POCParamObject.ServiceAccountEmail, MessageClass.TokenServerUrl)
                    {
                        User = p_oDownloadParams.UserList[0].ToString(),
                        Scopes = new[] { GmailService.Scope.MailGoogleCom }
                    }.FromCertificate(p12Certificate));
                // The token is fetched synchronously first. If that fails or throws, no service is
                // built and null is returned.
                if (credential.RequestAccessTokenAsync(CancellationToken.None).Result)
                {
                    // Create the Gmail service
                    gmailServiceObj = new GmailService(new BaseClientService.Initializer()
                    {
                        ApplicationName = p_oDownloadParams.POCParamObject.GoogleDeveloperAppName,
                        HttpClientInitializer = credential
                    });
                    messageID = MailID;
                    ThreadMail objTh = new ThreadMail();
                    objTh.MailService = gmailServiceObj;
                    objTh.userEmail = userEmail;
                    objTh.MessageID = messageID;
                    // Reader and folder IDs come from the POCParam, and objTh.MailBoxID is left
                    // unset here.
                    objTh.ReaderID = p_oDownloadParams.POCParamObject.ReaderId;
                    objTh.FolderID = p_oDownloadParams.POCParamObject.FolderId;
                    objTh.p_objDownloadParams = p_oDownloadParams;
                    if (MessageClass.CheckInternetConnection())
                    {
                        mailobj = DownloadMail(objTh);
                    }
                    else
                    {
                        LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", MethodName, ex);
            }
            finally
            {
                if (gmailServiceObj != null)
                {
                    gmailServiceObj.Dispose();
                    gmailServiceObj = null;
                }
            }
            return mailobj;
        }
        /// <summary>
        /// To get contacts service object
        /// </summary>
        [SecuritySafeCritical]
        private ContactsService GetContactsServiceObject(string p_user, DownloadParams DownloadParamsObj)
        {
            m_objLogFile.LogDebug("-----In GetContactsServiceObject");
            ContactsService gmailServiceObj = null;
            byte[] byteCertificate = null;
            string ServiceAccountEmail = String.Empty;
            RequestSettings settings = null;
           
            try
            {
                ServiceAccountEmail = DownloadParamsObj.POCParamObject.ServiceAccountEmail;
                byteCertificate = DownloadParamsObj.POCParamObject.ServiceAccountP12Key;
                // Loaded before the network check. A bad key or password ends in the outer catch,
                // and the method returns null without setting an error code.
                X509Certificate2 p12Certificate = new X509Certificate2(byteCertificate, DownloadParamsObj.POCParamObject.ServiceAccountP12Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                // With no network the network code is set and null is returned.
                if (!MessageClass.CheckInternetConnection())
                {
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                    return null;
                }
               
                ServiceAccountCredential credential = null;
                        
                RequestSettings settings1;          
                Google.Contacts.ContactsRequest cr;   
                ContactsQuery query;          
                Feed<Contacs.Contact> feed;   
               
                ContactsQuery Cquery;
                try
                {
                    credential = new ServiceAccountCredential(
                   new ServiceAccountCredential.Initializer(ServiceAccountEmail, MessageClass.TokenServerUrl)
                   {
                       User = p_user,
                       Scopes = new[] { "https://www.google.com/m8/feeds/" }
                   }.FromCertificate(p12Certificate));
                    var x = credential.RequestAccessTokenAsync(CancellationToken.None).Result;
                    settings1 = new RequestSettings(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName,
                                  credential.Token.AccessToken);
                    cr = new Google.Contacts.ContactsRequest(settings1);
                    Cquery = new ContactsQuery(ContactsQuery.CreateContactsUri(p_user)) { NumberToRetrieve = 9999 };
                    query = Cquery;
                    feed = cr.Get<Contacs.Contact>(query);
                    foreach (Contacs.Contact c in feed.Entries)
                    {
                        if(c.Name != null)
                        {
                            var contactName = c.Name;
                        }
                    }
                    gmailServiceObj = new ContactsService(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName);
                    gmailServiceObj.SetAuthenticationToken(credential.Token.AccessToken);
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError("ProcessMails", " GetContactsServiceObject ", ex);
                    // A failure up to here marks credentials as invalid and keeps the message for
                    // GetLastErrorCode.
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_INVALID_CREDENTIAL;
                    exceptionMsg = ex.Message;
                }
                {          
                        RequestSettings settings2;            
                        Google.Contacts.ContactsRequest cr1;            
                        GDataCredentials Newcredential;             
                        Google.Contacts.ContactsRequest cr2; 
                        try
                        {
                            settings2 = new RequestSettings(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName,
                                          credential.Token.AccessToken) { AutoPaging = true, UseSSL = true };
                            cr1 = new Google.Contacts.ContactsRequest(settings2);
                            cr1.GetContacts();
                            settings = new RequestSettings(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName);
                            Newcredential = new GDataCredentials(credential.TokenServerUrl + "");
                            settings = new RequestSettings(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName, Newcredential);

                            cr2 = new Google.Contacts.ContactsRequest(settings);
                            var uri = new Uri("https://www.google.com/m8/feeds/contacts/user@mailbox.example/full");
                            cr2.GetContacts();
                            gmailServiceObj = new ContactsService(DownloadParamsObj.POCParamObject.GoogleDeveloperAppName);
                            gmailServiceObj.SetAuthenticationToken(credential.Token + "");
                            gmailServiceObj.Get("https://www.google.com/m8/feeds/contacts/user@mailbox.example/full");
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError("ProcessMails", " GetGmailServiceObject ", ex);
                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_INVALID_CREDENTIAL;
                            exceptionMsg = ex.Message;
                        }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            m_objLogFile.LogDebug("-----Out GetContactsServiceObject");
            return gmailServiceObj;
        }
        /// <summary>
        /// To get gmail service object
        /// </summary>
        [SecuritySafeCritical]
        private GmailService GetGmailServiceObject(string p_user, DownloadParams DownloadParamsObj)
        {
            m_objLogFile.LogDebug("-----In GetGmailServiceObject");
            GmailService gmailServiceObj = null;
            byte[] byteCertificate = null;
            string ServiceAccountEmail = String.Empty;
            try
            {
                ServiceAccountEmail = DownloadParamsObj.POCParamObject.ServiceAccountEmail;
                byteCertificate = DownloadParamsObj.POCParamObject.ServiceAccountP12Key;
                // The key is loaded on each call, which in a scan means once per user.
                X509Certificate2 p12Certificate = new X509Certificate2(byteCertificate, DownloadParamsObj.POCParamObject.ServiceAccountP12Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                // With no network the network code is set and null is returned to the caller.
                if (!MessageClass.CheckInternetConnection())
                {
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                    return null;
                }
                ServiceAccountCredential credential = null;
                try
                {
                    // The credential acts for p_user through delegation with full mail scope. A
                    // failure building the credential or the service sets the invalid-credential
                    // code and keeps the message.
                    credential = new ServiceAccountCredential(
                   new ServiceAccountCredential.Initializer(ServiceAccountEmail, MessageClass.TokenServerUrl)
                   {
                       User = p_user,
                       Scopes = new[] { GmailService.Scope.MailGoogleCom }
                   }.FromCertificate(p12Certificate));
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError("ProcessMails", " GetGmailServiceObject ", ex);
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_INVALID_CREDENTIAL;
                    exceptionMsg = ex.Message;
                }
                try
                {
                    gmailServiceObj = new GmailService(new BaseClientService.Initializer()
                    {
                        ApplicationName = DownloadParamsObj.POCParamObject.GoogleDeveloperAppName,
                        HttpClientInitializer = credential
                    });
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError("ProcessMails", " GetGmailServiceObject ", ex);
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_INVALID_CREDENTIAL;
                    exceptionMsg = ex.Message;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " GetGmailServiceObject ", ex);
            }
            m_objLogFile.LogDebug("-----Out GetGmailServiceObject");
            return gmailServiceObj;
        }
        /// <summary>
        /// To get contacts for user
        /// </summary>
        [SecuritySafeCritical]
        private void GetContactsForUser(Object ObjUser)
        {
            m_objLogFile.LogDebug("-----In GetContactsForUser");
            string readerId = string.Empty;
            DownloadParams DownloadParamsObj = null;
            string userEmail = string.Empty;
            ThreadUSerData objUserData = null;            
            try
            {
                if (m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return;
                }
                objUserData = (ThreadUSerData)ObjUser;
                readerId = objUserData.ReaderId;
                DownloadParamsObj = objUserData.p_objDownloadParams;
                userEmail = objUserData.UserEmail;
                ContactsService gmailServiceObj = GetContactsServiceObject(objUserData.UserEmail, objUserData.p_objDownloadParams);
                RequestSettings settings = new RequestSettings("<var>" + objUserData.p_objDownloadParams.POCParamObject.GoogleDeveloperAppName + "</var>");
                Google.Contacts.ContactsRequest cr = new Google.Contacts.ContactsRequest(settings);
                var feed = cr.GetContacts();
                foreach (Contacs.Contact c in feed.Entries)
                {
                    if(c.Name != null)
                    {
                        var contactName = c.Name;
                    }
                }
                 
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "GetContactsForUser", ex);
            }
        }
        /// <summary>
        /// Get mails for users
        /// </summary>
        /// <param name="ObjUser"></param>
        [SecuritySafeCritical]
        private void GetMailsForUser_(Object ObjUser)
        {
            m_objLogFile.LogDebug("-----In GetMailsForUser");
            ArrayList excludeLabelList = null;
            ThreadUSerData objUserData = null;
            DownloadParams DownloadParamsObj = null;
            String userEmail = "";
            String readerID = "";
            ListLabelsResponse labels = null;
            List<Message> result = null;
            Mailbox mailbox = null;
            MailBoxContainEntry mailBoxConEnyObj = null;
            GmailService gmailServiceObj = null;
            String uniqueFolderId = null;
            int perlabelProcessedCount = 0;
            int labelScanProcessed = 0;
            FolderID objFolderId = null;
            DownloadLabelParams objparam = null;
            int folderIndex = 0;
            try
            {
                if (m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return;
                }
                objUserData = (ThreadUSerData)ObjUser;
                readerID = objUserData.ReaderId;
                DownloadParamsObj = objUserData.p_objDownloadParams;
                userEmail = objUserData.UserEmail;
                mailbox = new Mailbox();
                // Each call makes a new mailbox ID from a fresh GUID. Reading the same user again,
                // as a Resume that restarts the scan does, adds a second entry for that address.
                mailbox.m_objMailboxID = new MailboxID(readerID, Guid.NewGuid().ToString());
                mailbox.m_strMailboxName = userEmail;
                mailBoxConEnyObj = new MailBoxContainEntry();
                mailBoxConEnyObj.mailbox = mailbox;
                if (!m_UserLIst.ContainsKey(mailbox.m_objMailboxID.m_strMailboxID))
                {
                    m_UserLIst.Add(mailbox.m_objMailboxID.m_strMailboxID, mailBoxConEnyObj);
                }
                if (eGetMailbox != null)
                {
                    eGetMailbox(mailbox);
                }
                // A null service makes the label call throw. The outer catch logs it, and the
                // finally block still raises OnUserComplete with the code the failure set.
                gmailServiceObj = GetGmailServiceObject(objUserData.UserEmail, objUserData.p_objDownloadParams);
                labels = gmailServiceObj.Users.Labels.List(objUserData.UserEmail).Execute();
                // Marked right after the label list arrives and before any folder is built. Resume
                // therefore restarts the scan only for a user whose label list call never
                // succeeded.
                m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].IsLabelListDownloaded = true;
                foreach (Label LI in labels.Labels)
                {
                    objFolderId = null;
                    if (m_StopProcess)
                    {
                        StopPrcoessEvent.Set();
                        break;
                    }
                    m_objLogFile.LogDebug("*********************" + LI.Name + "************************");
                    // excludeLabelList is never assigned in this method, so null goes to
                    // IsExcludeLabel together with the label's ID and type.
                    if (!MessageClass.IsExcludeLabel(LI.Id, excludeLabelList, LI.Type))
                    {
                        // Folders are built from label names; a nested name such as Work/Projects
                        // also creates a Work folder through generateFolderObject. Only the
                        // label's own folder gets a label name and an incomplete-list entry. A
                        // parent that is not itself a label is skipped below.
                        objFolderId = generateFolderObject(mailbox, LI.Name);
                        m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[objFolderId.m_strFolderID].FolderLabelId = LI.Name;
                        uniqueFolderId = objFolderId.GetUniqueFolderID();
                        if (!m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderDownloadIncompletedList.Contains(uniqueFolderId))
                        {
                            m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderDownloadIncompletedList.Add(uniqueFolderId);
                        }
                    }
                }
                labels = null;
                try
                {
                    if (!MessageClass.CheckInternetConnection())
                    {
                        LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                        m_IsNetConnectionNotAvailable = true;
                        return;
                    }
                    // Every folder in FolderList, parents included, gets an equal part of the
                    // user's share: a share of 50 over 6 folders gives 8 each.
                    if (m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.Count > 0)
                    {
                        perlabelProcessedCount = objUserData.PerUserPercentage / m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.Count;
                    }
                    else
                    {
                        perlabelProcessedCount = objUserData.PerUserPercentage;
                    }
                    folderIndex = 0;
                    foreach (String key in m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.Keys)
                    {
                        try
                        {
                            if (m_StopProcess)
                            {
                                break;
                            }
                            if (string.IsNullOrEmpty(m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[key].FolderLabelId))
                            {
                                m_objLogFile.LogDebug("The parent label is null");
                                continue;
                            }
                            if (!MessageClass.CheckInternetConnection())
                            {
                                LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                                m_IsNetConnectionNotAvailable = true;
                                break;
                            }
                            // A null list, from a stop, a lost network or a page that failed,
                            // skips the download and leaves the folder in the incomplete list. Its
                            // progress part is still added when neither flag is set.
                            result = GetMessageIDList(objUserData.UserEmail, gmailServiceObj, m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[key].FolderLabelId, DownloadParamsObj);
                            m_objLogFile.LogDebug("--folder is:::: " + m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[key].FolderLabelId + " Folder mail count :::: " + (result != null ? result.Count : 0));
                            if (result != null)
                            {
                                objparam = new DownloadLabelParams();
                                objparam.result = result;
                                objparam.gmailSerObj = gmailServiceObj;
                                objparam.LabelId = m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[key].FolderLabelId;
                                objparam.userEmail = objUserData.UserEmail;
                                objparam.objFolderId = m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[key].objFolder.m_objFolderID;
                                objparam.p_objDownloadParams = objUserData.p_objDownloadParams;
                                objparam.folderPath = m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[key].objFolder.m_folderPath;
                                m_objLogFile.LogDebug(result.Count.ToString() + " emails in " + objparam.LabelId);
                                // DwonloadLabelMails drops the folder from the incomplete list
                                // when it got through the whole list without a stop or lost
                                // network. Otherwise it saves the unhandled messages in
                                // MesgIdList_to_Resume.
                                DwonloadLabelMails(objparam);
                                m_objLogFile.LogDebug("**************************END  of " + objparam.LabelId + " folder ********************");
                                m_objLogFile.LogDebug((folderIndex++).ToString() + objparam.userEmail);
                            }
                            if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                            {
                                labelScanProcessed += perlabelProcessedCount;
                                LastPercentage = labelScanProcessed;
                                if (eUpdatePercentage != null)
                                {
                                    eUpdatePercentage(labelScanProcessed);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser Folder label name is null ", ex);
                        }
                    }
                    // The mailbox counts as complete, and the code as success, only when no stop
                    // or lost network happened. Resume skips complete mailboxes.
                    if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                    {
                        m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].IsMailboxDownloadCompleted = true;
                        LastErrorCode = ErrorCode_Messages.DOWNLOAD_COMPLETE_SUCCESS;
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError("ProcessMails", "GetMailsForUser", ex);
                }
                if (gmailServiceObj != null)
                {
                    gmailServiceObj.Dispose();
                    gmailServiceObj = null;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "GetMailsForUser", ex);
            }
            finally
            {
                // Raised for every user not stopped, after errors too, with whatever LastErrorCode
                // holds at that moment.
                if (!m_StopProcess && OnUserComplete != null)
                {
                    OnUserComplete(userEmail, Convert.ToInt32(LastErrorCode));
                }
                GC.Collect();
            }
            objUserData = null;
            DownloadParamsObj = null;
            userEmail = null;
            readerID = null;
            labels = null;
            result = null;
            m_objLogFile.LogDebug("-----Out GetMailsForUser");
        }
     
        /// <summary>
        /// To resume downloading mails of a folder
        /// </summary>
        /// <param name="p_resumeParams"></param>
        [SecuritySafeCritical]

        private void ResumeDownloadingUserMails(ResumeParams p_resumeParams)
        {
            m_objLogFile.LogDebug("-----In ResumeDownloadingUserMails");
            DownloadLabelParams objparam = null;
            GmailService gmailServiceObj = null;
            List<Message> result = null;
            try
            {
                gmailServiceObj = p_resumeParams.f_GmailService;
                // A resumed folder takes the saved unhandled messages. Otherwise the label is
                // listed again with the saved parameters' date filter. A folder ID with no saved
                // list throws here, and the error is only logged.
                if (p_resumeParams.IsFolderResume)
                {
                    result = MesgIdList_to_Resume[p_resumeParams.folderId.GetUniqueFolderID()];
                }
                else
                {
                    result = GetMessageIDList(m_UserLIst[p_resumeParams.p_MailboxId].mailbox.m_strMailboxName,
                                  gmailServiceObj,
                                 m_UserLIst[p_resumeParams.p_MailboxId].FolderList[p_resumeParams.folderId.m_strFolderID].FolderLabelId,
                                 m_DownloadParams);
                }
                objparam = new DownloadLabelParams();
                objparam.gmailSerObj = gmailServiceObj;
                // The other values come from the saved folder entry, so resumed mails get the same
                // folder IDs and folder path as in the first run.
                objparam.LabelId = m_UserLIst[p_resumeParams.p_MailboxId].FolderList[p_resumeParams.folderId.m_strFolderID].FolderLabelId;
                objparam.userEmail = m_UserLIst[p_resumeParams.p_MailboxId].mailbox.m_strMailboxName;
                objparam.objFolderId = m_UserLIst[p_resumeParams.p_MailboxId].FolderList[p_resumeParams.folderId.m_strFolderID].objFolder.m_objFolderID;
                objparam.p_objDownloadParams = m_DownloadParams;
                objparam.result = result;
                objparam.folderPath = m_UserLIst[p_resumeParams.p_MailboxId].FolderList[p_resumeParams.folderId.m_strFolderID].objFolder.m_folderPath;
                DwonloadLabelMails(objparam);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " DwonloadLabelMails ", ex);
            }
            m_objLogFile.LogDebug("-----Out ResumeDownloadingUserMails");
        }
        /// <summary>
        /// To download mails in a folder
        /// </summary>
        /// <param name="p_objparam"></param>
        [SecuritySafeCritical]
        private void DwonloadLabelMails(DownloadLabelParams p_objparam)
        {
            m_objLogFile.LogDebug("-----In GetMailsForUser");
            Message gMessage = null;
            string Id = "";
            ThreadMail objTh = null;
            string UniqueId = null;
            // Index of the first message kept for a resume when a stop or lost network breaks the
            // loop; it stays -1 when the loop runs to the end.
            int lastIndex = -1;
            List<Message> remaining_Messagelist = new List<Message>();
            try
            {
                for (int i = 0; i < p_objparam.result.Count; i++)
                {
                    try
                    {
                        if (m_StopProcess)
                        {
                            // Both branches give i, so lastIndex 0 means no message of this list
                            // was handled before the break.
                            if (i == 0)
                            {
                                lastIndex = 0;
                            }
                            else
                            {
                                lastIndex = i;
                            }
                            break;
                        }
                        if (!MessageClass.CheckInternetConnection())
                        {
                            if (i == 0)
                            {
                                lastIndex = 0;
                            }
                            else
                            {
                                lastIndex = i;
                            }
                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                            m_IsNetConnectionNotAvailable = true;
                            break;
                        }
                        gMessage = p_objparam.result[i];
                        Id = gMessage.Id;
                        objTh = new ThreadMail();
                        objTh.MailService = p_objparam.gmailSerObj;
                        objTh.userEmail = p_objparam.userEmail;
                        objTh.MessageID = Id;
                        objTh.ReaderID = p_objparam.objFolderId.m_objMailboxId.m_strReaderID;
                        objTh.FolderID = p_objparam.objFolderId.m_strFolderID;
                        objTh.MailBoxID = p_objparam.objFolderId.m_objMailboxId.m_strMailboxID;
                        objTh.p_objDownloadParams = p_objparam.p_objDownloadParams;
                        objTh.FolderPath = p_objparam.folderPath;
                        // CallDownloadMail returns false when the demo cap is reached, a stop is
                        // pending, the mail could not be fetched, or no OnMailDownload handler is
                        // attached.
                        if (!CallDownloadMail(objTh))
                        {
                            // A mail that a pause stopped before it was read is read on resume.
                            if (m_StopProcess)
                            {
                                lastIndex = i;
                                break;
                            }
                            remaining_Messagelist.Add(p_objparam.result[i]);
                        }
                        if (!MessageClass.CheckInternetConnection())
                        {
                            if (i == 0)
                            {
                                lastIndex = 0;
                            }
                            else
                            {
                                lastIndex = i;
                            }
                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                            m_IsNetConnectionNotAvailable = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError("ProcessMails", " DwonloadLabelMails ", ex);
                    }
                }
                
                UniqueId = p_objparam.objFolderId.GetUniqueFolderID();
                remaining_Messagelist = null;
                // A full pass finishes the folder even when some mails failed. Its saved list and
                // its incomplete-list entry are both removed, and the failed mails stay only in
                // m_SkippedMailList.
                if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                {
                    if (MesgIdList_to_Resume.ContainsKey(UniqueId))
                    {
                        MesgIdList_to_Resume.Remove(UniqueId);
                    }
                    UniqueId = p_objparam.objFolderId.GetUniqueFolderID();
                    if (m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderDownloadIncompletedList.Contains(UniqueId))
                    {
                        m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderDownloadIncompletedList.Remove(UniqueId);
                        m_objLogFile.LogError("ProcessMails", " ________Removed folder name  :" + p_objparam.LabelId + " Folder path is :" + p_objparam.folderPath, "");
                    }
                }
                else
                {
                    if (lastIndex > 0)
                    {
                        if (p_objparam.result.Count == lastIndex)
                        {
                            if (MesgIdList_to_Resume.ContainsKey(UniqueId))
                            {
                                MesgIdList_to_Resume.Remove(UniqueId);
                            }
                            UniqueId = p_objparam.objFolderId.GetUniqueFolderID();
                            if (m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderDownloadIncompletedList.Contains(UniqueId))
                            {
                                m_UserLIst[p_objparam.objFolderId.m_objMailboxId.m_strMailboxID].FolderDownloadIncompletedList.Remove(UniqueId);
                                m_objLogFile.LogError("ProcessMails", " ________Removed folder name  :" + p_objparam.LabelId + " Folder path is :" + p_objparam.folderPath, "");
                            }
                            p_objparam.result = null;
                            p_objparam.result = new List<Message>();
                        }
                        else
                        {
                            m_objLogFile.LogError("ProcessMails", " DwonloadFolderMails : Lastindex" + lastIndex, "");
                            // Example: with 10 messages cut at index 4, the six messages from
                            // index 4 to 9 are copied into the list saved for the resume.
                            var newArray = new Message[p_objparam.result.Count - lastIndex];
                            p_objparam.result.CopyTo(lastIndex, newArray, 0, p_objparam.result.Count - lastIndex);
                            p_objparam.result = null;
                            p_objparam.result = newArray.ToList();
                            if (newArray != null)
                            {
                                m_objLogFile.LogError("ProcessMails", " DwonloadFolderMails : array" + newArray.Length, "");
                            }
                        }
                    }
                    else
                    {
                        // With lastIndex 0 or -1 the whole list is saved unchanged.
                        m_objLogFile.LogError("ProcessMails", " DwonloadFolderMails : Lastindex " + lastIndex, "");
                    }
                    // Saved under the folder's unique ID, replacing any earlier list. Serialize
                    // then writes it, and a later Resume picks the folder up again.
                    if (MesgIdList_to_Resume.ContainsKey(UniqueId))
                    {
                        MesgIdList_to_Resume[UniqueId] = p_objparam.result;
                    }
                    else
                    {
                        MesgIdList_to_Resume.Add(UniqueId, p_objparam.result);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " DwonloadFolderMails ", ex);
            }
            // A stop is answered once the folder's remaining mails are kept for the resume.
            if (m_StopProcess)
            {
                StopPrcoessEvent.Set();
            }
            m_objLogFile.LogDebug("-----Out DwonloadFolderMails");
        }
        /// <summary>
        /// create MD5 Hash value
        /// </summary>
        /// <param name="input"></param>
        [SecuritySafeCritical]
        private string createMD5Hash(string input)
        {
            StringBuilder hash = new StringBuilder();
            try
            {
                MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
                // ASCII encoding turns each non-ASCII character into '?'. Label names that differ
                // only in such characters therefore hash alike and share one folder key.
                byte[] bytes = ASCIIEncoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5provider.ComputeHash(bytes);
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // Each of the 16 hash bytes becomes two uppercase hex digits, giving a
                    // 32-character key. On an exception the digits built so far are returned.
                    hash.Append(hashBytes[i].ToString("X2"));
                }
                bytes = null;
                hashBytes = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "createMD5Hash", ex);
            }
            return hash.ToString();
        }
        [SecuritySafeCritical]
        private FolderID generateFolderObject(Mailbox mailbox, string FolderPath)
        {
            int lastIndex = 0;
            string RemainingfolderPath = null;
            Folder folder = null;
            FolderID folderID = null;
            FolderID ParentfolderId = null;
            string actualfolderName = null;
            FolderEntry objFolderEntry = null;
            string strFolderName = null;
            try
            {
                m_objLogFile.LogInformation("ProcessMails generateFolderObject In generateFolderObject method.");
                // An empty path ends the recursion, and the caller then becomes a top-level folder
                // under the mailbox.
                if (string.IsNullOrEmpty(FolderPath))
                {
                    return null;
                }
                // The key is the MD5 hex of the full label path. One path thus always maps to one
                // FolderList entry, and a shared parent is built only once.
                strFolderName = createMD5Hash(FolderPath);
                if (m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.ContainsKey(strFolderName))
                {
                    objFolderEntry = m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList[strFolderName];
                    if (objFolderEntry != null)
                    {
                        return objFolderEntry.objFolder.m_objFolderID;
                    }
                }
                // Example: Work/Projects/Alpha splits at the last slash into the parent path
                // Work/Projects and the name Alpha. A path without a slash, or whose only slash is
                // its first character, keeps the whole path as the name and gets no parent.
                if (FolderPath.Contains("/"))
                {
                    lastIndex = FolderPath.LastIndexOf("/");
                }
                if (lastIndex > 0)
                {
                    RemainingfolderPath = FolderPath.Substring(0, lastIndex);
                }
                if (lastIndex > 0)
                {
                    actualfolderName = FolderPath.Substring(lastIndex + 1);
                }
                else
                {
                    actualfolderName = FolderPath;
                }
                folderID = new FolderID(mailbox.m_objMailboxID.m_strReaderID, mailbox.m_objMailboxID.m_strMailboxID, strFolderName, FolderType.PATH);
                // The parent chain is built first, so a parent is added to FolderList and raised
                // through eGetFolder before its child.
                ParentfolderId = generateFolderObject(mailbox, RemainingfolderPath);
                if (ParentfolderId == null)
                {
                    // Top-level folders name the mailbox ID as their parent; nested folders name
                    // their parent's folder ID.
                    folder = new Folder(folderID, mailbox.m_strMailboxName, mailbox.m_objMailboxID.m_strMailboxID, actualfolderName);
                }
                else
                {
                    folder = new Folder(folderID, mailbox.m_strMailboxName, ParentfolderId.m_strFolderID, actualfolderName);
                }
                folder.m_FolderType = FolderType.PATH;
                if (FolderPath.Contains("/"))
                {
                    lastIndex = FolderPath.LastIndexOf("/");
                }
                RemainingfolderPath = FolderPath;
                if (RemainingfolderPath.Contains("/"))
                {
                    RemainingfolderPath = RemainingfolderPath.Replace("/", "\\");
                }
                // Example: label Work/Projects of mailbox M gets the path \\M\Work\Projects\, with
                // the slashes turned into backslashes.
                folder.m_folderPath = @"\\" + mailbox.m_strMailboxName + @"\" + RemainingfolderPath + @"\";
                objFolderEntry = new FolderEntry();
                objFolderEntry.objFolder = folder;
                // The key is not present yet, since an existing entry was returned above, so Add
                // does not hit a duplicate.
                m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.Add(folderID.m_strFolderID, objFolderEntry);
                if (eGetFolder != null)
                {
                    eGetFolder(folder);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " [ generateFolderObject ] ", ex); ;
            }
            RemainingfolderPath = null;
            folder = null;
            ParentfolderId = null;
            actualfolderName = null;
            objFolderEntry = null;
            strFolderName = null;
            m_objLogFile.LogInformation("ProcessMails generateFolderObject Out generateFolderObject method.");
            return folderID;
        }
        /// <summary>
        /// To get mails for users
        /// </summary>
        /// <param name="ObjUser"></param>
        [SecuritySafeCritical]
        private void GetMailsForUser(Object ObjUser)
        {
            m_objLogFile.LogDebug("-----In GetMailsForUser");
            ThreadMail objTh = null;
            ArrayList excludeLabelList = null;
            ThreadUSerData objUserData = null;
            DownloadParams DownloadParamsObj = null;
            String userEmail = "";
            String readerID = "";
            ListLabelsResponse labels = null;
            byte[] byteCertificate = null;
            List<Message> result = null;
            String messageID = "";
            Message gMessage = null;
            Mailbox mailbox = null;
            MailBoxContainEntry mailBoxConEnyObj = null;
            FolderEntry folderEntryObj = null;
            try
            {
                if (m_StopProcess)
                {
                    StopPrcoessEvent.Set();
                    return;
                }
                objUserData = (ThreadUSerData)ObjUser;
                readerID = objUserData.ReaderId;
                DownloadParamsObj = objUserData.p_objDownloadParams;
                userEmail = objUserData.UserEmail;
                mailbox = new Mailbox();
                mailbox.m_objMailboxID = new MailboxID(readerID, Guid.NewGuid().ToString());
                mailbox.m_strMailboxName = userEmail;
                mailBoxConEnyObj = new MailBoxContainEntry();
                mailBoxConEnyObj.mailbox = mailbox;
                if (!m_UserLIst.ContainsKey(mailbox.m_objMailboxID.m_strMailboxID))
                {
                    m_UserLIst.Add(mailbox.m_objMailboxID.m_strMailboxID, mailBoxConEnyObj);
                }
                if (eGetMailbox != null)
                {
                    eGetMailbox(mailbox);
                }
                // This method loads its exclude list from MessageClass and keys folders by Gmail
                // label ID rather than by a hash of the label name.
                excludeLabelList = MessageClass.GetExcludeLabelList();
                string serviceAccId = DownloadParamsObj.POCParamObject.ServiceAccountEmail;
                
                    byteCertificate = null;
                           
                    byteCertificate = DownloadParamsObj.POCParamObject.ServiceAccountP12Key;
                  
                X509Certificate2 p12Certificate = new X509Certificate2(byteCertificate,
 DownloadParamsObj.POCParamObject.ServiceAccountP12Pass,
 X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
                string strUserMailAddress = userEmail;
                if (!MessageClass.CheckInternetConnection())
                {
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                    return;
                }
                ServiceAccountCredential credential = null;
              
                try
                {
                    credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(serviceAccId, MessageClass.TokenServerUrl)
                    {
                        User = strUserMailAddress,
                        Scopes = new[] { GmailService.Scope.MailGoogleCom }
                    }.FromCertificate(p12Certificate));

                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError("ProcessMails", "GetMailsForUser", ex);
                    LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_INVALID_CREDENTIAL;
                    exceptionMsg = ex.Message;
                }

                {
                    GmailService service = null;
                    try
                    {
                        service = new GmailService(new BaseClientService.Initializer()
                        {
                            ApplicationName = DownloadParamsObj.POCParamObject.GoogleDeveloperAppName,
                            HttpClientInitializer = credential
                        });
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", ex);
                        LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_INVALID_CREDENTIAL;
                        exceptionMsg = ex.Message;
                    }

                    labels = service.Users.Labels.List(strUserMailAddress).Execute();
                    if (!MessageClass.CheckInternetConnection())
                    {
                        LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                        return;
                    }
                    foreach (Label LI in labels.Labels)
                    {
                        try
                        {
                            if (m_StopProcess)
                            {
                                StopPrcoessEvent.Set();
                                break;
                            }
                            FolderID objFolderId = new FolderID(readerID, mailbox.m_objMailboxID.m_strMailboxID, LI.Id);
                            if (eGetFolder != null)
                            {
                                Folder folder = new Folder();
                                folder.m_folderPath = LI.Name;
                                folder.m_objFolderID = objFolderId;
                                folder.m_strMailboxName = mailbox.m_strMailboxName;
                                folder.m_parentFolderID = mailbox.m_objMailboxID.m_strMailboxID;
                                // A label of type SYSTEM, in any letter case, is flagged as a
                                // system folder.
                                if (!string.IsNullOrEmpty(LI.Type) && LI.Type.ToUpper() == "SYSTEM")
                                {
                                    folder.m_isSystemFolder = true;
                                }
                                else
                                {
                                    folder.m_isSystemFolder = false;
                                }
                                folderEntryObj = new FolderEntry();
                                folderEntryObj.objFolder = folder;
                                if (m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.ContainsKey(folderEntryObj.objFolder.m_objFolderID.m_strFolderID))
                                {
                                    m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].FolderList.Add(folderEntryObj.objFolder.m_objFolderID.m_strFolderID, folderEntryObj);
                                }
                                eGetFolder(folder);
                            }
                            if (!MessageClass.CheckInternetConnection())
                            {
                                LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                                break;
                            }
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "-----------------------------------");
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser", LI.Id + " - " + LI.Name);
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "LabelListVisibility:: " + LI.LabelListVisibility);
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "MessageListVisibility:: " + LI.MessageListVisibility);
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "Type:: " + LI.Type);
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "-----------------------------------");
                            if (!MessageClass.IsExcludeLabel(LI.Id, excludeLabelList, LI.Type))
                            {
                                result = null;
                                result = GetMessageIDList(strUserMailAddress, service, LI.Id, DownloadParamsObj);
                                m_objLogFile.LogError("ProcessMails", "GetMailsForUser", "count::" + result.Count);
                                for (int i = 0; i < result.Count; i++)
                                {
                                    try
                                    {
                                        if (m_StopProcess)
                                        {
                                            StopPrcoessEvent.Set();
                                            break;
                                        }
                                        gMessage = result[i];
                                        messageID = gMessage.Id;
                                        objTh = new ThreadMail();
                                        objTh.MailService = service;
                                        objTh.userEmail = strUserMailAddress;
                                        objTh.MessageID = messageID;
                                        objTh.ReaderID = readerID;
                                        objTh.FolderID = objFolderId.m_strFolderID;
                                        objTh.MailBoxID = mailbox.m_objMailboxID.m_strMailboxID;
                                        objTh.p_objDownloadParams = DownloadParamsObj;
                                        if (!MessageClass.CheckInternetConnection())
                                        {
                                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                                            break;
                                        }
                                        if (CallDownloadMail(objTh) == true)
                                        {
                                            result.Remove(result[i]);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        m_objLogFile.LogError("ProcessMails", "GetMailsForUser", ex);
                                    }
                                }
                            }
                            if (!m_StopProcess || !m_IsNetConnectionNotAvailable)
                            {
                                m_UserLIst[mailbox.m_objMailboxID.m_strMailboxID].IsMailboxDownloadCompleted = true;

                            }
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError("ProcessMails", "GetMailsForUser", ex);
                        }
                    }
                    if (service != null)
                    {
                        service.Dispose();
                        service = null;

                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "GetMailsForUser", ex);
            }
            finally
            {
                objUserData = null;
                DownloadParamsObj = null;
                userEmail = null;
                readerID = null;
                labels = null;
                result = null;
                messageID = null;
                gMessage = null;
                if (OnUserComplete != null)
                {
                    OnUserComplete(userEmail, 0);
                }
                GC.Collect();
            }
            m_objLogFile.LogDebug("-----Out GetMailsForUser");
            return;
        }
        /// <summary>
        /// To get message list of a label
        /// </summary>
        private List<Message> GetMessageIDList(string userEmail, GmailService gmailSerObj, string LabelID, DownloadParams settingObj)
        {
            List<Message> list_of_messages = new List<Message>();
            UsersResource.MessagesResource.ListRequest request = null;
            ListMessagesResponse response = null;
            try
            {
               
                request = gmailSerObj.Users.Messages.List(userEmail);
                // The date filter applies only when both dates are set. The strings are parsed
                // with the current culture, and one day is added to the To date so its own mails
                // fall before the before: bound.
                if (!String.IsNullOrEmpty(settingObj.FromFilterDate) && !String.IsNullOrEmpty(settingObj.ToFilterDate))
                {
                    m_objLogFile.LogDebug("Date From : " + settingObj.FromFilterDate + "Date To : " + settingObj.ToFilterDate);
                    DateTime DateFrom = Convert.ToDateTime(settingObj.FromFilterDate);
                    DateTime ToDate = Convert.ToDateTime(settingObj.ToFilterDate);
                    DateTime DateTo = ToDate.AddDays(1);

                    Console.WriteLine("ACTUAL FROM DATE:: " + DateFrom);

                    // Dates are written in the invariant culture as yyyy/M/dd, so the query does
                    // not depend on the machine's culture. The label name is quoted so that a name
                    // with spaces stays one search term.
                    string query = "after:" + (DateFrom.Date).ToString("yyyy/M/dd", System.Globalization.CultureInfo.InvariantCulture) + " before:" + (DateTo.Date).ToString("yyyy/M/dd", System.Globalization.CultureInfo.InvariantCulture) + " label:" + string.Format("\"{0}\"", LabelID);
                    request.Q = query;
                }
                else
                {
                    m_objLogFile.LogDebug("in else part");
                    string query = "label:" + string.Format("\"{0}\"", LabelID);
                    request.Q = query;
                   
                }
                // Pages are fetched until the response carries no next-page token; an empty label
                // returns an empty list.
                do
                {
                    try
                    {
                        if (m_StopProcess)
                        {
                            // A stop or lost network returns null, not a partial list, so
                            // GetMailsForUser_ skips the folder and leaves it incomplete.
                            return null;
                        }
                        if (!MessageClass.CheckInternetConnection())
                        {
                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                            return null;
                        }
                        response = request.Execute();
                   
                        if (response.Messages != null)
                        {
                            list_of_messages.AddRange(response.Messages);
                            request.PageToken = response.NextPageToken;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("An error occurred: " + e.Message);
                        // A page that cannot be listed leaves the label's list unknown: no list is
                        // returned, so the label is not taken as read whole.
                        return null;
                    }
                } while (!String.IsNullOrEmpty(request.PageToken));
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "GetMessageIDList", ex);
            }
            request = null;
            response = null;
            gmailSerObj = null;
            settingObj = null;
            return list_of_messages;
        }
        [SecuritySafeCritical]
        public DateTime GetDate(DateTime p_DateTime)
        {
            DateTime oReturnPDT = DateTime.MinValue;
            try
            {
                // Keeps the calendar day and drops the time; the result's Kind is Unspecified
                // whatever the input's Kind.
                oReturnPDT = new DateTime(p_DateTime.Year, p_DateTime.Month, p_DateTime.Day, 0, 0, 0, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return oReturnPDT;
        }
        /// <summary>
        /// Download Mail
        /// </summary>
        /// <param name="objTh"></param>
        [SecuritySafeCritical]
        bool CallDownloadMail(Object objTh)
        {
            m_objLogFile.LogDebug("-----In CallDownloadMail");
            String MethodName = "CallDownloadMail";
            Mail mail = null;
            bool isMailDown = false;
            try
            {
                if (m_StopProcess)
                {
                    return isMailDown;
                }
                // In the demo, mails stop at the cap that the download parameters set.
                if (m_DownloadParams.demolimit != null && Interlocked.Increment(ref m_DemoMailCount) > m_DownloadParams.demolimit.Maildemolimit)
                    return isMailDown;
                // The counter above rises on every call that passes the stop check, failed
                // downloads included. With a cap of 50, the 51st and later calls return false
                // without fetching.
                mail = DownloadMail(objTh);
                // A mail that could not be fetched, with no stop pending, is recorded by folder
                // path and message ID in m_SkippedMailList.
                if (mail == null && !m_StopProcess)
                    m_SkippedMailList.Add(new Mail { m_strFolderPath = ((ThreadMail)objTh).FolderPath, EntryID = ((ThreadMail)objTh).MessageID });

                // Success needs a listener; without one, downloaded mails still count as not
                // downloaded.
                if ((mail != null) && (OnMailDownload != null))
                {
                    isMailDown = true;
                    OnMailDownload(mail, mail.m_objMailID.m_strMailID, mail.m_objMailID.m_objFolderID.m_strFolderID, mail.m_strEMLFilePath);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", MethodName, ex);
            }
            finally
            {
                // The mail is disposed right after the event, so listeners must copy what they
                // need during the call.
                if (mail != null)
                {
                    mail.Dispose();
                    mail = null;
                }
                // The check runs before the increment. With a GCClearCount of 10, the first
                // collection comes on the 12th call and then on every 11th call.
                if (callGCCount > MessageClass.GCClearCount)
                {
                    GC.Collect();
                    callGCCount = 0;
                }
                callGCCount++;
            }
            return isMailDown;
        }
        /// <summary>
        /// Download Mail
        /// </summary>
        /// <param name="objTh"></param>
        [SecuritySafeCritical]
        private Mail DownloadMail(Object objTh)
        {
            m_objLogFile.LogDebug("-----In DownloadMail");
            String userEmail;
            GmailService gmailServiceObj;
            string messageID;
            ThreadMail tempObjTh = null;
            byte[] b = null;
            String mseg = null;
            MailManipulator oMailManipulator = null;
            UsersResource.MessagesResource.GetRequest getRequest = null;
            Message message = null;
            Mail mailobj = null;
            DownloadParams p_objDownloadParams = null;
            POCParam ExtraFields = null;
            MailEntry objMailEntry = null;
            string saveTo = null;
            try
            {
                if (m_StopProcess)
                {
                    return null;
                }
                tempObjTh = (ThreadMail)objTh;
                userEmail = tempObjTh.userEmail;
                gmailServiceObj = tempObjTh.MailService;
                messageID = tempObjTh.MessageID;
                p_objDownloadParams = tempObjTh.p_objDownloadParams;
                // ExtraFields copies the message's IDs and the service-account fields, so the mail
                // and the error event can carry them.
                ExtraFields = new POCParam();
                ExtraFields.DocID = p_objDownloadParams.POCParamObject.DocID;
                ExtraFields.DocVersionID = p_objDownloadParams.POCParamObject.DocVersionID;
                ExtraFields.ServiceAccountEmail = p_objDownloadParams.POCParamObject.ServiceAccountEmail;
                ExtraFields.ServiceAccountP12Key = p_objDownloadParams.POCParamObject.ServiceAccountP12Key;
                ExtraFields.ServiceAccountP12Pass = p_objDownloadParams.POCParamObject.ServiceAccountP12Pass;
                ExtraFields.GoogleDeveloperAppName = p_objDownloadParams.POCParamObject.GoogleDeveloperAppName;
                ExtraFields.MessageID = messageID;
                ExtraFields.UserEmailAddress = userEmail;
                ExtraFields.ReaderId = tempObjTh.ReaderID;
                ExtraFields.FolderId = tempObjTh.FolderID;
                // A lost network or a stop breaks out with no message. The Raw step below then
                // throws into the catch, so null is returned.
                for (int i = 0; i < MessageClass.RetryCount; i++)
                {
                    if (m_StopProcess)
                    {
                        break;
                    }
                    try
                    {
                        if (!MessageClass.CheckInternetConnection())
                        {
                            LastErrorCode = ErrorCode_Messages.DOWNLOAD_ERROR_NO_NET_CONNECTIVITY;
                            m_IsNetConnectionNotAvailable = true;
                            break;
                        }
                        getRequest = gmailServiceObj.Users.Messages.Get(userEmail, messageID);
                        // Raw format returns the whole message as one base64url string, which is
                        // saved as the .eml file.
                        getRequest.Format = UsersResource.MessagesResource.GetRequest.FormatEnum.Raw;
                        message = getRequest.Execute();
                        break;
                    }
                    catch (Exception ex)
                    {
                       
                        // Only the last failed try raises eventItemDownloadError and rethrows;
                        // earlier failures are retried at once, with no delay.
                        if (i == MessageClass.RetryCount - 1)
                        {                           
                            if (eventItemDownloadError != null)
                            {
                                eventItemDownloadError(ExtraFields, ex.Message);
                            }
                            throw ex;
                        }
                    }
                }
                if (getRequest.Format == UsersResource.MessagesResource.GetRequest.FormatEnum.Raw)
                {
                    // Base64url uses '-' and '_' where standard base64 uses '+' and '/'. Mapping
                    // them back lets Convert.FromBase64String decode the text; for example, ab-_
                    // becomes ab+/.
                    mseg = message.Raw.Replace('-', '+');
                    mseg = mseg.Replace('_', '/');
                    b = Convert.FromBase64String(mseg);
                    mseg = null;
                    // Files are named by message ID alone. A message read under several labels is
                    // written to the same file each time, and its size is counted again.
                    saveTo = Path.Combine(m_CloudParmsObj.m_strDestinationPath, messageID + ".eml");
                    if (!Directory.Exists(m_CloudParmsObj.m_strDestinationPath))
                    {
                        Directory.CreateDirectory(m_CloudParmsObj.m_strDestinationPath);
                    }
                    File.WriteAllBytes(saveTo, b);
                    m_TotalDownloadsize += b.Length;
                    b = null;
                    // The MailID joins reader, mailbox, folder and message IDs. Its unique ID keys
                    // the folder's MailList, where GetAttachment finds the saved file.
                    MailID mlsgId = new MailID(tempObjTh.ReaderID, tempObjTh.MailBoxID, tempObjTh.FolderID, messageID);
                    oMailManipulator = new MailManipulator();
                    oMailManipulator.m_objMail.m_objMailID = mlsgId;
                    if ((p_objDownloadParams.m_objGetParams != null) && (p_objDownloadParams.m_objGetParams.AttachFilter != null))
                    {
                        oMailManipulator.MailHeaderPropertiesMapping(saveTo, tempObjTh.FolderPath, m_CloudParmsObj.m_strDestinationPath, p_objDownloadParams.m_objGetParams.AttachFilter);
                    }
                    else
                    {
                        oMailManipulator.MailHeaderPropertiesMapping(saveTo, tempObjTh.FolderPath, m_CloudParmsObj.m_strDestinationPath, null);
                    }
                    oMailManipulator.m_objMail.m_strEMLFilePath = saveTo;
                    oMailManipulator.m_objMail.m_objIPMClassType = IPMClassType.IPM_NOTE;
                    oMailManipulator.m_objMail.EntryID = messageID;
                    // The mail is assigned before it is recorded in m_UserLIst. If that lookup
                    // throws, the catch logs it and the mail is still returned.
                    mailobj = oMailManipulator.m_objMail;
                    mailobj.ExtraMailProperties = ExtraFields;
                    if (mlsgId != null)
                    {
                        objMailEntry = new MailEntry();
                        objMailEntry.MailId = mlsgId.GetUniqueID();
                        objMailEntry.EmailFilePath = saveTo;
                        // A message already recorded for this folder keeps its first entry; the
                        // path is the same anyway, as it depends only on the message ID.
                        if (!m_UserLIst[mlsgId.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[mlsgId.m_objFolderID.m_strFolderID].MailList.ContainsKey(objMailEntry.MailId))
                        {
                            m_UserLIst[mlsgId.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[mlsgId.m_objFolderID.m_strFolderID].MailList.Add(objMailEntry.MailId, objMailEntry);
                        }
                    }
                }
                else
                {
                    string strError = "UserName ::" + userEmail + " MesageID:: " + messageID;
                    strError = strError + " GetRequest.FormatEnum.Raw  ** FAILS **";
                    if (eventItemDownloadError != null)
                    {
                        eventItemDownloadError(ExtraFields, strError);
                    }
                    m_objLogFile.LogError("ProcessMails", "DownloadMail", strError);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", "DownloadMail", ex);
            }
            mseg = null;
            b = null;
            tempObjTh = null;
            gmailServiceObj = null;
            oMailManipulator = null;
            getRequest = null;
            message = null;
            m_objLogFile.LogDebug("-----Out DownloadMail");
            return mailobj;
        }
        /// <summary>
        /// To download attachment
        /// </summary>
        /// <param name="p_objAttachmentID"></param>
        [SecuritySafeCritical]
        internal Attachment GetAttachment(AttachmentID p_objAttachmentID)
        {
             m_objLogFile.LogDebug("-----In  GetAttachment");
            Attachment attachmentObj = null;
            String filePath = null;
            MailManipulator oMailManipulator = null;
            try
            {
                if (m_StopProcess)
                {
                    return null;
                }
                if (p_objAttachmentID == null)
                {
                    return null;
                }
                // Finds the saved .eml file through mailbox, folder and mail IDs, returning null
                // at the first missing level. It then has MailManipulator take the attachment from
                // that file.
                if (!m_UserLIst.ContainsKey(p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID))
                {
                    return null;
                }
                if (!m_UserLIst[p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList.ContainsKey(p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID))
                {
                    return null;
                }
                if (m_UserLIst[p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList.ContainsKey(p_objAttachmentID.m_objItemID.GetUniqueID()))
                {
                    filePath = m_UserLIst[p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList[p_objAttachmentID.m_objItemID.GetUniqueID()].EmailFilePath;
                    oMailManipulator = new MailManipulator();
                    attachmentObj = oMailManipulator.GetAttachment(filePath, p_objAttachmentID, m_UserLIst[p_objAttachmentID.m_objItemID.m_objFolderID.m_objMailboxId.m_strMailboxID].FolderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].objFolder.m_folderPath, m_CloudParmsObj.m_strDestinationPath);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ProcessMails", " GetAttachment ", ex);
            }
            m_objLogFile.LogDebug("-----Out  GetAttachment");
            return attachmentObj;
        }

        public void GetAttachments(GmailService service, String userId, String messageId, String outputDir)
        {
            try
            {
                // Fetched in the default format, which lists parts with their attachment IDs; only
                // top-level parts are examined.
                Message message = service.Users.Messages.Get(userId, messageId).Execute();
                IList<MessagePart> parts = message.Payload.Parts;
                if (parts != null)
                    foreach (MessagePart part in parts)
                    {
                        if (!String.IsNullOrEmpty(part.Filename))
                        {
                            String attId = part.Body.AttachmentId;
                            MessagePartBody attachPart = service.Users.Messages.Attachments.Get(userId, messageId, attId).Execute();

                            // Same base64url mapping as DownloadMail, applied before decoding.
                            String attachData = attachPart.Data.Replace('-', '+');
                            attachData = attachData.Replace('_', '/');
                            byte[] data = Convert.FromBase64String(attachData);
                            // Path.GetFileName drops any directory in the part's file name, so
                            // files land directly in outputDir. A later attachment with the same
                            // name replaces an earlier one.
                            File.WriteAllBytes(Path.Combine(outputDir, Path.GetFileName(part.Filename)), data);
                        }
                    }
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred: " + e.Message);
            }
        }
        #endregion "PUBLIC FUNCITONS"
    }
}
