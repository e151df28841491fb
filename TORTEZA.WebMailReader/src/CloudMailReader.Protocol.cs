/*
 * Runs an IMAP session over an SslStream and turns its replies into mailbox objects.
 * CreateTcpClient opens the socket, AuthenticateAndLogin does the TLS handshake and LOGIN, and
 * every command then goes through receiveResponse with the tag "$". GetUIDList builds a
 * UID-to-read-state map for messages, optionally limited to a date window. generateFolderObject
 * turns IMAP folder paths into Folder objects cached in m_folderList, and ProcessMail records a
 * downloaded EML only under a folder already cached there. All of these share m_bStopProcess,
 * LastErrorCode and m_bInternetConnection, and each returns early once a stop is requested or
 * checkInternet has marked the connection dropped.
 */
using Chilkat;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.SysMessagingItems;
using Logger;
using TORTEZA.Reader.Reader2.ICloudReader;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Security;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace TORTEZA.WebMailReader
{
    public partial class CloudMailReader : ICloudReader
    {
        /// <summary>
        /// Builds a map from message UID to the name of Flags.Read or Flags.Unread. When both
        /// filter dates are set, it first runs a UID SEARCH to collect matching UIDs. It then
        /// fetches FLAGS and UID for every message and keeps only those the search returned. It
        /// returns null when stopped, after a dropped connection or failed authentication, when
        /// offline, or when the fetch reply is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, string> GetUIDList(bool ResumeDownloading,
                                                                            string LastDownloadedUid,
                                                                            SslStream sslStream)
        {
            string str_MsgOut = null;
            string[] arr_UIDList = null;
            ReceiveResponseParams rParam = null;
            Dictionary<string, string> dic_UidList = null;
            string[] arr_finalUIDList = null;
            List<string> list_UIDList = null;
            string[] arr_TotalUIDs = null;
            string searchDateTo = null;
            string searchDateFrom = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " [GetUIDList] In GetUIDList method");

                // A non-numeric LastDownloadedUid makes Convert.ToInt32 throw. The outer catch
                // logs it, and the method returns null because no map exists yet.
                if (!string.IsNullOrEmpty(LastDownloadedUid))
                {
                    Convert.ToInt32(LastDownloadedUid);
                }

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    return null;
                }

                // Once checkInternet has set NetConnectionDropped, no command is sent from here.
                if (LastErrorCode == ErrorCode_Messages.NetConnectionDropped
                    || LastErrorCode == ErrorCode_Messages.AuthenticationFailed)
                    return null;

                if (!m_bInternetConnection)
                    return null;


                // The search runs only when both bounds are set. With either one missing, the
                // method goes straight to the fetch and keeps every UID.
                if (!string.IsNullOrEmpty(m_downLoadParams.ToFilterDate) && !string.IsNullOrEmpty(m_downLoadParams.FromFilterDate))
                {
                    try
                    {
                        DateTime temp;

                        //Converting to string in format of DD-MM-YYYY

                        //To date conversion
                        temp = Convert.ToDateTime(m_downLoadParams.ToFilterDate);
                        // IMAP BEFORE excludes its own day while SINCE includes its own, so moving
                        // the end one day later makes the to date inclusive. Example: a window
                        // from day 3 to day 5 searches SINCE day 3 BEFORE day 6, matching days 3,
                        // 4 and 5.
                        temp = temp.AddDays(1);

                        searchDateTo = temp.Day + "-" + getMonthValue(temp.Month) + "-" + temp.Year;


                        temp = Convert.ToDateTime(m_downLoadParams.FromFilterDate);

                        DateTime adjustedNewFromDate = temp;
                        // When set, the start bound moves one day earlier, so SINCE also matches
                        // the day before the requested start.
                        if (isUseOneDayBefore_FromDate)
                        {// this is used for Office365- and other providers
                            adjustedNewFromDate = temp.AddDays(-1);
                        }
                        searchDateFrom = adjustedNewFromDate.Day + "-" + getMonthValue(adjustedNewFromDate.Month) + "-" + adjustedNewFromDate.Year;
                    }
                    catch (Exception)
                    {
                    }
                    rParam = null;
                    rParam = new ReceiveResponseParams();
                    // If a date failed to parse above, the catch swallowed the error, and a null
                    // bound is concatenated into the command as an empty string.
                    rParam.command = "$ UID SEARCH SINCE " + searchDateFrom + " BEFORE " + searchDateTo + " UID 1:*" + "\r\n";
                    m_objLogFile.LogInformation(CLASS_NAME + " Command is " + rParam.command);
                    rParam.ssl = sslStream;
                    rParam.bAppendDataTofile = false;
                    str_MsgOut = receiveResponse(rParam);

                    //Modifying Command if the Command is Bad
                    if (!string.IsNullOrEmpty(rParam.DownloadingString) && rParam.DownloadingString.Contains("$ BAD Invalid \"date-time\":"))
                    {
                        // A BAD reply about date-time makes ModifyMonthForamt rewrite both dates
                        // inside the same command, and it is sent once more. DownloadingString is
                        // cleared before resending, so the value returned afterwards comes only
                        // from the second call.
                        ModifyMonthForamt(ref rParam, searchDateFrom, searchDateTo);
                        rParam.DownloadingString = null;
                        str_MsgOut = receiveResponse(rParam);
                    }

                    //Preventing SEARCH command falure ::: SO RETRYING one more time.
                    if (string.IsNullOrEmpty(str_MsgOut) && !UidList_Retried)
                    {
                        // UidList_Retried is set before the recursive call and not cleared here,
                        // so an empty search reply is retried only once. The nested call repeats
                        // the whole method, fetch included, and its map is returned as is.
                        UidList_Retried = true;
                        dic_UidList = GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);
                        return dic_UidList;
                    }

                    if (string.IsNullOrEmpty(str_MsgOut))
                    {
                        m_objLogFile.LogInformation("GetUIDList ::::Error Set as : :: ErrorCode_Messages.NetConnectionDisconnected");
                    }

                    // Only a search that reports a result fills list_UIDList. Otherwise it stays
                    // null, and the fetch below keeps every UID.
                    if (rParam.result)
                    {
                        // Strips the reply down to bare UIDs. Example: "* SEARCH 12 15 20"
                        // followed by a "$ OK SEARCH completed" line leaves "12 15 20" once the
                        // untagged prefix and the tagged OK line up to its newline are removed.
                        // ToUpper leaves the digits unchanged.
                        if (str_MsgOut.Contains("* SEARCH "))
                        {
                            str_MsgOut = str_MsgOut.Replace("* SEARCH ", "").Trim();
                        }

                        if (str_MsgOut.Contains("$ OK"))
                        {
                            str_MsgOut = System.Text.RegularExpressions.Regex.Replace(str_MsgOut, @"\$ OK[^\n]*", "").Trim();
                        }

                        str_MsgOut = str_MsgOut.Trim();
                        if (str_MsgOut.Contains("*"))
                        {
                            str_MsgOut = str_MsgOut.Replace("*", "").Trim();
                        }


                        if (str_MsgOut.ToUpper().Contains("SEARCH"))
                        {
                            str_MsgOut = str_MsgOut.ToUpper().Replace("SEARCH", "").Trim();
                        }
                        
                        int totalLen = 0;
                        int Len_1 = 0;
                        int Len_2 = 0;
                        arr_TotalUIDs = null;

                        // Splitting on single spaces turns "12 15 20" into "12", "15" and "20".
                        // Doubled spaces produce empty tokens, which never match a fetched UID.
                        arr_finalUIDList = System.Text.RegularExpressions.Regex.Split(str_MsgOut, " ");

                        // arr_UIDList has not been assigned yet at this point, so totalLen is just
                        // the number of search tokens and the copy holds the search result alone.
                        if (arr_UIDList != null)
                            totalLen = arr_UIDList.Length;

                        if (arr_finalUIDList != null)
                        {
                            Len_1 = arr_finalUIDList.Length;
                            totalLen = totalLen + arr_finalUIDList.Length;
                        }

                        arr_TotalUIDs = new string[totalLen];

                        if (arr_finalUIDList != null)
                            arr_finalUIDList.CopyTo(arr_TotalUIDs, 0);

                        if (arr_UIDList != null)
                            arr_UIDList.CopyTo(arr_TotalUIDs, Len_1);

                        if (arr_TotalUIDs != null)
                        {
                            list_UIDList = new List<string>(arr_TotalUIDs);
                        }

                        if (list_UIDList == null || list_UIDList.Count == 0)
                        {
                            return null;
                        }

                        arr_TotalUIDs = null;
                    }
                }

                rParam = null;
                rParam = new ReceiveResponseParams();
                // Fetches FLAGS and UID for every message whether or not a date window is set. The
                // window only filters the parsed results.
                rParam.command = "$ UID FETCH 1:* (FLAGS UID)" + "\r\n";
                rParam.ssl = sslStream;
                rParam.bAppendDataTofile = false;
                str_MsgOut = receiveResponse(rParam);

                if (string.IsNullOrEmpty(str_MsgOut))
                {
                    m_objLogFile.LogInformation("GetUIDList tcp connection  is  " + m_tcpClient.Connected);
                    m_objLogFile.LogInformation("GetUIDList uidList is empty... ");
                }
                else
                {
                    dic_UidList = new System.Collections.Generic.Dictionary<string, string>();
                    // Splitting on the literal FETCH puts each message's parenthesised data at the
                    // start of a chunk, with the next message's "* n " prefix at its end. The
                    // split is case-sensitive, so a closing line such as "$ OK Fetch completed"
                    // stays attached to the last chunk.
                    arr_UIDList = System.Text.RegularExpressions.Regex.Split(str_MsgOut, "FETCH");
                }

                if (arr_UIDList != null)
                {
                    foreach (string strUIDMsg in arr_UIDList)
                    {
                        string tempUIDStr = null;
                        string[] tempStringArray = null;
                        string msgUID = null;
                        string msgFlags = null;
                        try
                        {
                            // Cutting at the last ')' drops the trailing "* n " of the next
                            // message and any closing text. A chunk with no ')', such as the
                            // leading "* 1 ", is skipped.
                            int endIndex = strUIDMsg.LastIndexOf(")");

                            if (endIndex == -1)
                                continue;

                            tempUIDStr = strUIDMsg.Substring(0, endIndex);

                            //FLAGS \Seen UID 753072
                            tempUIDStr = tempUIDStr.Trim();

                            // Servers may return the two items in either order. "(FLAGS (\Seen)
                            // UID 753072" splits on UID into "(FLAGS (\Seen) " and " 753072",
                            // giving UID 753072 with \Seen. "(UID 753080 FLAGS ()" splits on FLAGS
                            // into "(UID 753080 " and " ()", giving UID 753080 without \Seen.
                            if (tempUIDStr.StartsWith("(" + "FLAGS"))
                            {
                                tempStringArray = System.Text.RegularExpressions.Regex.Split(tempUIDStr, "UID");
                                msgUID = tempStringArray[1];
                                msgFlags = tempStringArray[0];

                            }
                            else if (tempUIDStr.StartsWith("(" + "UID"))
                            {
                                tempStringArray = System.Text.RegularExpressions.Regex.Split(tempUIDStr, "FLAGS");
                                msgUID = tempStringArray[0];
                                if (msgUID.Contains("UID"))
                                {
                                    msgUID = msgUID.Substring(msgUID.IndexOf("UID"));
                                }
                                if (msgUID.Contains("UID"))
                                {
                                    msgUID = msgUID.Replace("UID", "").Trim();
                                }

                                msgFlags = tempStringArray[1];
                            }

                            // Leftover parentheses or UID keywords from either branch are removed
                            // before the final trim.
                            if (msgUID.Contains("("))
                            {
                                msgUID = msgUID.Replace("(", "").Trim();
                            }

                            if (msgUID.Contains("UID"))
                            {
                                msgUID = msgUID.Replace("UID", "").Trim();
                            }

                            //753072
                            msgUID = msgUID.Trim();


                            // With a date window, a fetched UID is kept only when the search also
                            // returned it. When list_UIDList is null, the else branch keeps every
                            // UID.
                            if (list_UIDList != null && !string.IsNullOrEmpty(m_downLoadParams.ToFilterDate)
                                                    && !string.IsNullOrEmpty(m_downLoadParams.FromFilterDate))
                            {
                                if (list_UIDList.Contains(msgUID))
                                {
                                    // The parsed integer is not stored, but Convert.ToInt32 throws
                                    // for a non-numeric token, so the inner catch skips that
                                    // chunk. A UID seen twice makes Dictionary.Add throw the same
                                    // way, leaving the first flag in place.
                                    int iTempMessageUID = Convert.ToInt32(msgUID);
                                    // Any flag text containing \Seen maps to Read and everything
                                    // else to Unread, stored by their enum names.
                                    if (msgFlags.Contains("\\Seen"))
                                    {
                                        dic_UidList.Add(msgUID, Flags.Read.ToString());
                                    }
                                    else
                                    {
                                        dic_UidList.Add(msgUID, Flags.Unread.ToString());
                                    }
                                }
                            }
                            else
                            {
                                int iTempMessageUID = Convert.ToInt32(msgUID);
                                if (msgFlags.Contains("\\Seen"))
                                {
                                    dic_UidList.Add(msgUID, Flags.Read.ToString());
                                }
                                else
                                {
                                    dic_UidList.Add(msgUID, Flags.Unread.ToString());
                                }

                            }

                        }
                        catch (Exception innerExp)
                        {
                            // A failure in one chunk is logged and parsing goes on with the next,
                            // so a malformed entry drops only that UID.
                            m_objLogFile.LogError(CLASS_NAME, " [DownloadFolderMails:Downloading mail] ", innerExp);
                        }
                        tempUIDStr = null;
                        tempStringArray = null;
                        msgUID = null;
                    }
                }
                else
                {
                    m_objLogFile.LogError(CLASS_NAME, "GetUIDList", "Uid list is empty");
                }

                // This is the normal exit. The Out log below is reached only after an exception,
                // when whatever part of the map was built is returned.
                return dic_UidList;
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, " [GetUIDList] ", exp);
            }

            m_objLogFile.LogInformation(CLASS_NAME + " [GetUIDList] Out GetUIDList method");
            return dic_UidList;
        }


        /// <summary>
        /// Re-parses both date strings with Convert.ToDateTime and replaces each one in the command
        /// with its dd-MMM-yyyy form: a two-digit day, the current culture's abbreviated month name
        /// and a four-digit year. If either parse throws, the error is logged and the command is
        /// left unchanged, so the resend repeats the original text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModifyMonthForamt(ref ReceiveResponseParams f_params, string p_fromDate, string p_toDate)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " [GetUIDList] IN ModifyMonthForamt method");
            try
            {
                DateTime tmpFromDate = Convert.ToDateTime(p_fromDate);
                DateTime tmpToDate = Convert.ToDateTime(p_toDate);

                string newFromDate = tmpFromDate.ToString("dd-MMM-yyyy");
                string newToDate = tmpToDate.ToString("dd-MMM-yyyy");

                f_params.command = f_params.command.Replace(p_fromDate, newFromDate);
                f_params.command = f_params.command.Replace(p_toDate, newToDate);
            }
            catch (Exception innerExp)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ModifyMonthForamt] ", innerExp);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " [GetUIDList] Out ModifyMonthForamt method");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getMailFlag(string ResultString)
        {
            // A null ResultString throws inside the try; the error is logged and null is returned.
            string flag = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " getMailFlag In getMailFlag Method.");

                // Both checks are the same and set "read" when \Seen is present. Otherwise the
                // result stays null.
                if (ResultString.Contains(@"\Seen"))
                {
                    flag = "read";
                }


                if (ResultString.Contains(@"\Seen"))
                {
                    flag = "read";
                }
            }
            catch (Exception innerExp)
            {
                m_objLogFile.LogError(CLASS_NAME, " [getMailFlag] ", innerExp);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " getMailFlag Out getMailFlag Method.");
            return flag;
        }

        /// <summary>
        /// Maps the downloaded EML file into a mail item and
        /// records it in the mail list of its folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mail ProcessMail(string emlFileName, string folderName, MailID mailid
                                                , bool raiseEvent
                                                , AttachFilterOptions filterOption
                                                , bool DownloadOnlyHeaders,
                                                MailManipulator mailProcessing, out bool IsSuccess
                                                , bool IsProperDownloaded , string uid)
        {
            Mail attachment = null;
            string outStr = null;
            IsSuccess = false;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail In ProcessMail Method.");
                // On stop, the method returns null with IsSuccess false before the file is
                // touched.
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    IsSuccess = false;
                    return null;
                }

                Chilkat.Email mimeMsg = new Chilkat.Email();
                // When it loads, the message is saved back to the same file, so the EML on disk is
                // rewritten in Chilkat's output form before the mapping below reads it.
                if (mimeMsg.LoadEml(emlFileName))
                    mimeMsg.SaveEml(emlFileName);

                mimeMsg.Dispose();
                mimeMsg = null;

                // The manipulator's mail item gets its ID, EML path and IPM_NOTE class before
                // MailHeaderPropertiesMapping fills in the rest from the file.
                mailProcessing.m_objMail.m_objMailID = mailid;
                mailProcessing.m_objMail.m_strEMLFilePath = emlFileName;

                mailProcessing.m_objMail.m_objIPMClassType = IPMClassType.IPM_NOTE;

                mailProcessing.MailHeaderPropertiesMapping(emlFileName, 
                                                                    folderName, 
                                                                    m_DestinationPath, 
                                                                    filterOption);

                // The mapped item is taken out of the manipulator, which no longer references it,
                // and then gets its MD5 and folder path.
                attachment = mailProcessing.m_objMail;

                mailProcessing.m_objMail = null;

                string md5Value = mailProcessing.GetMD5Value(attachment);
                attachment.MD5 = md5Value;

                attachment.m_strFolderPath = folderName;

                md5Value = null;
                outStr = mailid.GetUniqueID();

                MailEntry tmpMailEntry;
                // A mail is recorded only when its folder ID is already in m_folderList, which
                // generateFolderObject fills. Otherwise nothing is recorded, yet IsSuccess is
                // still set to true. An existing key keeps its entry, so a mail processed twice is
                // stored once under mailid.GetUniqueID().
                if (m_folderList.ContainsKey(mailid.m_objFolderID.m_strFolderID))
                {
                    if (m_folderList[mailid.m_objFolderID.m_strFolderID].MailList == null)
                    {
                        m_folderList[mailid.m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();
                    }


                    //If Mail id already exists do not add it again
                    if (!m_folderList[mailid.m_objFolderID.m_strFolderID].MailList.ContainsKey(outStr))
                    {
                        tmpMailEntry = new MailEntry();
                        tmpMailEntry.EmlFileName = emlFileName;
                        tmpMailEntry.IsproperDownloaded = IsProperDownloaded;
                        tmpMailEntry.Mail_Uid = uid;

                        m_folderList[mailid.m_objFolderID.m_strFolderID].MailList.Add(outStr, tmpMailEntry);
                        tmpMailEntry = null;
                    }
                }
                // IsSuccess becomes true only when no step threw. After a failure past the
                // mapping, the partly filled item is still returned with IsSuccess false.
                IsSuccess = true;
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ProcessMail] ", exp);
            }

            mailProcessing = null;
            outStr = null;
            m_objLogFile.LogInformation(CLASS_NAME + " ProcessMail Out ProcessMail Method.");
            return attachment;
        }

        /// <summary>
        /// Invoked for event handling to generic sender
        /// </summary>
        /// <param name="p_obj"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_objMailManipulator_eGetAttachment(object p_obj)
        {
            // While stopping, the stop code is set and the item is not passed on to
            // m_AttachmentFound.
            if (m_bStopProcess)
            {
                LastErrorCode = ErrorCode_Messages.StoppedByUser;
                return;
            }

            if (m_AttachmentFound != null)
                m_AttachmentFound(p_obj);
        }

        /// <summary>
        /// True for printable ASCII, space (0x20) through tilde (0x7E). IMAP modified UTF-7 writes
        /// these as they are, apart from '&amp;'.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool isPrintable(char c)
        {
            return c >= '\x20' && c <= '\x7e';
        }

        /// <summary>
        /// A run of non-printable characters in IMAP modified UTF-7: .NET UTF-7 with '/' as ','
        /// and '+' as '&'.
        /// </summary>
        private static string ToModifiedUTF7Run(string run)
        {
            // For example, a run holding only U+00E9 comes out of .NET as +AOk- and becomes &AOk-
            // after the swaps.
            return System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF7.GetBytes(run)).Replace('/', ',').Replace('+', '&');
        }

        /// <summary>
        /// Convert folder name string in EncodedModifiedUTF7
        /// </summary>
        /// <param name="text"></param>
        /// <returns> returns encoded modified UTF7 string </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string encode(string text)
        {
            bool unmodified = true;
            System.Text.StringBuilder result = null;
            System.Text.StringBuilder buf = null;

            try
            {
                // The first pass returns text untouched when every character is printable and none
                // is '&'. "Sent Items" comes back unchanged, while "A&B" goes through the second
                // pass and becomes "A&-B".
                for (int j = 0; unmodified && j < text.Length; j++)
                {
                    unmodified = isPrintable(text[j]) && !(text[j] == '&');
                }
                if (unmodified)
                    return text;

                result = new System.Text.StringBuilder();
                buf = new System.Text.StringBuilder();
                for (int i = 0; i < text.Length; i++)
                {
                    char ch = text[i];
                    if (isPrintable(ch))
                    {
                        if (buf.Length > 0)
                        {
                            // A run of non-printable characters ends here. A run still held in
                            // buf when the loop ends is appended after it.
                            result.Append(ToModifiedUTF7Run(buf.ToString()));
                            buf = new System.Text.StringBuilder();
                        }
                        // '&' opens an encoded run in modified UTF-7, so a literal one is written
                        // as "&-".
                        if (ch == '&')
                            result.Append("&-");
                        else
                            result.Append(ch);
                    }
                    else
                    {
                        // Non-printable characters, which include every non-ASCII character,
                        // gather in buf so that a whole run is encoded as one sequence.
                        buf.Append(ch);
                    }
                }
                if (buf.Length > 0)
                {
                    result.Append(ToModifiedUTF7Run(buf.ToString()));
                }
            }
            catch (Exception)
            {
                // The exception is not logged here because some folder
                // name formats raise it repeatedly and inflate the log size.
            }
            buf = null;

            return result.ToString();
        }



        /// <summary>
        /// Turns an IMAP folder path with '/' separators into a Folder, creating its parents first
        /// through recursion. Each folder is cached in m_folderList under the MD5 hex of its raw
        /// path. Returns the cached FolderID when the path is already known, and null for an empty
        /// path or on stop. Otherwise it returns the new FolderID after raising m_FolderFound.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FolderID generateFolderObject(string FolderPath)
        {
            int length = 0;
            string parentFolder = null;
            Folder newFolder = null;
            FolderID nFolderID = null;
            FolderID ParentFolderID = null;
            string folderName = null;
            FolderContainEntry tempFolderContinEntry = null;
            string folderID = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " generateFolderObject In generateFolderObject method.");
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    return null;
                }

                if (string.IsNullOrEmpty(FolderPath))
                    return null;

                // The same raw path always yields the same ID, which is what the cache lookup
                // below relies on.
                folderID = createMD5Hash(FolderPath);

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    return null;
                }

                if (m_folderList.ContainsKey(folderID))
                {
                    tempFolderContinEntry = m_folderList[folderID];
                    if (tempFolderContinEntry != null)
                    {
                        return tempFolderContinEntry.foder.m_objFolderID;
                    }
                }


                // Example: "INBOX/Work/Reports" has its last '/' at index 10, giving parent
                // "INBOX/Work" and name "Reports". A path with no '/' or starting with '/' leaves
                // length at 0, so it has no parent and the whole path is its name.
                if (FolderPath.Contains("/"))
                {
                    //Splits the folder names if it has "/"
                    length = FolderPath.LastIndexOf("/");
                }
                if (length > 0)
                {
                    //Removes the head of the folders i.e., Root folder and so on.
                    parentFolder = FolderPath.Substring(0, length);
                }

                //Actual folder name
                if (length > 0)
                {
                    folderName = FolderPath.Substring(length + 1);
                }
                else
                {
                    folderName = FolderPath;
                }

                string decodedStr = null;
                // FromModifiedUTF7String decodes the server's encoded name; an empty result keeps
                // the raw name.
                decodedStr = FromModifiedUTF7String(folderName);

                if (!string.IsNullOrEmpty(decodedStr))
                {
                    folderName = decodedStr;
                }

                //Ready for inserting folder detail into DB

                nFolderID = new FolderID(m_objMailbox.m_objMailboxID.m_strReaderID, m_objMailbox.m_objMailboxID.m_strMailboxID, folderID, FolderType.Other);

                // The recursion goes up one level per call until it reaches a path with no parent.
                // There the null parent makes the folder hang directly under the mailbox ID. A
                // parent already cached ends the recursion early.
                ParentFolderID = generateFolderObject(parentFolder);

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    return null;
                }



                if (ParentFolderID == null)
                {
                    newFolder = new Folder(nFolderID, m_objMailbox.m_strMailboxName, m_objMailbox.m_objMailboxID.m_strMailboxID, folderName);
                }
                else
                {
                    newFolder = new Folder(nFolderID, m_objMailbox.m_strMailboxName, ParentFolderID.m_strFolderID, folderName);
                }
                newFolder.m_FolderType = FolderType.Other;
                if (FolderPath.Contains("/"))
                {
                    //Splits the folder names if it has "/"
                    length = FolderPath.LastIndexOf("/");
                }
                // The display path uses the whole decoded path with '/' turned into '\'. Example:
                // mailbox "Mail" and path "INBOX/Work" give \\Mail\INBOX\Work\.
                parentFolder = FolderPath;

                decodedStr = FromModifiedUTF7String(parentFolder);

                if (!string.IsNullOrEmpty(decodedStr))
                {
                    parentFolder = decodedStr;
                }

                if (parentFolder.Contains("/"))
                {
                    parentFolder = parentFolder.Replace("/", "\\");
                }
                newFolder.m_folderPath = "\\\\" + m_objMailbox.m_strMailboxName + "\\" + parentFolder + "\\";

                tempFolderContinEntry = new FolderContainEntry();
                tempFolderContinEntry.foder = newFolder;
                // The raw, still-encoded path is kept in double quotes, the form an IMAP command
                // takes for a mailbox name that may contain spaces.
                tempFolderContinEntry.DownloadFolderName = "\"" + FolderPath + "\"";

                // With an include list, a folder is cached only when its upper-cased decoded full
                // path is listed. A folder left out is not cached, so a later call rebuilds it and
                // raises m_FolderFound again, and ProcessMail records none of its mails. When
                // decoding gives an empty string, the folder is cached regardless.
                if (m_downLoadParams.IsIncludeFolders && !string.IsNullOrEmpty(decodedStr))
                {
                    if(m_downLoadParams.IncludeFoldrList.Contains(decodedStr.ToUpper()))
                        m_folderList.Add(nFolderID.m_strFolderID, tempFolderContinEntry);
                }
                else
                {
                    m_folderList.Add(nFolderID.m_strFolderID, tempFolderContinEntry);
                }

                if (m_FolderFound != null && !m_bStopProcess)
                    m_FolderFound(newFolder);
            }
            catch (Exception exp)
            {
                // An exception, such as Add meeting an ID already present, is logged, and the
                // FolderID built so far is still returned.
                m_objLogFile.LogError(CLASS_NAME, " [ generateFolderObject ] ", exp);
            }
            parentFolder = null;
            newFolder = null;
            ParentFolderID = null;
            folderName = null;
            tempFolderContinEntry = null;
            folderID = null;
            m_objLogFile.LogInformation(CLASS_NAME + " generateFolderObject Out generateFolderObject method.");
            return nFolderID;
        }

        /// <summary>
        /// This internal method is used to generate MD5 hash for the given parameter 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string createMD5Hash(string input)
        {
            // Returns the 32-character upper-case hex MD5 of the input's ASCII bytes. ASCII
            // encoding turns every non-ASCII character into '?', so paths differing only there
            // share a hash. A stop request mid-loop cuts the string short, and a failure returns
            // an empty string.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            try
            {
                MD5 md5 = System.Security.Cryptography.MD5.Create();

                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);

                for (int i = 0; i < hash.Length; i++)
                {
                    if (m_bStopProcess)
                        break;
                    sb.Append(hash[i].ToString("X2"));
                }
                inputBytes = null;
                hash = null;
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "createMD5Hash", exp);
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateTcpClient(int numOfAttempToCreateTCPClient)
        {
            string CLASS_METHOD_NAME = "[ CreateTcpClient ] ";

            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " In CreateTcpClient method.");
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    return;
                }

                // Only the first three attempts do anything; from the fourth on, m_tcpClient is
                // left as it is. Each attempt closes the previous connection first. The TcpClient
                // constructor connects synchronously, so a refused connection throws and is only
                // logged.
                if (numOfAttempToCreateTCPClient <= 3)
                {
                    closeTCPConnection();
                    m_tcpClient = new TcpClient(m_hostName, PortNumber);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD_NAME, exp);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " out CreateTcpClient method.");
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AuthenticateAndLogin(ref SslStream ssl)
        {
            string CLASS_METHOD_NAME = "[ AuthenticateAndLogin ] ";
            string str_MsgOut = null;
            bool success = false;
            ReceiveResponseParams rparam = null;
            int AttemptToAuthenticateCnt = 0;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " In AuthenticateAndLogin method.");
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    return false;
                }
                 // The TLS handshake is tried at most twice. Both calls pass 1, which is within
                 // AuthenticateASClient's limit but below its logging threshold, so handshake
                 // errors here are not logged.
                 bool authenticatSuccess = AuthenticateASClient(ref ssl, 1);
                 if (authenticatSuccess == false)
                 {
                     AttemptToAuthenticateCnt++;
                     if (AuthenticateASClient(ref ssl, 1))
                     {
                         authenticatSuccess = true;
                         AttemptToAuthenticateCnt = RETRY_DOWNLOADING_COUNT;
                     }
                 }


                if (authenticatSuccess == true)
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " AuthenticateASClient authenticate host successfully" );
                    rparam = new ReceiveResponseParams();
                    // An empty command sends nothing and only reads, so the server greeting is
                    // consumed before LOGIN and the next read takes the LOGIN reply.
                    rparam.command = "";
                    rparam.ssl = ssl;
                    rparam.bAppendDataTofile = false;
                    receiveResponse(rparam);
                    rparam = null;

                    rparam = new ReceiveResponseParams();
                     // The user name is sent unquoted and the password as an IMAP quoted string,
                     // escaped by EscapeImapQuoted.
                     rparam.command = "$ LOGIN " + m_sUserName + " " + "\"" + EscapeImapQuoted(m_sPassword) + "\"" + "\r\n";
                    rparam.ssl = ssl;
                    rparam.bAppendDataTofile = false;
                    str_MsgOut = receiveResponse(rparam);
                    // A failed login sets LoginFailed. A failed handshake returns false and leaves
                    // LastErrorCode as it was.
                    success = chkForSuccessfulResponse(str_MsgOut);

                    if (success == false)
                    {
                        m_objLogFile.LogInformation(CLASS_METHOD_NAME + " ::::Error Set as : :: LoginFailed");
                        LastErrorCode = ErrorCode_Messages.LoginFailed;
                        m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " Login Failed ");
                    }
                    else
                    {
                        m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " Login successfully");
                    }
                }
                else
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " AuthenticateASClient failed");
                   
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD_NAME, exp);
            }
            str_MsgOut = null;
            m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " Out AuthenticateAndLogin method.");
            return success;
        }

        private static string EscapeImapQuoted(string value)
        {
            // Backslashes are doubled before quotes are escaped; the other order would double the
            // backslash just added for each quote. Example: a"b\c becomes a\"b\\c. Null or empty
            // input is returned as is.
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool chkForSuccessfulResponse(string response)
        {
            // A response containing "$ OK" or the word Success anywhere counts as success; null or
            // empty counts as failure.
            if (!string.IsNullOrEmpty(response))
            {
                if (response.Contains("$ OK") ||
                    response.Contains("Success")
                    || response.Contains("$ OK AUTHENTICATE"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                return false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AuthenticateASClient(ref SslStream sslStream, int AttemptToAuthenticateCnt)
        {
            bool isAuthenticated = false;

            try
            {
                // The callback is created once and kept in m_RemoteCertificateValidationCallback,
                // then assigned to the process-wide ServicePointManager on every call.
                if (m_RemoteCertificateValidationCallback == null)
                {
                    m_RemoteCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                }
                System.Net.ServicePointManager.ServerCertificateValidationCallback = m_RemoteCertificateValidationCallback;
                m_objLogFile.LogInformation(CLASS_NAME + "  --AuthenticateASClient-- In AuthenticateASClient method.");
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    return false;
                }
                // Counts above 4 skip the handshake and return false. Handshake errors are logged
                // only for counts of 4 or more, so lower counts fail silently.
                if (AttemptToAuthenticateCnt <= 4)
                {
                    sslStream.AuthenticateAsClient(m_hostName);
                    isAuthenticated = true;
                }
            }
            catch (Exception exp)
            {
                if (AttemptToAuthenticateCnt >= 4)
                {
                    m_objLogFile.LogError(CLASS_NAME, " AuthenticateASClient ", exp);
                }
            }
            m_objLogFile.LogInformation(CLASS_NAME + "  --AuthenticateASClient-- out AuthenticateASClient method.");
            return isAuthenticated;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string receiveResponse(ReceiveResponseParams responseParams)
        {
            string CLASS_METHOD_NAME = "[ receiveResponse ]";
            byte[] byteText;

            try 
            {

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.StoppedByUser;
                    return null;
                }

                // After a stop, a dropped connection, failed authentication or going offline, the
                // method returns null without sending anything.
                if (LastErrorCode == ErrorCode_Messages.NetConnectionDropped
                   || LastErrorCode == ErrorCode_Messages.AuthenticationFailed)
                    return null;

                if (!m_bInternetConnection)
                    return null;

                // An empty command skips the write, and the call only reads, as for the server
                // greeting.
                if (responseParams.command != "")
                {
                    if (m_tcpClient.Connected && responseParams.ssl.CanWrite)
                    {
                        // The command goes out as ASCII bytes, so any non-ASCII character is sent
                        // as '?'.
                        byteText = System.Text.Encoding.ASCII.GetBytes(responseParams.command);
                        if (responseParams.ssl.CanWrite)
                            responseParams.ssl.Write(byteText, 0, byteText.Length);

                    }
                    else
                    {
                        m_objLogFile.LogInformation("tcp connection is not available so set  responseParams.result  is false.");
                        responseParams.result = false;
                        return null;
                    }
                }

                responseParams.ssl.Flush();

                // let's receive response
                if (responseParams.command != "")
                {
                    // chkforOK_MSG is true for sent commands and false for a read-only call. The
                    // reply text is whatever GetDownloadedString leaves in DownloadingString,
                    // which this method returns, and result is set to false on any exception.
                    responseParams.chkforOK_MSG = true;
                }
                else
                {
                    responseParams.chkforOK_MSG = false;

                }
               
                bool isCompleteDataDownload = false;
                GetDownloadedString(responseParams, out isCompleteDataDownload);

            }
                catch (Exception exp)
                {
                    responseParams.result = false;
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD_NAME, exp);
                }
            byteText = null;
            m_objLogFile.LogInformation(CLASS_NAME + " " + CLASS_METHOD_NAME + " Out receiveResponse Method.");
            return responseParams.DownloadingString;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkInternet()
        {
            try
            {
                // When InternetConnectionCheck fails, up to three rounds each set
                // NetConnectionDropped, report status 1 through m_SetLastErrorCode and wait ten
                // seconds before checking again, about thirty seconds in all. On recovery it sets
                // Success, reports 0 and stops. If all three rounds fail, the code stays
                // NetConnectionDropped, and GetUIDList and receiveResponse return null without
                // sending.
                if (!InternetConnectionCheck())
                {
                    int attemps = 0;
                    int connectionStatus = 1;
                    bool connected = false;
                    while (!connected && attemps < 3)
                    {
                        try
                        {
                            if (connectionStatus == 1)
                            {
                                LastErrorCode = ErrorCode_Messages.NetConnectionDropped;
                            }

                            if (m_SetLastErrorCode != null)
                                m_SetLastErrorCode(connectionStatus);
                            Thread.Sleep(10 * 1000);

                            if ((connected = InternetConnectionCheck()) == true)
                            {
                                connectionStatus = 0;
                                if (connectionStatus == 0)
                                {
                                    LastErrorCode = ErrorCode_Messages.Success;
                                }
                                if (m_SetLastErrorCode != null)
                                    m_SetLastErrorCode(connectionStatus);

                                break;
                            }
                            attemps = attemps + 1;
                        }
                        catch (Exception exp2)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "checkInternet()  loop  ::", exp2);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "checkInternet", exp);
            }
        }
    }
}
