/*
 * Plain holders pairing a user name with an email address, for sender and recipient.
 */
namespace GoogleMailDownloaderDataSource.Classes
{
    public class From
    {
        public string m_userName;
        public string m_emailAddress;
    }

    public class To
    {

        public string m_userName;
        public string m_emailAddress;
    }


}
