using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;


namespace TORTEZA.WebMailReader
{
    public partial class CloudMailReader : ICloudReader, IReader2, IReader
    {

        /// <summary>
        /// Values are explicit, so Read is zero and is what an unassigned Flags holds.
        /// </summary>
        public enum Flags
        {
            Read = 0,
            Unread = 1
        }
        #region Events
        //Event Handler
        public event AttachmentFound eGetAttachment;
        public event FolderFound eGetFolder;
        public event MailFound eGetMail;
        public event MailboxFound eGetMailbox;
        public event UpdatePercentage eGetPercentage;
        #endregion

        #region Accessors
        
        public Guid m_ReaderGuid
        {
            set
            {
                m_GUID = value;
            }
            get
            {
                return m_GUID;
            }
        }


        public string m_strDestFolderPath
        {
            set
            {
                m_DestinationPath = value;
            }
            get
            {
                return m_DestinationPath;
            }
        }


        /// <summary>
        /// Backed by m_sUserName, not a path field, so the value set here is the stored user name.
        /// </summary>
        public string m_strSrcFilePath
        {
            set
            {
                m_sUserName = value;
            }
            get
            {
                return m_sUserName;
            }
        }
        #endregion

        #region ICloud Members
        #region Events
        public event DocumentFound eventDocumentFound;
        public event ContactEntry eveContactEntry;
        public event CalendarEntry eveCalendarEntry;
        public event Documentdownload eveDocumentdownload;
        public event DocumentFailure eventDocumentFailure;
        public event NetworkFailure eventNetWorkFailure;
        public event MailboxCompletion eventMailboxCompletion;
        public event ItemDownloadError eventItemDownloadError;
        public event SetLastErrorCode eveSetLastErrorCode;
        /// <summary>
        /// Has its own invocation list apart from eventNetWorkFailure, so a handler on one gets
        /// nothing raised on the other.
        /// </summary>
        public event NetworkFailure eveNetworkFailure;

        #endregion
        #region Methods

        /// <summary>
        /// Sets the demo download count for each mailbox.
        /// </summary>
        void ICloudReader.SetDemoDownloadCount(int p_CNT)
        {
            // Implemented explicitly, so it is callable only through an ICloudReader reference.
            m_DemoMailCount = p_CNT;
        }

        #endregion

        #endregion


        /// <summary>
        /// Accepts a server certificate only when no SSL policy error is reported; a name mismatch,
        /// chain error or missing certificate rejects it.
        /// </summary>
        private static bool ValidateServerCertificate(object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }

    public class ThrottleEntry
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public int ThrottleValue;
    }
}
