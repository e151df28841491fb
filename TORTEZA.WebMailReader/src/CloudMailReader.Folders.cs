/*
 * Reads IMAP-style tagged responses (tag "$") from an SslStream, turns a LIST reply into folder
 * names, decodes modified UTF-7 names, and drives the download and processing of folders and
 * single mails. DownloadSelectedFolderMails opens and authenticates a connection, then passes the
 * folder's resume point to DownloadFolderMails. GetDownloadedString collects one response chunk by
 * chunk, then appends it to an .eml file or hands it back as text. processFolderItems and
 * GetMailList run each mail through ProcessMAIL and raise m_MailFound for each result. The methods
 * share m_bStopProcess, m_bPauseProcess, LastErrorCode and m_folderList, and they pulse
 * m_StopingEvent while a pause is on.
 */
using Logger;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;


namespace TORTEZA.WebMailReader
{
    public partial class CloudMailReader : ICloudReader
    {
        #region Downloading ::: [ GetDownloadedString1 ]

        /// <summary>
        /// Reads param.ssl in chunks of up to 1,024,000 bytes and joins them as ISO-8859-1 text
        /// until a "$ OK" status, an error status, repeated empty reads, a stop request or a
        /// network failure ends the loop. If param.bAppendDataTofile is set and the read stayed
        /// proper, the status trailer is stripped and the text is appended to param.fileName.
        /// Otherwise the text goes to param.DownloadingString. Results reach the caller only
        /// through the param flags: result, isMailProper, isForceFullyCloseConnection and
        /// RetryDownloading.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void GetDownloadedString(ReceiveResponseParams param, out bool ReadMore)
        {
            var MethodName = "[ GetDownloadedString1 ] ";
            byte[] downloadBuffer;
            string output = null;
            StreamWriter writerWithOutUniCode = null;
            int Bytes = -1;
            // Only this line and the catch block assign ReadMore, and both set it to false.
            ReadMore = false;
            int bufferSize = 0;

            FileInfo dirAttach = null;
            StringBuilder res = new StringBuilder();
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " GetDownloadedString In GetDownloadedString Method.");
                // The return value is ignored here; the two checks below read LastErrorCode and
                // m_bInternetConnection instead.
                InternetConnectionCheck();
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return;
                }
                if (LastErrorCode == ErrorCode_Messages.NetworkNorAvaliable || LastErrorCode == ErrorCode_Messages.DownloadBreakdown)
                    return;
                if (!m_bInternetConnection)
                    return;
                bufferSize = 1024000;
                downloadBuffer = new byte[bufferSize];
                // Each pass checks the stop flag, the error code and the connection again before
                // it reads, so a stop or a network loss set during a slow read takes effect on the
                // next pass.
                while (param.ssl.CanRead)
                {
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        break;
                    }
                    if (LastErrorCode == ErrorCode_Messages.NetworkNorAvaliable || LastErrorCode == ErrorCode_Messages.DownloadBreakdown)
                        break;
                    if (param.ssl.CanRead)
                    {
                        if (!InternetConnectionCheck())
                            break;

                        // Read may return fewer bytes than bufferSize, so one response usually
                        // takes several passes. Only the first Bytes entries of the buffer are
                        // decoded.
                        Bytes = param.ssl.Read(downloadBuffer, 0, bufferSize);

                    }

                    // When chkforOK_MSG is false, the loop stops after the first read and before
                    // the append below, so the bytes from that read are not kept in res.
                    if (param.chkforOK_MSG == false)
                        break;

