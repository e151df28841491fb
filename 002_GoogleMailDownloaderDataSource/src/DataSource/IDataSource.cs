using DataSourceCommon;
using DataSource;


namespace DataSource
{
    /// <summary>
    /// Lifecycle of a source: SetLocalVariables first, then LogIn, then Start, and Close last.
    /// </summary>
    public interface IDataSource
    {
        #region "Methods [START]"

        // Set the Local variables
        void SetLocalVariables(ClsSourceCredentials p_objSourceCredentials);

        // Login on to Source
        bool LogIn(string dtFromDate, string dtToDate, bool headerandbody);

        // Get the Mails and process them based on the application requirement
        void Start();

        // Close the connection
        void Close();

        #endregion "Methods [END]"
    }
}
