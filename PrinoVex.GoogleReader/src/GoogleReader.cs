/*
 * Wraps one ProcessMailBox instance behind the reader interfaces. Each public operation (scan,
 * stop, resume, reset, serialize, fetching mail, attachments, folders and mailboxes) forwards to
 * that processor, and each processor event it hooks is passed on to this class's matching event
 * when a subscriber exists. Two constructors build the processor from CreateCloudParams with a
 * fresh Guid; a third restores saved state from a file and keeps the saved Guid. Every constructor
 * ends with RegisterEvents, so the handlers are attached before any scan. Scan and StopProcess
 * copy the processor's total download size into m_DownloadSize.
 */
namespace PrinoVex.GoogleReader {
    using Google.Apis.Auth.OAuth2;
    using TORTEZA.MailExaminerCommon;
    using TORTEZA.SysMessagingItems;
    using TORTEZA.Reader;
    using TORTEZA.Reader.Reader2;
    using System;
    using System.Data;
    using System.Windows.Forms;
    using TORTEZA.Reader.Reader2.ICloudReader;

    public partial class GoogleReader : TORTEZA.Reader.Reader2.ICloudReader.ICloudReader, TORTEZA.Reader.Reader2.IReader2, TORTEZA.Reader.IReader {

        /// <summary>
        /// Stays 0 until Scan or StopProcess copies the processor's m_TotalDownloadsize into it.
        /// </summary>
        public long m_DownloadSize = 0;
        /// <summary>
        /// One static logger shared by all instances. It is created in the static constructor and
        /// used by Scan to record exceptions.
        /// </summary>
        private static Logger.ExceptionLogger m_objLogFile;
        private CreateCloudParams m_CloudParmsObj;
        private ProcessMailBox m_objProcess;
        private string DestinationPath;
        private string UserName;
        private bool m_bISDemoVersion;
        /// <summary>
        /// Reader identity, shared with the processor and exposed through m_ReaderGuid and
        /// GetReaderGuid.
        /// </summary>
        private Guid m_Guid;

        /// <summary>
        /// Builds a new processor from the cloud parameters and takes the demo flag from the
        /// parameters object itself.
        /// </summary>
        public GoogleReader(CreateCloudParams p_CloudParmsObj, string p_strKey) {
            log4net.Config.XmlConfigurator.Configure();
            m_CloudParmsObj = p_CloudParmsObj;
            m_objProcess = new ProcessMailBox(m_CloudParmsObj);
            DestinationPath = p_CloudParmsObj.m_strDestinationPath;
            m_bISDemoVersion = p_CloudParmsObj.m_IsDemoVersion;
            // The chained assignment gives the processor and this reader the same new Guid, so ids
            // reported by the processor match GetReaderGuid.
            m_objProcess.m_ReaderID = m_Guid = Guid.NewGuid();
            RegisterEvents();
        }

        /// <summary>
        /// Same as the constructor above, except the demo flag comes from p_bISDemoVersion rather
        /// than from the parameters object.
        /// </summary>
        public GoogleReader(CreateCloudParams p_CloudParmsObj, string p_strKey, bool p_bISDemoVersion) {
            log4net.Config.XmlConfigurator.Configure();
            m_CloudParmsObj = p_CloudParmsObj;
            m_objProcess = new ProcessMailBox(m_CloudParmsObj);
            DestinationPath = p_CloudParmsObj.m_strDestinationPath;
            m_bISDemoVersion = p_bISDemoVersion;
            m_objProcess.m_ReaderID = m_Guid = Guid.NewGuid();
            RegisterEvents();
        }

