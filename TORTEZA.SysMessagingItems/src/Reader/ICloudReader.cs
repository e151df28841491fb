using System.Collections;
using System.Data;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Reader.Reader2.ICloudReader
{
    #region ====== DELEGATES ======
    public delegate void DocumentFound(DocumentItem p_objDocument);
    public delegate void DocumentFailure(string p_strUserName, string p_strDocumentName, string p_strReason);
    public delegate void NetworkFailure(string p_strUserName, string p_strMessage);
    public delegate void ContactEntry(string p_strFileName, string p_strUserName, DataTable p_dtContacts);
    public delegate void CalendarEntry(object p_objCalendar, string p_strCalendarName, string p_strUserName);
    public delegate void Documentdownload(string p_strTempDocPath, string p_strUserName, string p_strOriginalFileName);
    public delegate void MailboxCompletion(ClsMailboxCompletion p_objMailboxCompletion);
    public delegate void ItemDownloadError(POCParam p_objItem, string p_strReason);
    public delegate void SetLastErrorCode(int p_iErrorCode);
    #endregion

    /// <summary>
    /// How a reader's scan ended. GetLastErrorCode answers these values: 0 unknown, 1 the network
    /// was lost, 2 the download completed, 3 the server disconnected, 4 the credentials were
    /// refused, 5 the download was stopped; the spellings of one meaning share its value.
    /// </summary>
    public enum ErrorCode_Messages
    {
        Default = 0,
        DOWNLOAD_ERROR_UNKNOWN_ERROR = 0,
        NetworkNotAvaliable = 1,
        NetworkNorAvaliable = 1,
        NetworkNotAvailable = 1,
        NO_INTERNET_CONNECTION = 1,
        No_Internet_Connection = 1,
        DOWNLOAD_ERROR_NO_NET_CONNECTIVITY = 1,
        DownloadCompleted = 2,
        DOWNLOAD_COMPLETE_SUCCESS = 2,
        ServerDisconnected = 3,
        DOWNLOAD_ERROR_SERVER_DISCONNECTED = 3,
        AuthenticationFailed = 4,
        LoginFailed = 4,
        ErrorCode_InvalidCredentials = 4,
        DOWNLOAD_ERROR_INVALID_CREDENTIAL = 4,
        DownloadingStopExplicitly = 5,
        StoppedByUser = 5,
        EXE_TERMINATED = 5,
        DOWNLOAD_ERROR_STOP_FORCEFULLY = 5,
        OpenConnection_Success = 6,
        SelectFolder_Success = 7,
        Success = 8,
        NetConnectionDisconnected = 9,
        NetConnectionDropped = 10,
        NeedtoRestartInternet = 11,
        DownloadBreakdown = 12,
        TotalDemoMessageExceed = 13,
        DEMO_COMPLETED = 14,
        OnlyFirst100RecordsCouldBeDownload = 15,
        CLOUD_ERROR = 16,
        Errorcode_ConnectionFailed = 17,
        InvalidVaultData = 18,
        Access_Token_Problem = 19,
        Access_Denied = 20,
        Other = 21
    }

    /// <summary>
    /// A reader of a cloud mailbox: besides mail it finds documents, contacts and calendars, and it
    /// reports each user it finishes.
    /// </summary>
    public interface ICloudReader : IReader2
    {
        event SetLastErrorCode eveSetLastErrorCode;
        event DocumentFailure eventDocumentFailure;
        event DocumentFound eventDocumentFound;
        event MailboxCompletion eventMailboxCompletion;
        event ItemDownloadError eventItemDownloadError;
        event Documentdownload eveDocumentdownload;
        event CalendarEntry eveCalendarEntry;
        event ContactEntry eveContactEntry;
        event NetworkFailure eveNetworkFailure;

        void SetDemoDownloadCount(int p_iCount);
        ArrayList GetSkippedMailList();
    }

    /// <summary>
    /// The factory a reader DLL exports; the reader manager finds it by name and calls
    /// CreateInstance with the parameters and the reader's key.
    /// </summary>
    public abstract class ICloudReaderFactory
    {
        public abstract ICloudReader CreateInstance(CreateCloudParams p_objParams, string p_strKey);
        public abstract IReader2 CreateInstance(CreateParam p_objParams, string p_strKey);
    }
}
