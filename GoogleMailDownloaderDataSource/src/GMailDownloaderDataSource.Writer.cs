/*
 * Prepares the output writer for one mailbox and relays writer and calendar callbacks for the
 * GMail downloader data source. IntializeWriter works out the account name, and for IMAP a
 * password from the selected-users table. It then builds a destination path by output type, and
 * either creates a mailbox writer for an Office 365 import or loads an IMAP writer from a DLL
 * beside the executing assembly. GetWriterObject creates the per-user folder and sets
 * m_strDestinationFolderPathWithUser, which IntializeWriter and GetAllCalendersEntry read.
 * Export-status and calendar events become the class's own callbacks; most methods log exceptions
 * instead of throwing, and CheckForInternetConnection reports reachability as a bool.
 */
using System;
using DataSource;
using System.Data;
using System.Net;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;


using System.Globalization;

using Google.Apis.Services;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;

using System.Security.Cryptography;

using System.Windows.Forms;

using Google.GData.Client;
using Google.GData.Contacts;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource
    {
        /// <summary>
        /// Initialize The Writer
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IntializeWriter(string p_strDestPathWithUser, DataSourceCommon.OUTPUT_MAILSTORE_TYPE p_OUTPUT_MAILSTORE_TYPE, string p_strUserName)
        {
            string f_strFilePath = string.Empty;
            // Stays null unless an IMAP row matches, in which case the IMAP credentials below
            // carry that row's password.
            string f_strPassword = null;
            try
            {
                // For IMAP the passed name is a lookup key: column 0 of m_SelectedUsersDetails is
                // compared case-insensitively, and the first matching row supplies the login name
                // (column 1) and password (column 2). If no row matches, m_UserName stays null.
                if (p_OUTPUT_MAILSTORE_TYPE == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.IMAP)
                {
                    m_UserName = null;
                    foreach (DataRow f_dr in m_SelectedUsersDetails.Rows)
                    {
                       
                        try
                        {
                            if (f_dr[0].ToString().ToLower() == p_strUserName.ToLower())
                            {
                                m_UserName = f_dr[1].ToString();
                                f_strPassword = f_dr[2].ToString();
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            // A row whose cells throw while being read is skipped, and the search
                            // goes on with the next row.
                            continue;
                        }
                    }
                }
                else
                {
                    // Every other output type uses the passed name as the account name unchanged.
                    m_UserName = p_strUserName;
                }

                 
                // Trailing backslashes are stripped so the paths joined below with a single
                // backslash never contain a doubled separator.
                m_DestiPath = m_DestiPath.TrimEnd('\\');
                // Each call appends one more segment, so for user alice "C:\dl" becomes
                // "C:\dl\alice", and a second call would add another.
                sDownloadPath = sDownloadPath + "\\" + m_UserName;
                // Takes whatever m_strDestinationFolderPathWithUser holds at this point;
                // GetWriterObject is what sets it.
                MessageClass.sDestination = m_strDestinationFolderPathWithUser;
                try
                {
                    // For user alice and domain example.com: EML without OAuth gives <user
                    // folder>\alice.eml, and EML with OAuth gives <user
                    // folder>\example.com\alice.eml. MBOX with OAuth gives
                    // <root>\example.com\alice.mbox, MBOX without OAuth gives
                    // <root>\alice\alice.mbox, and OST gives <root>\alice. Each extension is the
                    // enum name lowercased.
                    if (m_objClassDownLoadOptions.IsOauthCredential == false && p_OUTPUT_MAILSTORE_TYPE.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML))
                    {
                        f_strFilePath = m_strDestinationFolderPathWithUser + @"\" + p_strUserName + "."  +
                                    p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower();
                    }
                    if (p_OUTPUT_MAILSTORE_TYPE.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML) && m_objClassDownLoadOptions.IsOauthCredential == true)
                    {
                        f_strFilePath = m_strDestinationFolderPathWithUser + @"\" + this.m_strDomain + @"\" + p_strUserName + @"." +
                                    p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower();
                    }

                    if (p_OUTPUT_MAILSTORE_TYPE.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MBOX) && m_objClassDownLoadOptions.IsOauthCredential == true)
                    {
                        f_strFilePath = m_DestiPath + @"\" + this.m_strDomain + @"\" + p_strUserName + @"." +
                                    p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower();
                    }
                    if (p_OUTPUT_MAILSTORE_TYPE.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MBOX) && m_objClassDownLoadOptions.IsOauthCredential == false)
                    {
                        f_strFilePath = m_DestiPath + @"\" + p_strUserName + @"\" + p_strUserName + @"." +
                                    p_OUTPUT_MAILSTORE_TYPE.ToString().ToLower();
                    }

                    if (p_OUTPUT_MAILSTORE_TYPE == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.OST)
                    {
                        f_strFilePath = (m_DestiPath + @"\" + p_strUserName);
                    }
                    // IMAP and O365IMPORT match none of the branches above, so they reach this
                    // call with the empty string.
                    f_strFilePath = getFileName(f_strFilePath);

                    if (p_OUTPUT_MAILSTORE_TYPE == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.O365IMPORT)
                    {
                        TORTEZA.Writer.SysWriterCommon.CreateMailboxWriterParams f_objCreateMailBoxWriterParams = new TORTEZA.Writer.SysWriterCommon.CreateMailboxWriterParams();
                        f_objCreateMailBoxWriterParams.userInfo = new TORTEZA.Writer.SysWriterCommon.GenericUserInfo();

                        // The import writer's scratch folder is "Temp" under the directory that
                        // holds the executing assembly.
                        f_objCreateMailBoxWriterParams.tempPath = System.IO.Path.GetDirectoryName
                                (System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Temp";

                        System.Data.DataRow f_dr = null;
                        // Unlike the IMAP lookup, this match on the UserName column is exact and
                        // case-sensitive, and the first match wins. With no match f_dr stays null,
                        // and reading its columns throws into the inner catch, which logs it.
                        foreach (System.Data.DataRow dr in m_UserListDataTable.Rows)
                        {
                            if (dr["UserName"].ToString() == p_strUserName)
                            {
                                f_dr = dr;
                                break;
                            }
                        }

                        // With impersonation, the single admin account signs in and the row's
                        // Office365UserID names the target mailbox as SamAccountName. Otherwise
                        // the row's own Office365UserID and Password are the sign-in.
                        if (m_ISOffice365UserImpersonation)
                        {
                           TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials exchangeCredential = new TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials();

                        exchangeCredential.UserAdmin = new TORTEZA.Writer.SysWriterCommon.Credentials(m_Office365AdminUserID,
                            m_Office365AdminPassword);


                        exchangeCredential.SamAccountName = f_dr["Office365UserID"].ToString();

                        f_objCreateMailBoxWriterParams.userInfo = exchangeCredential;
                        }
                        else
                        {
                            TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials exchangeCredential = new TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials();

                            exchangeCredential.UserAdmin = new TORTEZA.Writer.SysWriterCommon.Credentials(f_dr["Office365UserID"].ToString(),
                                f_dr["Password"].ToString());

                           

                            f_objCreateMailBoxWriterParams.userInfo = exchangeCredential;


                        }
                       
                        // On success the method returns. On false it falls through, but the IMAP
                        // check below cannot match this type, so nothing more runs.
                        if (CreateWriterObject(f_objCreateMailBoxWriterParams))
                            return;
                    }
                    if (p_OUTPUT_MAILSTORE_TYPE == DataSourceCommon.OUTPUT_MAILSTORE_TYPE.IMAP)
                    {
                        TORTEZA.Writer.SysWriterCommon.CreateWriterParams writerParams = new TORTEZA.Writer.SysWriterCommon.CreateWriterParams();
                        TORTEZA.Writer.SysWriterCommon.CreateMailboxWriterParams mailboxParam = new
                        TORTEZA.Writer.SysWriterCommon.CreateMailboxWriterParams();

                        // For IMAP the scratch path is the trimmed destination root rather than
                        // the Temp folder used for Office 365 import.
                        mailboxParam.tempPath = m_DestiPath;
                        //IMAP

                        mailboxParam.UserAdmin = new TORTEZA.Writer.SysWriterCommon.Credentials(m_UserName, f_strPassword);
                        mailboxParam.UserAdmin.UserName = m_UserName;
                        mailboxParam.UserAdmin.Password = f_strPassword;
                        // The IMAP target is this host on port 993, the standard port for IMAP over
                        // TLS; an app setting keyed by the host's name points it elsewhere.
                        mailboxParam.IMAPServerName = System.Configuration.ConfigurationManager.AppSettings["imap.notes.ap.collabserv.com"] ?? "imap.notes.ap.collabserv.com";
                        mailboxParam.PortNumber = 993;
                        // The mailbox parameters travel as the single element of the argument
                        // array handed to GetWriter with the factory name.
                        object[] args ={ mailboxParam};

                        TORTEZA.WriterManager.WriterManager m_WriterMngr = new TORTEZA.WriterManager.WriterManager();
                        string f_strPath = System.IO.Path.GetDirectoryName
                                        (System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\IMAPWriter.dll";

                        // The DLL path is written to the error log on every IMAP initialization,
                        // before loading.
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IntializeWriter", f_strPath);

                        object f_returnObj = m_WriterMngr.GetWriter(f_strPath, "IMAPWriterFactory", args);


                        // A null result is logged but the method does not stop, so null is still
                        // assigned to m_objFileWriterMgr below.
                        if (f_returnObj == null)
                        {
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IntializeWriter", "f_returnObj is null");
                        }
                        m_objFileWriteManager.m_objFileWriterMgr = (TORTEZA.Writer.IWriter)f_returnObj;
                        m_objFileWriteManager.RegisterWriterevents();
                        // Removing the handler before adding it keeps exactly one subscription
                        // when this runs repeatedly on the same instance, so each item's status is
                        // reported once.
                        m_objFileWriteManager.eveExportStatus -= new FileWriterManager.ExportSatus(this.m_objFileWriteManager_eveExportStatus);
                        m_objFileWriteManager.eveExportStatus += new FileWriterManager.ExportSatus(this.m_objFileWriteManager_eveExportStatus);
                    }

                }
                catch (Exception ef)
                {
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IntializeWriter", ef); 
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "IntializeWriter", e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_objFileWriteManager_eveExportStatus(TORTEZA.Writer.ItemInfo p_objItemInfo, bool Sucess)
        {
            // Any exception, including one thrown by the m_ExportStatus subscriber, is swallowed
            // without logging, so it never propagates back to the event's raiser.
            try
            {

                // Only successful items raise iMailsCount, but the m_ExportStatus callback runs for every
                // item, failed ones included, with the running total.
                if (Sucess)
                    iMailsCount++;
                
                    if (m_ExportStatus != null)
                        m_ExportStatus(p_objItemInfo, Sucess, iMailsCount);
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Getting Writer Object
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetWriterObject()
        {
            try
            {
                // The extension is the format name, e.g. ".EML"; it is lowercased only in the
                // non-MBOX branch below.
                string ext = "." + m_objClassDownLoadOptions.EMLFORMAT;
                // For m_DestiPath "D:\out" and user alice this gives "D:\out\alice", created if
                // absent.
                m_strDestinationFolderPathWithUser = (m_DestiPath) + "\\" + m_UserName;
                if (!Directory.Exists(m_strDestinationFolderPathWithUser))
                {
                    Directory.CreateDirectory(m_strDestinationFolderPathWithUser);
                }
                Events.WriterEvents.OnWriteOutputFileFromUserName f_objWrite;
                // MBOX receives only the folder, while any other format receives a full file path
                // such as "D:\out\alice\alice.eml".
                if (m_objClassDownLoadOptions.EMLFORMAT.ToString() == "MBOX")
                {
                    f_objWrite = new Events.WriterEvents.OnWriteOutputFileFromUserName(null, m_strDestinationFolderPathWithUser, m_objClassDownLoadOptions.EMLFORMAT);
                }
                else
                {
                    f_objWrite = new Events.WriterEvents.OnWriteOutputFileFromUserName(null, m_strDestinationFolderPathWithUser + "\\" + m_UserName + ext.ToLower(), m_objClassDownLoadOptions.EMLFORMAT);
                }
                // The bool returned by CreateWriterObject is not checked here, so a failed
                // creation goes unreported by this method.
                CreateWriterObject(f_objWrite);
            }
            catch (Exception ef)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "GetWriterObject", ef);
            }
        }

        /// <summary>
        /// Download All Calendar Entries
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllCalendersEntry(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials, bool p_ISPST)
        {
            try
            {
                // Overwrites the caller's STR_DESTPATH, so the credentials object carries the
                // per-user folder after this call.
                p_objSourceCredentials.STR_DESTPATH = m_strDestinationFolderPathWithUser;
                // The PST flag handed to CreateICSFile is the field m_isPST.
                CreateICSFile(p_objSourceCredentials.STR_USER_NAME, p_objSourceCredentials.STR_DESTPATH,m_isPST);
            }
            catch (Exception ef)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "GetAllCalendersEntry", ef);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_objCalender_OnCalEvent(int iCount)
        {
            try
            {
                // Raised only when something is subscribed. The arguments carry the count, the
                // CALENDER download type and the current m_UserName, which is null for an IMAP
                // user with no matching row.
                if (m_EntryFound != null)
                {
                    OnEntryFoundEventArgs objEventArgs = new OnEntryFoundEventArgs(iCount, DataSourceCommon.DOWNLOAD_TYPE.CALENDER, m_UserName);
                    m_EntryFound(this, objEventArgs);
                }
            }
            catch (Exception ef)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "m_objCalender_OnCalEvent", ef);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool m_objCalender_OnCalEntryFoundForWrite(Events.WriterEvents.OnWriteCalenderEntry p_objWriteCalenderEntry)
        {
            bool f_IsSucces = false;
            try
            {
                // Returns the write manager's own result; an exception is logged and reported as
                // false instead.
                f_IsSucces = m_objFileWriteManager.WriteCalenderEntry(p_objWriteCalenderEntry);
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "m_objCalender_OnCalEntryFoundForWrite", e);
                return false;
            }
            return f_IsSucces;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckForInternetConnection()
        {
            bool f_stat = false;
            try
            {
                // Success only requires the response stream to open; it is disposed immediately
                // without reading. A DNS failure, timeout or HTTP error status throws from
                // OpenRead and ends as a logged false, so the result reflects reachability of this
                // one address.
                using (var client = new WebClient())
                // An app setting keyed by the address points the check elsewhere.
                using (client.OpenRead(System.Configuration.ConfigurationManager.AppSettings["http://www.google.com"] ?? "http://www.google.com"))
                {
                    f_stat = true;
                    return true;
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CheckForInternetConnection", e);
            }
            return f_stat;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllContacts(DataSourceCommon.ClsSourceCredentials p_objSourceCredentials, bool p_isPST)
        {
            try
            {
                // Only the PST flag is used; the credentials parameter is not passed on, and any
                // exception from CreateVCard is logged rather than rethrown.
                CreateVCard(p_isPST);
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "GetAllContacts", e);
                
            }
        }

    }
}