                    if (Bytes > 0)
                    {
                        // ISO-8859-1 maps each byte to one character, so 8-bit and binary
                        // parts are written back byte for byte.
                        output = Encoding.GetEncoding("ISO-8859-1").GetString(downloadBuffer, 0, Bytes);

                        // Appending first lets the window below reach back into the previous read.
                        // Example: with 10 chars already held and Bytes = 5, res.Length becomes
                        // 15, so the window starts at 15 - 5 - 3 = 7 and is 8 long. That covers
                        // the last three old chars and all five new ones. On the very first read
                        // of 5 bytes, the start is max(0, -3) = 0 and the length is min(5, 8) = 5.
                        res.Append(output);
                        // The read is tested together with the end of the one before, so a
                        // status line split across two reads is still recognised. The tag "$" is
                        // matched as plain text, so a body that contains "$ OK" can end the read early.
                        if (res.ToString(Math.Max(0, res.Length - Bytes - 3), Math.Min(res.Length, Bytes + 3)).Contains("$ OK"))
                        {
                            break;
                        }
                        else if (output.Contains("$ BAD Invalid Arguments") || output.Contains("$ BAD ") || output.ToLower().Contains("$ no"))
                        {
                            // The error tests look only at the current chunk, not at the joined
                            // window, and run only when that window had no "$ OK". "$ no" is
                            // tested on a lowercased copy, so "$ NO" and "$ No" also match.
                            m_objLogFile.LogError(CLASS_NAME, "replyString ::  ", output);
                            param.result = false;
                            break;
                        }
                        else if (output.Contains("BYE [OVERQUOTA] Account exceeded command or bandwidth limits"))
                        {
                            m_objLogFile.LogError(CLASS_NAME, "replyString ::  ", output);
                            // Clearing isMailProper keeps the collected text out of the .eml file
                            // below; the text is stored in DownloadingString instead.
                            param.isMailProper = false;
                            break;
                        }
                        else if (output.Contains("* BYE System Error") || output.Contains("NO System Error (Failure)"))
                        {
                            m_objLogFile.LogError(CLASS_NAME, "replyString ::  ", output);
                            // The caller is asked to drop the connection, and the mail is marked
                            // improper so no file is written.
                            param.isForceFullyCloseConnection = true;
                            param.isMailProper = false;
                            break;
                        }


                    }
                    else
                    {
                        // An empty read on a connected client counts as one strike.
                        // m_NumberOf_Zero_Bytes_occur is a field, so strikes build up across calls
                        // and reset only when DETECT_BAD_DATA_ATTEMPT_COUNT is reached. A
                        // disconnected client, or a Bytes value still at -1 because nothing was
                        // read, ends the loop at once.
                        if (m_tcpClient.Connected && Bytes == 0)
                        {
                            m_NumberOf_Zero_Bytes_occur++;
                            if (m_NumberOf_Zero_Bytes_occur >= DETECT_BAD_DATA_ATTEMPT_COUNT)
                            {
                                m_NumberOf_Zero_Bytes_occur = 0;
                                m_objLogFile.LogError(CLASS_NAME, MethodName + "[Mail Skip because of zero bytes read::]", "");
                                param.isMailProper = false;
                                break;
                            }
                        }
                        else
                            break;
                    }

