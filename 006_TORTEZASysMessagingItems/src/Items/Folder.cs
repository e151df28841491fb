using System;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// The mailbox (one user's store) a folder belongs to, within the reader that found it.
    /// </summary>
    [Serializable]
    public class MailboxID
    {
        public string m_strReaderID;
        public string m_strMailboxID;
    }

    /// <summary>
    /// A folder within a mailbox.
    /// </summary>
    [Serializable]
    public class FolderID
    {
        public string m_strFolderID;
        public MailboxID m_objMailboxId;
    }

    /// <summary>
    /// A mail folder; its path is the folder's place in the mailbox, parts joined by "\".
    /// </summary>
    [Serializable]
    public class Folder
    {
        public FolderID m_objFolderID;
        public string m_folderPath;
        public string m_strFolderName;
        public string m_strMailboxName;
    }
}
