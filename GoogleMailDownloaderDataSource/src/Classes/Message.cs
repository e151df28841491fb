/*
 * Holds process-wide static settings for the Gmail download data source: the IMAP host, named
 * log4net loggers, month-name strings, download options with date defaults and app credentials.
 * Every field is static and mutable, so all callers share one copy, and ObjectHolder.ResetAll puts
 * the download options back to their start values. RemoveInvalidChar makes a string usable as a
 * file or folder name by swapping reserved path characters for underscores.
 */
using System;
using System.Linq;
using DataSourceCommon;
using log4net.Appender;
using log4net.Layout;
using log4net;
using log4net.Core;

namespace GoogleMailDownloaderDataSource.Classes
{
    static class Message
    {
        /// <summary>
        /// Host used for every IMAP connection to Gmail; an app setting keyed by its name points
        /// it elsewhere. It is static and not readonly, so any code in the assembly can reassign
        /// it.
        /// </summary>
        internal static string IMAP_SERVER_NAME = System.Configuration.ConfigurationManager.AppSettings["imap.gmail.com"] ?? "imap.gmail.com";
    }

    

    class GmailBackupEngineConstants
    {
    }


    class MessageClass
    {
       
        /// <summary>
        /// Loggers are fetched by name, so where ErrorWarming and AppLog output lands depends on
        /// the log4net configuration.
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("ErrorWarming");
        public static ILog m_objAppLogFile = LogManager.GetLogger("AppLog");

        public static string FOLDERERROR = "FolderError";
        /// <summary>
        /// Null until some caller assigns it.
        /// </summary>
        public static string sDestination;

        /// <summary>
        /// Starts empty; no limit value is set here.
        /// </summary>
        public static string FILE_SIZE_LIMIT = String.Empty;

        /// <summary>
        /// Month names are all lower case.
        /// </summary>
        public static string January = "january";
        public static string February = "february";
        public static string March = "march";
        public static string April = "april";
        public static string May = "may";
        public static string June = "june";
        public static string July = "july";
        public static string August = "august";
        public static string September = "september";
        public static string October = "october";
        public static string November = "november";
        public static string December = "december";
    }



    static class ObjectHolder
    {
        public static bool m_bDeleteAfterDownload = false;
        public static bool DownloadInterval = false;
        /// <summary>
        /// Dates are stored as text in the current culture's short date format; the from date
        /// starts ten years ahead and the to date at today.
        /// </summary>
        public static string strFromDate = DateTime.Now.AddYears(10).ToShortDateString();
        public static string strTodate = DateTime.Now.AddDays(0).ToShortDateString();

        internal static string strConsumerKey = "YOUR_CONSUMER_KEY";
        internal static string strConsumerSecret = "YOUR_CONSUMER_SECRET";
        internal static string strConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=StartUpPath\\DB_File\\Group.mdb;Jet OLEDB:Database Password=somepwd;";
        internal static string ApplicationName = "";
        internal static string ClientID = "";
        internal static string ClientSecret = "";
        /// <summary>
        /// Uses the same defaults as the initializers, so both stay in step; credential and
        /// connection fields are left unchanged.
        /// </summary>
        public static void ResetAll()
        {
            try
            {
                m_bDeleteAfterDownload = false;
                DownloadInterval = false;
                strFromDate = DateTime.Now.AddYears(10).ToShortDateString();
                strTodate = DateTime.Now.AddDays(0).ToShortDateString();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Replaces each of / \ : * ? " &lt; &gt; | with an underscore, so "a/b:c?" becomes
        /// "a_b_c_".
        /// </summary>
        public static string RemoveInvalidChar(string strString)
        {
            try
            {
                if (strString.Contains("/"))
                {
                    strString = strString.Replace("/", "_");

                }
                if (strString.Contains("\\"))
                {
                    strString = strString.Replace("\\", "_");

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
            catch
            {
            }
            // Reached only when an exception was swallowed, such as Contains on a null input, so
            // null input returns null.
            return null;
        }
    }





}
