using System;
using System.Configuration;

namespace IMAPWriter
{
    /// <summary>
    /// Process-wide connection settings, written by each writer's constructor and read on
    /// reconnect; they are shared by all writer instances.
    /// </summary>
    static class Constants
    {
        public static String IMAPServerName;
        public static String UserID;
        public static String Password;
        public static Int32 PortNumber;

        /// <summary>
        /// The two IBM Verse IMAP hosts; an app setting keyed by a host's name points it elsewhere.
        /// </summary>
        public static readonly String IBMVerseAPServer = ConfigurationManager.AppSettings["imap.notes.ap.collabserv.com"] ?? "imap.notes.ap.collabserv.com";
        public static readonly String IBMVerseNAServer = ConfigurationManager.AppSettings["imap.notes.na.collabserv.com"] ?? "imap.notes.na.collabserv.com";
    }
}
