/*
 * Sets up a "Documents" folder under a destination path and offers helpers for saving downloaded
 * documents: a CSV log of documents that failed, and a renaming scheme that avoids overwriting an
 * existing file. Both constructors copy the credentials and the revision flag into fields, then
 * resolve the download folder and create it on disk if it is absent. Errors are written to the
 * shared MessageClass logs rather than thrown, so callers get a default or partly filled result
 * instead of an exception.
 */
using System;
using System.Collections;
using System.IO;

using Google.GData.Extensions;
using Google.GData.Client;


namespace GoogleMailDownloaderDataSource.Classes
{
    class Documents
    {
        private String m_strUsername;
        private String m_strPassword;
        private String m_strDomain;
        private ArrayList m_objParentFolders;

        private string m_strDownloadFolder;

        private bool m_bMaintainRevisions;

        private int m_objiDocCount;
        /// <summary>
        /// Characters the platform forbids in file names, read once at construction.
        /// </summary>
        private char[] m_objInvalidCharArray;
                     
        /// <summary>
        /// Any exception, such as one from creating the folder, is logged and swallowed, leaving
        /// the fields set only up to the step that failed.
        /// </summary>
        internal Documents(String strUsername, String strPassword, String strDomain, string sDownloadFolder, bool bMaintainRevisions)
        { 
            try
            {
                m_strUsername = strUsername;
                m_strPassword = strPassword;
                m_strDomain = strDomain;
                m_objInvalidCharArray = Path.GetInvalidFileNameChars();
                
                m_strDownloadFolder = sDownloadFolder;
                
                m_bMaintainRevisions = bMaintainRevisions;

                // Replaces the value assigned just above, so the stored folder is the "Documents"
                // child: "D:\Backup" becomes "D:\Backup\Documents".
                m_strDownloadFolder = Path.Combine(sDownloadFolder, "Documents");
                if (!Directory.Exists(m_strDownloadFolder))
                {
                    Directory.CreateDirectory(m_strDownloadFolder);
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Documents Class -> FindParentFolders() :: " + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

             /// <summary>
             /// Same setup as the other constructor, but it reads the user name, password and
             /// destination from the credentials object and sets the domain to an empty string.
             /// </summary>
             internal Documents(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials, bool p_flagRivisionMaintain)
        {
            try
            {
                m_strUsername = p_objSourceCredentials.STR_USER_NAME;
                m_strPassword =  p_objSourceCredentials.STR_USER_PASSWORD;
                m_strDomain = "";

                m_objInvalidCharArray = Path.GetInvalidFileNameChars();

                m_strDownloadFolder =   p_objSourceCredentials.STR_DESTPATH;

                m_bMaintainRevisions = p_flagRivisionMaintain;

                m_strDownloadFolder = Path.Combine(m_strDownloadFolder, "Documents");
                if (!Directory.Exists(m_strDownloadFolder))
                {
                    Directory.CreateDirectory(m_strDownloadFolder);
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Documents Class -> FindParentFolders() :: " + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }
        internal void FindParentFolders()
        {
     
        }

        /// <summary>
        /// Appends one row to DocumentsError.csv inside MessageClass.sDestination. The header row
        /// is written only when the file does not exist yet, so it appears once, at the top.
        /// </summary>
        internal void writeToFile(string UserName, string DocumentName, string reason)
        {
            try
            {
                TextWriter tw = null;
                String FileName = null;

                FileName = MessageClass.sDestination;
                FileName += "\\DocumentsError.csv";

                if (!File.Exists(FileName))
                {
                    tw = new StreamWriter(FileName);
                    tw.WriteLine("UserName,Document Name,Reason");
                }
                else
                {
                    tw = new StreamWriter(FileName, true);
                }

                tw.WriteLine(UserName + "," + DocumentName + "," + reason);
                tw.Flush();
                tw.Close();
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Function:Documents class -> writeToFile");
                MessageClass.m_objLogFile.Error("Message : " + ex.Message);
                MessageClass.m_objLogFile.Error("StackTrace : " + ex.StackTrace);
            }
        }

        internal void DownloadDocs()
        {

        }
        public  void ProcessTheFeedForFindingDocuments()
        {
          
        }

        /// <summary>
        /// Returns the first free path by inserting "(n)" before the extension. If "a\report.pdf"
        /// exists and strExt is "pdf", it tries "a\report(1).pdf", then "a\report(2).pdf", each
        /// built from the original path, up to n = 999. strExt is appended after a dot, so it is
        /// expected without one.
        /// </summary>
        private string GetFilePath(string sDownloadFilePath, string strExt)
        {
            MessageClass.m_objAppLogFile.Error("DocumentLog:-  Documents-->GetFilePath  Method started.");
            string sTempPath = sDownloadFilePath;
            for (int j = 1; j < 1000; j++)
            {
                try
                {
                    if (File.Exists(sTempPath))
                    {
                        // If the path has no '.', LastIndexOf gives -1 and Substring throws. The
                        // catch logs the error, and the next pass tries the same path again.
                        sTempPath = sDownloadFilePath.Substring(0, sDownloadFilePath.LastIndexOf('.')) + "(" + j + ")." + strExt;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    MessageClass.m_objLogFile.Error("Documents Class -> DownloadDocs() Error while cheching file exist or not Due to:-  " +  e.Message);
                    MessageClass.m_objLogFile.Error(System.Environment.NewLine + "Stack Strace :: " + e.StackTrace);
                }
            }

            MessageClass.m_objAppLogFile.Error("DocumentLog:-  Documents-->GetFilePath  Sucessfullu Out.");

            return sTempPath;
        }

        /// <summary>
        /// Signature for OnDocEvent subscribers, which receive a count and a rate.
        /// </summary>
        public delegate void OnDocEventCreated(int iCount, double rate);
        public event OnDocEventCreated OnDocEvent;
    }
}
