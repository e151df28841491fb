/*
 * A plain data holder for one attachment's name, id, extension, bytes, size and header.
 */
namespace GoogleMailDownloaderDataSource.Classes
{
    class Attachment
    {
        public string m_AttachmentFileName, m_AttachmentId, m_AttachmentExtension;
        public byte[] m_AttachmentData;
        public int m_AttachmentSize;
        public string m_AttachmentHeader;
    }
}
