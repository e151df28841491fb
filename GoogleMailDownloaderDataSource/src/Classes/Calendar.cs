using System;
using System.IO;
using System.Runtime.CompilerServices;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using log4net;
using log4net.Config;
using TORTEZA.SysMessagingItems;
using System.Globalization;
using DDay.iCal;

namespace GoogleMailDownloaderDataSource.Classes
{
    public class Calendar
    {
        /// <summary>
        /// This Method provide access to log file write
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("ErrorWarning");

        #region Private Variable

        private string sUsername;

        private string sPassword;

        /// <summary>
        /// Per-user calendar folder, built by the constructor as destination root, then user name,
        /// then "Calendars".
        /// </summary>
        private string sDownloadFolder;

        /// <summary>
        /// The bare destination root, without the user and Calendars segments.
        /// </summary>
        private string sOldFolderPath;

        #endregion

        #region Delegate and Event
        /// <summary>
        /// This delegate provide a prototype for event which will raise by Calendar.cs
        /// </summary>
        public delegate void OnCalEventCreated(Int32 iCount);
        /// <summary>
        /// This Delegate Provide A Prototype for event which will raise by calender.cs
        /// </summary>
        public delegate void OnCalEntryFoundEvent(OnWriteCalenderEntry p_objWriteCalenderEntry);
        public event OnCalEventCreated OnCalEvent;
        /// <summary>
        /// This event raised while calender found calendar read from google
        /// </summary>
        public event OnCalEntryFoundEvent OnCalEntryFoundForWrite;
        #endregion

        #region constructor

        /// <summary>
        /// This Constructor Will initialize varaible with the value passed by initialization class. 
        /// </summary>
        /// <param name="p_objSourceCredentials"> User name, password and destination folder where user data should get stored </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Calendar(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials)
        {
            // Fields start empty so that if the try block fails partway, fields it did not reach
            // hold empty strings rather than null.
            sUsername = string.Empty;
            sPassword = string.Empty;
            sDownloadFolder = string.Empty;
            sOldFolderPath = string.Empty;
            try
            {
                // Loads log4net settings from the application configuration before the first log
                // call, and does so again each time an instance is built.
                XmlConfigurator.Configure();
                // Progress messages are written at Error level, so they appear wherever
                // error-level logging is enabled.
                m_objLogFile.Error("CalenderLOg:- Calendar --> Calendar(String strUsername, String strPassword, " +
                                    "String strDomain, String sDownloadFolder)  Method started.");
                sUsername = p_objSourceCredentials.STR_USER_NAME;
                sPassword = p_objSourceCredentials.STR_USER_PASSWORD;
                sDownloadFolder = p_objSourceCredentials.STR_DESTPATH + "\\" + p_objSourceCredentials.STR_USER_NAME;
                sOldFolderPath = p_objSourceCredentials.STR_DESTPATH;
                sDownloadFolder = Path.Combine(sDownloadFolder, "Calendars");
                // CreateDirectory also creates any missing parent folders, so the user folder is
                // made here as well.
                if (!Directory.Exists(sDownloadFolder))
                {
                    Directory.CreateDirectory(sDownloadFolder);
                }
                m_objLogFile.Error("CalenderLOg:- Calendar --> Calendar(String strUsername, String strPassword, " +
                                    "String strDomain, String sDownloadFolder)  Sucessfully out from method.");
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so construction never throws; fields set
                // before the failure keep their new values.
                m_objLogFile.Error("CalendarCalendar(String strUsername, String strPassword, String strDomain, String sDownloadFolder)" +
                        "  Error while writing the file due to :- " + ex.Message);
                m_objLogFile.Error("StackTrace : " + ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// this function writes UserName, Calendar Name and Reason into file 
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="CalendarName"></param>
        /// <param name="Subject"></param>
        /// <param name="reason"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void writeToFile(string UserName, string CalendarName, string Subject, string reason)
        {
            // Any file error is logged and swallowed, so the caller gets no sign that the row was
            // not written.
            try
            {
                m_objLogFile.Error("CalenderLOg:- Calendar --> writeToFile()  Method started.");
                TextWriter writer = null;
                string sfileName = null;
                // The path comes from the static MessageClass.sDestination and not from this
                // instance's folders, so every Calendar instance writes to the same error file.
                sfileName = MessageClass.sDestination;
                sfileName = sfileName + "\\CalendarsError.csv";
                // The header row is written only when the file is new; otherwise the writer opens
                // in append mode and adds after the existing rows.
                if (!File.Exists(sfileName))
                {
                    writer = new StreamWriter(sfileName);
                    writer.WriteLine("UserName,Calendar Name,Subject of Event,Reason");
                }
                else
                {
                    writer = new StreamWriter(sfileName, true);
                }
                // Values are joined with plain commas, e.g. ("u1", "Work", "Standup", "no start")
                // gives "u1,Work,Standup,no start".
                writer.WriteLine(UserName + "," + CalendarName + "," + Subject + "," + reason);
                writer.Flush();
                writer.Close();
                m_objLogFile.Error("CalenderLOg:- Calendar --> writeToFile()  Sucessfully out from Method.");
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Function:Calendar class -> writeToFile");
                m_objLogFile.Error("CalendarwriteToFile()  Error while writing the file due to :- " + ex.Message);
                m_objLogFile.Error("StackTrace : " + ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateICSFile(bool p_IsPST)
        {
        }
        /// <summary>
        /// This Function will remove invalid character from the calender subject which is to be made as name of IDS.
        /// </summary>
        /// <param name="strString"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String RemoveInvalidChar(string strString)
        {
            // Each of the nine characters / \ : * ? " < > | is replaced by an underscore; the
            // Contains check only skips a Replace that would change nothing. Example: "Q1:
            // Plan/Review?" becomes "Q1_ Plan_Review_".
            try
            {
                if (strString.Contains("/"))
                {
                    strString = strString.Replace("/", "_");
                }
                if (strString.Contains(@"\"))
                {
                    strString = strString.Replace(@"\", "_");
                }
                if (strString.Contains(":"))
                {
                    strString = strString.Replace(":", "_");
                }
                if (strString.Contains("*"))
                {
                    strString = strString.Replace("*", "_");
                }
                if (strString.Contains("?"))
                {
                    strString = strString.Replace("?", "_");
                }
                if (strString.Contains("\""))
                {
                    strString = strString.Replace("\"", "_");
                }
                if (strString.Contains("<"))
                {
                    strString = strString.Replace("<", "_");
                }
                if (strString.Contains(">"))
                {
                    strString = strString.Replace(">", "_");
                }
                if (strString.Contains("|"))
                {
                    strString = strString.Replace("|", "_");
                }
                return strString;
            }
            catch (Exception)
            {
            }
            // Reached only after an exception, e.g. a null input makes Contains throw, so the
            // method returns null.
            return null;
        }


    }
}
