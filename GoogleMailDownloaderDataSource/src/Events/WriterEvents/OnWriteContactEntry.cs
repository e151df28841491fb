using System;
using System.Data;
namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    /// <summary>
    /// Carries one set of contacts to a writer as a DataTable, with its file name, target folder
    /// and PST choice.
    /// </summary>
    public class OnWriteContactEntry
    {
        /// <summary>
        /// This method set the File Name which going to used while writing entry as Contact. 
        /// </summary>
        private String m_strFileName;
        /// <summary>
        /// This Method set destination folder where Contact have to write
        /// </summary>
        private String m_strDestinationPath;
        /// <summary>
        /// This Method hold an  content of google Contact
        /// </summary>
        private DataTable m_objAContactDataTable;
        /// <summary>
        /// This Method Return a Boolean Value which Indicate whether data should be archive as pst Or VCF Format.
        /// Where true Indicate that data need to be archived as Pst Format.
        /// </summary>
        private bool m_isPSt;
        /// <summary>
        /// Get and Set;
        /// return Access M_strFileName Value
        /// </summary>
        public String FILE_NAME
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
        /// True means contacts go to PST; false means VCF files.
        /// </summary>
        public bool IsPSt
        {
            get
            {
                return m_isPSt;
            }
            set
            {
                m_isPSt = value;
            }
        }
        /// <summary>
        /// Get and Set;
        /// return Access M_strDestinationPath Value
        /// </summary>
        public String DESTINATION_PATH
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
        /// <summary>
        /// Get and Set;
        /// return Access M_objAContactDataTable Value
        /// </summary>
        public DataTable CONTACT_ENTRY_DATA
        {
            get
            {
                return m_objAContactDataTable;
            }
            set
            {
                m_objAContactDataTable = value;
            }
        }
        /// <summary>
        /// Paramertised   Constructor
        /// It take the parameter m_strFile and initialize in stored it in file. 
        /// It take the parameter m_strFileDestination and initialize in stored it in file. 
        /// It take the contact data and assign it to member variable. 
        /// </summary>
        public OnWriteContactEntry(string p_strFileName, string p_strDestinationPath, DataTable p_objContactDataTable, bool p_isPSt)
        {
            // Empty defaults are overwritten at once, so nulls pass through; the table is kept by
            // reference and later changes to it are seen by the writer.
            m_strFileName = string.Empty;
            m_strDestinationPath = string.Empty;
            m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_objAContactDataTable = p_objContactDataTable;
            m_isPSt = p_isPSt;
        }
    }
}
