using System;

namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    /// <summary>
    /// Carries the output file name, folder, file type and an optional date filter for one user's
    /// data.
    /// </summary>
    public class OnWriteOutputFileFromUserName
    {

        private string m_strFileName;
        private string m_strDestinationPath;
        private DataSourceCommon.OUTPUT_MAILSTORE_TYPE m_strOutPutFileType;
        private DateTime m_TODate;
        private DateTime m_From;

        /// <summary>
        /// When false, FromDate and TODate are ignored; both start at DateTime.MaxValue, so they
        /// must be set before filtering is turned on.
        /// </summary>
        private bool m_isFilter;

        /// <summary>
        /// This Method will get/set the file name in which data need to store
        /// </summary>
        public string FILE_NAME
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                m_strFileName = value;
            }
        }

        /// <summary>
        /// This Method will get/set the end date of the filter
        /// </summary>
        public DateTime TODate
        {
            get
            {
                return m_TODate;
            }
            set
            {
                m_TODate = value;
            }
        }

        /// <summary>
        /// This Method will get/set the start date of the filter
        /// </summary>
        public DateTime FromDate
        {
            get
            {
                return m_From;
            }
            set
            {
                m_From = value;
            }
        }

        /// <summary>
        /// This Method will get/set either to filter userdata or not
        /// </summary>
        public bool IsFilter
        {
            get
            {
                return m_isFilter;
            }
            set
            {
                m_isFilter = value;
            }
        }

        /// <summary>
        /// This Method will get/set the destinatin path where data need to store.
        /// </summary>
        public string DESTINATION_PATH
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


        public DataSourceCommon.OUTPUT_MAILSTORE_TYPE OUTPUT_FILE_TYPE
        {
            get
            {
                return m_strOutPutFileType;
            }
            set
            {
                m_strOutPutFileType = value;
            }
        }
        /// <summary>
        /// Constructor for this class
        /// </summary>
        public OnWriteOutputFileFromUserName(string p_strFileName, string p_strDestinationPath,DataSourceCommon.OUTPUT_MAILSTORE_TYPE p_strOutPutFileType)
        {
            // Both dates start at MaxValue instead of MinValue, so a filter turned on without
            // dates covers no normal item.
            m_strFileName = string.Empty;
            m_strDestinationPath = string.Empty;
            m_TODate = DateTime.MaxValue;
            m_From = DateTime.MaxValue;
            m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_strOutPutFileType = p_strOutPutFileType;
        }
    }
}
