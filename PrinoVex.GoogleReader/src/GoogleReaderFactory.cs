/*
 * Creates the Google reader for either kind of creation parameters and defines the serializable
 * records of a mailbox download's progress. The cloud overload first sets up the shared static
 * logger and log4net's XML configuration, then builds the reader; if that throws, it logs the
 * error and returns null. The other overload builds the reader directly. A MailBoxContainEntry
 * holds FolderEntry records by string key, each of which holds MailEntry records by string key,
 * beside flags for the parts that are done.
 */
using System;
using System.Collections.Generic;
using TORTEZA.SysMessagingItems;
using System.Windows.Forms;
using TORTEZA.Reader;
using System.IO;
using System.Net.Http;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.Reader.Reader2;
using TORTEZA.MailExaminerCommon;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using System.Web;
using Google.Apis.Gmail.v1;
using Logger;

namespace PrinoVex.GoogleReader
{
    public class GoogleReaderFactory : ICloudReaderFactory
    {
        /// <summary>
        /// Static, so all instances share the logger made by the latest cloud CreateInstance call;
        /// the catch below logs through it.
        /// </summary>
        public static ExceptionLogger m_objLogFile; // Will contain Global Exception Log File 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override ICloudReader CreateInstance(CreateCloudParams p_objCreateInstanceParams, string p_strkey)
        {
            try
            {
                //Next line create the ExceptionLogger object
                m_objLogFile = new ExceptionLogger("");
                log4net.Config.XmlConfigurator.Configure();

        	return new GoogleReader(p_objCreateInstanceParams, p_strkey);
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("GoogleReaderFactory", "CreateInstance", Ex);
            }
            // Reached only when building the reader threw, so the caller gets null instead of an
            // exception.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override IReader2 CreateInstance(CreateParam p_objCreateInstanceParams, string p_strkey)
        {
            // Unlike the cloud overload, this one sets up no logging and lets any exception pass
            // to the caller.
            return new GoogleReader(p_objCreateInstanceParams, p_strkey);

        }
    }

    [Serializable()]
    public class MailBoxContainEntry
    {
        public Dictionary<string, FolderEntry> FolderList;
        public Mailbox mailbox;
        public List<string> FolderDownloadIncompletedList;
        public bool IsMailboxDownloadCompleted;
        public bool IsLabelListDownloaded;
        public bool ISDocumentsDownloadCompleted = false;
        public bool ISCaledarDownloadCompleted = false;
        public bool ISContactsDownloadCompleted = false;
        public bool ISUserDownloadingCompleted = false;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MailBoxContainEntry()
        {
            // Both collections start empty, so a new entry can be filled at once without null
            // checks.
            FolderList = new Dictionary<string, FolderEntry>();
            FolderDownloadIncompletedList = new List<string>();
        }
    }

    [Serializable()]
    public class FolderEntry
    {
        public Folder objFolder;
        public Dictionary<string, MailEntry> MailList;
        public string FolderLabelId;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FolderEntry()
        {
            MailList = new Dictionary<string, MailEntry>();
        }
    }

    [Serializable()]
    public class MailEntry
    {
        public string MailId;
        public string EmailFilePath;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MailEntry()
        {
            // Both fields start empty rather than null.
            MailId = string.Empty;
            EmailFilePath = string.Empty;
        }
    }
}
