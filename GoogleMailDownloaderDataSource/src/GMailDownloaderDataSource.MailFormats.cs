/*
 * Converts downloaded Gmail messages into an output store (Office 365, PST, MBOX, EML or MSG) and
 * runs the IMAP walk over a mailbox's folders. SetLocalVariables copies the credentials into
 * fields. LogIn, Start and StartResume then each build a Chilkat IMAP client and connect with
 * those fields. Start and StartResume go through every listed folder, search it with the criteria
 * from getFilterString, and pass the hits to either header-only or full-message retrieval. Each
 * ConvertMailTo method wraps one message in CreateParams and an OnWriteEmailEntry for WriteMail.
 * On success it raises the shared iMailsCount and fires MailFound; on failure it lowers
 * m_demoCount and records the failure. Callers learn about folders and progress through the
 * m_MailboxRead, m_FolderRead, m_EmptyFolderRead and m_Progress events, and m_stopDownLoading is
 * checked between folders to end a run early.
 */
using System;
using Chilkat;
using TORTEZA;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using DataSource;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using System.IO;
using System.Collections;
using GoogleMailDownloaderDataSource.Events;
using System.Net.Mail;




namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {

        #region "WRITE CALENDAR ERROR"

        /// <summary>
        /// Appends one row to CalendarsError.csv in the folder held by
        /// Classes.MessageClass.sDestination. Fields are joined with plain commas and are not
        /// quoted. Any I/O error is logged and swallowed, so a caller never sees a failure.
        /// </summary>
        public void writeToFile(string UserName, string CalendarName, string Subject, string reason)
        {
            try
            {
                TextWriter mFileWriter = null;
                string strPath = null;
                strPath = Classes.MessageClass.sDestination;
                strPath = strPath + "\\CalendarsError.csv";
                // A missing file is created and gets the column header first; an existing file is
                // opened in append mode, so earlier rows are kept and the header is not repeated.
                if (!File.Exists(strPath))
                {
                    mFileWriter = new StreamWriter(strPath);
                    mFileWriter.WriteLine("UserName,Calendar Name,Subject of Event,Reason");
                }
                else
                {
                    mFileWriter = new StreamWriter(strPath, true);

                }
                mFileWriter.WriteLine(UserName + "," + CalendarName + "," + Subject + "," + reason);
                mFileWriter.Flush();
                // Closing releases the file handle, so the next call can open the same file again
                // for append.
                mFileWriter.Close();

                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "writeToFile()", "  Sucessfully out from Method.");
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "writeToFile()", ex);
            }
        }
        #endregion

        # region "Converters"

        /// <summary>
        /// Sends one message to the Office 365 writer, with only the message item in CreateParams
        /// and the user-specific destination path in the event entry. WriteMail's result decides
        /// what happens next: true raises the running count and fires MailFound with it, false
        /// lowers m_demoCount and records a "Writing failed" row.
        /// </summary>
        private void ConvertMailToOffice365(Mail f_objMail)
        {
            bool Found = false;
            try
            {
                //WRITER CREATE PARAM
                CreateParams objWriterCreateParams = new CreateParams();
                objWriterCreateParams.objGenericMsgItem = (GenericMessageItem)f_objMail;

                //WRITER EVENT ARGUMENT
                OnWriteEmailEntry objOnWriteEmailEntry = new OnWriteEmailEntry((GenericMessageItem)f_objMail, m_strDestinationFolderPathWithUser, OUTPUT_MAILSTORE_TYPE.OFFICE365);
                objOnWriteEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objWriterCreateParams;

                //WRITER CALL...
                Found = WriteMail(objOnWriteEmailEntry);
                if (Found)
                {
                    // iMailsCount is shared by all five ConvertMailTo methods, so it counts the
                    // messages written in every format by this instance.
                    iMailsCount++;
                    MailFound(iMailsCount, null);
                }
                else
                {
                    m_demoCount--;
                    if (m_objClassDownLoadOptions.IsOauthCredential == false)
                    {
                        string[] splitdest = (m_strDestinationFolderPathWithUser.Split('\\'));
                        string name = splitdest[splitdest.Length - 1];

                        writeToFile(name, f_objMail.Subject, "Writing failed", true);
                    }
                    else
                    {
                        string[] splitdest = (m_strDestinationFolderPathWithUser).Split('\\');
                        string name = splitdest[splitdest.Length - 1];
                        writeToFile(name, f_objMail.Subject, "Writing failed", true);
                    }
                }
            }
            catch (Exception error)
            {
                // This log entry carries the method name ConvertMailToPST(), so Office 365
                // failures appear in the log under that name.
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConvertMailToPST()", error);
            }
        }

        /// <summary>
        /// Follows the same flow as the Office 365 converter but targets a PST store. Here the
        /// user-specific destination path is also set as DestinationFileNameWithoutExtension.
        /// </summary>
        private void ConvertMailToPST(Mail f_objMail)
        {
            bool Found = false;

            try
            {
                //WRITER CREATE PARAM
                CreateParams objWriterCreateParams = new CreateParams();
                objWriterCreateParams.DestinationFileNameWithoutExtension = m_strDestinationFolderPathWithUser;
                objWriterCreateParams.objGenericMsgItem = (GenericMessageItem)f_objMail;

                //WRITER EVENT ARGUMENT
                OnWriteEmailEntry objOnWriteEmailEntry = new OnWriteEmailEntry((GenericMessageItem)f_objMail, m_strDestinationFolderPathWithUser, OUTPUT_MAILSTORE_TYPE.OUTLOOKPST);
                objOnWriteEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objWriterCreateParams;

                //WRITER CALL...
                Found = WriteMail(objOnWriteEmailEntry);

                if (Found)
                {
                    iMailsCount++;
                    MailFound(iMailsCount, null);
                }
                else
                {
                    m_demoCount--;
                    if (m_objClassDownLoadOptions.IsOauthCredential == false)
                    {
                        // Builds the failure name the same way as the Office 365 converter, from
                        // the last path segment.
                        string[] splitdest = (m_strDestinationFolderPathWithUser.Split('\\'));
                        string name = splitdest[splitdest.Length - 1];

                        writeToFile(name, f_objMail.Subject, "Writing failed", true);
                    }
                    else
                    {
                        string[] splitdest = (m_strDestinationFolderPathWithUser).Split('\\');
                        string name = splitdest[splitdest.Length - 1];
                        writeToFile(name, f_objMail.Subject, "Writing failed", true);
                    }
                }
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConvertMailToPST()", error);
            }
        }

        /// <summary>
        /// Replaces each character that is invalid in a file name with an underscore by splitting
        /// on those characters and joining the pieces again. For example, "Re: a/b" becomes "Re_
        /// a_b", and "a:/b" becomes "a__b" because each adjacent invalid character leaves its own
        /// underscore. A null name throws.
        /// </summary>
        private static string ToFileNamePart(string p_strName)
        {
            return string.Join("_", p_strName.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Returns the given path unchanged if no file exists there. Otherwise it tries name(1),
        /// name(2) and so on in the same directory with the same extension until one is free; with
        /// a.eml and a(1).eml present, it returns a(2).eml.
        /// </summary>
        private string getNewFileSequence(string f_strSrcFilepath)
        {
            int count = 1;
            String dirname = Path.GetDirectoryName(f_strSrcFilepath);
            String newfilename = f_strSrcFilepath;
            String strName = Path.GetFileName(f_strSrcFilepath);
            String strExtension = Path.GetExtension(f_strSrcFilepath);

            try
            {
                while (File.Exists(newfilename))
                {
                    // Each attempt starts again from the original base name, so the suffixes never
                    // stack up as a(1)(2).
                    newfilename = Path.GetFileNameWithoutExtension(f_strSrcFilepath);
                    newfilename = newfilename + "(" + count + ")";
                    // The directory and the name are joined with a backslash, so the result uses
                    // Windows separators.
                    newfilename = dirname + "\\" + newfilename + strExtension;
                    count++;

                }
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "getNewFileSequence", error);
            }
            finally
            {
                f_strSrcFilepath = null;
                strExtension = null;
            }
            return newfilename;

        }//function ends here

        /// <summary>
        /// Writes one message to an MBOX store. Unlike the PST path, it also hands over the message
        /// itself as SYS_MESSAGING_MAIL, marks OAuth runs with ISOAuth, and sets
        /// DestinationFolderPath instead of a file name.
        /// </summary>
        private void ConvertMailToMBox(Mail p_ObjMail)
        {
            bool Found = false;
            try
            {
                OnWriteEmailEntry objOnWriteEmailEntry = new OnWriteEmailEntry((GenericMessageItem)p_ObjMail, m_strDestinationFolderPathWithUser, DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MBOX);
                objOnWriteEmailEntry.SYS_MESSAGING_MAIL = p_ObjMail;
                if (m_objClassDownLoadOptions.IsOauthCredential == true)
                {
                    objOnWriteEmailEntry.ISOAuth = true;
                }

                CreateParams objWriterCreateParams = new CreateParams();
                objWriterCreateParams.objGenericMsgItem = (GenericMessageItem)p_ObjMail;
                objWriterCreateParams.DestinationFolderPath = m_strDestinationFolderPathWithUser;

                objOnWriteEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objWriterCreateParams;

                Found = WriteMail(objOnWriteEmailEntry);

                if (Found)
                {
                    iMailsCount++;
                    MailFound(iMailsCount, null);
                }
                else
                {
                    m_demoCount--;
                    if (m_objClassDownLoadOptions.IsOauthCredential == false)
                    {
                        string[] splitdest = (m_strDestinationFolderPathWithUser.Split('\\'));
                        string name = splitdest[splitdest.Length - 1];
                        writeToFile(name, p_ObjMail.Subject, "Writing failed", true);
                    }
                    else
                    {
                        string[] splitdest = (m_strDestinationFolderPathWithUser).Split('\\');
                        string name = splitdest[splitdest.Length - 1];

                        writeToFile(name, p_ObjMail.Subject, "Writing failed", true);
                    }
                }
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConvertMailToMBox()", error);
            }
        }


        /// <summary>
        /// Writes one message as EML. The folder comes from m_DestiPath, and the user-specific
        /// destination path is set as the file name base.
        /// </summary>
        private void ConvertMailToEml(Mail p_ObjMail)
        {
            bool Found = false;
            try
            {
                //WRITER CREATE PARAM
                CreateParams objWriterCreateParams = new CreateParams();
                objWriterCreateParams.DestinationFileNameWithoutExtension = m_strDestinationFolderPathWithUser;
                objWriterCreateParams.objGenericMsgItem = (GenericMessageItem)p_ObjMail;
                objWriterCreateParams.DestinationFolderPath = m_DestiPath;

                // For OAuth runs, the mailbox ID nested in the message's ID selects the user name
                // from m_UserIDList. This overwrites the shared m_UserName field, which the IMAP
                // connection code and the folder events in this class also read.
                if (m_objClassDownLoadOptions.IsOauthCredential == true)
                {
                    string idId = p_ObjMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strMailboxID;
                    m_UserName = m_UserIDList[idId].ToString();
                }

                OnWriteEmailEntry objOnWriteEmailEntry = new OnWriteEmailEntry((GenericMessageItem)p_ObjMail, m_strDestinationFolderPathWithUser, DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EMLX);
                objOnWriteEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objWriterCreateParams;
                if (m_objClassDownLoadOptions.IsOauthCredential == true)
                {
                    objOnWriteEmailEntry.ISOAuth = true;
                }
                //WRITER CALL...
                Found = WriteMail(objOnWriteEmailEntry);

                if (Found)
                {
                    iMailsCount++;
                    MailFound(iMailsCount, null);
                }
                else
                {
                    m_demoCount--;
                    if (m_objClassDownLoadOptions.IsOauthCredential == false)
                    {
                        string[] splitdest = (m_strDestinationFolderPathWithUser.Split('\\'));
                        string name = splitdest[splitdest.Length - 1];
                        writeToFile(name, p_ObjMail.Subject, "Writing failed", true);
                    }
                    else
                    {
                        string[] splitdest = (m_strDestinationFolderPathWithUser).Split('\\');
                        string name = splitdest[splitdest.Length - 1];
                        writeToFile(name, p_ObjMail.Subject, "Writing failed", true);
                    }
                }
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConvertMailToEml()", error);
            }

        }



        /// <summary>
        /// Writes one message as an MSG file in m_DestiPath, named from its subject after
        /// ToFileNamePart has cleaned it. A null message is skipped silently: the count does not
        /// change and no failure row is written.
        /// </summary>
        private void ConvertMailToMSG(Mail p_ObjMail)
        {
            string subject = string.Empty;
            bool Found = false;
            try
            {
                if (p_ObjMail != null)
                {
                    CreateParams objWriterCreateParams = new CreateParams();

                    if (!string.IsNullOrEmpty(p_ObjMail.Subject))
                    {
                        subject = p_ObjMail.Subject;
                        objWriterCreateParams.DestinationFileNameWithoutExtension = ToFileNamePart(subject);
                    }
                    else
                    {
                        // A null or empty subject becomes nosubject, both as the file name and on
                        // the message itself, so the failure row written below also shows
                        // nosubject.
                        objWriterCreateParams.DestinationFileNameWithoutExtension = "nosubject";
                        p_ObjMail.Subject = objWriterCreateParams.DestinationFileNameWithoutExtension;
                    }
                    objWriterCreateParams.objGenericMsgItem = (GenericMessageItem)p_ObjMail;
                    objWriterCreateParams.DestinationFolderPath = m_DestiPath;

                    OnWriteEmailEntry objOnWriteEmailEntry = new OnWriteEmailEntry((GenericMessageItem)p_ObjMail, m_strDestinationFolderPathWithUser, DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MSG);
                    objOnWriteEmailEntry.CREATE_PARAMS_FOR_SINGLE_ITEM = objWriterCreateParams;
                    objOnWriteEmailEntry.SYS_MESSAGING_MAIL = p_ObjMail;
                    if (m_objClassDownLoadOptions.IsOauthCredential == true)
                    {
                        objOnWriteEmailEntry.ISOAuth = true;
                    }
                    Found = WriteMail(objOnWriteEmailEntry);

                    if (Found)
                    {
                        iMailsCount++;
                        MailFound(iMailsCount, null);
                    }
                    else
                    {
                        m_demoCount--;
                        if (m_objClassDownLoadOptions.IsOauthCredential == false)
                        {
                            string[] splitdest = (m_strDestinationFolderPathWithUser.Split('\\'));
                            string name = splitdest[splitdest.Length - 1];

                            writeToFile(name, p_ObjMail.Subject, "Writing failed", true);
                        }
                        else
                        {
                            string[] splitdest = (m_strDestinationFolderPathWithUser).Split('\\');
                            string name = splitdest[splitdest.Length - 1];

                            writeToFile(name, p_ObjMail.Subject, "Writing failed", true);
                        }
                    }

                }

            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "ConvertMailToMSG()", error);
            }
        }

        #endregion

        #region "IDataSource Members"

        /// <summary>
        /// Copies the credential fields into this instance. LogIn, Start and StartResume read the
        /// user name, password and port when they connect, so this method must run first. It also
        /// loads the log4net settings from the application configuration file. A null credentials
        /// object throws at its first read, and the catch logs it without changing any field.
        /// </summary>
        public void SetLocalVariables(ClsSourceCredentials p_objSourceCredentials)
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
                m_UserName = p_objSourceCredentials.STR_USER_NAME;
                m_Password = p_objSourceCredentials.STR_USER_PASSWORD;
                m_PortNumber = p_objSourceCredentials.INT_PORT;
                m_sslBool = p_objSourceCredentials.BOOL_SSL;
                m_HeaderAndBody = p_objSourceCredentials.BOOL_HAB;
                m_DestiPath = p_objSourceCredentials.STR_DESTPATH;
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "SetLocalVariables()", error);
            }
        }

        /// <summary>
        /// Builds a fresh Chilkat IMAP client on the stored port with SSL switched on. PeekMode is
        /// set so that fetching messages does not set their Seen flag on the server. The client is
        /// not connected here; callers pass it to ConnectToImapServer next.
        /// </summary>
        private bool CreateImapClient(out Chilkat.Imap p_objClient)
        {
            bool result = false; p_objClient = null;
            try
            {
                p_objClient = new Chilkat.Imap();
                p_objClient.Port = m_PortNumber;
                p_objClient.Ssl = true;
                p_objClient.PeekMode = true;
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CreateImapClient()", error);
            }
            return result;
        }

        /// <summary>
        /// Login
        /// </summary>
        /// <returns></returns>
        public bool LogIn(DateTime dtFromDate, DateTime dtToDate, bool headerandbody)
        {
            // Only tests whether the stored credentials can connect. The client is local to this
            // call, so the connection is not kept after it returns.
            m_ErrorMessage = null;
            // This instance is replaced when CreateImapClient assigns its out parameter.
            Chilkat.Imap objClient = new Chilkat.Imap();

            try
            {
                /* Create a Chilkat Imap client */
                CreateImapClient(out objClient);

                // On a failed connection, Chilkat's LastErrorText is kept in m_ErrorMessage for
                // the caller to read.
                if (!ConnectToImapServer(ref objClient, m_UserName, m_Password))
                {
                    this.m_ErrorMessage = objClient.LastErrorText;
                    return (false);
                }
                else
                    return (true);
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "LogIn()", error);
            }
            return (false);
        }

        #endregion

        #region IDownMails Members

        /// <summary>
        /// Downloads every folder the server lists under newPath. For each folder it checks the
        /// stop flag, selects the folder, skips Gmail's All Mail, raises a folder event, counts the
        /// subfolders, runs a UID search, and passes the hits to header-only or full retrieval
        /// depending on headerandbody. The result reflects the last folder: SelectMailbox sets it
        /// first, and it becomes true once that folder finishes without an exception. It is false
        /// on a connection failure or an explicit stop.
        /// </summary>
        public bool Start(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType)
        {
            m_downloadStartTimeFactor = f_downloadStartTimeFactor;
            bool blnSuccess = false;
            m_ErrorMessage = null;
            Chilkat.Imap objClient = new Chilkat.Imap();

            try
            {
                /* Create a Chilkat Imap client */

                CreateImapClient(out objClient);

                // A failed connection returns false before any event is raised, and m_ErrorMessage
                // holds Chilkat's error text.
                if (!ConnectToImapServer(ref objClient, m_UserName, m_Password))
                {
                    this.m_ErrorMessage = objClient.LastErrorText;
                    return (false);
                }
                Mailboxes mbArray = null;

                mbArray = this.getAllFolders(objClient, newPath);

                // Listeners receive the whole folder list once, before any folder is read, and
                // mbArray may still be null at this point.
                if (m_MailboxRead != null)
                {
                    m_MailboxRead(this, new OnMailboxReadEventArgs(mbArray));
                }
                if (mbArray != null)
                {
                    for (int i = 0; i < mbArray.Count; i++)
                    {
                        try
                        {
                            // The stop flag is checked only at the start of each folder, so a stop
                            // request takes effect after the current folder's retrieval ends.
                            if (m_stopDownLoading == true)
                            {
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "Start()", "Download stopped Explicity");
                                return (false);
                            }
                            // A failed select is not treated as an error; the folder is still
                            // searched below.
                            blnSuccess = objClient.SelectMailbox(mbArray.GetName(i).ToString());

                            FolderName = mbArray.GetName(i).ToString();

                            // Gmail's All Mail folder holds every message, including those listed
                            // under other labels, so it is skipped to avoid fetching them twice.
                            // It has already been selected on the line above.
                            if (FolderName == "[Gmail]/All Mail")
                                continue;

                            if (m_FolderRead != null)
                            {
                                // subfolderCount still holds the previous folder's value here,
                                // because it is updated only a few lines below.
                                m_FolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbArray.Count,subfolderCount,Message,PercentageFolder));
                            }

                            // Whole-run progress is an integer percentage of the folders reached.
                            // The second of four folders gives 100*2/4 = 50, and a folder at the
                            // final index gives 100.
                            PercentageWhole = ((100 * (i + 1)) / mbArray.Count);

                            // Listing with the folder name as the reference is used only to count
                            // its subfolders.
                            Mailboxes subArray = this.getAllFolders(objClient, FolderName);

                            subfolderCount = subArray.Count;

                            // With bUid set, the search returns UIDs rather than sequence numbers,
                            // and those UIDs are what the retrieval methods receive.
                            bool bUid = true;
                            string sequenceSet = getFilterString(dtFromDate, dtToDate, backupType);

                            Chilkat.MessageSet messageSet = objClient.Search(sequenceSet, bUid);

                            // A null search result and an empty one are both reported as an empty
                            // folder.
                            if ((messageSet != null) && (messageSet.Count != 0))
                            {
                                if (headerandbody == false)
                                {
                                    retrieveHeaders(messageSet, objClient, FolderName);
                                }
                                else
                                {
                                    retrieveandCreateEmailClObject(messageSet, objClient, FolderName, downloadGroupCount);
                                }
                            }
                            else
                            {
                                if (m_EmptyFolderRead != null)
                                {
                                    m_EmptyFolderRead(this, new OnEmptyFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbArray.Count,subfolderCount,Message,PercentageFolder));
                                }
                            }
                            blnSuccess = true;

                            // The Completed event is suppressed once a stop has been requested, so
                            // a folder that was cut short is not reported as completed.
                            if ((m_FolderRead != null) && m_stopDownLoading!=true)
                            {
                                m_FolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbArray.Count,subfolderCount,"Completed",PercentageFolder));
                            }
                        }
                        catch (Exception error)
                        {
                            // An exception in one folder is logged and the loop moves on to the
                            // next folder.
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "Start()", error);
                        }
                    }
                    if (m_Progress != null)
                    {
                        // Progress is raised only once, after the loop has ended, rather than once
                        // per folder.
                        m_Progress(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole=PercentageWhole+PercentageWhole));
                    }

                }
            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "Start()", error);
            }


            return (blnSuccess);
        }
        /// <summary>
        /// Walks the folders like Start but resumes an interrupted run. Folders named in the
        /// comma-separated f_CompletedFolders are skipped. For a folder that is a key in
        /// f_hashTableInProgressFolders, the search result is cut to start at the stored position.
        /// Unlike Start, there is no catch around each folder, so any exception ends the whole
        /// resume and is logged by the outer catch.
        /// </summary>
        public bool StartResume(DateTime dtFromDate, DateTime dtToDate, bool headerandbody, string f_downloadStartTimeFactor, int downloadGroupCount, string backupType, Hashtable f_hashTableInProgressFolders, string f_CompletedFolders)
        {
            m_downloadStartTimeFactor = f_downloadStartTimeFactor;
            string[] completedFolders = null;
            System.Collections.ArrayList tobecontinuedFolders = new ArrayList();

            if (f_CompletedFolders == null)
            {
                // A null list becomes " , ", which splits into two single-space entries that match
                // no ordinary folder name, so no folder is skipped.
                f_CompletedFolders = " , ";
            }
            // Entries are not trimmed, so "Inbox, Sent" yields " Sent", which does not match a
            // folder named Sent.
            completedFolders = f_CompletedFolders.Split(',');
            if (completedFolders != null)
            {
                for (int j = 0; j < completedFolders.Length; j++)
                {
                    tobecontinuedFolders.Add(completedFolders[j]);
                }
            }
            bool blnSuccess = false;
            m_ErrorMessage = null;
            Chilkat.Imap objClient = new Chilkat.Imap();

            try
            {
                /* Create a Chilkat Imap client */

                CreateImapClient(out objClient);

                if (!ConnectToImapServer(ref objClient, m_UserName, m_Password))
                {
                    m_ErrorMessage = objClient.LastErrorText;
                    return false;
                }

                Chilkat.Mailboxes mbArray = getAllFolders(objClient, newPath);
                if (m_FolderRead != null)
                {
                    // Before the loop, one CallForResume event is raised with whatever FolderName,
                    // subfolderCount and PercentageFolder the instance already holds.
                    string msg = "CallForResume";
                    m_FolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbArray.Count, subfolderCount, msg, PercentageFolder));
                }
                if (mbArray != null)
                {
                    for (int i = 0; i < mbArray.Count; i++)
                    {

                        // A stop request returns false at once and skips the final progress event.
                        if (m_stopDownLoading == true)
                        {
                            return false;
                        }
                        blnSuccess = objClient.SelectMailbox(mbArray.GetName(i).ToString());
                        FolderName = mbArray.GetName(i).ToString();
                        if (FolderName == "[Gmail]/All Mail")
                            continue;

                        if (m_FolderRead != null)
                        {
                            // Every listed folder, whether completed or not, gets a CallForResume
                            // event, because the skip test comes after it.
                            string msg = "CallForResume";
                            m_FolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbArray.Count, subfolderCount, msg, PercentageFolder));
                        }


                        // Folders listed as completed do not raise the Completed event again.
                        if (!tobecontinuedFolders.Contains(FolderName))
                        {

                            PercentageWhole = ((100 * (i + 1)) / mbArray.Count);
                            Chilkat.Mailboxes subArray = this.getAllFolders(objClient, FolderName);
                            subfolderCount = subArray.Count;
                            bool bUid = true;
                            string sequenceSet = getFilterString(dtFromDate, dtToDate, backupType);

                            Chilkat.MessageSet messageSet = objClient.Search(sequenceSet, bUid);
                            // Each in-progress entry maps a folder name to a position in this
                            // folder's search result, not to a UID. With 10 hits and a stored
                            // value of 4, the IDs at positions 4 to 9 are kept, six in all. A
                            // value at or above Count leaves an empty set, so the folder is then
                            // reported as empty.
                            foreach (DictionaryEntry entry in f_hashTableInProgressFolders)
                            {
                                if (FolderName == entry.Key.ToString())
                                {
                                    // A value that Convert.ToInt32 cannot parse throws and ends
                                    // the whole resume through the outer catch.
                                    int uiduponwhichtheresumestarts = Convert.ToInt32(entry.Value);
                                    Chilkat.MessageSet newMessageSet = new Chilkat.MessageSet();
                                    for (int j = uiduponwhichtheresumestarts; j <= (messageSet.Count) - 1; j++)
                                    {
                                        int ids = messageSet.GetId(j);
                                        newMessageSet.InsertId(ids);
                                    }
                                    // The shortened set replaces the search result, so retrieval
                                    // starts at the stored position.
                                    messageSet = newMessageSet;
                                }

                            }

                            if ((messageSet != null) && (messageSet.Count != 0))
                            {
                                if (headerandbody == false)
                                {
                                    retrieveHeaders(messageSet, objClient, FolderName);
                                }
                                else
                                {
                                    retrieveandCreateEmailClObject(messageSet, objClient, FolderName, downloadGroupCount);
                                }
                            }
                            else
                            {
                                if (m_EmptyFolderRead != null)
                                {
                                    m_EmptyFolderRead(this, new OnEmptyFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbArray.Count,subfolderCount,Message,PercentageFolder));
                                }
                            }
                            blnSuccess = true;


                            if ((m_FolderRead != null) && m_stopDownLoading != true)
                            {
                                m_FolderRead(this, new OnFolderReadEventArgs(m_UserName, "imap.gmail.com", FolderName, newPath, mbArray.Count,subfolderCount,"Completed",PercentageFolder));
                            }
                        }
                    }
                    if (m_Progress != null)
                    {
                        m_Progress(this, new OnProgressEventArgs(m_UserName, Message, PercentageWhole = PercentageWhole + PercentageWhole));
                    }
                }

            }
            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "StartResume", error);
            }

            return (blnSuccess);
        }
        /// <summary>
        /// Builds the IMAP SEARCH criteria for a folder. RANGE and INCREMENTAL give "SINCE
        /// day-month-year BEFORE day-month-year" from the date parts only, with the month text from
        /// getMonthByName and days written without zero padding. Under IMAP rules, SINCE includes
        /// its day and BEFORE excludes its day, so mail dated on the end day is not matched. Any
        /// other backupType, including null or a different letter case, gives ALL.
        /// </summary>
        public string getFilterString(DateTime dtFromDate, DateTime dtToDate, string backupType)
        {
            string sequenceSet = null;
            try
            {
                if (backupType == "RANGE" || backupType == "INCREMENTAL")
                {
                    sequenceSet = "SINCE " + dtFromDate.Date.Day + "-" + getMonthByName(dtFromDate.Date.Month) + "-" + dtFromDate.Date.Year.ToString() + " BEFORE " + dtToDate.Date.Day + "-" + getMonthByName(dtToDate.Date.Month) + "-" + dtToDate.Date.Year.ToString();
                }
                else
                {
                    sequenceSet = "ALL";
                }
            }

            catch (Exception error)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "getFilterString", error);
            }
            return sequenceSet;
        }

        #endregion
    }

}
