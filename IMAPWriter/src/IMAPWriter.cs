/*
 * Exports mail items into folders of one IMAP mailbox through a Chilkat client that the
 * constructor connects and logs in, switching once between two hosted servers if the first login
 * fails. AddFolder creates or selects a mailbox folder and remembers the paths it created. AddItem
 * wraps the item and folder path in a ThreadData and runs StartExecution on the caller's thread;
 * StartExecution gets an EML file, hands it to SaveEmlToFolder and then deletes that file.
 * SaveEmlToFolder appends the MIME with its date, rebuilding the session from this instance's
 * stored connection values and retrying when the append fails, and reports the outcome through the
 * success and failure events. These calls share the client and the retry counter held on the
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Chilkat;
using TORTEZA.Writer;
using TORTEZA.Writer.IMailboxWriter;
using TORTEZA.Writer.SysWriterCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using System.Threading;

namespace IMAPWriter
{
    /// <summary>
    /// Writes messages into one user's IMAP mailbox over a single Chilkat session, reconnecting
    /// with this writer's own connection values when an append fails.
    /// </summary>
    internal class IMAPWriter : TORTEZA.Writer.IMailboxWriter.IMailboxWriter
    {
        #region ======== GLOBAL VARIABLE ===============

        /// <summary>
        /// Shared by the nested retries of one append in SaveEmlToFolder. StartExecution resets it
        /// to 0 before and after each item, and int.MaxValue marks that the failure event has
        /// already been raised for the item.
        /// </summary>
        int m_RetryCount = 0;
        ManualResetEvent m_ObjResetEvent = new ManualResetEvent(false);
        /// <summary>
        /// The live session. The constructor's fallback and the retry path in SaveEmlToFolder
        /// replace it with a fresh client, and Release logs it out and drops it.
        /// </summary>
        private Chilkat.Imap m_ObjIMAPClient = null;
        internal string m_TmpFolderPath;
        /// <summary>
        /// Folder paths already created by AddFolder, mapped to their folder IDs, so a known path
        /// is not sent to CreateMailbox again by this writer.
        /// </summary>
        internal Dictionary<String, TORTEZA.SysMessagingItems.FolderID> m_FolderIDCollection = null;
        public static Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger("");
        internal ManualResetEvent m_ManualResetEvent;
        internal int m_ThreadCounter;
        private object LockObject = new object();
        /// <summary>
        /// This instance's own connection values, used by the retry path; the constructor
        /// overwrites m_IMAPServerName with the fallback host when it switches.
        /// </summary>
        private int m_PortNumber;
        private string m_Password;
        private string m_IMAPServerName;
        private string m_UserID;

        #endregion

        #region ===== EVENTS =====
        public event ExportDriveFull OnExportDriveFull;

        public event ExportFailure OnExportFailure;

        public event ExportSuccess OnExportSuccess;

        public event ExportFileNameChanged onExportFileNameChanged;

        #endregion
        #region  ==== CONSTRUCTOR ====

        /// <summary>
        /// p_Status comes back true only after a successful login. A failed connect to the first
        /// host, or to the fallback host, throws instead, while a failed login on the fallback host
        /// returns with p_Status still false.
        /// </summary>
        public IMAPWriter(string p_UserName,
                            string p_Password,
                            string p_IMapServerName,
                            int p_PortNumber,
                            ref bool p_Status,
                            string p_TempPath)
        {
            #region DEFINE LOCAL VARIABLES
            p_Status = false;

            m_ObjIMAPClient = new Chilkat.Imap();

            // Every client this class builds is set up the same way: SSL on and PeekMode on, the
            // latter so that fetches do not mark messages as seen.
            m_ObjIMAPClient.ClearSessionLog();

            m_ObjIMAPClient.Ssl = true;

            m_ObjIMAPClient.PeekMode = true;

            m_TmpFolderPath = p_TempPath;

            // The values are also stored in the static Constants; the retry path rebuilds the
            // client from this instance's own copies, so other writer instances do not affect it.
            Constants.PortNumber = m_ObjIMAPClient.Port = p_PortNumber;

            Constants.Password = p_Password;

            Constants.IMAPServerName = p_IMapServerName;

            Constants.UserID = p_UserName;

            m_PortNumber = p_PortNumber;

            m_Password = p_Password;

            m_IMAPServerName = p_IMapServerName;

            m_UserID = p_UserName;

            m_FolderIDCollection = new Dictionary<String, TORTEZA.SysMessagingItems.FolderID>();

            m_ManualResetEvent = new ManualResetEvent(false);

            #endregion


            // The same unlock call comes before every Connect on a new client in this class.
            m_ObjIMAPClient.UnlockComponent("CHILKAT_UNLOCK_CODE");

            if (m_ObjIMAPClient.Connect(p_IMapServerName))
            {
                if (m_ObjIMAPClient.Login(p_UserName, p_Password))
                {//  return the sucess
                    p_Status = true;

                }

                else
                {
                    // On a failed login the other of the two hosts is tried once, and this writer
                    // keeps that host for later reconnects.
                    if (Constants.IMAPServerName.ToLower().Contains(Constants.IBMVerseAPServer))
                    {
                        Constants.IMAPServerName = Constants.IBMVerseNAServer;
                    }

                    else
                    {
                        // Any host name that does not contain the AP host leads here, including
                        // one that is neither of the two hosted servers.
                        Constants.IMAPServerName = Constants.IBMVerseAPServer;
                    }

                    // Keeps the switch for this instance, so the retry path reconnects to the
                    // fallback host rather than to the host that rejected the login.
                    m_IMAPServerName = Constants.IMAPServerName;

                    m_ObjIMAPClient = null;

                    m_ObjIMAPClient = new Chilkat.Imap();

                    m_ObjIMAPClient.ClearSessionLog();

                    m_ObjIMAPClient.Ssl = true;

                    m_ObjIMAPClient.PeekMode = true;

                    m_ObjIMAPClient.Port = p_PortNumber;

                    m_ObjIMAPClient.UnlockComponent("CHILKAT_UNLOCK_CODE");

                    if (m_ObjIMAPClient.Connect(Constants.IMAPServerName))
                    {
                        if (m_ObjIMAPClient.Login(p_UserName, p_Password))
                        {//  return the sucess
                            p_Status = true;
                        }
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                // Reached after either login attempt, whether it succeeded or not; the server's
                // capability list is written through the error logger as a diagnostic entry.
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", "IMAPWriter()::========== CAPABILITY============ :: ", m_ObjIMAPClient.Capability());
            }
            else
            {
                throw new Exception();
            }
        }
        #endregion

        #region ==========  IMAP WRITER FUNCTIONALITIES =============

        /// <summary>
        /// Returns true in three cases: the path is already known, the folder was created, or the
        /// folder could not be created but can be selected, as when it already exists on the
        /// server. Returns false when both create and select fail or an exception is thrown.
        /// Leading and trailing backslashes are trimmed first, so "\Inbox\Work\" is sent as
        /// "Inbox\Work".
        /// </summary>
        public bool AddFolder(TORTEZA.SysMessagingItems.Folder p_objFolder)
        {
            string m = "AddFolder";

            bool flags = false;

            //create IMAP mailbox 
            try
            {
                string FolderPath = p_objFolder.m_folderPath.Trim('\\');

                if (!m_FolderIDCollection.ContainsKey(FolderPath))
                {
                    //if failed to create then retrun the failed status 
                    //else return success..
                    if (m_ObjIMAPClient.CreateMailbox(FolderPath))
                    {
                        m_FolderIDCollection.Add(p_objFolder.m_folderPath, p_objFolder.m_objFolderID);
                        flags = true;
                    }
                    else
                    {
                        ////If folder cannot be created because it already exists then select it
                        if (m_ObjIMAPClient.SelectMailbox(FolderPath))
                        {
                            flags = true;
                        }
                        else
                        {
                            flags = false;
                        }
                    }
                }
                else
                {
                    flags = true;
                }
                FolderPath = null;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, ex.Message);
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, ex.StackTrace);
                flags = false;     
            
            }
            return flags;
        }

        /// <summary>
        /// Decodes an IMAP modified UTF-7 mailbox name. Text outside "&amp;...-" passes through,
        /// "&amp;-" becomes "&amp;", and each other "&amp;...-" run is decoded as modified Base64
        /// into UTF-16 big-endian characters. For example, "Caf&amp;AOk-" gives "Café", because
        /// "AOk" padded to "AOk=" yields the bytes 0x00 0xE9. A trailing "&amp;" with nothing after
        /// it throws FormatException.
        /// </summary>
        public string FromModifiedUTF7String(string str)
        {
            if (!str.Contains("&"))
                return str;

            // Non-ASCII characters become '?' in this byte array; modified UTF-7 text is plain
            // ASCII.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(str);
            StringBuilder sb1 = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != '&')
                {
                    sb1.Append((char)bytes[i]);
                }
                else
                {
                    if (bytes.Length <= ++i) throw new FormatException("incorrect form");
                    if (bytes[i] == '-')
                    {
                        sb1.Append('&');
                    }
                    else
                    {
                        StringBuilder sb2 = new StringBuilder();
                        // The inner loop stops with i on the closing '-', which the outer loop
                        // then steps past. A run with no closing '-' consumes the rest of the
                        // string.
                        for (; i < bytes.Length; i++)
                        {
                            if (bytes[i] == '-') break;
                            sb2.Append((char)bytes[i]);
                        }
                        sb1.Append(this.FromModifiedUTF7(sb2.ToString()));
                    }
                }
            }
            return sb1.ToString();
        }

        private string FromModifiedUTF7(string str)
        {
            return System.Text.Encoding.BigEndianUnicode.GetString(this.FromModifiedBase64(str));
        }

        /// <summary>
        /// Modified Base64 uses ',' where standard Base64 uses '/' and leaves out padding. The pad
        /// count is (4 - length mod 4) mod 4: a 3-character run gets one '=', a 2-character run
        /// gets two, and a length divisible by 4 gets none. A length of 1 mod 4 cannot be valid
        /// Base64 and throws.
        /// </summary>
        private byte[] FromModifiedBase64(string str)
        {
            str = str.Replace(',', '/');
            int i = ((4 - (str.Length & 3)) & 3);
            if (i == 4) return Convert.FromBase64String(str);
            if (i == 3) throw new FormatException("incorrect form");
            return Convert.FromBase64String(str + new string('=', i));
        }


        public bool AddFolderItems(TORTEZA.SysMessagingItems.Folder p_objFolder, CreateParams[] p_objParams)
        {
            throw new NotSupportedException();
        }

        public bool AddFolderItems(TORTEZA.SysMessagingItems.Folder p_objFolder, TORTEZA.SysMessagingItems.GenericMessageItem[] p_objItems)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs the whole export synchronously through StartExecution. Outcomes are reported by the
        /// export events and the log, and a null folder or null params does nothing.
        /// </summary>
        public bool AddItem(TORTEZA.SysMessagingItems.Folder p_objFolder, CreateParams p_objParams)
        {
            string m = "AddItem";

            bool blnsrtAppendMail = false;
            ThreadData objThradData = null;

            try
            {
                if (p_objFolder != null && p_objParams != null)
                {
                    objThradData = new ThreadData();

                    objThradData.Path = p_objFolder.m_folderPath;

                    objThradData.objGenericMsgItem = p_objParams.objGenericMsgItem;

                    this.StartExecution(objThradData);
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, ex.Message);
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, ex.StackTrace);
            }

            return blnsrtAppendMail;
        }


        /// <summary>
        /// The argument is cast to ThreadData, so any other object throws InvalidCastException,
        /// which is caught and logged.
        /// </summary>
        internal void StartExecution(Object objThradData)
        {
            string m = "StartExecution";
            String strTmpEmlPath = null;
            String p_Destipath = null;

            try
            {
                m_RetryCount = 0;

                p_Destipath = ((ThreadData)objThradData).Path;

                p_Destipath = p_Destipath.Trim('\\');

                bool p_unrad = false;

                // An item that cannot be converted comes back with an empty path, which then
                // reaches SaveEmlToFolder's load check.
                GetEMLPath(((ThreadData)objThradData).objGenericMsgItem, ref strTmpEmlPath, ref p_unrad);

                bool bln = false;

                SaveEmlToFolder(strTmpEmlPath, p_Destipath, p_unrad, out bln);

            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, ex.Message);
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, ex.StackTrace);
            }
            finally
            {
                // The file is deleted whether or not the append succeeded. When GetEMLPath
                // returned the item's own EML file instead of a temporary copy, that file is
                // deleted too. Errors while deleting are ignored.
                try
                {
                    m_RetryCount = 0;
                    if (File.Exists(strTmpEmlPath))
                    {
                        File.Delete(strTmpEmlPath);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// IsSucess is set true only by a successful append in this call or in one of its nested
        /// retries.
        /// </summary>
        private void SaveEmlToFolder(String p_TmpEmlPath, String p_Destipath, Boolean p_Unread, out bool IsSucess)
        {
            string m = "SaveEmlToFolder";
            Chilkat.Email objEmail = null;
            IsSucess = false;

            try
            {
                objEmail = new Email();

                // A mail that cannot be loaded is reported as failed instead of appended empty.
                if (!objEmail.LoadEml(p_TmpEmlPath))
                {
                    MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, objEmail.LastErrorText);
                    this.RaiseOnExportFailure(new ItemInfo { Type = TORTEZA.Writer.ItemType.Mail, FolderPath = p_Destipath });
                    return;
                }

                if (objEmail != null)
                {
                    // The NOOP result is not checked, so a dropped session shows up only when the
                    // append fails.
                    m_ObjIMAPClient.Noop();

                    ItemInfo objEptItemInfo = new ItemInfo();

                    objEptItemInfo.Type = TORTEZA.Writer.ItemType.Mail;

                    objEptItemInfo.FolderPath = p_Destipath;

                    objEptItemInfo.Subject = objEmail.Subject;

                    //Append email with EML file Path..
                    // An unread source item is appended without the \Seen flag, so it stays unread.
                    m_ObjIMAPClient.AppendSeen = !p_Unread;

                    // The mail's LocalDate is passed as the internal date, so the message keeps
                    // its original date in the target folder.
                    if (m_ObjIMAPClient.AppendMimeWithDate(p_Destipath, objEmail.GetMime(), objEmail.LocalDate))
                    {
                        IsSucess = true;
                        this.RaiseOnExportSuccess(objEptItemInfo);
                    }
                    else
                    {
                        MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, "*=====" + m_RetryCount + "*" +
                       m_ObjIMAPClient.LastErrorText);

                        // Each pass counts one retry in the shared m_RetryCount, logs in a new
                        // client from this instance's stored values, and calls this method again;
                        // a failed append in that nested call continues the same count. Traced:
                        // failures push the count to 1, 2, 3 and 4 across nested calls. The
                        // deepest call skips its loop because 4 > 3, raises the failure event once
                        // and sets the count to int.MaxValue, which ends every outer loop and
                        // skips their failure checks. A success at any depth comes back through
                        // IsSucess and ends the loops.
                        while (m_RetryCount <= 3)
                        {
                            try
                            {
                                if (IsSucess)
                                    break;
                                else
                                {
                                    m_RetryCount = m_RetryCount + 1;
                                    try
                                    {
                                        m_ObjIMAPClient.Logout();
                                        m_ObjIMAPClient.Disconnect();
                                        m_ObjIMAPClient = null;
                                    }
                                    catch (Exception)
                                    { }

                                    m_ObjIMAPClient = null;

                                    m_ObjIMAPClient = new Chilkat.Imap();

                                    m_ObjIMAPClient.ClearSessionLog();

                                    m_ObjIMAPClient.Ssl = true;

                                    m_ObjIMAPClient.PeekMode = true;

                                    m_ObjIMAPClient.Port = m_PortNumber;

                                    m_ObjIMAPClient.UnlockComponent("CHILKAT_UNLOCK_CODE");

                                    // A failed connect or login is not checked here; the nested
                                    // call's append then fails and the count moves on.
                                    if (m_ObjIMAPClient.Connect(m_IMAPServerName))
                                    {
                                        m_ObjIMAPClient.Login(m_UserID, m_Password);
                                    }
                                    SaveEmlToFolder(p_TmpEmlPath, p_Destipath, p_Unread, out IsSucess);
                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        if ((m_RetryCount >= 3) && (m_RetryCount != int.MaxValue) && (IsSucess == false))
                        {
                            m_RetryCount = int.MaxValue;

                            this.RaiseOnExportFailure(objEptItemInfo);
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, ex.Message);

                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", m, ex.StackTrace);
            }

        }
        /// <summary>
        /// Builds and logs in a separate client from the static Constants values, which every
        /// constructed writer overwrites, not from this instance's own copies. p_Status is only
        /// ever set to true, and the client is returned even when connect or login failed.
        /// </summary>
        private Chilkat.Imap AuthenticateUserforEmail(ref bool p_Status)
        {
            Chilkat.Imap objIMAPClient = new Imap();

            try
            {
                objIMAPClient.Ssl = true;

                objIMAPClient.PeekMode = true;

                objIMAPClient.UnlockComponent("CHILKAT_UNLOCK_CODE");

                //  Connect and login to the IMAP server.

                if (objIMAPClient.Connect(Constants.IMAPServerName))
                {
                    if (objIMAPClient.Login(Constants.UserID, Constants.Password))
                    {//  return the sucess
                        p_Status = true;

                    }
                    else
                    {
                        MessageConst.m_ExceptionLogger.LogError("IMAPWriter", "AuthenticateUserforEmail", "XXXXXXXXXXXXXXXXXXXXXX UNABLE TO LOGIN :: " + Constants.UserID + "XXXXXXXXXXXXXXXXXXX");

                    }
                }
                else
                {

                    MessageConst.m_ExceptionLogger.LogError("IMAPWriter", "AuthenticateUserforEmail", "XXXXXXXXXXXXXXXXXXXXXX UNABLE TO CONNECT ::" + Constants.UserID + "XXXXXXXXXXXXXXXXXXX");
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", "AuthenticateUserforEmail", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", "AuthenticateUserforEmail", ex.StackTrace);
            }

            return objIMAPClient;
        }
        /// <summary>
        /// The item must be a Mail; any other type fails the cast, which is caught and logged, and
        /// p_tmpEMLPath is left unchanged. An existing EML file named by the item is used as it is.
        /// Otherwise the item is converted into a new GUID-named ".eml" file under the temp folder,
        /// and a failed conversion returns an empty path.
        /// </summary>
        private void GetEMLPath(TORTEZA.SysMessagingItems.GenericMessageItem genericMessageItem, ref String p_tmpEMLPath, ref bool p_Unread)
        {
            TORTEZA.SysMessagingItems.Mail objMailItem = null;

            try
            {

                objMailItem = new TORTEZA.SysMessagingItems.Mail();

                objMailItem = (TORTEZA.SysMessagingItems.Mail)genericMessageItem;

                p_Unread = objMailItem.UnRead;

                if ((string.IsNullOrEmpty(objMailItem.m_strEMLFilePath) == false) && File.Exists(objMailItem.m_strEMLFilePath) == true)
                {
                    p_tmpEMLPath = objMailItem.m_strEMLFilePath;
                }
                else
                {
                    MailManipulator mM = new MailManipulator();

                    p_tmpEMLPath = m_TmpFolderPath + "\\" + Guid.NewGuid() + ".eml";

                    if (mM.convertEmailItemToEml(ref objMailItem, p_tmpEMLPath, m_TmpFolderPath) == false)
                    {
                        p_tmpEMLPath = "";
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", "GetEML", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("IMAPWriter", "GetEML", ex.StackTrace);
            }
            finally
            {
                genericMessageItem = null;
                objMailItem = null;
            }
        }

        #endregion

        #region ====== WRITER INTERFACE IMPLEMENTATION =========

        /// <summary>
        /// Members of the interface that this writer does not support throw NotSupportedException,
        /// so callers must not read DiskFullContinue or ask for the writer ID.
        /// </summary>
        public bool DiskFullContinue
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public Guid GetWriterID()
        {
            throw new NotSupportedException();
        }

        public void RaiseOnExportDriveFull()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Raises the event only when a handler is attached, and the handler runs on the thread
        /// that performed the append.
        /// </summary>
        public void RaiseOnExportFailure(ItemInfo p_Info)
        {
            if (OnExportFailure != null)
                OnExportFailure(p_Info);
        }

        public void RaiseOnExportSuccess(ItemInfo p_Info)
        {
            if (OnExportSuccess != null)
                OnExportSuccess(p_Info);
        }

        public void RaiseOnFileNameChanged(ExportFileInfo p_objEptFileInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Logs out the current session and drops the client; any exception from the logout is
        /// swallowed.
        /// </summary>
        public void Release()
        {
            try
            {
                m_ObjIMAPClient.Logout();
            }
            catch (Exception ex)
            {

            }
            finally
            {
                try
                {
                    m_ObjIMAPClient = null;
                }
                catch (Exception ex1)
                {
                }
            }
        }

        #endregion



    }

    /// <summary>
    /// Carries the folder path and the message item from AddItem to StartExecution.
    /// </summary>
    internal class ThreadData
    {
        internal string Path;
        internal TORTEZA.SysMessagingItems.GenericMessageItem objGenericMsgItem;
    }

}
