using System;
using System.Collections;

namespace TORTEZA.MailExaminerCommon
{
    /// <summary>
    /// What creates a reader from a saved state: the file it was serialized to. The reader writes
    /// the saved destination and user back into these fields.
    /// </summary>
    [Serializable]
    public class CreateParam
    {
        public string m_strDeSerialiseFilePath;
        public string m_strDestinationPath;
        public string UserName;
        public bool m_IsDemoVersion;
    }

    /// <summary>
    /// What creates a reader of a cloud mailbox: the server, the account and where its files go.
    /// </summary>
    [Serializable]
    public class CreateCloudParams : CreateParam
    {
        public string HostName;
        public int PortNumber;
        public string Password;
        public string ConsumerKey;
        public string ConsumerSecretKey;
        public int PauseReadingCount;
        public int ResumeReadingCount;
        public int UserThreadCount;
    }

    /// <summary>
    /// The kind of a scan. A mailbox scan downloads the mails; the normal scan and the download
    /// are that scan under the callers' names.
    /// </summary>
    public enum ScanType
    {
        MAILBOX = 0,
        NORMAL_SCAN = 0,
        Download = 0,
        PRE = 1,
        QUICK_SCAN = 2
    }

    public enum Mode
    {
        EXTRACT,
        DOWNLOAD,
        Synchronous
    }

    /// <summary>
    /// A time slot with the bandwidth allowed in it.
    /// </summary>
    [Serializable]
    public class ThrottleOptions
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public long Throttlingkbps;
        public float ThrottlingPercentage;
    }

    /// <summary>
    /// The service-account sign-in of the Google reader, and the item a download error is about.
    /// </summary>
    [Serializable]
    public class POCParam
    {
        public string GoogleDeveloperAppName;
        public string ServiceAccountEmail;
        public string ServiceAccountP12Pass;
        public byte[] ServiceAccountP12Key;
        public string DocID;
        public string DocVersionID;
        public string MessageID;
        public string UserEmailAddress;
        public string ReaderId;
        public string FolderId;
    }

    /// <summary>
    /// Which kinds of item a scan takes.
    /// </summary>
    [Serializable]
    public class CheckItemType
    {
        public bool bChkAll;
        public bool bCkhMail;
        public bool bCkhContact;
        public bool bChkDoc;
        public bool bCkhCalendar;
    }

    /// <summary>
    /// The demo's caps on mails, contacts and documents.
    /// </summary>
    [Serializable]
    public class ItemDownloadlimit
    {
        public int Maildemolimit;
        public int Contactdemolimit;
        public int Docdemolimit;
    }

    /// <summary>
    /// The file formats Drive documents are exported in.
    /// </summary>
    [Serializable]
    public class DocumentFormat
    {
        public string SpreadsheetFormat;
        public string PDFFormat;
        public string DocFormat;
        public string PresentationFormat;
        public string DrawingFormat;
        public string DefaultFormat;
    }

    /// <summary>
    /// Which attachments a mail keeps; handed on to the mail manipulator.
    /// </summary>
    [Serializable]
    public class AttachFilterOptions
    {
    }

    [Serializable]
    public class GetParams
    {
        public AttachFilterOptions AttachFilter;
    }

    /// <summary>
    /// What a download of a cloud folder takes.
    /// </summary>
    [Serializable]
    public class CloudGetParams : GetParams
    {
        public string FromFilterDate;
        public string ToFilterDate;
        public bool IsUseTimeSloatThrottleList;
        public ThrottleOptions[] ThrottleValueList;
        public bool DownloadOnlyHeaders;
        public bool IsDeleteTheServerMails;
    }

    [Serializable]
    public class ScanParams
    {
    }

    /// <summary>
    /// What a scan downloads: which users, folders and kinds of item, the date filter, the
    /// throttling and the demo caps.
    /// </summary>
    [Serializable]
    public class DownloadParams : ScanParams
    {
        public DownloadParams() { }

        /// <summary>A download throttled to the speed (kbps) and share of it, taking every mail or a filtered few.</summary>
        public DownloadParams(long p_lThrottlingkbps, float p_fThrottlingPercentage, bool p_bDownloadAll)
        {
            Throttlingkbps = p_lThrottlingkbps;
            ThrottlingPercentage = p_fThrottlingPercentage;
            IsDownloadAll_MAIL = p_bDownloadAll;
        }

        public ArrayList UserList;
        public POCParam POCParamObject;
        public ItemDownloadlimit demolimit;
        public string FromFilterDate;
        public string ToFilterDate;
        public GetParams m_objGetParams;
        public bool DownloadOnlyHeaders;
        public bool IsIncludeFolders;
        public bool IsDownloadAll_MAIL;
        public bool IsDeleteTheServerMails;
        public bool IsUseTimeSloatThrottleList;
        public ArrayList IncludeFoldrList;
        public ScanType m_objScanType;
        public Mode m_objMode;
        public ThrottleOptions[] ThrottleValueList;
        public long Throttlingkbps;
        public float ThrottlingPercentage;
        public DocumentFormat DocumentFormat;
        public string Domain;
        public CheckItemType m_ObjScanObjectList;
        public int m_iNumOfThreadsInPool;
    }

    /// <summary>
    /// A user whose mailbox the reader finished, and how it ended.
    /// </summary>
    [Serializable]
    public class ClsMailboxCompletion
    {
        public string UserName;
        public int ErrorCode;
    }

    /// <summary>
    /// A folder the reader finished, and how many items it held.
    /// </summary>
    [Serializable]
    public class ClsFolderCompletion
    {
        public TORTEZA.SysMessagingItems.FolderID m_objFolderID;
        public uint m_uiFolderItemsCnt;
    }

    /// <summary>
    /// The user whose download a stop or reset is about.
    /// </summary>
    [Serializable]
    public class ClsStopProcessParams
    {
        public string UserName;
    }
}
