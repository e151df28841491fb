namespace TORTEZA.Writer.SysWriterCommon
{
    /// <summary>
    /// A login to a target server.
    /// </summary>
    public class Credentials
    {
        public Credentials(string p_strUserName, string p_strPassword)
        {
            UserName = p_strUserName;
            Password = p_strPassword;
        }

        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// What a mailbox writer needs to reach its server: the login, the host and port, and a folder
    /// for its temporary files.
    /// </summary>
    public class CreateMailboxWriterParams
    {
        public string tempPath;
        public Credentials UserAdmin;
        public string IMAPServerName;
        public int PortNumber;
    }
}
