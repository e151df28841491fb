using System;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Reader
{
    #region ====== DELEGATES ======
    public delegate void MailFound(object p_objMail);
    public delegate void FolderFound(object p_objFolder);
    public delegate void MailboxFound(object p_objMailbox);
    public delegate void AttachmentFound(object p_objAttachment);
    public delegate void UpdatePercentage(int p_iPercentage);
    public delegate void FolderItemsCompletion(ClsFolderCompletion p_objFolderCompletion);
    #endregion

    /// <summary>
    /// A reader of one source: Scan walks it and raises a mailbox, folder and mail event for each
    /// one it finds; a stopped scan is saved with Serialize and taken up again after DeSerialize.
    /// </summary>
    public interface IReader
    {
        event FolderItemsCompletion eFolderItemsCompletion;
        event AttachmentFound eGetAttachment;
        event FolderFound eGetFolder;
        event MailFound eGetMail;
        event MailboxFound eGetMailbox;
        event UpdatePercentage eGetPercentage;

        Guid m_ReaderGuid { get; set; }
        string m_strDestFolderPath { get; set; }
        string m_strSrcFilePath { get; set; }

        bool Scan(ScanParams p_objScanParams);
        void Reset();
        bool StopProcess();
        bool Serialize(string p_strSerializeFilePath);
        bool DeSerialize(string p_strDeSerialiseFilePath);
        Guid GetReaderGuid();
        Attachment GetAttachment(AttachmentID p_objAttachmentID);
        uint GetAllFolders(MailboxID p_objMailboxID);
        uint GetAllMailBoxes();
    }
}

namespace TORTEZA.Reader.Reader2
{
    #region ====== DELEGATES ======
    public delegate void CalendarFound(AppointmentItem p_objAppointment);
    public delegate void ContactFound(ContactItem p_objContact);
    public delegate void DistributionListFound(object p_objItem);
    public delegate void JournalFound(object p_objItem);
    public delegate void NoteFound(object p_objItem);
    public delegate void TaskFound(object p_objItem);
    #endregion

    /// <summary>
    /// A reader that also finds contacts and calendars, reports how its scan ended and is resumed
    /// after a stop.
    /// </summary>
    public interface IReader2 : TORTEZA.Reader.IReader
    {
        event CalendarFound eventCalendarFound;
        event ContactFound eventContactFound;
        event DistributionListFound eventDistListFound;
        event JournalFound eventJournalFound;
        event NoteFound eventNoteFound;
        event TaskFound eventTaskFound;

        int GetLastErrorCode(out string p_strErrorMsg);
        bool Resume();
        void Reset(ClsStopProcessParams p_objStopParams);
        bool StopProcess(ClsStopProcessParams p_objStopParams);
    }
}
