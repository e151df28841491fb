/*
 * Pairs a user name with an email address as public fields, both starting empty.
 */
namespace GoogleMailDownloaderDataSource.Classes
{
   public class BCC
    {
        public string m_userName;
        public string m_emailAddress;

        public BCC()
        {
            m_userName = string.Empty;
            m_emailAddress = string.Empty;
        }


    }
}
