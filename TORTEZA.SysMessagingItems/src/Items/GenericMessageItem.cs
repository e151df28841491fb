using System;
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// The kind of a message item; writers route an item by it. The readers' names for a mail
    /// share the value of Mail.
    /// </summary>
    public enum IPMClassType
    {
        Mail,
        MAIL = Mail,
        IPM_NOTE = Mail,
        IMAPEmail = Mail,
        E_MAIL = Mail,
        Contact,
        Appointment,
        Document,
        Message,
        MeetingRequest,
        MailFolder,
        Task,
        REPORT
    }

    /// <summary>
    /// What every item a reader finds and a writer takes has in common.
    /// </summary>
    [Serializable]
    public class GenericMessageItem
    {
        public IPMClassType m_objIPMClassType;
        public ArrayList Attachments = new ArrayList();
    }

    /// <summary>
    /// The ID of an item within its folder.
    /// </summary>
    [Serializable]
    public class GenericItemID
    {
        public FolderID m_objFolderID;

        public virtual string GetUniqueID()
        {
            return m_objFolderID.GetUniqueFolderID();
        }
    }

    /// <summary>
    /// The ID of a mail: its folder's unique ID and the mail's own ID, joined by '|'.
    /// </summary>
    [Serializable]
    public class MailID : GenericItemID
    {
        public string m_strMailID;

        public MailID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID)
        {
            m_objFolderID = new FolderID(p_strReaderID, p_strMailboxID, p_strFolderID);
            m_strMailID = p_strMailID;
        }

        public override string GetUniqueID()
        {
            return base.GetUniqueID() + FolderID.SEPARATOR + m_strMailID;
        }

        /// <summary>The mail ID back from its unique ID.</summary>
        public static MailID GetMailIDObject(string p_strUniqueID)
        {
            int iLast = p_strUniqueID.LastIndexOf(FolderID.SEPARATOR);
            FolderID objFolderID = FolderID.GetFolderObject(p_strUniqueID.Substring(0, iLast));
            return new MailID(objFolderID.m_objMailboxId.m_strReaderID, objFolderID.m_objMailboxId.m_strMailboxID,
                objFolderID.m_strFolderID, p_strUniqueID.Substring(iLast + 1));
        }
    }

    /// <summary>
    /// One mail: its header fields and bodies, and the .eml file that holds the whole message.
    /// </summary>
    [Serializable]
    public class Mail : GenericMessageItem, IDisposable
    {
        public string Subject;
        public string SenderName;
        public string SenderEmailAddress;
        public string To;
        public string CC;
        public string BCC;
        public string Body;
        public string HTMLBody;
        public string MD5;
        public string EntryID;
        public bool UnRead;
        public string m_strFolderPath;
        public string m_strEMLFilePath;
        public MailID m_objMailID;
        public object ExtraMailProperties;

        public Mail()
        {
            m_objIPMClassType = IPMClassType.Mail;
        }

        /// <summary>The same ID under the name some callers use.</summary>
        public MailID m_objMail_ID
        {
            get { return m_objMailID; }
            set { m_objMailID = value; }
        }

        public void Dispose()
        {
            Attachments = null;
        }
    }

    [Serializable]
    public class AttachmentID
    {
        public GenericItemID m_objItemID;
    }

    /// <summary>
    /// An attachment: its content and name; a contact's photo is marked as such.
    /// </summary>
    [Serializable]
    public class Attachment
    {
        public byte[] AsArray;
        public string FileName;
        public string Extension;
        public int FileSize;
        public string ContentID;
        public AttachmentID Attachment_ID;
        public bool AttachmentContactPhoto;
    }

    [Serializable]
    public class DocumentItem : GenericMessageItem
    {
        public GenericItemID Doc_ID;
        public string FileName;
        public string FilePath;

        public DocumentItem()
        {
            m_objIPMClassType = IPMClassType.Document;
        }
    }
}
