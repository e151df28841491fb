/*
 * Bundles the state for one folder or mail download: folder name, path and ID, destination path,
 * UID, receive and download parameters, a mail-ID dictionary, and a resume flag. Every property
 * passes straight through to a private field without validation. Setting a property stores the
 * reference as given, so ReceiveResponseParams and DownloadParams objects are shared with the
 * caller. The object has no logic of its own and only carries state between the methods that fill
 * and consume it.
 */
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using System.Collections.Generic;

namespace TORTEZA.WebMailReader
{
    internal class ThreadData
    {
        private string fldrName;
        private string destPath;
        private FolderID fldrId;
        private string uniqueid;
        private ReceiveResponseParams _params;
        private string fldrPath;
        private DownloadParams downLoadParam;

        /// <summary>
        /// Uses the default ordinal comparer, so keys that differ only in case are separate
        /// entries. Calling Add with an existing key throws.
        /// </summary>
        internal Dictionary<string, string> mailIDDictionary;

        internal string folderName
        {
            get { return fldrName; }
            set { fldrName = value; }
        }

        internal string destinationPath
        {
            get { return destPath; }
            set { destPath = value; }
        }

        internal FolderID folderId
        {
            get { return fldrId; }
            set { fldrId = value; }
        }
        internal string uid
        {
            get { return uniqueid; }
            set { uniqueid = value; }
        }

        internal ReceiveResponseParams _Params
        {
            get { return _params; }
            set { _params = value; }
        }

        internal string folderPath
        {
            get { return fldrPath; }
            set { fldrPath = value; }
        }

        internal DownloadParams downLoadParams
        {
            get { return downLoadParam; }
            set { downLoadParam = value; }
        }

        internal bool ResumeDownload;

        public ThreadData()
        {
            // Only the dictionary is created here. The other reference fields stay null until
            // assigned, and ResumeDownload starts false.
            mailIDDictionary = new Dictionary<string, string>();
           
        }
    }
}
