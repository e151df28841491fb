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
        public GenericUserInfo userInfo;
        public string tempPath;
        public Credentials UserAdmin;
        public string IMAPServerName;
        public int PortNumber;
    }

    /// <summary>
    /// Whom a mailbox writer writes for.
    /// </summary>
    public class GenericUserInfo
    {
    }

    /// <summary>
    /// An Exchange user, written to through an administrator's login.
    /// </summary>
    public class ExchangeUserCredentials : GenericUserInfo
    {
        public Credentials UserAdmin;
        public string SamAccountName;
    }

    public enum Mode
    {
        Binary
    }

    /// <summary>
    /// What a file writer needs: how it writes, the file and its size limit.
    /// </summary>
    public class CreateWriterParams
    {
        public Mode objMode;
        public string p_strPath;
        public long SizeLimit;
    }
}
