using System;
using System.Collections.Generic;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.WebMailReader
{
    /// <summary>
    /// One server folder of the download: its quoted IMAP name, the folder item, the mails taken
    /// from it, the UIDs left out, and the last UID downloaded ("COMPLETED" once it is done), from
    /// which a resumed download goes on. Saved with the reader's state by Serialize.
    /// </summary>
    [Serializable]
    public class FolderContainEntry
    {
        public string DownloadFolderName;
        public string LastDownloadedUID;
        public Folder foder;
        public Dictionary<string, MailEntry> MailList = new Dictionary<string, MailEntry>();
        public List<string> SkippedUids = new List<string>();
    }

    /// <summary>
    /// One downloaded mail: its UID on the server and the .eml file it was saved to.
    /// </summary>
    [Serializable]
    public class MailEntry
    {
        public string Mail_Uid;
        public string EmlFileName;
        public bool IsproperDownloaded;
    }

    /// <summary>
    /// The month names of the IMAP SEARCH date format (e.g. 1-Jan-2026).
    /// </summary>
    internal static class CloudMessage
    {
        internal const string January = "Jan";
        internal const string February = "Feb";
        internal const string March = "Mar";
        internal const string April = "Apr";
        internal const string May = "May";
        internal const string June = "Jun";
        internal const string July = "Jul";
        internal const string August = "Aug";
        internal const string September = "Sep";
        internal const string October = "Oct";
        internal const string November = "Nov";
        internal const string December = "Dec";
    }
}
