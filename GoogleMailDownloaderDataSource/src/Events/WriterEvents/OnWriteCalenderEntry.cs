using System;
using DDay.iCal;
namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    /// <summary>
    /// Carries one calendar to a writer: the file name, the target folder, the calendar data and
    /// whether to write as PST.
    /// </summary>
    public class OnWriteCalenderEntry
    {
        /// <summary>
        /// This method set the File Name which going to used while writing entry as calendar. 
        /// </summary>
        private String m_strFileName;
        /// <summary>
        /// This Method set destination folder where calender have to write
        /// </summary>
        private string m_strDestinationPath;
        /// <summary>
        /// This Method hold an entry of google calender
        /// </summary>
        private iCalendar m_objCalenderEntry;
        /// <summary>
        /// This Method Return a Boolean Value which Indicate whether data should be archive as pst Or EML Format.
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
        /// True means the writer should store the calendar in PST; false means a separate file.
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
        /// <summary>
        /// Get and Set;
        /// return Access M_objCalenderEntry Value
        /// </summary>
        public iCalendar CAL_ENTRY_WRITE
        {
            get
            {
                return m_objCalenderEntry;
            }
            set
            {
                m_objCalenderEntry = value;
            }

        }
        /// <summary>
        /// Paramertised Constructor
        /// It take the parameter m_strFile and initialize in stored it in file. 
        /// It take the parameter m_strFileDestination and initialize in stored it in file. 
        /// It take the Calender entry and assign it to member variable. 
        /// </summary>
        /// <param name="p_strFileName">This Variable Hold the name the file in which entry is thougt to modifing</param>
        /// <param name="p_strDestinationPath">This Viriable hold Destination folder where stored file Is kept</param>
        /// <param name="p_objcalenderEntry">This Method hold an entry of google calender</param>
        public OnWriteCalenderEntry(String p_strFileName, String p_strDestinationPath, iCalendar p_objcalenderEntry, bool p_isPSt)
        {
            // Empty defaults are replaced straight away, so null arguments stay null; the calendar
            // is stored by reference, not copied.
            m_strFileName = string.Empty;
            m_strDestinationPath = string.Empty;
            m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_objCalenderEntry = p_objcalenderEntry;
            m_isPSt = p_isPSt;
            
        }
    }
}