                    Array.Clear(downloadBuffer, 0, downloadBuffer.Length);
                }

                // Any failure flag sends the text to the else branch, so a partial or failed read
                // is still handed back in DownloadingString.
                if (param.bAppendDataTofile && param.isMailProper && param.result)
                {
                    m_objLogFile.LogInformation("in write eml file");

                    // Only the first of these variants that occurs is removed, and only at its
                    // last occurrence. The removal covers the closing ")" and the status text, so
                    // a CRLF after the status stays in the file. A reply ending ")\r\n$ OK
                    // Success" fails the first test because a CRLF sits between ")" and "$", so
                    // the second test handles it.
                    if (res.ToString().Contains(")$ OK Success"))
                        res = res.Remove(res.ToString().LastIndexOf(")$ OK Success"), (")$ OK Success").Length);
                    else if (res.ToString().Contains(")\r\n$ OK Success"))
                        res = res.Remove(res.ToString().LastIndexOf(")\r\n$ OK Success"), (")\r\n$ OK Success").Length);
                    else if (res.ToString().Contains(")\r\n$ OK UID FETCH completed"))
                        res = res.Remove(res.ToString().LastIndexOf(")\r\n$ OK UID FETCH completed"), (")\r\n$ OK UID FETCH completed").Length);

                    // Only the last "[THROTTLED]" marker is cut out.
                    if (res.ToString().Contains("[THROTTLED]"))
                        res = res.Remove(res.ToString().LastIndexOf("[THROTTLED]"), "[THROTTLED]".Length);

                    // A failure to create the directory is only logged. The StreamWriter below
                    // then throws into the outer catch, which marks the download for retry.
                    try
                    {
                        dirAttach = new FileInfo(param.fileName);
                        if (!dirAttach.Directory.Exists)
                            Directory.CreateDirectory(dirAttach.Directory.FullName);
                    }
                    catch (Exception e1)
                    {
                        m_objLogFile.LogError(CLASS_NAME, MethodName + "[while creating the directory at temporary]", e1);
                    }


                    // Append mode adds each call's text to the end of an existing file. Writing
                    // with ISO-8859-1 turns every char back into the byte it was read from.
                    writerWithOutUniCode = new StreamWriter(param.fileName, true, Encoding.GetEncoding("ISO-8859-1"));
                    writerWithOutUniCode.Write(res.ToString());
                    writerWithOutUniCode.Flush();
                    writerWithOutUniCode.BaseStream.Flush();
                    writerWithOutUniCode.Close();
                    writerWithOutUniCode.Dispose();

                    dirAttach = null;
                    writerWithOutUniCode = null;

                    // GetTotalMemory(false) does not force a collection first. The integer
                    // divisions give whole megabytes, so a heap of 500.9 MB counts as 500 and does
                    // not trigger GC.Collect.
                    if (GC.GetTotalMemory(false) / 1024 / 1024 > 500)
                        GC.Collect();

                    m_objLogFile.LogInformation("File Write successfully :: " + param.fileName);
                }
                else
                {
                    // This branch also runs when result or isMailProper is false, so the caller
                    // gets whatever was read before the stop.
                    param.DownloadingString = res.ToString();
                    m_objLogFile.LogInformation(CLASS_NAME + " " + MethodName + " " + System.Threading.Thread.CurrentThread.ManagedThreadId + " Log9");
                }


            }
            catch (Exception en)
            {
                // Any exception, including one from writing the file, marks the read as failed and
                // asks the caller to download again.
                m_objLogFile.LogError(CLASS_NAME, MethodName, en);
                downloadBuffer = null;
                param.result = false;
                ReadMore = false;
                param.RetryDownloading = true;
            }
            finally
            {
                res = null;
                downloadBuffer = null;
                output = null;
                writerWithOutUniCode = null;
            }
            m_objLogFile.LogInformation("Out GetDownloadString1 :: ");
        }

        #endregion


        /// <summary>
        /// Returns the ThrottleValue of the first m_ThrottleValueList entry whose
        /// StartTime..EndTime window, with both ends included, contains the current time. Example:
        /// at 12:00, an entry running from 09:00 to 17:00 wins if no earlier entry matches. With no
        /// list, an empty list or no matching entry, CalculateThrottleValue(0, 0) supplies the
        /// value. An exception is logged and the value held so far is returned, which starts at 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetThrottleValue()
        {
            int ThrottleValue = 0;
            bool isgeted = false;

            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " GetThrottleValue In GetThrottleValue Method.");
                if (m_ThrottleValueList != null && m_ThrottleValueList.Count > 0)
                {
                    foreach (var item in m_ThrottleValueList)
                    {
                        if ((item.StartTime <= DateTime.Now) && (DateTime.Now <= item.EndTime))
                        {
                            ThrottleValue = item.ThrottleValue;
                            isgeted = true;
                            break;
                        }
                    }
                    if (isgeted == false)
                    {
                        ThrottleValue = CalculateThrottleValue(0, 0);
                    }
                }
                else
                {
                    ThrottleValue = CalculateThrottleValue(0, 0);
                }
            }
            catch (Exception e1)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetThrottleValue", e1);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " GetThrottleValue Out GetThrottleValue Method.");

            return ThrottleValue;
        }




        #region " Convert To ModifiedUTF7 String "


        /// <summary>
        /// Decodes an IMAP modified UTF-7 mailbox name. Text outside "&amp;...-" runs is copied as
        /// is, and "&amp;-" becomes "&amp;". Each other run is read as modified base64 holding
        /// UTF-16 big-endian text. Example: "&amp;AOk-" gives "AOk", which decodes to the bytes 00
        /// E9 and then to "é".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FromModifiedUTF7String(string str)
        {
            // A name without "&" is returned unchanged even when a stop was requested. The stop
            // check returns null only for names that need decoding.
            if (str.Contains("&") == false)
            {
                return str;
            }
            if (m_bStopProcess)
            {
                LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                return null;
            }
            // Encoding.ASCII turns any non-ASCII char into '?', so the input is taken to be 7-bit,
            // as modified UTF-7 is.
            var bytes = Encoding.ASCII.GetBytes(str);
            var builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != '&')
                {
                    builder.Append((char)bytes[i]);
                    continue;
                }
                // A lone "&" at the end of the string throws FormatException to the caller.
                if (bytes.Length <= ++i)
                    throw new FormatException("incorrect form");
                if (bytes[i] == '-')
                {
                    builder.Append('&');
                    continue;
                }
                var unicode = new StringBuilder();
                // The inner loop stops with i on the closing '-', and the outer loop's i++ steps
                // past it. A run with no closing '-' takes in the rest of the string.
                for (; i < bytes.Length; i++)
                {
                    if (bytes[i] == '-')
                        break;
                    unicode.Append((char)bytes[i]);
                }
                builder.Append(FromModifiedUTF7(unicode.ToString()));
            }
            return builder.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string FromModifiedUTF7(string str)
        {
            // The decoded bytes are read as UTF-16 big-endian, two bytes per char.
            return Encoding.BigEndianUnicode.GetString(FromModifiedBase64(str));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private byte[] FromModifiedBase64(string str)
        {
            // Modified base64 uses ',' where standard base64 uses '/', and it omits the '='
            // padding, which is restored below.
            str = str.Replace(',', '/');
            // (4 - length) & 3 is the number of '=' needed to make the length a multiple of four.
            // Length 3 gives 1, 6 gives (-2) & 3 = 2 and 8 gives 0. Length 5 gives 3, which the
            // check below rejects.
            int padding = (4 - str.Length) & 3;
            // Base64 strings of length ≡ 1 (mod 4) are invalid
            if (padding == 4)
                return Convert.FromBase64String(str);
            if (padding == 3)
                throw new FormatException("incorrect form");
            // When padding is 0, an empty string is appended, so the text is decoded as it stands.
            return Convert.FromBase64String(str + new string('=', padding));
        }
        #endregion

        /// <summary>
        /// Sends LIST "" "*" through receiveResponse with file appending off, removes the known
        /// status trailers, splits the reply on "LIST" and adds one folder name per piece to
        /// mailBoxList. A piece with a quoted "/" delimiter is cut after the delimiter. Any other
        /// piece is split on a quoted one-char delimiter. Errors in a single piece are logged and
        /// that piece is skipped. An error in the request itself is logged and leaves the list as
        /// it was.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetAllFolders(SslStream ssl, ref List<string> mailBoxList)
        {
            var MethodName = " [ GetAllMailBoxes ] ";
            string[] strArray = null;
            string strReply = null;
            string testString = null;

            ReceiveResponseParams receiveParams = null;

            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " GetAllFolders In GetAllFolders method.");
                if (m_bStopProcess)
                    return;
                receiveParams = new ReceiveResponseParams();
                receiveParams.command = "$ LIST \"\" \"*\"\r\n";
                receiveParams.ssl = ssl;
                receiveParams.bAppendDataTofile = false;
                strReply = receiveResponse(receiveParams);

                m_objLogFile.LogInformation(CLASS_NAME + " Folders   Response is  :: " + strReply);
                // "$ OK Success" is removed wherever it occurs. The other trailers are removed
                // only when the reply ends with them, and each is checked after the earlier trims
                // have run.
                if (strReply.Contains("$ OK Success"))
                {
                    strReply = strReply.Replace("$ OK Success", "").Trim();
                }
                if (strReply.EndsWith("[THROTTLED]"))
                {
                    strReply = strReply.Replace("[THROTTLED]", "").Trim();
                }
                if (strReply.EndsWith("$ OK LIST completed"))
                {
                    strReply = strReply.Replace("$ OK LIST completed", "").Trim();
                }
                if (strReply.EndsWith("\r\n$ OK Completed\r\n"))
                {
                    strReply = strReply.Replace("\r\n$ OK Completed\r\n", "").Trim();
                }
                if (strReply.EndsWith("$ OK List completed.\r\n"))
                {
                    strReply = strReply.Replace("$ OK List completed.\r\n", "").Trim();
                }



                strReply = strReply.Trim();
                // For "* LIST (\HasNoChildren) "/" "INBOX"\r\n* LIST ..." the pieces are "* ",
                // then " (\HasNoChildren) "/" "INBOX"\r\n* ", and so on. Each piece carries the "*
                // " of the next line at its end, which is why '*' is trimmed below.
                strArray = Regex.Split(strReply, "LIST");

                foreach (string str in strArray)
                {



                    try
                    {
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                            break;
                        }
                        string folder = null;
                        if (str.Contains("\"/\""))
                        {
                            // Trace for the INBOX piece: the substring from the delimiter gives
                            // "/" "INBOX"\r\n* . Removing the delimiter and trimming gives
                            // "INBOX"\r\n*. TrimEnd('*') and Trim leave "INBOX" in quotes.
                            // TrimStart drops the opening quote, and the EndsWith check below cuts
                            // the closing one, which leaves INBOX.
                            folder = str.Substring(str.IndexOf("\"/\""));
                            folder = folder.Replace("\"/\"", "").Trim();
                            folder = folder.TrimEnd(new char[] { '*' });
                            folder = folder.Trim();
                            folder = folder.TrimStart(new char[] { '"' }); // TRIM FIRST SPECIAL CAHRACTER

                            if (folder.EndsWith("["))
                                folder = folder.Remove(folder.LastIndexOf("["), "[".Length).Trim();

                            // The last piece can still hold a tagged status line; its "$ OK" text
                            // is removed from the name.
                            if (folder.Contains("$ OK"))
                                folder = folder.Replace("$ OK", "").Trim();

                            if (folder.EndsWith("\""))
                            {
                                int i = folder.LastIndexOf("\"");
                                folder = folder.Substring(0, i);
                            }

                            // Unless all mail is requested, a folder is skipped when the text
                            // before its delimiter is exactly " (\All \HasNoChildren) ". Both
                            // spaces come from the split. Another order or an extra attribute
                            // keeps the folder.
                            if (m_downLoadParams.IsDownloadAll_MAIL == false)
                            {
                                testString = null;
                                testString = str.Substring(0, str.IndexOf("\"/\""));
                                if (" (\\All \\HasNoChildren) " == testString)
                                {
                                    continue;
                                }
                            }
                            mailBoxList.Add(folder);
                        }
                        else
                        {
                            folder = str;
                            // A piece that is exactly "*" holds no name.
                            if (folder.Equals("*"))
                                continue;
                            folder = folder.TrimEnd(new char[] { '*' });
                            // In this pattern '.' is a regex wildcard, so any one char between
                            // quotes splits the piece. A piece with no quoted delimiter, such as
                            // the leading "* ", yields one element, so Check[1] throws and the
                            // catch below logs and skips that piece.
                            string[] Check = Regex.Split(folder, "\".\"");
                            {
                                folder = Check[1];
                                folder = folder.Replace("\r\n", "");
                                folder = folder.Trim();
                                if (folder.EndsWith("*"))
                                {
                                    folder = folder.TrimEnd(new char[] { '*' });
                                }
                                folder = folder.Trim(new char[] { '"' });
                                mailBoxList.Add(folder);

                            }
                        }

                    }
                    catch (Exception e1)
                    {
                        m_objLogFile.LogError(CLASS_NAME, MethodName + "::foreach :: ", e1);
                    }

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            strArray = null;
            strReply = null;
            receiveParams = null;
            m_objLogFile.LogInformation(CLASS_NAME + " GetAllFolders Out GetAllFolders method.");
        }

        #region " Folder"                           

     
        /// <summary>
        /// Returns the count from processFolderItems, which is the number of mails handed to
        /// m_MailFound.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetFolderItems(GetParams p_objGetParams, FolderID p_objFolderIds)
        {
            var itemCount = processFolderItems(p_objGetParams, p_objFolderIds);
            return itemCount;
        }

        /// <summary>
        /// In a quick scan, downloads the folder with DownloadSelectedFolderMails and raises no
        /// mail events here, so it returns 0. Otherwise, it runs every mail key of the folder's
        /// MailList through ProcessMAIL and counts only the mails that are raised through
        /// m_MailFound. m_FolderItemsCompletion fires only when LastErrorCode is DownloadCompleted
        /// at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private uint processFolderItems(GetParams p_objGetParams, FolderID p_objFolderIds)
        {
            uint m_uiFolderItemsCnt = 0;
            Mail mail = null;
            MailID mailId = null;
            var folderComletion = new ClsFolderCompletion();
            try
            {
                if (m_downLoadParams.m_objScanType.Equals(ScanType.QUICK_SCAN))
                {
                    DownloadSelectedFolderMails(p_objFolderIds, p_objGetParams);
                }
                else
                {
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return m_uiFolderItemsCnt;
                    }
                    // An unknown folder id processes nothing, but the completion check below still
                    // runs on whatever LastErrorCode holds.
                    if (m_folderList.ContainsKey(p_objFolderIds.m_strFolderID))
                    {
                        if (m_folderList[p_objFolderIds.m_strFolderID].MailList == null)
                        {
                            // A null MailList returns at once, so no completion event is raised
                            // for it; the finally block still runs.
                            return 0;
                        }
                        foreach (string MailId in m_folderList[p_objFolderIds.m_strFolderID].MailList.Keys)
                        {
                            if (m_bStopProcess)
                                break;
                            mailId = null;
                            mailId = MailID.GetMailIDObject(MailId);

                            mail = ProcessMAIL(p_objGetParams, mailId);

                            if (mail != null && m_MailFound != null)
                            {
                                m_MailFound(mail);
                                m_uiFolderItemsCnt++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ProcessMail] ", e);
            }
            finally
            {
                // The event is created on first use. Set followed at once by Reset signals it
                // briefly and leaves it unsignaled, so a later WaitOne blocks again.
                if (m_bPauseProcess)
                {
                    if (m_StopingEvent == null)
                        m_StopingEvent = new ManualResetEvent(false);
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }
            }

            mail = null;
            mailId = null;
            folderComletion.m_objFolderID = p_objFolderIds;
            folderComletion.m_uiFolderItemsCnt = m_uiFolderItemsCnt;

            // After a finished quick scan, the folder's mail list is cleared unless server mails
            // are to be deleted, and LastDownloadedUID is set to "COMPLETED". On the next call,
            // DownloadSelectedFolderMails sees that marker and reports DownloadCompleted without
            // downloading again.
            if (m_downLoadParams.m_objScanType.Equals(ScanType.QUICK_SCAN))
            {

                if (LastErrorCode == ErrorCode_Messages.DownloadCompleted)
                {
                    if (m_FolderItemsCompletion != null)
                    {
                        m_FolderItemsCompletion(folderComletion);
                    }

                    if (m_downLoadParams.IsDeleteTheServerMails == false)
                        if (m_folderList[p_objFolderIds.m_strFolderID].MailList != null)
                            m_folderList[p_objFolderIds.m_strFolderID].MailList.Clear();
                    m_folderList[p_objFolderIds.m_strFolderID].LastDownloadedUID = "COMPLETED";

                }
            }
            else if (LastErrorCode == ErrorCode_Messages.DownloadCompleted)
            {
                if (m_FolderItemsCompletion != null)
                {
                    m_FolderItemsCompletion(folderComletion);
                }

            }

            return m_uiFolderItemsCnt;
        }

        /// <summary>
        /// Sets LastErrorCode to Other and copies the filter and throttle settings from the
        /// CloudGetParams. It then opens a TCP client, wraps it in an SslStream and logs in. Next
        /// it takes the mailbox name, resume UID and path from the folder's m_folderList entry and
        /// calls DownloadFolderMails. The finally block sets the outcome in LastErrorCode:
        /// DownloadCompleted only if the connection is still whole and no stop was requested.
        /// Otherwise it calls checkForConnection or keeps the error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool DownloadSelectedFolderMails(FolderID p_objFolderID, GetParams p_objGetParams)
        {
            SslStream ssl = null;
            FolderContainEntry dirInfo = null;
            string strMailBoxName = string.Empty;
            string LastDUID = string.Empty;
            string path = string.Empty;
            CloudGetParams cgParam = null;
            bool needtoCreation = false;
            bool Isconnected = false;
            bool isrestart = false;
            try
            {
                m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as : :: Other");
                LastErrorCode = ErrorCode_Messages.Other;


                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as ::: ErrorCode_Messages.DownloadingStopExplicitly");
                    LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    return false;
                }

                if (!InternetConnectionCheck())
                {
                    m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as ::: ErrorCode_Messages.NetworkNorAvaliable");
                    LastErrorCode = ErrorCode_Messages.NetworkNorAvaliable;
                    needtoCreation = true;
                    return false;
                }

                // A GetParams that is not a CloudGetParams throws InvalidCastException, which the
                // catch below logs. A null stays null and skips the copy, so the earlier
                // m_downLoadParams values stay in effect.
                cgParam = (CloudGetParams)p_objGetParams;
                if (cgParam != null)
                {
                    m_downLoadParams.FromFilterDate = cgParam.FromFilterDate;
                    m_downLoadParams.ToFilterDate = cgParam.ToFilterDate;
                    m_downLoadParams.IsUseTimeSloatThrottleList = cgParam.IsUseTimeSloatThrottleList;
                    m_downLoadParams.ThrottleValueList = cgParam.ThrottleValueList;
                    m_downLoadParams.DownloadOnlyHeaders = cgParam.DownloadOnlyHeaders;
                    m_downLoadParams.IsDeleteTheServerMails = cgParam.IsDeleteTheServerMails;
                    CalcualteThrottling();
                }

                CreateTcpClient(1);

                // Both timeouts are in milliseconds: 60000 when isUse_Max_Value is set,
                // RECEIVE_tIMEOUT otherwise. The SslStream read timeout below is set on its own.
                if (isUse_Max_Value)
                {
                    m_tcpClient.ReceiveTimeout = 60000;
                }
                else
                {
                    m_tcpClient.ReceiveTimeout = RECEIVE_tIMEOUT;
                }

                ssl = new SslStream(m_tcpClient.GetStream());
                //Give 120 seconds for ReadTimeout
                ssl.ReadTimeout = 120000;
                // AuthenticateAndLogin gets ssl by ref. Only after a successful login is the
                // stream stored in sslGlobalStream and the folder downloaded. A failed login
                // leaves Isconnected false, and the finally block then counts the connection as
                // lost.
                if (AuthenticateAndLogin(ref ssl))
                {
                    Isconnected = true;
                    sslGlobalStream = ssl;
                }
                if (Isconnected)
                {
                    // An unknown folder id throws KeyNotFoundException here, which is logged by
                    // the catch below.
                    dirInfo = m_folderList[p_objFolderID.m_strFolderID];
                    strMailBoxName = dirInfo.DownloadFolderName;
                    LastDUID = dirInfo.LastDownloadedUID;
                    path = dirInfo.foder.m_folderPath;
                    // An empty LastDownloadedUID starts the folder afresh. Any other value resumes
                    // the download from that UID, except the "COMPLETED" marker handled next.
                    if (string.IsNullOrEmpty(LastDUID))
                        isrestart = false;
                    else
                        isrestart = true;

                    // The return still passes through finally. With the connection whole, it sets
                    // DownloadCompleted again, or DownloadingStopExplicitly if a stop was
                    // requested meanwhile.
                    if (isrestart && LastDUID == "COMPLETED")
                    {
                        LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                        return true;
                    }

                    if (m_bStopProcess)
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as : :: DownloadingStopExplicitly");
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                        return false;
                    }
                    DownloadFolderMails(strMailBoxName, ssl, p_objFolderID, isrestart, LastDUID, path);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "DownloadSelectedFolderMails", ex);
            }
            finally
            {
                m_objLogFile.LogInformation("In Finally DownloadSelectedFolderMails");
                if (m_tcpClient != null)
                {
                    // ssl is read only after Isconnected is true, and Isconnected is set only once
                    // the SslStream exists and the login succeeded.
                    if (!(m_tcpClient.Connected && Isconnected && ssl.CanRead && ssl.CanWrite))
                    {
                        m_objLogFile.LogInformation("tcpClient.Connected :" + m_tcpClient.Connected + " Authenticated:" + Isconnected + " sslstream.CanRead:" + (ssl != null && ssl.CanRead) + " sslstream.CanWrite  : " + (ssl != null && ssl.CanWrite));
                        m_objLogFile.LogInformation("disconnected");
                        needtoCreation = true;
                    }
                }

                // A download that needs a restart or broke down keeps its code, unless the
                // connection is still there.
                if (LastErrorCode != ErrorCode_Messages.NeedtoRestartInternet && LastErrorCode != ErrorCode_Messages.DownloadBreakdown || m_bInternetConnection)
                {
                    // Because && binds tighter than ||, this block runs when the code is neither
                    // of those two, or when m_bInternetConnection is true. Example: the early
                    // NetworkNorAvaliable return comes here with needtoCreation true, so
                    // checkForConnection is called.
                    if (needtoCreation == true)
                    {
                        checkForConnection(ref m_tcpClient, ref ssl, false);
                    }
                    else if (!m_bStopProcess)
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as : :: DownloadCompleted");
                        LastErrorCode = ErrorCode_Messages.DownloadCompleted;
                    }
                    else
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails ::::Error Set as : :: DownloadingStopExplicitly");
                        LastErrorCode = ErrorCode_Messages.DownloadingStopExplicitly;
                    }
                }

                // Same pause pulse as in processFolderItems.
                if (m_bPauseProcess)
                {
                    if (m_StopingEvent == null)
                        m_StopingEvent = new ManualResetEvent(false);
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }
            }

            // true is also returned after a caught exception, so callers read the outcome from
            // LastErrorCode, not from this value.
            return true;
        }

        #endregion         

        #region " Mail "

   

        /// <summary>
        /// Returns the mail built by ProcessMAIL, or null when the mail is unknown, has no .eml
        /// file name or failed to process.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Mail GetMail(GetParams p_objGetParams, MailID p_objMailId)
        {
            return ProcessMAIL(p_objGetParams, p_objMailId);
        }

        /// <summary>
        /// Finds the mail's MailList entry under GetUniqueID() and reads its .eml file name, its
        /// download-status flag and its UID. It then builds a MailManipulator that carries a new
        /// Mail and the attachment handler and passes everything to ProcessMail with the folder
        /// path. A missing entry or an empty file name gives null. Exceptions, including the one
        /// from a null MailList, are logged and also give null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Mail ProcessMAIL(GetParams p_objGetParams, MailID p_objMailId)
        {
            Mail mail = null;
            string strTempEmlName = null;
            string uniqueid = null;
            MailManipulator eventhandler_mailmanipulator = null;
            AttachFilterOptions attachFilter = null;
            bool isProperDownloaded = false;
            string mailUid = null;
            bool is_document = false;
            try
            {

                if (m_bStopProcess)
                    return null;

                if (p_objGetParams != null)
                    attachFilter = p_objGetParams.AttachFilter;

                uniqueid = p_objMailId.GetUniqueID();
                if (m_folderList.ContainsKey(p_objMailId.m_objFolderID.m_strFolderID) && m_folderList[p_objMailId.m_objFolderID.m_strFolderID].MailList.ContainsKey(uniqueid))
                {
                    strTempEmlName = m_folderList[p_objMailId.m_objFolderID.m_strFolderID].MailList[uniqueid].EmlFileName;
                    isProperDownloaded = m_folderList[p_objMailId.m_objFolderID.m_strFolderID].MailList[uniqueid].IsproperDownloaded;
                    mailUid = m_folderList[p_objMailId.m_objFolderID.m_strFolderID].MailList[uniqueid].Mail_Uid;
                    if (string.IsNullOrEmpty(strTempEmlName))
                    {
                        return null;
                    }

                    eventhandler_mailmanipulator = new MailManipulator();
                    eventhandler_mailmanipulator.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);
                    eventhandler_mailmanipulator.m_objMail = new Mail();
                    eventhandler_mailmanipulator.m_objMail.m_objMailID = p_objMailId;
                    eventhandler_mailmanipulator.m_objMail.m_objIPMClassType = IPMClassType.E_MAIL;

                    int index1 = -1;
                    // The text after the last '-' in the mail id sets the read flag. Example:
                    // "123-1" gives UnRead = false, and "123-0" or any other suffix gives UnRead =
                    // true. An id with no '-' leaves UnRead at the value the new Mail starts with.
                    if (p_objMailId.m_strMailID.Contains("-"))
                        index1 = p_objMailId.m_strMailID.LastIndexOf("-");
                    if (index1 != -1)
                    {
                        string get_mail_ID = p_objMailId.m_strMailID.Substring(index1 + 1).Trim();
                        if (get_mail_ID.Equals("1"))
                            eventhandler_mailmanipulator.m_objMail.UnRead = false;
                        else
                            eventhandler_mailmanipulator.m_objMail.UnRead = true;
                        get_mail_ID = null;
                    }


                    is_document = false;
                    mail = ProcessMail(strTempEmlName, m_folderList[p_objMailId.m_objFolderID.m_strFolderID].foder.m_folderPath, p_objMailId, false, attachFilter, false, eventhandler_mailmanipulator, out is_document, isProperDownloaded, mailUid);
                }
            }
            catch (Exception e1)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ProcessMail] ", e1);
            }
            finally
            {
                if (m_bPauseProcess)
                {
                    if (m_StopingEvent == null)
                        m_StopingEvent = new ManualResetEvent(false);
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }
            }

            uniqueid = null;
            strTempEmlName = null;
            eventhandler_mailmanipulator = null;
            attachFilter = null;
            return mail;


        }


        /// <summary>
        /// Runs each id through ProcessMAIL in array order until a stop is requested, and counts
        /// only the mails raised through m_MailFound. p_objMailId must not be null: foreach over a
        /// null array throws, and this method does not catch it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint GetMailList(GetParams p_objGetParams, MailID[] p_objMailId)
        {

            uint processedMail = 0;
            Mail mail = null;
            foreach (var item in p_objMailId)
            {
                if (m_bStopProcess)
                    break;
                mail = ProcessMAIL(p_objGetParams, item);
                if (m_MailFound != null && mail != null)
                {
                    processedMail++;
                    m_MailFound(mail);
                }

            }
            // The pause pulse runs once, after the whole list has been processed or the loop was
            // stopped.
            if (m_bPauseProcess)
            {
                if (m_StopingEvent == null)
                    m_StopingEvent = new ManualResetEvent(false);
                m_StopingEvent.Set();
                m_StopingEvent.Reset();
            }
            return processedMail;
        }
        #endregion
    }
}
