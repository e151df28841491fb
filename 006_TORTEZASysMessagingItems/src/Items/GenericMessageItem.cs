using System;
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// The kind of a message item; writers route an item by it.
    /// </summary>
    public enum IPMClassType
    {
        Mail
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
        public bool UnRead;
        public string m_strFolderPath;
        public string m_strEMLFilePath;

        public Mail()
        {
            m_objIPMClassType = IPMClassType.Mail;
        }

        public void Dispose()
        {
            Attachments = null;
        }
    }
}
