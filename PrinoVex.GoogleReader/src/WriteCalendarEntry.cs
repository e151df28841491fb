/*
 * Bundles what is needed to write one calendar entry (file name, destination path, DDay.iCal
 * calendar and a PST flag), all set once by the constructor.
 */
using DDay.iCal;

namespace PrinoVex.GoogleReader
{
    class WriteCalendarEntry
    {
        internal string m_strFileName;
        internal string m_strDestinationPath;
        internal iCalendar m_objCalenderEntry;
        internal bool m_IsPst;

        internal WriteCalendarEntry(string p_strFileName, string p_strDestinationPath, iCalendar p_objcalenderEntry, bool p_IsPst)
        {
            m_strFileName = string.Empty;
            m_strDestinationPath = string.Empty;
            // These assignments replace the empty defaults above, so a null argument leaves its
            // field null.
            m_strFileName = p_strFileName;
            m_strDestinationPath = p_strDestinationPath;
            m_objCalenderEntry = p_objcalenderEntry;
            m_IsPst = p_IsPst;
        }
    }
}