        /// <summary>
        /// Each handler is removed before it is added. Removing a delegate that is not attached
        /// does nothing in C#, so repeated calls leave one subscription per event instead of
        /// stacking duplicates that would fire the relay twice.
        /// </summary>
        private void RegisterEvents() {
            m_objProcess.OnMailDownload -= new ProcessMailBox.MailDownload(objProcess_OnMailDownload);
            m_objProcess.OnMailDownload += new ProcessMailBox.MailDownload(objProcess_OnMailDownload);
            m_objProcess.OnUserComplete -= new ProcessMailBox.UserComplete(objProcess_OnUserComplete);
            m_objProcess.OnUserComplete += new ProcessMailBox.UserComplete(objProcess_OnUserComplete);
            m_objProcess.eventItemDownloadError -= new ProcessMailBox.ItemDownloadError(m_objProcess_eventItemDownloadError);
            m_objProcess.eventItemDownloadError += new ProcessMailBox.ItemDownloadError(m_objProcess_eventItemDownloadError);
            m_objProcess.eGetFolder -= new ProcessMailBox.FolderFound(m_objProcess_eGetFolder);
            m_objProcess.eGetFolder += new ProcessMailBox.FolderFound(m_objProcess_eGetFolder);
            m_objProcess.eGetMailbox -= new ProcessMailBox.MailboxFound(m_objProcess_eventMailbox);
            m_objProcess.eGetMailbox += new ProcessMailBox.MailboxFound(m_objProcess_eventMailbox);
            m_objProcess.eUpdatePercentage -= new ProcessMailBox.UpdatePercentage(m_objProcess_eventPercentage);
            m_objProcess.eUpdatePercentage += new ProcessMailBox.UpdatePercentage(m_objProcess_eventPercentage);

            m_objProcess.eveDocumentError -= new ProcessMailBox.DocumentError(m_objProcess_eveDocumentError);
            m_objProcess.eveDocumentError += new ProcessMailBox.DocumentError(m_objProcess_eveDocumentError);
            m_objProcess.eveReadingDocument -= new ProcessMailBox.ReadDocument(m_objProcess_eveReadingDocument);
            m_objProcess.eveReadingDocument += new ProcessMailBox.ReadDocument(m_objProcess_eveReadingDocument);

            m_objProcess.eveOnCalendarEntry -= new ProcessMailBox.OnCalendarEntry(m_objProcess_eveOnCalendarEntry);
            m_objProcess.eveOnCalendarEntry += new ProcessMailBox.OnCalendarEntry(m_objProcess_eveOnCalendarEntry);
            m_objProcess.eveOnContactEntry -= new ProcessMailBox.OnContactEntry(m_objProcess_eveOnContactEntry);
            m_objProcess.eveOnContactEntry += new ProcessMailBox.OnContactEntry(m_objProcess_eveOnContactEntry);
            m_objProcess.eveNetworkFailure -= new ProcessMailBox.NetworkFailure(m_objProcess_eveNetworkFailure);
            m_objProcess.eveNetworkFailure += new ProcessMailBox.NetworkFailure(m_objProcess_eveNetworkFailure);
        }

        /// <summary>
        /// Every relay below follows this pattern: it checks the public event for null, so an event
        /// with no subscribers is dropped silently.
        /// </summary>
        private void m_objProcess_eveNetworkFailure(string p_UserName, string p_ErrorMsg) {
            if(eveNetworkFailure != null)
                eveNetworkFailure(p_UserName, p_ErrorMsg);
        }

        private void m_objProcess_eveOnContactEntry(string p_strFileName, string p_strUserName, DataTable p_objContactDataTable) {
            if (eveContactEntry != null)
                eveContactEntry(p_strFileName, p_strUserName, p_objContactDataTable);
        }

        private void m_objProcess_eveOnCalendarEntry(object p_objCalendar, string p_strCalendarName, string p_User) {
            if (eveCalendarEntry != null)
                eveCalendarEntry(p_objCalendar, p_strCalendarName, p_User);
        }

        private void m_objProcess_eveDocumentError(string p_User, string p_DocumentName, string p_Reason) {
            if (eventDocumentFailure != null)
                eventDocumentFailure(p_User, p_DocumentName, p_Reason);
        }

        private void m_objProcess_eveReadingDocument(string p_tmpDocPath, string p_User, string p_OriFileName) {
            if (eveDocumentdownload != null)
                eveDocumentdownload(p_tmpDocPath, p_User, p_OriFileName);
        }

        /// <summary>
        /// Restores a reader from a serialized file. The checks run in order: an empty key throws
        /// ArgumentNullException, a key that differs from the fixed string throws Exception, and an
        /// empty file path throws ArgumentNullException. The processor is built only after all
        /// three pass.
        /// </summary>
        public GoogleReader(CreateParam p_CloudParmsObj, string p_strKey) {
            log4net.Config.XmlConfigurator.Configure();
            if (string.IsNullOrEmpty(p_strKey))
                throw new ArgumentNullException(p_strKey);
            if (!"{OEM-KEY-PLACEHOLDER}".Equals(p_strKey))
                throw new Exception();
            if (string.IsNullOrEmpty(p_CloudParmsObj.m_strDeSerialiseFilePath))
                throw new ArgumentNullException(p_CloudParmsObj.m_strDeSerialiseFilePath);

            // The processor starts with null parameters because its settings come from the
            // serialized file.
            m_objProcess = new ProcessMailBox(null);
            // DeSerialize writes the destination path and user name back into the caller's
            // parameters object through out arguments, and the next two lines copy them into
            // fields.
            m_objProcess.DeSerialize(p_CloudParmsObj.m_strDeSerialiseFilePath, out p_CloudParmsObj.m_strDestinationPath, out p_CloudParmsObj.UserName);
            DestinationPath = p_CloudParmsObj.m_strDestinationPath;
            UserName = p_CloudParmsObj.UserName;
            // Uses the Guid restored inside the processor instead of a new one, so a resumed
            // session keeps its identity.
            m_Guid = m_objProcess.m_ReaderID;
            RegisterEvents();
        }

