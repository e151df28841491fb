using DataSourceCommon;
using DataSource;


namespace DataSource
{
    /// <summary>
    /// A source: SetLocalVariables first, then the IMAP client is created and its folders listed.
    /// </summary>
    public interface IDataSource
    {
        #region "Methods [START]"

        // Set the Local variables
        void SetLocalVariables(ClsSourceCredentials p_objSourceCredentials);

        // Create the IMAP client of the source and log in
        bool CreateImapClient(ClsSourceCredentials p_objClassSourceCredentials);

        // Get the folders of the source
        Chilkat.Mailboxes getAllFolders(Chilkat.Imap p_objImap, string p_strReference);

        #endregion "Methods [END]"
    }
}
