using System;

namespace TORTEZA.SysMessagingItems
{
    public enum FolderType
    {
        ORDINARY,
        Contact,
        Calendar,
        CALENDER = Calendar,
        CALENDAR = Calendar,
        PATH,
        Other
    }

    /// <summary>
    /// The mailbox (one user's store) within the reader that found it.
    /// </summary>
    [Serializable]
    public class MailboxID
    {
        public string m_strReaderID;
        public string m_strMailboxID;

        public MailboxID() { }

        public MailboxID(string p_strReaderID, string p_strMailboxID)
        {
            m_strReaderID = p_strReaderID;
            m_strMailboxID = p_strMailboxID;
        }
    }

    [Serializable]
    public class Mailbox
    {
        public MailboxID m_objMailboxID;
        public string m_strMailboxName;

        public Mailbox() { }

        public Mailbox(MailboxID p_objMailboxID, string p_strMailboxName)
        {
            m_objMailboxID = p_objMailboxID;
            m_strMailboxName = p_strMailboxName;
        }
    }

    /// <summary>
    /// A folder within a mailbox. Its unique ID joins reader, mailbox and folder IDs with '|'.
    /// </summary>
    [Serializable]
    public class FolderID
    {
        public const char SEPARATOR = '|';

        public string m_strFolderID;
        public MailboxID m_objMailboxId;
        public FolderType m_FolderType;

        public FolderID() { }

        public FolderID(string p_strReaderID, string p_strMailboxID, string p_strFolderID)
            : this(p_strReaderID, p_strMailboxID, p_strFolderID, FolderType.ORDINARY) { }

        public FolderID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, FolderType p_objFolderType)
        {
            m_objMailboxId = new MailboxID(p_strReaderID, p_strMailboxID);
            m_strFolderID = p_strFolderID;
            m_FolderType = p_objFolderType;
        }

        public string GetUniqueFolderID()
        {
            return m_objMailboxId.m_strReaderID + SEPARATOR + m_objMailboxId.m_strMailboxID + SEPARATOR + m_strFolderID;
        }

        /// <summary>
        /// The folder ID back from its unique ID; the folder's own ID may hold the separator.
        /// </summary>
        public static FolderID GetFolderObject(string p_strUniqueFolderID)
        {
            string[] strParts = p_strUniqueFolderID.Split(new char[] { SEPARATOR }, 3);
            return new FolderID(strParts[0], strParts[1], strParts[2]);
        }
    }

    /// <summary>
    /// A mail folder; its path is the folder's place in the mailbox, parts joined by "\".
    /// </summary>
    [Serializable]
    public class Folder
    {
        public FolderID m_objFolderID;
        public FolderType m_FolderType;
        public string m_folderPath;
        public string m_strFolderName;
        public string m_strMailboxName;
        public string m_parentFolderID;
        public bool m_isSystemFolder;

        public Folder() { }

        public Folder(FolderID p_objFolderID, string p_strMailboxName, string p_strParentFolderID, string p_strFolderName)
        {
            m_objFolderID = p_objFolderID;
            m_strMailboxName = p_strMailboxName;
            m_parentFolderID = p_strParentFolderID;
            m_strFolderName = p_strFolderName;
        }

        /// <summary>Copies the source folder's values into this folder.</summary>
        public void Clone(Folder p_objSource)
        {
            m_objFolderID = p_objSource.m_objFolderID;
            m_FolderType = p_objSource.m_FolderType;
            m_folderPath = p_objSource.m_folderPath;
            m_strFolderName = p_objSource.m_strFolderName;
            m_strMailboxName = p_objSource.m_strMailboxName;
            m_parentFolderID = p_objSource.m_parentFolderID;
            m_isSystemFolder = p_objSource.m_isSystemFolder;
        }
    }
}
