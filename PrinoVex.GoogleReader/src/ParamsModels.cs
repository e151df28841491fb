/*
 * Plain internal holders grouping a Gmail service handle with mailbox, label or folder identifiers
 * and download settings into single objects, with no behavior of their own.
 */
namespace PrinoVex.GoogleReader
{
    using System.Collections.Generic;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Auth.OAuth2;
    
    internal class ResumeParams
    {
        public string p_MailboxId; 
        public string label;
        public FolderID folderId;
        public bool IsFolderResume;
        public GmailService f_GmailService;
    }

    internal class DownloadLabelParams
    {
        /// <summary>
        /// Starts as an empty string rather than null, while the other reference fields in this
        /// class stay null until assigned.
        /// </summary>
        public string userEmail = string.Empty; 
        public GmailService gmailSerObj;
        public string LabelId;
        public List<Message> result;
        public FolderID objFolderId;
        public DownloadParams p_objDownloadParams;
        public string folderPath;
        public bool isDeepScan;
    }

    internal class ThreadMail
    {
        public GmailService MailService = null;
        public string userEmail = "";
        public string MessageID = "";
        public DownloadParams p_objDownloadParams;
        public string ReaderID = "";
        /// <summary>
        /// Here the folder is held as a string, not as the FolderID type used in the other two
        /// classes.
        /// </summary>
        public string FolderID;
        public string MailBoxID;
        public string FolderPath;
        public bool isDeepScan;
    }
}
