/*
 * A serializable record of one mail item that holds its saved EML path, subject, UID, folder name,
 * path and ID, and unread state as public fields.
 */
using TORTEZA.SysMessagingItems;
using System;

namespace TORTEZA.WebMailReader
{
    [Serializable]
    public class ImproperMailInfo
    {
        public string EMLPath;
        public string Subject;
        public string UID;
        public string FolderName;
        public string FolderPath;
        public FolderID FolderId;
        public bool Unread;
    }
}
