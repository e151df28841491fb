/*
 * Pairs a user name with an email address; the constructor sets both fields empty.
 */
namespace GoogleMailDownloaderDataSource.Classes
{
   public class CC
    {
        public string m_userName;
        public string m_emailAddress;

        public CC()
        {
            m_userName = string.Empty;
            m_emailAddress = string.Empty;
        }


    }
}
