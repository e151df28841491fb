/*
 * Exposes this part of CloudMailReader's public surface: events, accessors, a demo-count setter, a
 * certificate check, and the ThrottleEntry class. Each event's add and remove accessors forward
 * the handler into a delegate field held by the class, and the code that raises the event reads
 * that field. The accessors are plain get/set wrappers over class fields. The demo count is stored
 * only through the explicit ICloudReader interface. ValidateServerCertificate accepts a TLS
 * certificate only when no SSL policy error is reported.
 */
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
        /// Read is 0, so a Flags value left at its default means Read.
        /// </summary>
        public enum Flags
        {
            Read = 0,
            Unread = 1
        }
        #region Events
        //Event Handler
        public event AttachmentFound eGetAttachment
        {
            // Handlers are combined into m_AttachmentFound, and the other events below follow the
            // same pattern. Removing a handler that was never added leaves the delegate unchanged,
            // and removing the last one sets the field back to null.
            add { m_AttachmentFound += value; }
            remove { m_AttachmentFound -= value; }
        }
        public event FolderFound eGetFolder
        {
            add { m_FolderFound += value; }
            remove { m_FolderFound -= value; }
        }
        public event MailFound eGetMail
        {
            add { m_MailFound += value; }
            remove { m_MailFound -= value; }
        }
        public event MailboxFound eGetMailbox
        {
            add { m_MailboxFound += value; }
            remove { m_MailboxFound -= value; }
        }
        public event UpdatePercentage eGetPercentage
        {
            add { m_UpdatePercentage += value; }
            remove { m_UpdatePercentage -= value; }
        }
        #endregion

        #region Accessors
        
        /// <summary>
        /// Reads and writes m_GUID directly, with no check for Guid.Empty.
        /// </summary>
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
        /// The getter and setter both use m_sUserName, so assigning this property overwrites that
        /// field.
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
        public event DocumentFound eventDocumentFound
        {
            add { m_DocumentFound += value; }
            remove { m_DocumentFound -= value; }
        }
        public event ContactEntry eveContactEntry
        {
            add { m_ContactEntry += value; }
            remove { m_ContactEntry -= value; }
        }
        public event CalendarEntry eveCalendarEntry
        {
            add { m_CalendarEntry += value; }
            remove { m_CalendarEntry -= value; }
        }
        public event Documentdownload eveDocumentdownload
        {
            add { m_Documentdownload += value; }
            remove { m_Documentdownload -= value; }
        }
        public event DocumentFailure eventDocumentFailure
        {
            add { m_DocumentFailure += value; }
            remove { m_DocumentFailure -= value; }
        }
        public event NetworkFailure eventNetWorkFailure
        {
            add { m_NetworkFailure += value; }
            remove { m_NetworkFailure -= value; }
        }
        public event MailboxCompletion eventMailboxCompletion
        {
            add { m_MailboxCompletion += value; }
            remove { m_MailboxCompletion -= value; }
        }
        public event ItemDownloadError eventItemDownloadError
        {
            add { m_ItemDownloadError += value; }
            remove { m_ItemDownloadError -= value; }
        }
        public event SetLastErrorCode eveSetLastErrorCode
        {
            add { m_SetLastErrorCode += value; }
            remove { m_SetLastErrorCode -= value; }
        }
        /// <summary>
        /// This event has the same delegate type as eventNetWorkFailure but stores handlers in
        /// m_NetworkFailureSecondary. Each event keeps its own subscriber list, so a handler added
        /// to one is not attached to the other.
        /// </summary>
        public event NetworkFailure eveNetworkFailure
        {
            add { m_NetworkFailureSecondary += value; }
            remove { m_NetworkFailureSecondary -= value; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Sets the demo download count for each mailbox.
        /// </summary>
        void ICloudReader.SetDemoDownloadCount(int p_CNT)
        {
            // The value is stored as given, with no range check, so zero or negative counts reach
            // the download logic unchanged.
            m_DemoMailCount = p_CNT;
        }

        #endregion

        #endregion


        /// <summary>
        /// Its signature matches RemoteCertificateValidationCallback. It returns true only for
        /// SslPolicyErrors.None, so a name mismatch, a missing certificate or a chain error gives
        /// false and fails the handshake.
        /// </summary>
        private static bool ValidateServerCertificate(object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }

    /// <summary>
    /// Pairs a time window from StartTime to EndTime with a ThrottleValue. Nothing here checks that
    /// EndTime comes after StartTime.
    /// </summary>
    public class ThrottleEntry
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public int ThrottleValue;
    }
}
