namespace GoogleMailDownloaderDataSource.Events
{
    /// <summary>
    /// Carries the user name and destination path reported when one user's backup finishes; both
    /// start empty.
    /// </summary>
    public class OnUserCompletionEventArgs  
    {
        #region Private Variables
        private string m_strUserName;
        private string m_strDestinationPath;
        #endregion


        #region Public Variables

        /// <summary>
        /// this property get sets entry which is belongs to specific user.
        /// </summary>
        public string ENTRY_BELONG_USER_NAME
        {
            get
            {
                return m_strUserName;
            }
            set
            {
                m_strUserName = value;
            }
        }
        /// <summary>
        /// this property get set destination path of the user where entry belongs.
        /// </summary>
        public string ENTRY_DESTINATION_STORE_PATH
        {
            get
            {
                return m_strDestinationPath;
            }
            set
            {
                m_strDestinationPath = value;
            }
        }
        #endregion


        #region Constructor
        /// <summary>
        /// paramterless constructor
        /// </summary>
        public OnUserCompletionEventArgs()
        {
            m_strUserName = string.Empty;
            m_strDestinationPath = string.Empty;
            // Reassigning the user name here has no effect, as it was already set to empty two
            // lines above.
            m_strUserName = string.Empty;
        }
        /// <summary>
        /// parameterized constructor
        /// </summary>
        /// <param name="p_strEntryBelongingUser">user name to which entry belongs</param>
        /// <param name="p_strDestinationPath">destination path where entry is to be save</param>
        public OnUserCompletionEventArgs(string p_strEntryBelongingUser, string p_strDestinationPath)
        {
            // The empty defaults are overwritten at once, so a null argument leaves the property
            // null rather than empty.
            m_strUserName = string.Empty;
            m_strDestinationPath = string.Empty;
            m_strUserName = p_strEntryBelongingUser;
            m_strDestinationPath = p_strDestinationPath;
            
        }
        #endregion
    }
}