        /// <summary>
        /// Returns false when any exception occurs, including an InvalidCastException when the
        /// argument is not a DownloadParams. The exception is logged first. Otherwise it returns
        /// ReadMailbox's result.
        /// </summary>
        public bool Scan(ScanParams p_objScanParams) {
            bool status = true;
            DownloadParams objDownloadParams = null;
            try {
                objDownloadParams = (DownloadParams)p_objScanParams;
                // Any non-null demolimit turns demo mode on for this reader; nothing in Scan turns
                // it off again.
                if (objDownloadParams.demolimit != null)
                    m_bISDemoVersion = true;
                status = m_objProcess.ReadMailbox(objDownloadParams);
               
                // The size is refreshed only when ReadMailbox returns without throwing.
                m_DownloadSize = m_objProcess.m_TotalDownloadsize;
            }
            catch (Exception ex) {
                m_objLogFile.LogError("GoogleReader", "Scan", ex);
                return false;
            }
            return status;
        }

        private void m_objProcess_eGetFolder(object folder) {
            if (eGetFolder != null)
                eGetFolder(folder);
        }

        public TORTEZA.SysMessagingItems.Mail GetMail(DownloadParams p_oDownloadParams, string MailID) {
            return m_objProcess.GetMail(p_oDownloadParams, MailID);
        }

        /// <summary>
        /// Packs the processor's user name and error code into a ClsMailboxCompletion object for
        /// subscribers.
        /// </summary>
        private void objProcess_OnUserComplete(string p_UserName, int p_ErrorCode) {
            ClsMailboxCompletion mbox = new ClsMailboxCompletion();
            mbox.UserName = p_UserName;
            mbox.ErrorCode = p_ErrorCode;
            if (eventMailboxCompletion != null)
                eventMailboxCompletion(mbox);
        }

        /// <summary>
        /// Passes on only the mail object, cast to Mail. The mail id, folder id and file path are
        /// not forwarded.
        /// </summary>
        private void objProcess_OnMailDownload(GenericMessageItem p_MailObj, string p_MailID,
                                string p_FolderID, string p_FilePath) {
            if (eGetMail != null)
                eGetMail((Mail)p_MailObj);
        }

        private void m_objProcess_eventItemDownloadError(POCParam f_objPOCParam, string reason) {
            if (eventItemDownloadError != null)
                eventItemDownloadError(f_objPOCParam, reason);
        }

        /// <summary>
        /// Unlike the other relays, this one also drops null mailboxes before casting to Mailbox.
        /// </summary>
        private void m_objProcess_eventMailbox(object f_objMailbox) {
            if (f_objMailbox != null && eGetMailbox != null)
                eGetMailbox((Mailbox)f_objMailbox);
        }
        private void m_objProcess_eventPercentage(int percentage) {
            if (eGetPercentage != null)
                eGetPercentage(percentage);
        }

        #region ICloudReader2 Members
        public event SetLastErrorCode eveSetLastErrorCode;

        public event DocumentFailure eventDocumentFailure;

        public event DocumentFound eventDocumentFound;

        public event MailboxCompletion eventMailboxCompletion;

        public event ItemDownloadError eventItemDownloadError;

        public event TORTEZA.Reader.Reader2.ICloudReader.Documentdownload eveDocumentdownload;

        public event CalendarEntry eveCalendarEntry;

        public event ContactEntry eveContactEntry;

        public event NetworkFailure eveNetworkFailure;

        #endregion

        #region IReader2 Members
        public int GetLastErrorCode(out string ErrorMsg) {
            return m_objProcess.GetLastErrorCode(out ErrorMsg);
        }

        /// <summary>
        /// The parameter is not read; this behaves the same as the parameterless Reset.
        /// </summary>
        public void Reset(ClsStopProcessParams p_StopProcessParams) {
            if (m_objProcess != null)
                m_objProcess.reset();
        }

        public bool Resume() {
            return m_objProcess.Resume();
        }

        /// <summary>
        /// Ignores the parameter and uses the parameterless StopProcess.
        /// </summary>
        public bool StopProcess(ClsStopProcessParams p_StopProcessParams) {
            return StopProcess();
        }
        #endregion

        #region ICloudReader Members
        /// <summary>
        /// The mails whose download failed.
        /// </summary>
        public System.Collections.ArrayList GetSkippedMailList() {
            // Returns the processor's own ArrayList reference, so changes a caller makes to it
            // also change the processor's list.
            return m_objProcess.m_SkippedMailList;
        }

        /// <summary>
        /// Sets how many mails count as taken already against the demo's cap, as on a resume.
        /// </summary>
        void ICloudReader.SetDemoDownloadCount(int p_CNT) {
            // Explicit interface implementation, so this can be called only through an
            // ICloudReader reference.
            m_objProcess.m_DemoMailCount = p_CNT;
        }

        public event CalendarFound eventCalendarFound;

        public event ContactFound eventContactFound;

        public event DistributionListFound eventDistListFound;

        public event JournalFound eventJournalFound;

        public event NoteFound eventNoteFound;

        public event TaskFound eventTaskFound;
        #endregion

        #region IReader Members
        /// <summary>
        /// The out values go into locals that hide the fields of the same names. Unlike the
        /// restoring constructor, this leaves DestinationPath and UserName unchanged.
        /// </summary>
        public bool DeSerialize(string p_strDeSerialiseFilePath) {
            String DestinationPath = null;
            String UserName = null;
            return m_objProcess.DeSerialize(p_strDeSerialiseFilePath, out DestinationPath, out UserName);
        }

        public bool Serialize(string p_strSerialiseFilePath) {
            return m_objProcess.Serialize(p_strSerialiseFilePath);
        }
        #endregion

        #region ICDTSeriliaze Members
        public TORTEZA.SysMessagingItems.Attachment GetAttachment(TORTEZA.SysMessagingItems.AttachmentID p_objAttachmentID) {
            return m_objProcess.GetAttachment(p_objAttachmentID);
        }

        public uint GetAllFolders(TORTEZA.SysMessagingItems.MailboxID p_objMailBoxId) {
            return m_objProcess.GetAllFolders(p_objMailBoxId);
        }

        public uint GetAllMailBoxes() {
            return m_objProcess.GetAllMailbpxes();
        }

        /// <summary>
        /// Reads m_Guid through the m_ReaderGuid property.
        /// </summary>
        public Guid GetReaderGuid() {
            return m_ReaderGuid;
        }
        #endregion

        #region ICloudReader Members


        public void Reset() {
            if (m_objProcess != null)
                m_objProcess.reset();
        }

        /// <summary>
        /// Refreshes m_DownloadSize after stopping so it includes what was downloaded before the
        /// stop. Returns false only when there is no processor.
        /// </summary>
        public bool StopProcess() {
            if (m_objProcess != null) {
                m_objProcess.StopProcess();
                m_DownloadSize = m_objProcess.m_TotalDownloadsize;
                return true;

            }
            return false;
        }


        public event FolderItemsCompletion eFolderItemsCompletion;


        public event AttachmentFound eGetAttachment;


        public event FolderFound eGetFolder;


        public event MailFound eGetMail;


        public event MailboxFound eGetMailbox;


        public event UpdatePercentage eGetPercentage;
        /// <summary>
        /// Setting this changes only this reader's Guid, not the processor's m_ReaderID.
        /// </summary>
        public Guid m_ReaderGuid {
            get {
                return m_Guid;
            }
            set {
                m_Guid = value;
            }
        }

        /// <summary>
        /// Backed by the DestinationPath field, which the constructors fill from the parameters or
        /// the restored file.
        /// </summary>
        public string m_strDestFolderPath {
            get {
                return DestinationPath;
            }
            set {
                DestinationPath = value;
            }
        }

        /// <summary>
        /// Backed by the UserName field. Only the restoring constructor fills it, so it is null
        /// after the other constructors until it is set here.
        /// </summary>
        public string m_strSrcFilePath {
            get {
                return UserName;
            }
            set {
                UserName = value;
            }
        }

        /// <summary>
        /// Runs once before the type is first used, so m_objLogFile exists before any Scan can log
        /// to it.
        /// </summary>
        static GoogleReader() {
            m_objLogFile = new Logger.ExceptionLogger("");
        }
        #endregion
    }
}
