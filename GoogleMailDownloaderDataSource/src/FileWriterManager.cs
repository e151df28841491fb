/*
 * Routes exported mail, contact, calendar and document items into output stores (EML, MBOX, PST,
 * MSG, Office365, IBMVerse) through writers loaded by reflection. The constructor reads writer DLL
 * names from SYSDLLPaths.xml, and CreateBackupFile loads the writer for the chosen output type
 * into m_objFileWriterMgr. writeFolder must register each folder in m_objAddedFolderList before
 * WriteEmailEntry sends an item to its per-format method. That method finds the folder there and
 * calls AddItem. Contact rows become vCard text or ContactItem objects, calendars become .ics
 * files split per event, and Release closes the writer at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


//outlook using
using Microsoft.Win32;
using System.Security.Principal;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using TORTEZA.Writer;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;
using GoogleMailDownloaderDataSource.Classes;
using DDay.iCal;
using DDay.iCal.Serialization.iCalendar;
using Logger;
using System.Diagnostics;
using System.Data;
using System.Text;

namespace GoogleMailDownloaderDataSource
{
    public class FileWriterManager
    {
        #region Private Variables
        /// <summary>
        /// Created in the constructor and used for every message this class records. Informational
        /// lines, such as DLL paths and load results, also go through LogError.
        /// </summary>
        private ExceptionLogger m_objExceptionLogger;
        /// <summary>
        /// Filled once from Path.GetInvalidFileNameChars. SaveSingleVCard replaces each of these
        /// characters with an underscore before it uses a contact's name as a .vcf file name.
        /// </summary>
        private char[] m_InvalidCharSet;
        #endregion

        #region Internal Members
        /// <summary>
        /// The writer that the next AddItem or AddFolder call goes to. CreateBackupFile sets it,
        /// and writeFolder and several write methods overwrite it with the m_UserNWriterObj entry
        /// for the folder's mailbox. Every call therefore uses whichever writer was assigned last,
        /// and a method that finds no mailbox entry keeps the previous one.
        /// </summary>
        internal IWriter m_objFileWriterMgr;
        /// <summary>
        /// Maps a normalized folder path to the Folder copy stored by writeFolder. The PST,
        /// Office365, IBMVerse and MBOX paths look an item's folder up here, so an item whose
        /// folder was never registered is not written. The CreateMailboxWriterParams overload of
        /// CreateBackupFile clears it.
        /// </summary>
        public Hashtable m_objAddedFolderList;
        /// <summary>
        /// Maps a writer's Name attribute from SYSDLLPaths.xml to its Dll attribute, which is a
        /// path relative to this assembly's folder. CreateBackupFile looks up the keys Microsoft
        /// Outlook, MBOX, MSG and Office365 and returns false when the needed key is absent.
        /// </summary>
        public Hashtable m_objWriterDLLList;
        /// <summary>
        /// Same shape as m_objWriterDLLList, but for Reader elements. LoadTheReaderDLLFromXML fills
        /// it from SYSReaderDLLPaths.xml.
        /// </summary>
        public Hashtable m_objReaderDLLList;

        /// <summary>
        /// Maps a key to an IWriter. The Outlook branch of CreateBackupFile adds the new writer
        /// under m_strFileName, while the write paths read it back using a folder's
        /// m_strMailboxName. Both values must match for that writer to be selected. Adding an
        /// existing key throws, which CreateBackupFile catches and reports as false.
        /// </summary>
        public Hashtable m_UserNWriterObj;
        /// <summary>
        /// Set from FILE_NAME in CreateBackupFile. It is used as
        /// DestinationFileNameWithoutExtension when contacts and calendar events are handed to the
        /// writer.
        /// </summary>
        private string m_strFileName;
        private string m_strDestinationPath;
        /// <summary>
        /// Output type chosen by the last CreateBackupFile call. WriteContactEntry and
        /// SaveSingleVCard read it to decide whether contacts also go to the Outlook or Office365
        /// writer.
        /// </summary>
        private DataSourceCommon.OUTPUT_MAILSTORE_TYPE m_strOutPutFileType;
        #endregion

        #region Events
        /// <summary>
        /// Raised with the original and new names when GetShortFilePathIfExceedsLongPath shortens a
        /// path. It is also relayed from the MSG writer's onExportFileNameChanged.
        /// </summary>
        public event FileNameChanged eFileNameChanged = null;
        /// <summary>
        /// Raised when a write fails and the target drive has under 10 whole MiB free. It is also
        /// relayed, once, from a writer's OnExportDriveFull through f_objPSTWriter_eOnDriveFull.
        /// </summary>
        public event OnDriveFull eOnDriveFull = null;

        /// <summary>
        /// Relays the writer's OnExportSuccess and OnExportFailure with a success flag. It is only
        /// raised after RegisterWriterevents has subscribed to the current writer.
        /// </summary>
        public event ExportSatus eveExportStatus = null;
        #endregion

        #region EventHandler
        /// <summary>
        /// Carries the item information reported by the writer and whether that item was exported
        /// successfully.
        /// </summary>
        public delegate void ExportSatus(ItemInfo p_objItemInfo, bool Sucess);
        public delegate void FileNameChanged(ExportFileInfo p_ExortFileInfoObj);
        public delegate void OnDriveFull();

        #endregion

        #region LockObject
        /// <summary>
        /// Guards the folder lookup and AddItem in the PST, Office365 and IBMVerse paths, and the
        /// Outlook writer registration. writeFolder, the MBOX and MSG paths and the contact methods
        /// run without it.
        /// </summary>
        private Object lockobj = new Object();
        #endregion

        #region Internal Members
        /// <summary>
        /// Name of the output type chosen by CreateBackupFile, taken from the enum's ToString.
        /// </summary>
        internal string f_WriterType = string.Empty;
        #endregion

        #region Private Members
        /// <summary>
        /// Date filter taken from OnWriteOutputFileFromUserName. The two dates are only replaced
        /// when IsFilter is true; otherwise they stay DateTime.MaxValue.
        /// </summary>
        private bool m_IsDateFilter=false;
        private DateTime m_ToDate = DateTime.MaxValue;
        private DateTime m_FromDate = DateTime.MaxValue;
        /// <summary>
        /// Set by the constructor to the temporary folder created beside this assembly.
        /// </summary>
        private string m_TempPath = string.Empty;
        private int m_Index;
        #endregion
        /// <summary>
        /// new bool() evaluates to false, so the flag starts cleared.
        /// </summary>
        public bool m_IsDemoVersion = new bool();

        #region Namepase Constructor
        /// <summary>
        /// Creates the collections first and the logger second, because LoadTheWriterDLLFromXML
        /// both fills m_objWriterDLLList and logs through m_objExceptionLogger. The load result and
        /// any exception are only logged, so a manager with an empty writer list is still
        /// constructed. CreateBackupFile then returns false for every output type that needs a DLL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileWriterManager()
        {
            m_InvalidCharSet = Path.GetInvalidFileNameChars();
            m_objAddedFolderList = new Hashtable();
            m_objWriterDLLList = new Hashtable();
            m_objReaderDLLList = new Hashtable();
            m_UserNWriterObj = new Hashtable();
            m_strFileName = string.Empty;
            m_strDestinationPath = string.Empty;
            m_ToDate =DateTime.MaxValue;
            m_FromDate= DateTime.MaxValue;
            m_TempPath = string.Empty;
            try
            {
                m_objExceptionLogger = new ExceptionLogger("FileWriterManager");
                // Reads SYSDLLPaths.xml from the assembly folder. Success and failure are both
                // recorded through LogError, the only method this class uses for messages.
                if (!LoadTheWriterDLLFromXML())
                {
                    m_objExceptionLogger.LogError("FileWriterManager", "FileWriterManager", "--->Unable To Load The DLL\n");
                }
                else
                {
                    m_objExceptionLogger.LogError("FileWriterManager", "FileWriterManager", "--->Success To Load The DLL\n");
                }

                // The temporary folder lives next to the executing assembly, so its location
                // follows the install directory. CreateDirectory runs only when the folder is
                // missing.
                string l_strDllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                m_TempPath = l_strDllPath + @"\TORTEZATemp";
                if (!Directory.Exists(l_strDllPath + @"\TORTEZATemp"))
                {
                    Directory.CreateDirectory(l_strDllPath + @"\TORTEZATemp");
                
                }
            }
            catch (System.Exception ex)
            {
                m_objExceptionLogger.LogError("FileWriterManager", "FileWriterManager", ex);
            }
        }
        #endregion

        #region Writing Contact to Outlook using Oath
        /// <summary>
        /// Writes one contact fetched through OAuth. The folder is found in m_objAddedFolderList
        /// under the contact's FoldePath, so writeFolder must have registered it first. For the
        /// Outlook type the contact goes to the writer chosen by the folder's mailbox name, and its
        /// temporary vCard is deleted afterwards. For any other type the temporary vCard is copied
        /// into a Contacts folder under the destination. Returns true only when AddItem succeeds or
        /// the copy completes; exceptions are logged and give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WriteConatctByoauth(TORTEZA.SysMessagingItems.ContactItem p_Conatct, DataSourceCommon.OUTPUT_MAILSTORE_TYPE p_BckType, string p_destpath)
        {
            string folderPath = "";
            TORTEZA.SysMessagingItems.Folder folder = null;
            bool retval = false;
            try
            {
                folderPath = p_Conatct.FoldePath;
                if (m_objAddedFolderList.ContainsKey(folderPath))
                {
                    folder = (TORTEZA.SysMessagingItems.Folder)m_objAddedFolderList[folderPath];
                    // Sets the registered folder's path back to the lookup key before the writer
                    // uses it, because other write methods rewrite m_folderPath on the shared
                    // Folder object.
                    folder.m_folderPath = folderPath;
                }

                if (DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Outlook == p_BckType)
                {
                    TORTEZA.Writer.CreateParams objParams = new TORTEZA.Writer.CreateParams();
                    objParams.objGenericMsgItem = p_Conatct;
                    objParams.DestinationFolderPath = folderPath;
                    if (m_UserNWriterObj.ContainsKey(folder.m_strMailboxName))
                    {
                        // Selects the writer registered for this mailbox. Without an entry, the
                        // previously assigned m_objFileWriterMgr is used.
                        m_objFileWriterMgr = (IWriter)m_UserNWriterObj[folder.m_strMailboxName];
                    }
                    retval=m_objFileWriterMgr.AddItem(folder, objParams);
                    // The temporary vCard is removed whatever AddItem returned, because its file
                    // has already been handed to the writer.
                    if (File.Exists(p_Conatct.VCardPath))
                        File.Delete(p_Conatct.VCardPath);
                }
                else
                {
                    string l_strTempFilePath = p_Conatct.VCardPath;

                    string l_strTempSingleVCardMailboxName = folder.m_strMailboxName;
                    // Fills Email1Address on the caller's contact object because that field
                    // becomes the file name. No address and FirstName Ann gives Ann.vcf; no first
                    // name either gives nosubject.vcf.
                    if (string.IsNullOrEmpty(p_Conatct.Email1Address))
                    {
                        if (string.IsNullOrEmpty(p_Conatct.FirstName))
                            p_Conatct.Email1Address = "nosubject";
                        else
                            p_Conatct.Email1Address = p_Conatct.FirstName;
                    }

                    string l_strDestinationPath = p_destpath + "\\" + l_strTempSingleVCardMailboxName + "\\Contacts";

                    if (!Directory.Exists(l_strDestinationPath))
                        Directory.CreateDirectory(l_strDestinationPath);

                    // Invalid file-name characters become underscores, and getNewFileSequence adds
                    // (1), (2) and so on when the name is taken. File.Copy without overwrite
                    // therefore never replaces an existing card.
                    string l_strDestFilePath = l_strDestinationPath + "\\" + removeInvalidCharsFromFileName(p_Conatct.Email1Address) + ".vcf";
                    l_strDestFilePath = getNewFileSequence(l_strDestFilePath);

                    // Without a temporary vCard path nothing is copied and the result stays false.
                    // On this branch the source file is left in place.
                    if (!string.IsNullOrEmpty(l_strTempFilePath))
                    {
                        File.Copy(l_strTempFilePath, l_strDestFilePath);
                        retval = true;
                    }

                }

            }
            catch (System.Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteConatctByoauth), ex);
            }
            return retval;
        }
        #endregion 

        #region Writing Document file by oauth
        /// <summary>
        /// Moves a downloaded document file into p_Destpath. The name is cleaned of invalid
        /// characters, and the names . and .. become _ and __ so they cannot refer to the current
        /// or parent folder. getNewFileSequence avoids replacing an existing file, and File.Move
        /// removes the source. Any exception gives false without logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WriteDocByOauth(TORTEZA.SysMessagingItems.DocumentItem p_DocItem, string p_Destpath)
        {
            bool retVal = false;
            try
            {
                String l_strDocFileName = removeInvalidCharsFromFileName(p_DocItem.FileName);
                if (l_strDocFileName == "." || l_strDocFileName == "..")
                {
                    l_strDocFileName = l_strDocFileName.Replace('.', '_');
                }
                String l_strDestFilePath = p_Destpath + "\\" + l_strDocFileName;
                l_strDestFilePath = getNewFileSequence(l_strDestFilePath);
                File.Move(p_DocItem.FilePath, l_strDestFilePath);
                retVal = true;
            }
            catch (System.Exception e)
            {
                retVal = false;
            }
            return retVal;
        }
        #endregion

        #region Newly Added Namespace From iLotus

        /// <summary>
        /// Turns each row of CONTACT_ENTRY_DATA into vCard 2.1 text, built in m_strData and cleared
        /// after every row. For the Office365 type the row is instead converted to a ContactItem
        /// and written through WriteEmailEntry into a Contacts folder. For other types
        /// SaveSingleVCard stores the card under DESTINATION_PATH and, for the Outlook type, passes
        /// it on. After all rows, an IsPSt run deletes the destination folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WriteContactEntry(OnWriteContactEntry p_objOnWriteContactEntry)
        {
            String m_strData = "";
            String l_strFullName = "";

            #region writing as VCard
            // Counts processed rows for the progress percentage computed near the end of each row.
            int l_intTickCounter = 0;

            System.Data.DataTable l_ContactImportTable = p_objOnWriteContactEntry.CONTACT_ENTRY_DATA;
            String m_strPath = p_objOnWriteContactEntry.DESTINATION_PATH;

            // The destination is created before any row is processed, so SaveSingleVCard can
            // create its files there.
            if (!Directory.Exists(m_strPath))
            {
                Directory.CreateDirectory(m_strPath);
            }

            if (l_ContactImportTable == null || m_strPath == string.Empty)
            {
                m_objExceptionLogger.LogError("FileWriterManager", "WriteContactEntry()", "The Destination Path Is Empty");
                return false;
            }

            //20151015-V14.0.0.19
            string l_strTrimBase = null;

            // A failure outside the per-row handler ends the loop, and the catch below then checks
            // free space on the destination drive.
            try
            {
                // loop through the XML
                foreach (DataRow dr in l_ContactImportTable.Rows)
                {
                    // Holds the file name for this row. Name sets it, E-mail Address replaces it,
                    // and UnknownName is used when neither column has a value.
                    l_strFullName = "";
                    // Every column below is read with the DataRow string indexer, which throws
                    // when the table has no such column. The row's catch then logs, discards the
                    // partial card and moves on, so the table must carry all of these columns.
                    try
                    {

                        // == BEGIN            | vCard Header required to support later versions of Outlook Contact Import
                        m_strData = m_strData + "BEGIN:VCARD";
                        // Each property is appended with Environment.NewLine in front of it. The
                        // card therefore ends with END:VCARD, followed by the single CRLF added at
                        // the end of the row.
                        m_strData = m_strData + Environment.NewLine + "VERSION:2.1";
                        // == END              | vCard Header required to support later versions of Outlook Contact Import

                        // == N                | Contact Name
                        if ((dr["Last Name"].ToString() != "") || (dr["First Name"].ToString() != "") || (dr["Middle Name"].ToString() != ""))
                        {
                            // N holds Last;First;Middle with trailing NUL characters removed. Last
                            // Lee, First Ann, an empty Middle and Title Dr give Lee;Ann;;Dr.
                            l_strTrimBase = dr["Last Name"].ToString().TrimEnd('\0') + ";" + dr["First Name"].ToString().TrimEnd('\0') + ";" + dr["Middle Name"].ToString().TrimEnd('\0');
                            string l_strTrim = "";
                            if (dr["Title"].ToString() != "")
                                l_strTrim = l_strTrimBase + ";" + dr["Title"].ToString().TrimEnd('\0');
                            else
                                l_strTrim = l_strTrimBase;
                            m_strData = m_strData + Environment.NewLine + "N;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTrim;
                        }

                        // == FN               | Outlook File As (Mandatory)
                        if (dr["Name"].ToString() != "")
                        {
                            // Encoding the name to UTF-16 and back returns the same text for a
                            // well-formed string. The name also becomes the row's file name unless
                            // an e-mail address follows.
                            System.Text.UnicodeEncoding enc = new System.Text.UnicodeEncoding();
                            string l_strTemp = dr["Name"].ToString().TrimEnd('\0');
                            l_strFullName = l_strTemp;
                            m_strData = m_strData + Environment.NewLine + "FN;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + enc.GetString(enc.GetBytes(l_strTemp));
                        }
                        // == X-WAB-GENDER     | Gender
                        if (dr["Gender"].ToString() != "")
                        {
                            // Gender is written as the raw column text in the X-WAB-GENDER
                            // property.
                            string p_strTemp = dr["Gender"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-WAB-GENDER:" + p_strTemp;
                        }

                        // == ORG              | Company and Department
                        if (dr["Company"].ToString() != "")
                        {
                            // ORG joins Company and Department with a semicolon. Department is not
                            // written when Company is empty, because the whole block depends on
                            // Company.
                            string l_strTemp = dr["Company"].ToString().TrimEnd('\0');
                            if (dr["Department"].ToString() != "")
                                l_strTemp = l_strTemp + ";" + dr["Department"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "ORG;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }

                        // == TITLE            | Job Title
                        if (dr["Job Title"].ToString() != "")
                        {
                            string l_strTemp = dr["Job Title"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TITLE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }

                        // == Phone Numbers    | Phone Numbers (Self-Explanatory)
                        if (dr["Business Phone"].ToString() != "")
                        {
                            // Each phone column becomes one TEL or X-MS-TEL line whose parameters
                            // name the kind of number. The value is the column text with trailing
                            // NULs removed, and an empty column produces no line.
                            string l_strTemp = dr["Business Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;WORK;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Home Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["Home Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;HOME;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Home Fax"].ToString() != "")
                        {
                            string l_strTemp = dr["Home Fax"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;HOME;FAX;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Mobile Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["Mobile Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;CELL;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Business Fax"].ToString() != "")
                        {
                            string l_strTemp = dr["Business Fax"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;WORK;FAX;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Pager"].ToString() != "")
                        {
                            string l_strTemp = dr["Pager"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;PAGER;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Other Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["Other Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Other Fax"].ToString() != "")
                        {
                            string l_strTemp = dr["Other Fax"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;FAX;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Assistant Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["Assistant Phone"].ToString().TrimEnd('\0');
                            // Assistant, callback, radio and TTY numbers use X-MS-TEL properties
                            // instead of standard TEL types.
                            m_strData = m_strData + Environment.NewLine + "X-MS-TEL;VOICE;ASSISTANT;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Callback Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["Callback Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-TEL;VOICE;CALLBACK;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Car Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["Car Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;CAR;VOICE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["ISDN Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["ISDN Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;ISDN;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Primary Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["Primary Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "TEL;PREF;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Radio Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["Radio Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-TEL;VOICE;RADIO;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["TTY_TDD Phone"].ToString() != "")
                        {
                            string l_strTemp = dr["TTY_TDD Phone"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-TEL;TTYTDD;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }

                        // The home ADR is emitted when POBox, Street, City, Country or Postal Code
                        // is filled; State is only included alongside them. The array gives
                        // POBox;;Street;City;State;Postal;Country. Street 1 Main, City Oslo,
                        // Postal 0150 and Country NO give ;;1 Main;Oslo;;0150;NO.
                        if ((dr["Home POBox"].ToString() != "") || (dr["Home Street"].ToString() != "") || (dr["Home City"].ToString() != "") || (dr["Home Country/Region"].ToString() != "") || (dr["Home Postal Code"].ToString() != ""))
                        {
                            string[] l_strArrayHomeAddress;
                            l_strArrayHomeAddress = new string[11];
                            l_strArrayHomeAddress[0] = dr["Home POBox"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[1] = ";;";
                            l_strArrayHomeAddress[2] = dr["Home Street"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[3] = ";";
                            l_strArrayHomeAddress[4] = dr["Home City"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[5] = ";";
                            l_strArrayHomeAddress[6] = dr["Home State"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[7] = ";";
                            l_strArrayHomeAddress[8] = dr["Home Postal Code"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[9] = ";";
                            l_strArrayHomeAddress[10] = dr["Home Country/Region"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "ADR;HOME;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + String.Concat(l_strArrayHomeAddress);
                        }

                        // The business address is tested on POBox, Street, City, State and Postal
                        // Code. It is written as ADR;WORK;PREF with the same field layout as the
                        // home address, and a failure inside drops only this line.
                        if ((dr["Business POBox"].ToString() != "") || (dr["Business Street"].ToString() != "") || (dr["Business City"].ToString() != "") || (dr["Business State"].ToString() != "") || (dr["Business Postal Code"].ToString() != ""))
                        {
                            try
                            {
                                string[] l_strArrayHomeAddress;
                                l_strArrayHomeAddress = new string[11];
                                l_strArrayHomeAddress[0] = dr["Business POBox"].ToString().TrimEnd('\0');
                                l_strArrayHomeAddress[1] = ";;";
                                l_strArrayHomeAddress[2] = dr["Business Street"].ToString().TrimEnd('\0');
                                l_strArrayHomeAddress[3] = ";";
                                l_strArrayHomeAddress[4] = dr["Business City"].ToString().TrimEnd('\0');
                                l_strArrayHomeAddress[5] = ";";
                                l_strArrayHomeAddress[6] = dr["Business State"].ToString().TrimEnd('\0');
                                l_strArrayHomeAddress[7] = ";";
                                l_strArrayHomeAddress[8] = dr["Business Postal Code"].ToString().TrimEnd('\0');
                                l_strArrayHomeAddress[9] = ";";
                                l_strArrayHomeAddress[10] = dr["Business Country/Region"].ToString().TrimEnd('\0');
                                m_strData = m_strData + Environment.NewLine + "ADR;WORK;PREF;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + String.Concat(l_strArrayHomeAddress);
                            }
                            catch (Exception ex)
                            {
                            }
                        }

                        // The other address uses the home address's test and layout, but is
                        // written as ADR;POSTAL.
                        if ((dr["Other POBox"].ToString() != "") || (dr["Other Street"].ToString() != "") || (dr["Other City"].ToString() != "") || (dr["Other Country/Region"].ToString() != "") || (dr["Other Postal Code"].ToString() != ""))
                        {
                            string[] l_strArrayHomeAddress;
                            l_strArrayHomeAddress = new string[11];
                            l_strArrayHomeAddress[0] = dr["Other POBox"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[1] = ";;";
                            l_strArrayHomeAddress[2] = dr["Other Street"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[3] = ";";
                            l_strArrayHomeAddress[4] = dr["Other City"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[5] = ";";
                            l_strArrayHomeAddress[6] = dr["Other State"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[7] = ";";
                            l_strArrayHomeAddress[8] = dr["Other Postal Code"].ToString().TrimEnd('\0');
                            l_strArrayHomeAddress[9] = ";";
                            l_strArrayHomeAddress[10] = dr["Other Country/Region"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "ADR;POSTAL;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + String.Concat(l_strArrayHomeAddress);
                        }
                        // == Email/URL        | Web Site and E-Mail Address
                        if (dr["Personal Web Page"].ToString() != "")
                        {
                            // The personal and business web pages become URL lines typed HOME and
                            // WORK.
                            string l_strTemp = dr["Personal Web Page"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "URL;HOME;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Business Web Page"].ToString() != "")
                        {
                            string l_strTemp = dr["Business Web Page"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "URL;WORK;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["E-mail Address"].ToString() != "")
                        {
                            string l_strTemp = dr["E-mail Address"].ToString().TrimEnd('\0');
                            // The untrimmed address replaces the Name value as the row's file
                            // name, so an address is preferred over a display name.
                            l_strFullName = dr["E-mail Address"].ToString();
                            m_strData = m_strData + Environment.NewLine + "EMAIL;PREF;INTERNET;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["Alternate Emails"].ToString() != "")
                        {
                            string l_strTemp = dr["Alternate Emails"].ToString().TrimEnd('\0');

                            String[] emailAddresses = l_strTemp.Split(';');

                            for (int j = 0; j < emailAddresses.Length; j++)
                            {
                                if (emailAddresses[j] != dr["E-mail Address"].ToString())
                                {
                                    m_strData = m_strData + Environment.NewLine + "EMAIL;INTERNET;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + emailAddresses[j].TrimEnd('\0');
                                }
                            }
                            m_strData = m_strData + Environment.NewLine + "EMAIL;INTERNET;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["IM Address"].ToString() != "")
                        {
                            string l_strTemp = dr["IM Address"].ToString().TrimEnd('\0');
                            // IM Address and Messaging Id both map to X-MS-IMADDRESS, so a row
                            // with both values gets two such lines.
                            m_strData = m_strData + Environment.NewLine + "X-MS-IMADDRESS;CHARSET=utf-8:" + l_strTemp;
                        }
                        // == Custom Fields    | Custom Fields as Key Value Pairs

                        if (dr["spouse"].ToString() != "")
                        {
                            // The test uses spouse and the read uses Spouse. DataTable column
                            // lookup falls back to a case-insensitive match, so both refer to the
                            // same column when only one such column exists.
                            string l_strTemp = dr["Spouse"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-SPOUSE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["sister"].ToString() != "")
                        {
                            string l_strTemp = dr["sister"].ToString().TrimEnd('\0');
                            // Relationship columns are written as X-MS-* properties named after
                            // the column, each only when its text is non-empty.
                            m_strData = m_strData + Environment.NewLine + "X-MS-SISTER;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["relative"].ToString() != "")
                        {
                            string l_strTemp = dr["relative"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-RELATIVE;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["referred-by"].ToString() != "")
                        {
                            string l_strTemp = dr["referred-by"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-REFERRED-BY;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["partner"].ToString() != "")
                        {
                            string l_strTemp = dr["partner"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-PARTNER;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["parent"].ToString() != "")
                        {
                            string l_strTemp = dr["parent"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-PARENT;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["mother"].ToString() != "")
                        {
                            string l_strTemp = dr["mother"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-MOTHER;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["manager"].ToString() != "")
                        {
                            string l_strTemp = dr["manager"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-MANAGER;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["friend"].ToString() != "")
                        {
                            string l_strTemp = dr["friend"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-FRIEND;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["father"].ToString() != "")
                        {
                            string l_strTemp = dr["father"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-FATHER;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["domestic-partner"].ToString() != "")
                        {
                            string l_strTemp = dr["domestic-partner"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-DOMESTIC-PARTNER;CHARSET=utf-8:" + l_strTemp;
                        }

                        if (dr["Children"].ToString() != "")
                        {
                            string l_strTemp = dr["Children"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-CHILDREN;CHARSET=utf-8:" + l_strTemp;
                        }
                        if (dr["brother"].ToString() != "")
                        {
                            string l_strTemp = dr["brother"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-BROTHER;CHARSET=utf-8:" + l_strTemp;
                        }

                        if (dr["assistant"].ToString() != "")
                        {
                            string l_strTemp = dr["assistant"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-ASSISTANT;CHARSET=utf-8:" + l_strTemp;
                        }

                        // == Attributes       | Attributes per Vcard specification (Birthday, Anniversary, URL, Notes)

                        if (dr["Birthday"].ToString() != "")
                        {
                            try
                            {
                                // BDAY is written as year-month-day with month and day padded to
                                // two digits, so 5 March 1980 becomes 1980-03-05. An unparseable
                                // value makes Convert.ToDateTime throw; the catch logs it and the
                                // card continues without BDAY.
                                DateTime l_dtTemp = Convert.ToDateTime(dr["Birthday"]);
                                m_strData = m_strData + Environment.NewLine + "BDAY:" + l_dtTemp.Year + "-" + (l_dtTemp.Month.ToString().Length == 2 ? string.Concat(l_dtTemp.Month) : ("0" + l_dtTemp.Month)) + "-" + l_dtTemp.Day.ToString("00");
                            }
                            catch (Exception ex)
                            {
                                m_objExceptionLogger.LogError("FileWriterManager", "WriteContactEntry()", "--->Unable To Load The DLL\n");
                            }
                        }

                        if (dr["Anniversary"].ToString() != "")
                        {
                            try
                            {
                                DateTime l_dtTemp = Convert.ToDateTime(dr["Anniversary"]);
                                // Anniversary goes to X-MS-ANNIVERSARY, with the month padded as
                                // for BDAY. A bad date drops only this line.
                                m_strData = m_strData + Environment.NewLine + "X-MS-ANNIVERSARY:" + l_dtTemp.Year + "-" + (l_dtTemp.Month.ToString().Length == 2 ? string.Concat(l_dtTemp.Month) : ("0" + l_dtTemp.Month)) + "-" + l_dtTemp.Day;
                            }
                            catch (Exception ex)
                            {
                                m_objExceptionLogger.LogError("FileWriterManager", "WriteContactEntry()", "--->Unable To Load The DLL\n");
                            }
                        }

                        if (dr["Notes"].ToString() != "")
                        {
                            // Line breaks inside a note are replaced with spaces so the note stays
                            // on its single NOTE line. Environment.NewLine is replaced first, then
                            // lone LF and CR, so a CRLF between a and b gives a b.
                            string l_strTemp = dr["Notes"].ToString().TrimEnd('\0');
                            //Adding 2 functions to formate the Noted
                            l_strTemp = l_strTemp.Replace(Environment.NewLine, " ");
                            l_strTemp = l_strTemp.Replace("\n", " ");
                            l_strTemp = l_strTemp.Replace("\r", " ");

                            m_strData = m_strData + Environment.NewLine + "NOTE;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        //===========================================================================================
                        if (dr["WebSite"].ToString() != "")
                        {
                            string l_strTemp = dr["WebSite"].ToString().TrimEnd('\0');
                            // WebSite becomes an untyped URL line, separate from the HOME and WORK
                            // pages above.
                            m_strData = m_strData + Environment.NewLine + "URL;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }

                        if (dr["Hobby"].ToString() != "")
                        {
                            string l_strTemp = dr["Hobby"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-HOBBY;CHARSET=utf-8:" + l_strTemp;
                        }

                        if (dr["Messaging Id"].ToString() != "")
                        {
                            string l_strTemp = dr["Messaging Id"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "X-MS-IMADDRESS;CHARSET=utf-8:" + l_strTemp;
                        }

                        if (dr["Nickname"].ToString() != "")
                        {
                            string l_strTemp = dr["Nickname"].ToString().TrimEnd('\0');
                            // Nickname maps to the standard NICKNAME property.
                            m_strData = m_strData + Environment.NewLine + "NICKNAME;ENCODING=QUOTED-PRINTABLE;CHARSET=utf-8:" + l_strTemp;
                        }
                        //===========================================================================================
                        
                        l_intTickCounter++;
                        // This is integer division: the third of eight rows gives 300 / 8 = 37.
                        // Rows.Count is at least one inside the loop, so the division cannot be by
                        // zero.
                        decimal currentProgress = ((l_intTickCounter * 100) / l_ContactImportTable.Rows.Count);

                        // ImageByteArray holds base64 text, which is written as a PHOTO property
                        // twice. The first copy has TYPE before ENCODING and the second has them
                        // swapped, and each has its data on separate lines.
                        if (dr["ImageByteArray"].ToString() != "")
                        {
                            string l_strTemp = dr["ImageByteArray"].ToString().TrimEnd('\0');
                            m_strData = m_strData + Environment.NewLine + "PHOTO;TYPE=JPEG;ENCODING=BASE64:" + Environment.NewLine + l_strTemp + Environment.NewLine;
                            m_strData = m_strData + Environment.NewLine + "PHOTO;ENCODING=BASE64;TYPE=JPEG:" + Environment.NewLine + l_strTemp + Environment.NewLine;
                        }
                        // Closes the card. The trailing CRLF is part of the m_strData passed to
                        // SaveSingleVCard.
                        m_strData = m_strData + Environment.NewLine + "END:VCARD";
                        m_strData = m_strData + "\r\n";
                    }
                    catch (Exception ex)
                    {
                        // A failure anywhere in the row lands here. The exception is logged, the
                        // half-built card is discarded, and continue skips saving this row.
                        try
                        {
                            if (dr["Name"] != null)
                            {
                                string m_strPoName = dr["Name"].ToString();
                            }

                            if (dr["E-mail Address"] != null)
                            {
                                string m_strPoName = dr["E-mail Address"].ToString();
                            }
                        }
                        catch (Exception ex1)
                        {
                            m_objExceptionLogger.LogError("FileWriterManager", "WriteContactEntry()", ex);
                        }
                        m_objExceptionLogger.LogError("FileWriterManager", "WriteContactEntry()", ex);
                        m_strData = "";
                        continue;

                    }
                    // Rows with neither Name nor E-mail Address are saved as UnknownName.vcf.
                    // SaveSingleVCard adds a number when that name is already taken.
                    if (String.IsNullOrEmpty(l_strFullName))
                    {
                        l_strFullName = "UnknownName";
                    }

                    // For the Office365 type each row skips the vCard file and is written as a
                    // ContactItem; the text built above is discarded.
                    if (m_strOutPutFileType.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Office365))
                    {
                        //20151015-V14.0.0.6
                        //To write the Contacts to Office365
                        TORTEZA.SysMessagingItems.Folder folder = new TORTEZA.SysMessagingItems.Folder();
                        folder.m_FolderType = FolderType.Contact;
                        folder.m_folderPath = "Contacts";
                        folder.m_strFolderName = "Contacts";

                        // Clone copies only the schema and ImportRow adds this one row, so
                        // CreateContactItem sees a single-row table with the same columns.
                        System.Data.DataTable l_objRowTable = l_ContactImportTable.Clone();
                        l_objRowTable.ImportRow(dr);
                        TORTEZA.SysMessagingItems.ContactItem l_objContactItemObj = CreateContactItem(l_objRowTable);
                        l_objContactItemObj.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Contact;
                        TORTEZA.Writer.CreateParams CreateParams = new CreateParams();
                        CreateParams.DestinationFileNameWithoutExtension = m_strFileName;
                        CreateParams.objGenericMsgItem = l_objContactItemObj;

                        OnWriteEmailEntry ee = new OnWriteEmailEntry(l_objContactItemObj, this.m_strDestinationPath, m_strOutPutFileType);
                        ee.CREATE_PARAMS_FOR_SINGLE_ITEM = CreateParams;

                        // writeFolder registers Contacts on the first row. Later calls find the
                        // key and return false, the result is not checked, and the registered
                        // folder is used.
                        writeFolder(folder);
                        ee.SYS_FOLDER = folder;
                        WriteEmailEntry(ee);
                        m_strData = "";
                        continue;

                    }
                    // Saves the card as a .vcf file. For the Outlook type, SaveSingleVCard also
                    // passes the file to the writer.
                    SaveSingleVCard(m_strPath, m_strData, l_strFullName);

                    m_strData = "";
                }

                // == IS .PST ==
                if(p_objOnWriteContactEntry.IsPSt)
                {
                    // A PST run deletes the whole destination folder, including the .vcf files
                    // written above, after every row has been processed. Failures here are only
                    // logged.
                    try
                    {
                        if (File.Exists(m_strPath))
                            File.Delete(m_strPath);
                        if (Directory.Exists(m_strPath))
                            Directory.Delete(m_strPath, true);
                    }
                    catch (Exception ex)
                    {
                        m_objExceptionLogger.LogError("FileWriterManager", "WriteContactEntry()", ex);
                    }
                }
                // == IS .PST ==
            }
            catch (System.Exception e)
            {
                // AvailableFreeSpace / 1048576 is integer division of the byte count. 9.9 MiB free
                // gives 9 and raises eOnDriveFull when a subscriber exists; 10 MiB or more does
                // not.
                System.IO.DriveInfo drive = new DriveInfo(Path.GetPathRoot(m_strPath));
                float l_flInMB = (drive.AvailableFreeSpace / 1048576);
                
                if (l_flInMB < 10 && eOnDriveFull != null)
                {
                    eOnDriveFull.Invoke();
                }
                m_objExceptionLogger.LogError("FileWriterManager", "WriteContactEntry()", e);
            }
            #endregion Writing as VCard
            // Returns true even when rows were skipped or the outer catch ran.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ContactItem CreateContactItem(System.Data.DataTable p_dataTableObj) 
        {
            
            // Copies one contact row into a ContactItem, setting a property only when its column
            // text is non-empty. With several rows the loop runs for each, and later rows
            // overwrite earlier values. Any exception is logged, and the item filled so far is
            // returned.
            TORTEZA.SysMessagingItems.ContactItem l_objContactItemObj = null;
            try
            {
                l_objContactItemObj = new TORTEZA.SysMessagingItems.ContactItem();
                
                string l_strtemp = null;
                foreach (DataRow rowDetails in p_dataTableObj.Rows)
                {
                    if (!string.IsNullOrEmpty(rowDetails["Last Name"].ToString()))
                        l_objContactItemObj.LastName = rowDetails["Last Name"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["First Name"].ToString()))
                        l_objContactItemObj.FirstName = rowDetails["First Name"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Middle Name"].ToString()))
                        l_objContactItemObj.MiddleName = rowDetails["Middle Name"].ToString();

                    if(!string.IsNullOrEmpty(rowDetails["Name"].ToString()))
                        l_objContactItemObj.FullName = rowDetails["Name"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Title"].ToString()))
                        l_objContactItemObj.Title = rowDetails["Title"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Gender"].ToString()))
                    {
                        // Only male or female in lower-case, capitalized or upper-case form are
                        // recognized. mAle or any other text gives Gender.Unknown.
                        if (rowDetails["Gender"].ToString() == "male" || rowDetails["Gender"].ToString() == "Male" || rowDetails["Gender"].ToString() == "MALE")
                            l_objContactItemObj.Gender = Gender.Male;
                        else if (rowDetails["Gender"].ToString() == "female" || rowDetails["Gender"].ToString() == "Female" || rowDetails["Gender"].ToString() == "FEMALE")
                            l_objContactItemObj.Gender = Gender.Female;
                        else
                            l_objContactItemObj.Gender = Gender.Unknown;
                    }

                    if (!string.IsNullOrEmpty(rowDetails["Company"].ToString()))
                        l_objContactItemObj.Companies = rowDetails["Company"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Job Title"].ToString()))
                        l_objContactItemObj.JobTitle = rowDetails["Job Title"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Department"].ToString()))
                        l_objContactItemObj.Department = rowDetails["Department"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Business Phone"].ToString()))
                        l_objContactItemObj.BusinessTelephoneNumber = rowDetails["Business Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Home Phone"].ToString()))
                        l_objContactItemObj.HomeTelephoneNumber = rowDetails["Home Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Home Fax"].ToString()))
                        l_objContactItemObj.HomeFaxNumber = rowDetails["Home Fax"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Mobile Phone"].ToString()))
                        l_objContactItemObj.MobileTelephoneNumber = rowDetails["Mobile Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Business Fax"].ToString()))
                        l_objContactItemObj.BusinessFaxNumber = rowDetails["Business Fax"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Pager"].ToString()))
                        l_objContactItemObj.PagerNumber = rowDetails["Pager"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Other Phone"].ToString()))
                        l_objContactItemObj.OtherTelephoneNumber = rowDetails["Other Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Other Fax"].ToString()))
                        l_objContactItemObj.OtherFaxNumber = rowDetails["Other Fax"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Assistant Phone"].ToString()))
                        l_objContactItemObj.AssistantTelephoneNumber = rowDetails["Assistant Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Callback Phone"].ToString()))
                        l_objContactItemObj.CallbackTelephoneNumber = rowDetails["Callback Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Car Phone"].ToString()))
                        l_objContactItemObj.CarTelephoneNumber = rowDetails["Car Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["ISDN Phone"].ToString()))
                        l_objContactItemObj.ISDNNumber = rowDetails["ISDN Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Primary Phone"].ToString()))
                        l_objContactItemObj.PrimaryTelephoneNumber = rowDetails["Primary Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Radio Phone"].ToString()))
                        l_objContactItemObj.RadioTelephoneNumber = rowDetails["Radio Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["TTY_TDD Phone"].ToString()))
                        l_objContactItemObj.TTYTDDTelephoneNumber = rowDetails["TTY_TDD Phone"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Home POBox"].ToString()))
                        l_objContactItemObj.HomeAddressPostOfficeBox = rowDetails["Home POBox"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Home Street"].ToString()))
                        l_objContactItemObj.HomeAddressStreet = rowDetails["Home Street"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Home City"].ToString()))
                        l_objContactItemObj.HomeAddressCity = rowDetails["Home City"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Home State"].ToString()))
                        l_objContactItemObj.HomeAddressState = rowDetails["Home State"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Home Postal Code"].ToString()))
                        l_objContactItemObj.HomeAddressPostalCode = rowDetails["Home Postal Code"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Home Country/Region"].ToString()))
                        l_objContactItemObj.HomeAddressCountry = rowDetails["Home Country/Region"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Business POBox"].ToString()))
                        l_objContactItemObj.BusinessAddressPostOfficeBox = rowDetails["Business POBox"].ToString();
                    
                    if (!string.IsNullOrEmpty(rowDetails["Business Street"].ToString()))
                        l_objContactItemObj.BusinessAddressStreet = rowDetails["Business Street"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Business City"].ToString()))
                        l_objContactItemObj.BusinessAddressCity = rowDetails["Business City"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Business State"].ToString()))
                        l_objContactItemObj.BusinessAddressState = rowDetails["Business State"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Business Postal Code"].ToString()))
                        l_objContactItemObj.BusinessAddressPostalCode = rowDetails["Business Postal Code"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Business Country/Region"].ToString()))
                        l_objContactItemObj.BusinessAddressCountry = rowDetails["Business Country/Region"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Other POBox"].ToString()))
                        l_objContactItemObj.OtherAddressPostOfficeBox = rowDetails["Other POBox"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Other Street"].ToString()))
                        l_objContactItemObj.OtherAddressStreet = rowDetails["Other Street"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Other City"].ToString()))
                        l_objContactItemObj.OtherAddressCity = rowDetails["Other City"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Other State"].ToString()))
                        l_objContactItemObj.OtherAddressState = rowDetails["Other State"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Other Postal Code"].ToString()))
                        l_objContactItemObj.OtherAddressPostalCode = rowDetails["Other Postal Code"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Other Country/Region"].ToString()))
                        l_objContactItemObj.OtherAddressCountry = rowDetails["Other Country/Region"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Personal Web Page"].ToString()))
                        l_objContactItemObj.PersonalHomePage = rowDetails["Personal Web Page"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Business Web Page"].ToString()))
                        l_objContactItemObj.BusinessHomePage = rowDetails["Business Web Page"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["E-mail Address"].ToString()))
                        l_objContactItemObj.Email1Address = rowDetails["E-mail Address"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Alternate Emails"].ToString()))
                        l_objContactItemObj.Email2Address = rowDetails["Alternate Emails"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["IM Address"].ToString()))
                        l_objContactItemObj.IMAddress = rowDetails["IM Address"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["spouse"].ToString()))
                        l_objContactItemObj.Spouse = rowDetails["spouse"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["sister"].ToString()))
                        l_strtemp = rowDetails["sister"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["relative"].ToString()))
                        l_strtemp = rowDetails["relative"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["referred-by"].ToString()))
                        l_objContactItemObj.ReferredBy = rowDetails["referred-by"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["partner"].ToString()))
                        l_strtemp = rowDetails["partner"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["parent"].ToString()))
                        l_strtemp = rowDetails["parent"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["mother"].ToString()))
                        l_strtemp = rowDetails["mother"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["manager"].ToString()))
                        l_objContactItemObj.ManagerName = rowDetails["manager"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["friend"].ToString()))
                        l_strtemp=rowDetails["friend"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["father"].ToString()))
                        l_strtemp =rowDetails["father"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["domestic-partner"].ToString()))
                        l_strtemp=rowDetails["domestic-partner"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Children"].ToString()))
                        l_objContactItemObj.Children = rowDetails["Children"].ToString();
                    if (!string.IsNullOrEmpty(rowDetails["brother"].ToString()))
                        l_strtemp=rowDetails["brother"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["assistant"].ToString()))
                        l_objContactItemObj.AssistantName = rowDetails["assistant"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["assistant"].ToString()))
                        l_objContactItemObj.AssistantName = rowDetails["assistant"].ToString();

                    // Birthday and Anniversary use Convert.ToDateTime. An unparseable value ends
                    // the method through the catch, which leaves the remaining columns unset.
                    if (!string.IsNullOrEmpty(rowDetails["Birthday"].ToString()))
                        l_objContactItemObj.Birthday = Convert.ToDateTime(rowDetails["Birthday"]);

                    if (!string.IsNullOrEmpty(rowDetails["Anniversary"].ToString()))
                        l_objContactItemObj.Anniversary = Convert.ToDateTime(rowDetails["Anniversary"]);

                    if (!string.IsNullOrEmpty(rowDetails["Notes"].ToString()))
                        l_strtemp = rowDetails["Notes"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Nickname"].ToString()))
                        l_objContactItemObj.NickName = rowDetails["Nickname"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["WebSite"].ToString()))
                        l_objContactItemObj.WebPage = rowDetails["WebSite"].ToString();

                    if (!string.IsNullOrEmpty(rowDetails["Hobby"].ToString()))
                        l_objContactItemObj.Hobby = rowDetails["Hobby"].ToString();
                    if (!string.IsNullOrEmpty(rowDetails["Messaging Id"].ToString()))
                        l_objContactItemObj.Hobby = rowDetails["Messaging Id"].ToString();


                    // The cell must hold a List<KeyValuePair<string, string>>. Its pairs are
                    // copied into a new ArrayList for UserProperties.
                    if (rowDetails["UserDefined"] != null)
                    {
                        List<KeyValuePair<string, string>> kvList = (List<KeyValuePair<string, string>>)rowDetails["UserDefined"];
                        ArrayList arrayList = new ArrayList(kvList);
                        l_objContactItemObj.UserProperties = arrayList;
                    }

                    // Attachments is replaced on every row, so only the last row's photo is kept.
                    l_objContactItemObj.Attachments = new ArrayList();

                    TORTEZA.SysMessagingItems.Attachment l_contactImage = new TORTEZA.SysMessagingItems.Attachment();

                    if(!string.IsNullOrEmpty(rowDetails["ImageByteArray"].ToString()))
                    {
                        // The photo attachment carries the ASCII bytes of the base64 text itself,
                        // not decoded image bytes. It is named ContactImage.jpg and flagged as the
                        // contact photo.
                        l_contactImage.AsArray = System.Text.Encoding.ASCII.GetBytes(rowDetails["ImageByteArray"].ToString());
                        l_contactImage.FileName = "ContactImage.jpg";
                        l_contactImage.ContentID = "Attach_1";
                        l_contactImage.Attachment_ID = new AttachmentID();
                        l_contactImage.AttachmentContactPhoto = true;

                        l_objContactItemObj.Attachments.Add(l_contactImage);
                    }
                }
            }
            catch (Exception ex) 
            {
                m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(CreateContactItem), ex);
            }
            return l_objContactItemObj;
        }

        //For PST 

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveSingleVCard(string strDestination, string data, string sEmail)
        {
            // Writes one vCard's text as UTF-8 to destination\name.vcf. For the Outlook or
            // Office365 type it then passes the file's path to WriteEmailEntry as a contact in a
            // Contacts folder. Returns true whatever the writer reported. After an exception it
            // checks free space on the target drive and returns false.
            TORTEZA.SysMessagingItems.ContactItem l_objContactItemObj = new TORTEZA.SysMessagingItems.ContactItem();

            #region Create Contact
            TORTEZA.SysMessagingItems.Folder folder = new TORTEZA.SysMessagingItems.Folder();
            try
            {
                folder.m_FolderType = FolderType.Contact;
                folder.m_folderPath = "Contacts";
                folder.m_strFolderName = "Contacts";
                foreach (char c in m_InvalidCharSet)
                {
                    sEmail = sEmail.Replace(c, '_');
                }
                // Names over 240 characters keep their first 10 characters plus Trimmed_File, so a
                // 250-character name starting abcdefghij becomes abcdefghijTrimmed_File.vcf.
                if (sEmail.Length > 240)
                {
                    sEmail = sEmail.Substring(0, 10) + "Trimmed_File";
                }
                strDestination = strDestination + "\\" + sEmail + ".vcf";

                // CreateNewPathForFileAlreadyExistFile rewrites the path to a free name. Only if
                // it fails is the existing file deleted, so that File.Create can take its place.
                if (!CreateNewPathForFileAlreadyExistFile(ref strDestination))
                {
                    if (File.Exists(strDestination))
                        File.Delete(strDestination);
                }

                // Write(byte[]) writes the raw UTF-8 bytes, so the file gets no byte-order mark.
                // Both objects are closed before the file is handed to the writer.
                FileStream l_fileStream = File.Create(strDestination);
                BinaryWriter l_binaryWriter = new BinaryWriter(l_fileStream, System.Text.Encoding.UTF8);
                l_binaryWriter.Write(System.Text.Encoding.UTF8.GetBytes(data));
                l_binaryWriter.Close();
                l_fileStream.Close();

                // The Outlook writer receives the vCard by file path through VCardPath, not as
                // parsed fields. The Contacts folder is registered first so that the PST lookup
                // finds it.
                if (m_strOutPutFileType.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Outlook) && File.Exists(strDestination))
                {
                    l_objContactItemObj.VCardPath = strDestination;
                    l_objContactItemObj.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Contact;
                    TORTEZA.Writer.CreateParams CreateParams = new CreateParams();
                    CreateParams.DestinationFileNameWithoutExtension = m_strFileName;
                    CreateParams.objGenericMsgItem = l_objContactItemObj;

                    OnWriteEmailEntry ee = new OnWriteEmailEntry(l_objContactItemObj, this.m_strDestinationPath, m_strOutPutFileType);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM = CreateParams;
                    writeFolder(folder);
                    ee.SYS_FOLDER = folder;

                    WriteEmailEntry(ee);

                }
                // The same hand-off for the Office365 output type, again with the file path and a
                // Contacts folder.
                if (m_strOutPutFileType.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Office365) && File.Exists(strDestination))
                {
                    l_objContactItemObj.VCardPath = strDestination;
                    l_objContactItemObj.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Contact;
                    TORTEZA.Writer.CreateParams CreateParams = new CreateParams();
                    CreateParams.DestinationFileNameWithoutExtension = m_strFileName;
                    CreateParams.objGenericMsgItem = l_objContactItemObj;

                    OnWriteEmailEntry ee = new OnWriteEmailEntry(l_objContactItemObj, this.m_strDestinationPath, m_strOutPutFileType);
                    ee.CREATE_PARAMS_FOR_SINGLE_ITEM = CreateParams;
                    writeFolder(folder);
                    ee.SYS_FOLDER = folder;

                    WriteEmailEntry(ee);

                }
            }
            catch (System.Exception e)
            {
                System.IO.DriveInfo drive = new DriveInfo(Path.GetPathRoot(strDestination));
                float l_flInMB = (drive.AvailableFreeSpace / 1048576);
                if (l_flInMB < 10 && eOnDriveFull != null)
                {
                    eOnDriveFull.Invoke();
                }
                
                return false;
            }
            #endregion 
            return true;
        }
        #endregion

        #region CreateNewPathForFileAlreadyExistFile
        /// <summary>
        /// Static, so this suffix counter is shared by every FileWriterManager in the process.
        /// CurrentUserID exposes it for reading and setting.
        /// </summary>
        static int CountMaintainer;
        public static int CurrentUserID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return CountMaintainer;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                CountMaintainer = value;
            }
        }
        /// <summary>
        /// Returns true with p_strOldFilePath unchanged when nothing exists there, or rewritten to
        /// a free name. Each attempt appends the post-incremented shared counter to the current
        /// name, and a taken result recurses on that name, so suffixes accumulate. With ann.vcf
        /// taken and the counter at 4, ann4.vcf is tried, then ann45.vcf. Exceptions give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CreateNewPathForFileAlreadyExistFile(ref string p_strOldFilePath)
        {

            string l_strDirectoryName = Path.GetDirectoryName(p_strOldFilePath);

            string l_strFileName = Path.GetFileName(p_strOldFilePath);
            try
            {
                if (!File.Exists(p_strOldFilePath))
                {
                    return true;
                }
                string l_strfilenamewithoutext = Path.GetFileNameWithoutExtension(l_strFileName);
                string extension = Path.GetExtension(l_strFileName);

                l_strfilenamewithoutext = l_strfilenamewithoutext + (CurrentUserID++) + extension;

                l_strDirectoryName = l_strDirectoryName + "\\" + l_strfilenamewithoutext;
                p_strOldFilePath = l_strDirectoryName;
                if (!File.Exists(p_strOldFilePath))
                {
                    return true;
                }
                return CreateNewPathForFileAlreadyExistFile(ref p_strOldFilePath);

            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion
        #region Writing MAIL TO EML and Calling Write Eml Fun using interface

        //for mailbox (wrting each mail)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WriteEmailEntry(OnWriteEmailEntry ee)
        {
            // Sends one entry to the writer method for its EML_FORMAT. An output type without a
            // case leaves the result false. Exceptions from the chosen method are logged and give
            // false.
            bool l_blnWrite = false;
            try
            {
                switch (ee.EML_FORMAT)
                {
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML:
                        // An entry holds either a Chilkat mail (the IMAP backup engines) or a
                        // generic item; each has its own EML writer.
                        l_blnWrite = ee.OBJ_CHILKUT_MAIL != null ? WriteEntryAsEML(ref ee) : WriteEntryAsEML(ref ee, true);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MBOX:
                        // MBOX, PST, MSG, Office365 and IBMVerse all go through the loaded
                        // writer's AddItem; only the EML cases write files here directly.
                        l_blnWrite = WriteEntryAsMBOX(ee);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Outlook:
                        l_blnWrite = WriteEntryAsPST(ee);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MSG:
                        l_blnWrite = WriteEntryAsMSG(ee);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Office365:
                        l_blnWrite = WriteEntryAsOffice365(ee);
                        break;
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.IBMVerse:
                        l_blnWrite = WriteEntryToIbmVerse(ee);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError("FileWriterManager", "WriteEmailEntry()", ex);
                return false;
            }
            return l_blnWrite;
        }


        /// <summary>
        /// Writes a Mail entry through the writer of its folder's mailbox. The folder path is taken
        /// from the Mail item, cleaned the same way writeFolder cleans its keys, and looked up
        /// under lockobj. An unregistered folder or missing writer gives false, and exceptions are
        /// swallowed. The temporary EML file is left in place on this path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryToIbmVerse(OnWriteEmailEntry ee)
        {
            bool lblnStatus = false;
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            string p_strMethod = "WriteEntryToIbmVerse";

            try
            {
                String folderName = null;
                folderName = ((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strFolderPath;
                //Removing the invalid chars
                folderName = folderName.Replace("\"", "");
                // Quotes are stripped first because RemoveInvalidCharsFromFileName keeps them. The
                // result must equal the key that writeFolder stored.
                folderName = RemoveInvalidCharsFromFileName(folderName);

                lock (lockobj)
                {
                    if (this.m_objAddedFolderList.ContainsKey(folderName))
                    {
                        l_sysFolder = (TORTEZA.SysMessagingItems.Folder)this.m_objAddedFolderList[folderName];
                        l_sysFolder.m_folderPath = folderName;
                        if (m_UserNWriterObj.ContainsKey(l_sysFolder.m_strMailboxName))
                        {
                            m_objFileWriterMgr = (IWriter)m_UserNWriterObj[l_sysFolder.m_strMailboxName];
                        }
                        if (m_objFileWriterMgr != null)
                        {
                            lblnStatus = m_objFileWriterMgr.AddItem(l_sysFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                        }
                        else
                        {
                            this.m_objExceptionLogger.LogError(nameof(FileWriterManager), p_strMethod, l_sysFolder.m_strMailboxName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return lblnStatus;

        }

        /// <summary>
        /// Copies the temporary EML file named by m_strEMLFilePath into a folder tree under
        /// EML_WRITE_DESTINATION_PATH and names it after the cleaned subject. Without a temporary
        /// file, nothing happens and false is returned. The mail's Subject is overwritten with its
        /// cleaned form, and the temporary file is deleted after a successful copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsEML(ref OnWriteEmailEntry ee, bool p_bCreate)
        {
            string strTempPath = string.Empty;
            string p_strFullPath = string.Empty;
            bool lblnStatus = false;
            Mail l_mailObj = (Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM;
            ee.SYS_MESSAGING_MAIL = l_mailObj;
            string l_strFolderPath = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                {
                    if (!string.IsNullOrEmpty(ee.SYS_MESSAGING_MAIL.Subject))
                    {
                        ee.SYS_MESSAGING_MAIL.Subject = removeInvalidCharsFromFileName(ee.SYS_MESSAGING_MAIL.Subject);
                    }
                    else
                    {
                        // A missing subject gives the file name nosubject.eml.
                        ee.SYS_MESSAGING_MAIL.Subject = "nosubject";
                        ee.SYS_MESSAGING_MAIL.Subject = removeInvalidCharsFromFileName(ee.SYS_MESSAGING_MAIL.Subject);
                    }

                    // Splitting on backslashes with empty entries removed means leading or doubled
                    // separators in the folder path are ignored.
                    string[] l_strArrayFolderPath = ((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strFolderPath.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);

                    string l_strTempFolder = string.Empty;

                    //20151023-V14.0.0.21
                    //20151015-V14.0.0.4
                    if (l_strArrayFolderPath.Length == 1)
                    {
                        // A single segment keeps its name: folder Inbox under D:\Out gives
                        // D:\Out\Inbox.
                        l_strTempFolder = ee.EML_WRITE_DESTINATION_PATH + @"\" + l_strArrayFolderPath[0];
                    }
                    else
                    {
                        if (ee.ISOAuth)
                        {
                            string p_ActiveDirectoryPath = string.Empty;
                            for (int i = 1; i < l_strArrayFolderPath.Length; i++)
                            {
                                p_ActiveDirectoryPath += "\\" + l_strArrayFolderPath[i];
                            }
                            
                            p_ActiveDirectoryPath = p_ActiveDirectoryPath.Replace("\"", "");
                            p_ActiveDirectoryPath = RemoveInvalidCharsFromFileName(p_ActiveDirectoryPath);

                            lock (lockobj)
                            {
                                l_strTempFolder = ee.EML_WRITE_DESTINATION_PATH + p_ActiveDirectoryPath;
                            }
                        }
                        else
                        {
                            string p_AppendPath = string.Empty;
                            for (int i = 1; i < l_strArrayFolderPath.Length; i++)
                            {
                                p_AppendPath += "\\" + l_strArrayFolderPath[i];
                            }
                            p_AppendPath = p_AppendPath.TrimStart('"');
                            p_AppendPath = p_AppendPath.Replace("\"", "");
                            p_AppendPath = RemoveInvalidCharsFromFileName(p_AppendPath);
                            l_strTempFolder = ee.EML_WRITE_DESTINATION_PATH + p_AppendPath;
                        }
                    }
                                        
                    lock (lockobj)
                    {
                        p_strFullPath = l_strTempFolder + "\\" + ee.SYS_MESSAGING_MAIL.Subject + ".eml";
                    }

                    if (!System.IO.Directory.Exists(l_strTempFolder))
                    {
                        try
                        {
                            // -- CHECK THE LENGTH OF THE EML FOLDER PATH LENGTH --
                            if (l_strTempFolder.Length > 242)
                            {
                                // Folder paths longer than 242 characters are cut from the end,
                                // one character at a time, until they fit.
                                while (l_strTempFolder.Length > 242)
                                {
                                    l_strTempFolder = l_strTempFolder.Remove(l_strTempFolder.Length - 1);
                                }
                            }
                            System.IO.Directory.CreateDirectory(l_strTempFolder);
                        }
                        catch (Exception ex)
                        {
                            // If the folder cannot be created, a CDTPL folder directly under the
                            // destination is used instead.
                            l_strTempFolder = ee.EML_WRITE_DESTINATION_PATH + @"\CDTPL";
                            System.IO.Directory.CreateDirectory(l_strTempFolder);
                        }
                    }

                    //=> To resolve the issue of overwriting we are doing the below modification
                    if (System.IO.File.Exists(p_strFullPath))
                    {
                        // An existing file gets a (1), (2) suffix instead of being overwritten.
                        p_strFullPath = getNewFileSequence(p_strFullPath);
                    }

                    //|| WRITE THE FILE AS OLD-FILE
                    p_strFullPath = GetShortFilePathIfExceedsLongPath(ee.EML_WRITE_DESTINATION_PATH, p_strFullPath);
                    // GetShortFilePathIfExceedsLongPath has already moved over-long paths into the
                    // CDTPL folder under the destination. File.Copy does not overwrite, so a name
                    // collision ends in the catch.
                    System.IO.File.Copy(((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strEMLFilePath, p_strFullPath);

                    // IF THE FILE WAS COPIED TO THE DESTINATION, NOW DELETE THE OLD TEMP-EML FROM SOURCE FOLDER  |-->
                    if (System.IO.File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                    {
                        // The temporary file is deleted only after the copy succeeded, because a
                        // failed copy goes to the catch first.
                        System.IO.File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
                    }
                    lblnStatus = true;
                }
            }
            catch (Exception ex)
            {
                // Checks the drive of the intended file path and fires eOnDriveFull below 10 whole
                // MiB free, then logs and returns false.
                System.IO.DriveInfo drive = new DriveInfo(Path.GetPathRoot(p_strFullPath));
                float l_flInMB = (drive.AvailableFreeSpace / 1048576);
                if (l_flInMB < 10 && eOnDriveFull != null)
                {
                    eOnDriveFull.Invoke();
                }
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), "WriteEntryAsEML()", ex);
                lblnStatus = false;
            }
            return lblnStatus;

        }
        //20151023-V14.0.0.21
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RemoveInvalidCharsFromFileName(string filename)
        {
            string sanitisedNameNew = filename;

            try
            {
                foreach (char badChar in System.IO.Path.GetInvalidFileNameChars())
                {
                    if (badChar.Equals(System.IO.Path.DirectorySeparatorChar) || badChar.Equals('"')) { }
                    else
                        sanitisedNameNew = sanitisedNameNew.Replace(badChar, '_');
                }
            }
            catch (Exception ex)
            {

            }
            return sanitisedNameNew;
        }

        /// <summary>
        /// Alternative EML copier with a different folder mapping. A single segment maps as in
        /// WriteEntryAsEML, and OAuth entries append every segment to the DestinationFolderPath of
        /// their CreateParams. Other entries keep only the last segment, so u\Inbox\Work under
        /// D:\Out gives D:\Out\Work. Folder names are not cleaned, there is no CDTPL fallback, and
        /// long paths are shortened inside their own folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsEML1(ref OnWriteEmailEntry ee, bool p_bCreate)
        {
            string p_strFullPath = string.Empty;
            bool lblnStatus = false;
            Mail l_mailObj = (Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM;
            ee.SYS_MESSAGING_MAIL = l_mailObj;

            try
            {
                if (!string.IsNullOrEmpty(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                {
                    if (!string.IsNullOrEmpty(ee.SYS_MESSAGING_MAIL.Subject))
                    {
                        ee.SYS_MESSAGING_MAIL.Subject = removeInvalidCharsFromFileName(ee.SYS_MESSAGING_MAIL.Subject);
                    }
                    else
                    {
                        ee.SYS_MESSAGING_MAIL.Subject = "nosubject";
                        ee.SYS_MESSAGING_MAIL.Subject = removeInvalidCharsFromFileName(ee.SYS_MESSAGING_MAIL.Subject);
                    }

                    string[] l_strArrayFolderPath = ((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).m_strFolderPath.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                    string l_strTempFolder = string.Empty;
                    //20151015-V14.0.0.3
                    if (l_strArrayFolderPath.Length == 1)
                    {
                        l_strTempFolder = ee.EML_WRITE_DESTINATION_PATH + @"\" + l_strArrayFolderPath[0];
                    }
                    //20150930-V14.0.0.3, Changes for saving the file with whole folderPath
                    else if (ee.ISOAuth)
                    {
                        string l_strTempFiles = string.Empty;
                        for (int i = 0; i < l_strArrayFolderPath.Length; i++)
                        {
                            l_strTempFiles += "\\" + l_strArrayFolderPath[i];
                        }
                        l_strTempFolder = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.DestinationFolderPath + l_strTempFiles;

                    }
                    else
                    {
                        for (int i = 1; i < l_strArrayFolderPath.Length; i++)
                        {
                            l_strTempFolder = ee.EML_WRITE_DESTINATION_PATH + @"\" + l_strArrayFolderPath[i];
                        }
                    }

                    p_strFullPath = l_strTempFolder + "\\" + ee.SYS_MESSAGING_MAIL.Subject + ".eml";

                    if (!System.IO.Directory.Exists(l_strTempFolder))
                    {
                        System.IO.Directory.CreateDirectory(l_strTempFolder);
                    }

                    if (System.IO.File.Exists(p_strFullPath))
                    {
                        p_strFullPath = getNewFileSequence(p_strFullPath);
                    }

                    //|| WRITE THE FILE AS OLD-FILE
                    p_strFullPath = GetShortFilePathIfExceedsLongPath(null, p_strFullPath);
                    System.IO.File.Copy(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath, p_strFullPath);

                    // IF THE FILE WAS COPIED TO THE DESTINATION, NOW DELETE THE OLD TEMP-EML FROM SOURCE FOLDER  |-->
                    if (System.IO.File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                    {
                        System.IO.File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
                    }
                    lblnStatus = true;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), "WriteEntryAsEML()", ex);
                lblnStatus = false;
            }
            return lblnStatus;
        }

        #region Removing Invalid CHars from the FileName
        /// <summary>
        /// Flattens a string into a single file name: every invalid character, backslash and quote
        /// included, becomes an underscore, so Inbox\Re: a becomes Inbox_Re_ a. Null or empty
        /// input, or an exception, returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string removeInvalidCharsFromFileName(string p_FileName)
        {
            char[] chars;
            string l_strFileName;
            try
            {
                chars = System.IO.Path.GetInvalidFileNameChars();
                if (!string.IsNullOrEmpty(p_FileName))
                {
                    foreach (char badChar in chars)
                    {
                        p_FileName = p_FileName.Replace(badChar, '_');
                    }
                    l_strFileName = p_FileName;
                    return l_strFileName;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(removeInvalidCharsFromFileName), ex);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Leaves paths of up to 242 characters unchanged. A longer path is rebuilt in
        /// ShortFolderPath\CDTPL, created when missing, or in its own folder when ShortFolderPath
        /// is null or empty. The name is cut until folder, backslash and name fit 242 characters,
        /// keeping at least one character. Then the extension and a free-name suffix are added, and
        /// eFileNameChanged reports the old and new names. The file name needs a dot; otherwise
        /// Substring throws and the unchanged path is returned after logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetShortFilePathIfExceedsLongPath(string ShortFolderPath, string DestinationFilePath)
        {
            bool retVal = false;
            //Modified on 16-7-2012 -V7.0.077-EditEmlTemp
            string destinationFilePath = DestinationFilePath;
            string l_strFileName = null;
            string l_strExt = null;
            try
            {
                if (!string.IsNullOrEmpty(destinationFilePath))
                {
                    l_strFileName = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('\\') + 1);
                    l_strFileName = l_strFileName.Substring(0, l_strFileName.LastIndexOf('.'));
                    l_strExt = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));

                    if (DestinationFilePath.Length > 242)
                        retVal = true;

                    if (retVal)
                    {
                        TORTEZA.Writer.ExportFileInfo exportFileInfo = new TORTEZA.Writer.ExportFileInfo();
                        exportFileInfo.OriginalFileName = DestinationFilePath;

                        if (string.IsNullOrEmpty(ShortFolderPath))
                        {
                            ShortFolderPath = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf('\\'));
                        }
                        else
                        {
                            if (!Directory.Exists(ShortFolderPath.TrimEnd('\\') + "\\CDTPL"))
                            {
                                Directory.CreateDirectory(ShortFolderPath.TrimEnd('\\') + "\\CDTPL");
                                ShortFolderPath = ShortFolderPath.TrimEnd('\\') + "\\CDTPL";
                            }

                            else
                                ShortFolderPath = ShortFolderPath.TrimEnd('\\') + "\\CDTPL";
                        }
                        destinationFilePath = ShortFolderPath.TrimEnd('\\') + "\\" + l_strFileName;

                        // With folder D:\Out\CDTPL (12 characters), the name is cut to 229
                        // characters, since 12 + 1 + 229 = 242.
                        int i = l_strFileName.Length;
                        if (destinationFilePath.Length > 242)
                        {
                            while (destinationFilePath.Length > 242)
                            {
                                if (i == 1)
                                    break;
                                destinationFilePath = ShortFolderPath.TrimEnd('\\') + "\\" + l_strFileName.Substring(0, i - 1);
                                i--;
                            }
                        }

                        destinationFilePath = destinationFilePath + l_strExt;
                        destinationFilePath = this.getNewFileSequence(destinationFilePath);
                        exportFileInfo.ChangedFileName = destinationFilePath;

                        if (this.eFileNameChanged != null)
                        {
                            eFileNameChanged(exportFileInfo);
                        }
                    }
                    else
                    {
                        destinationFilePath = DestinationFilePath;
                    }
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(GetShortFilePathIfExceedsLongPath), ex);
            }
            return destinationFilePath;
        }

        /// <summary>
        /// Returns the path unchanged when it is free. Otherwise it returns the first of
        /// name(1).ext, name(2).ext and so on that does not exist, always built from the original
        /// name. With Re.eml and Re(1).eml taken, the result is Re(2).eml. A failure is logged and
        /// the last candidate is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getNewFileSequence(string f_strSrcFilepath)
        {
            int counter = 1;
            string strNewname;

            string strdestpath = Path.GetDirectoryName(f_strSrcFilepath);
            strNewname = f_strSrcFilepath;

            string strfilename = Path.GetFileName(f_strSrcFilepath);
            string strext = Path.GetExtension(f_strSrcFilepath);
            try
            {
                while (File.Exists(strNewname))
                {
                    strNewname = Path.GetFileNameWithoutExtension(f_strSrcFilepath);
                    strNewname = strNewname + "(" + counter + ")";
                    strNewname = strdestpath + "\\" + strNewname + strext;
                    counter++;
                }

            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError("FileWriterManager", "getNewFileSequence", ex);
            }
            finally
            {
                f_strSrcFilepath = null;
                strext = null;
            }

            return strNewname;

        }

        /// <summary>
        /// Returns the first name(n), for n from 0, that has no file in p_strDestPath. The test
        /// uses the name without an extension, so Mail becomes Mail(0) when nothing with that exact
        /// name exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private String getNewEMLName(string p_strDestPath, String p_strEMLName)
        {
            String l_strNewEMLName = null;
            bool l_blnFileExist = true;
            int l_itrCounter = 0;
            try
            {
                while (l_blnFileExist)
                {
                    l_strNewEMLName = null;
                    l_strNewEMLName = p_strEMLName + "(" + l_itrCounter + ")";
                    l_blnFileExist = File.Exists((Path.Combine(p_strDestPath, l_strNewEMLName)));
                    l_itrCounter++;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(getNewEMLName), ex);
            }
            return l_strNewEMLName;
        }

        /// <summary>
        /// Writes the entry through the current writer into the registered folder for
        /// SYS_MESSAGING_MAIL's folder path, which the caller must have set. Before AddItem the
        /// shared Folder object is rewritten: a name containing / is replaced by the last path
        /// segment. For multi-segment paths, m_folderPath becomes the relative path. Afterwards the
        /// destination path, if it names a file, and the temporary EML are deleted. This method
        /// runs without lockobj.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsMBOX(OnWriteEmailEntry ee)
        {
            bool lblnStatus = false;
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            string l_strFolderPath = string.Empty;
            try
            {
                string l_strWriteDesPath = string.Empty;
                string l_strFirstFolder = string.Empty;

                string l_strEMLPath = ee.EML_WRITE_DESTINATION_PATH;

                string l_strFolderName = ee.SYS_MESSAGING_MAIL.m_strFolderPath;

                //Removing the invalid chars
                l_strFolderName = l_strFolderName.Replace("\"", "");
                l_strFolderName = RemoveInvalidCharsFromFileName(l_strFolderName);

                if (this.m_objAddedFolderList.ContainsKey(l_strFolderName))
                {
                    // The registered folder object is shared. Its m_folderPath is reset to the key
                    // here and rewritten below, and the change stays in m_objAddedFolderList.
                    l_sysFolder = (TORTEZA.SysMessagingItems.Folder)this.m_objAddedFolderList[l_strFolderName];
                    l_sysFolder.m_folderPath = l_strFolderName;
                }

                if (l_sysFolder.m_strFolderName.Contains("/"))
                {
                    l_sysFolder.m_strFolderName = l_sysFolder.m_folderPath.Substring(l_sysFolder.m_folderPath.LastIndexOf("\\") + 1);
                }
                int i = l_strEMLPath.LastIndexOf("\\");
                string strTempMsgPath = l_strEMLPath.Substring(i + 1);
                string[] l_strArrayFolderPath = l_sysFolder.m_folderPath.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                
                string l_strTempFolder = string.Empty;
                
                if (l_strArrayFolderPath.Length == 1)
                {
                    l_strTempFolder = ee.EML_WRITE_DESTINATION_PATH + @"\" + l_strArrayFolderPath[0];
                }
                else if (ee.ISOAuth)
                {

                    for (int j = 0; j < l_strArrayFolderPath.Length; j++)
                    {
                        l_strTempFolder = l_strTempFolder + "\\" + l_strArrayFolderPath[j];
                    }

                    l_strTempFolder = l_strTempFolder.Replace("\"", "");
                    l_strTempFolder = RemoveInvalidCharsFromFileName(l_strTempFolder);

                    l_sysFolder.m_folderPath = l_strTempFolder;
                    // The folder name is flattened with the stricter cleaner, so no backslash
                    // remains in it.
                    l_sysFolder.m_strFolderName = removeInvalidCharsFromFileName(l_sysFolder.m_strFolderName);
                }
                else
                {
                    for (int j = 1; j < l_strArrayFolderPath.Length; j++)
                    {
                        l_strTempFolder = l_strTempFolder + "\\" + l_strArrayFolderPath[j];
                    }

                    l_strTempFolder = l_strTempFolder.TrimStart('"');
                    l_strTempFolder = l_strTempFolder.Replace("\"", "");
                    l_strTempFolder = RemoveInvalidCharsFromFileName(l_strTempFolder);

                    l_sysFolder.m_folderPath = l_strTempFolder;
                    l_sysFolder.m_strFolderName = removeInvalidCharsFromFileName(l_sysFolder.m_strFolderName);
                }
                

                // The writer receives the destination as ShortFolderPath, as the PST and MSG paths
                // also do.
                ee.CREATE_PARAMS_FOR_SINGLE_ITEM.ShortFolderPath = ee.EML_WRITE_DESTINATION_PATH;

                bool l_blnWriteStatus;

                l_blnWriteStatus = m_objFileWriterMgr.AddItem(l_sysFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                lblnStatus = l_blnWriteStatus;

                // DeleteEML removes EML_WRITE_DESTINATION_PATH only when it names an existing
                // file; for a folder it does nothing.
                DeleteEML(ee.EML_WRITE_DESTINATION_PATH);
                //While reading EML file as stream in EML file are replacing by .temp name then removing copied EML once done conversi0n .... #23047
                if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                {
                    File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
                } 

            }
            catch (Exception ex)
            {
                System.IO.DriveInfo drive = new DriveInfo(Path.GetPathRoot(ee.EML_WRITE_DESTINATION_PATH));
                float l_flInMB = (drive.AvailableFreeSpace / 1048576);
                if (l_flInMB < 10 && eOnDriveFull != null)
                {
                    eOnDriveFull.Invoke();
                }
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsMBOX), ex);
                return false;
            }
            finally
            {
                l_sysFolder = null;
            }
            return lblnStatus;
        }
        /// <summary>
        /// Variant without path cleaning. It sets m_folderPath to the last segment of the
        /// destination path followed by the folder's segments after the first. Destination
        /// D:\Out\Mbox and folder u\Inbox\Work give Mbox\Inbox\Work. The folder is looked up by the
        /// raw path, and the remaining steps match WriteEntryAsMBOX.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsMBOX1(OnWriteEmailEntry ee)
        {
            bool lblnStatus = false;
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            string l_strFolderPath = string.Empty;
            try
            {
                string l_strWriteDesPath = string.Empty;
                string l_strFirstFolder = string.Empty;

                string l_strEMLPath = ee.EML_WRITE_DESTINATION_PATH;

                string l_strFolderName = ee.SYS_MESSAGING_MAIL.m_strFolderPath;

                if (m_objAddedFolderList.ContainsKey(l_strFolderName))
                {
                    l_sysFolder = (TORTEZA.SysMessagingItems.Folder)m_objAddedFolderList[l_strFolderName];
                }

                if (l_sysFolder.m_strFolderName.Contains("/"))
                {
                    l_sysFolder.m_strFolderName = l_sysFolder.m_folderPath.Substring(l_sysFolder.m_folderPath.LastIndexOf("\\") + 1);
                }
                int i = l_strEMLPath.LastIndexOf("\\");
                string strTempMsgPath = l_strEMLPath.Substring(i + 1);

                string[] l_strArrayFolderPath = l_sysFolder.m_folderPath.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                string l_strTempFolder = string.Empty;
                if (l_strArrayFolderPath.Length == 1)
                {
                    l_strTempFolder = ee.EML_WRITE_DESTINATION_PATH + @"\" + l_strArrayFolderPath[0];
                }
                else
                {
                    for (int j = 1; j < l_strArrayFolderPath.Length; j++)
                    {
                        l_strTempFolder = l_strTempFolder + @"\" + l_strArrayFolderPath[j];
                    }
                }

                l_sysFolder.m_folderPath = strTempMsgPath + l_strTempFolder;
                bool l_blnWriteStatus;

                l_blnWriteStatus = m_objFileWriterMgr.AddItem(l_sysFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                lblnStatus = l_blnWriteStatus;

                DeleteEML(ee.EML_WRITE_DESTINATION_PATH);
                //While reading EML file as stream in EML file are replacing by .temp name then removing copied EML once done conversi0n .... #23047
                if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                {
                    File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
                }

            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsMBOX), ex);
                return false;
            }
            finally
            {
                l_sysFolder = null;
            }
            return lblnStatus;
        }


        /// <summary>
        /// Builds the target folder from the destination and the mail's folder path, and creates
        /// it. It then passes the entry's CreateParams to the current writer, with the subject as
        /// the file name. The Folder is looked up under the raw m_strFolderPath. The temporary EML
        /// is deleted afterwards, and the writer's result is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsMSG(OnWriteEmailEntry ee)
        {
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            TORTEZA.Writer.CreateParams l_CreateParamObj = null;
            string l_strSubPath = string.Empty;
            string l_strFileName = string.Empty;
            bool l_bIsMailItemCreated = false;
            string l_strTempPath = string.Empty;
            try
            {
                l_strSubPath = ee.SYS_MESSAGING_MAIL.m_strFolderPath;
                l_strFileName = ((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).Subject;
                l_strSubPath = l_strSubPath.Trim('\\');

                string[] l_strSplitPath = l_strSubPath.Split('\\');
                if (l_strSplitPath.Length == 1)
                {
                    l_strTempPath = "\\" + l_strSplitPath[0];
                }
                else if (ee.ISOAuth)
                {
                    string l_strFoldName = string.Empty;
                    for (int i = 1; i < l_strSplitPath.Length; i++)
                    {
                        l_strTempPath = l_strTempPath + "\\" + l_strSplitPath[i];
                    }
                    l_strTempPath = l_strTempPath.Replace("\"", "");
                    l_strTempPath = RemoveInvalidCharsFromFileName(l_strTempPath);

                }
                else
                {
                    for (int i = 1; i < l_strSplitPath.Length; i++)
                    {
                        l_strTempPath = l_strTempPath + "\\" + l_strSplitPath[i];
                    }
                    l_strTempPath = l_strTempPath.TrimStart('"');
                    l_strTempPath = l_strTempPath.Replace("\"", "");
                    l_strTempPath = RemoveInvalidCharsFromFileName(l_strTempPath);
                }

                string fullpath = ee.EML_WRITE_DESTINATION_PATH + l_strTempPath;
                try
                {
                    if (!System.IO.Directory.Exists(fullpath))
                    {
                        // -- CHECK THE LENGTH OF THE EML FOLDER PATH LENGTH --
                        if (fullpath.Length > 242)
                        {
                            // Folder paths longer than 242 characters are shortened from the end.
                            // Creation failures are ignored, and the writer still receives the
                            // path.
                            while (fullpath.Length > 242)
                            {
                                fullpath = fullpath.Remove(fullpath.Length - 1);
                            }
                        }
                        System.IO.Directory.CreateDirectory(fullpath);
                    }
                }
                catch (Exception)
                {
                }

                if (this.m_objAddedFolderList.ContainsKey(ee.SYS_MESSAGING_MAIL.m_strFolderPath))
                {
                    l_sysFolder = (TORTEZA.SysMessagingItems.Folder)this.m_objAddedFolderList[ee.SYS_MESSAGING_MAIL.m_strFolderPath];
                }

                l_CreateParamObj = ee.CREATE_PARAMS_FOR_SINGLE_ITEM;
                // The subject becomes the output file name. CreateParams belongs to the entry, so
                // these assignments are visible to the caller too.
                l_CreateParamObj.DestinationFileNameWithoutExtension = l_strFileName;
                l_CreateParamObj.ShortFolderPath = ee.EML_WRITE_DESTINATION_PATH;
                l_CreateParamObj.DestinationFolderPath = fullpath;
                // A fresh DemoLimitaionDetails object is attached on every call.
                l_CreateParamObj.demoLimitationDetails = new DemoLimitaionDetails();
                l_bIsMailItemCreated = m_objFileWriterMgr.AddItem(l_sysFolder, l_CreateParamObj);

                if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                {
                    File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
                }
            }
            catch (Exception ex)
            {
                System.IO.DriveInfo drive = new DriveInfo(Path.GetPathRoot(ee.EML_WRITE_DESTINATION_PATH));
                float l_flInMB = (drive.AvailableFreeSpace / 1048576);
                if (l_flInMB < 10 && eOnDriveFull != null)
                {
                    eOnDriveFull.Invoke();
                }
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsMBOX), ex);
                return false;
            }
            return l_bIsMailItemCreated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsMSG1(OnWriteEmailEntry ee)
        {
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            TORTEZA.Writer.CreateParams l_CreateParamObj = null;
            string l_strSubPath = string.Empty;
            string l_strFileName = string.Empty;
            bool l_bIsMailItemCreated = false;
            string l_strTempPath = string.Empty;
            try
            {
                l_strSubPath = ee.SYS_MESSAGING_MAIL.m_strFolderPath;
                l_strFileName = ((TORTEZA.SysMessagingItems.Mail)(ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM)).Subject;
                l_strSubPath = l_strSubPath.Trim('\\');

                if (ee.ISOAuth)
                {
                    l_strTempPath = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.DestinationFolderPath + "\\" + l_strSubPath;
                }
                else
                {
                    l_strTempPath = ee.CREATE_PARAMS_FOR_SINGLE_ITEM.DestinationFolderPath + "\\" + l_strSubPath;
                }

                if (this.m_objAddedFolderList.ContainsKey(ee.SYS_MESSAGING_MAIL.m_strFolderPath))
                {
                    l_sysFolder = (TORTEZA.SysMessagingItems.Folder)this.m_objAddedFolderList[ee.SYS_MESSAGING_MAIL.m_strFolderPath];
                }

                l_CreateParamObj = ee.CREATE_PARAMS_FOR_SINGLE_ITEM;
                l_CreateParamObj.DestinationFileNameWithoutExtension = l_strFileName;
                l_CreateParamObj.DestinationFolderPath = l_strTempPath;
                l_CreateParamObj.demoLimitationDetails = new DemoLimitaionDetails();
                l_bIsMailItemCreated = m_objFileWriterMgr.AddItem(l_sysFolder, l_CreateParamObj);

                if (File.Exists(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath))
                {
                    File.Delete(ee.SYS_MESSAGING_MAIL.m_strEMLFilePath);
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsMBOX), ex);
                return false;
            }
            return l_bIsMailItemCreated;
        }
        /// <summary>
        /// Returns a Mail item's Subject; every other class type returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getFileName(TORTEZA.SysMessagingItems.GenericMessageItem p_GenricItemObj)
        {
            string l_strName = string.Empty;
            try
            {
                switch (p_GenricItemObj.m_objIPMClassType)
                {
                    case TORTEZA.SysMessagingItems.IPMClassType.Mail:
                        l_strName = ((TORTEZA.SysMessagingItems.Mail)p_GenricItemObj).Subject;
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Appointment:
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Contact:
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Document:
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Message:
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.MeetingRequest:
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.MailFolder:
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Task:
                        break;

                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsMBOX), ex);
            }
            return l_strName;

        }

        /// <summary>
        /// Returns true only when an existing file was deleted. An empty path, a missing file or a
        /// directory path returns false, and an exception is logged and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeleteEML(string p_strEMLPathForDelete)
        {
            try
            {
                if (!string.IsNullOrEmpty(p_strEMLPathForDelete) && File.Exists(p_strEMLPathForDelete))
                {
                    File.Delete(p_strEMLPathForDelete);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(DeleteEML), ex);
                return false;
            }
            return true;
        }
        #endregion

        #region Write Folder

        /// <summary>
        /// Registers a folder with the writer of its mailbox and records a copy in
        /// m_objAddedFolderList. The copy is made with Clone, so the caller's Folder is not
        /// modified. The first check uses the path as passed. The stored key is the normalized
        /// path, with / turned into \, quotes removed and invalid characters replaced, so
        /// Inbox/Work is stored as Inbox\Work. An already registered path returns false without
        /// calling the writer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        //Adding Folder
        public bool writeFolder(TORTEZA.SysMessagingItems.Folder p_objSysMessagingFolder)
        {
            bool isSuccess = false;
            TORTEZA.SysMessagingItems.Folder folder = new TORTEZA.SysMessagingItems.Folder();
            folder.Clone(p_objSysMessagingFolder);
            try
            {
                // The null checks only log. A null list or path then throws below, and the catch
                // returns false.
                if (m_objAddedFolderList == null)
                {
                    this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(writeFolder), "m_objAddedFolderList is null");
                }

                if (folder.m_folderPath == null)
                {
                    this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(writeFolder), "folder.m_folderPath is null");
                }

                if (!m_objAddedFolderList.Contains(folder.m_folderPath))
                {
                    if (folder.m_folderPath.Contains("/"))
                    {
                        folder.m_folderPath = folder.m_folderPath.Replace("/", "\\");
                    }

                    folder.m_folderPath = folder.m_folderPath.Replace("\"", "");
                    folder.m_folderPath = RemoveInvalidCharsFromFileName(folder.m_folderPath);

                    if (m_UserNWriterObj.ContainsKey(folder.m_strMailboxName))
                    {
                        m_objFileWriterMgr = (IWriter)m_UserNWriterObj[folder.m_strMailboxName];
                    }

                    if (m_objFileWriterMgr == null)
                    {
                        this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(writeFolder), "m_objFileWriterMgr is null");
                    }

                    // AddFolder's result is returned, but the folder is recorded even when it
                    // reports false, so later calls treat the path as registered.
                    isSuccess = m_objFileWriterMgr.AddFolder(folder);
                    this.m_objAddedFolderList.Add(folder.m_folderPath, folder);
                }
                else
                {
                    isSuccess = false;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(writeFolder), ex);
                isSuccess = false;
            }
            return isSuccess;
        }
        #endregion

        #region Namepace Functions
        /// <summary>
        /// Contacts and appointments are filed under SYS_FOLDER's path, and mail under its own
        /// folder path cleaned like writeFolder's keys; other item types get an empty path. Under
        /// lockobj the registered folder is found, the writer for its mailbox is selected and
        /// AddItem is called. For mail the temporary EML is deleted whatever AddItem returned. Null
        /// CreateParams, an unregistered folder or an exception give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsOffice365(OnWriteEmailEntry ee)
        {
            bool lblnStatus = false;
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            string l_strFolderPath;
            try
            {
                l_strFolderPath = string.Empty;
                switch (ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType)
                {
                    case TORTEZA.SysMessagingItems.IPMClassType.Contact:
                        l_strFolderPath = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Appointment:
                        l_strFolderPath = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Mail:
                        l_strFolderPath = ((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strFolderPath;
                        //Removing the invalid chars
                        l_strFolderPath = l_strFolderPath.Replace("\"", "");
                        l_strFolderPath = RemoveInvalidCharsFromFileName(l_strFolderPath);
                        break;
                }
                if (ee.CREATE_PARAMS_FOR_SINGLE_ITEM != null)
                {
                    lock (lockobj)
                    {
                        if (m_objAddedFolderList.ContainsKey(l_strFolderPath))
                        {
                            l_sysFolder = (TORTEZA.SysMessagingItems.Folder)m_objAddedFolderList[l_strFolderPath];
                            // Resets the shared Folder's path to the key, in case an earlier call
                            // rewrote it.
                            l_sysFolder.m_folderPath = l_strFolderPath;
                            if (m_UserNWriterObj.ContainsKey(l_sysFolder.m_strMailboxName))
                            {
                                m_objFileWriterMgr = (IWriter)m_UserNWriterObj[l_sysFolder.m_strMailboxName];
                            }
                            if (m_objFileWriterMgr != null)
                            {
                                lblnStatus = m_objFileWriterMgr.AddItem(l_sysFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                            }
                            else
                            {
                                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsPST), "Office365 writer obj null,mailboxname" + l_sysFolder.m_strMailboxName);
                            }
                            if (ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType.Equals(TORTEZA.SysMessagingItems.IPMClassType.Mail))
                            {
                                if (File.Exists(((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strEMLFilePath))
                                {
                                    File.Delete(((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strEMLFilePath);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsPST), ex);
            }
            return lblnStatus;
        }

        /// <summary>
        /// Opens a StreamReader on the appointment's ICS file when that file exists. The cast
        /// requires an AppointmentItem, and exceptions are logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ICSToCalendarItem(TORTEZA.SysMessagingItems.GenericMessageItem p_objGenericMsgItem)
        {
            StreamReader l_objReader;
            string p_strMethodName = "ICSToCalendarItem";
            TORTEZA.SysMessagingItems.AppointmentItem l_objAppItem = (TORTEZA.SysMessagingItems.AppointmentItem)p_objGenericMsgItem;
            try
            {
                if (File.Exists(l_objAppItem.ICSPath))
                {
                    l_objReader = new StreamReader(l_objAppItem.ICSPath);
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), p_strMethodName, ex);
            }
        }
        /// <summary>
        /// Uses the same lookup and writer selection as WriteEntryAsOffice365, and also passes the
        /// destination as ShortFolderPath. On failure it checks the destination drive, raises
        /// eOnDriveFull below 10 whole MiB free, logs and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsPST(OnWriteEmailEntry ee)
        {
            bool lblnStatus = false;
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            string l_strFolderPath;
            try
            {
                string l_strWriteDesPath = string.Empty;
                string l_strFirstFolder = string.Empty;
                l_strWriteDesPath = ee.EML_WRITE_DESTINATION_PATH;
                l_strFolderPath = string.Empty;
                switch (ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType)
                {
                    case TORTEZA.SysMessagingItems.IPMClassType.Contact:
                        l_strFolderPath = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Appointment:
                        l_strFolderPath = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Mail:
                        l_strFolderPath = ((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strFolderPath;
                        
                        //Removing the invalid chars
                        l_strFolderPath = l_strFolderPath.Replace("\"", "");
                        l_strFolderPath = RemoveInvalidCharsFromFileName(l_strFolderPath);
                        break;
                }
                if (ee.CREATE_PARAMS_FOR_SINGLE_ITEM != null)
                {
                    lock (lockobj)
                    {
                        if (m_objAddedFolderList.ContainsKey(l_strFolderPath))
                        {
                            l_sysFolder = (TORTEZA.SysMessagingItems.Folder)m_objAddedFolderList[l_strFolderPath];
                            l_sysFolder.m_folderPath = l_strFolderPath;
                            // PST writers receive the destination as ShortFolderPath before
                            // AddItem.
                            ee.CREATE_PARAMS_FOR_SINGLE_ITEM.ShortFolderPath = ee.EML_WRITE_DESTINATION_PATH;
                            if (m_UserNWriterObj.ContainsKey(l_sysFolder.m_strMailboxName))
                            {
                                m_objFileWriterMgr = (IWriter)m_UserNWriterObj[l_sysFolder.m_strMailboxName];
                            }
                            if (m_objFileWriterMgr != null)
                            {
                                lblnStatus = m_objFileWriterMgr.AddItem(l_sysFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                            }
                            else
                            {
                                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsPST), "pst writer obj null,mailboxname" + l_sysFolder.m_strMailboxName);
                            }
                            if (ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType.Equals(TORTEZA.SysMessagingItems.IPMClassType.Mail))
                            {
                                if (File.Exists(((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strEMLFilePath))
                                {
                                    File.Delete(((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strEMLFilePath);
                                }
                            }
                        }
                    }
                }
                else
                {
                    lblnStatus = false;
                }
            }
            catch (Exception ex)
            {
                System.IO.DriveInfo drive = new DriveInfo(Path.GetPathRoot(ee.EML_WRITE_DESTINATION_PATH));
                float l_flInMB = (drive.AvailableFreeSpace / 1048576);
                if (l_flInMB < 10 && eOnDriveFull != null)
                {
                    eOnDriveFull.Invoke();
                }

                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsPST), ex);
                return false;
            }
            finally
            {
                l_sysFolder = null;
            }
            return lblnStatus;
        }

        /// <summary>
        /// Variant without lockobj, path cleaning or per-mailbox writer selection. The folder is
        /// looked up by the raw path, and AddItem goes to the current writer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsPST1(OnWriteEmailEntry ee)
        {
            bool lblnStatus = false;
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            try
            {

                string l_strWriteDesPath = string.Empty;
                string l_strFirstFolder = string.Empty;
                l_strWriteDesPath = ee.EML_WRITE_DESTINATION_PATH;

                string l_strFolderPath = string.Empty;
                switch (ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType)
                {
                    case TORTEZA.SysMessagingItems.IPMClassType.Contact:
                        l_strFolderPath = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Appointment:
                        l_strFolderPath = ee.SYS_FOLDER.m_folderPath;
                        break;
                    case TORTEZA.SysMessagingItems.IPMClassType.Mail:
                        l_strFolderPath = ((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strFolderPath;
                        break;

                }
                if (ee.CREATE_PARAMS_FOR_SINGLE_ITEM != null)
                {
                    if (m_objAddedFolderList.ContainsKey(l_strFolderPath))
                    {
                        l_sysFolder = (TORTEZA.SysMessagingItems.Folder)m_objAddedFolderList[l_strFolderPath];
                        l_sysFolder.m_folderPath = l_strFolderPath;
                        lblnStatus = m_objFileWriterMgr.AddItem(l_sysFolder, ee.CREATE_PARAMS_FOR_SINGLE_ITEM);
                        if (ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM.m_objIPMClassType.Equals(TORTEZA.SysMessagingItems.IPMClassType.Mail))
                        {
                            if (File.Exists(((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strEMLFilePath))
                            {
                                File.Delete(((TORTEZA.SysMessagingItems.Mail)ee.GENERIC_MESSAGE_FOR_SINGLE_ITEM).m_strEMLFilePath);
                            }
                        }
                    }
                }
                else
                {
                    lblnStatus = false;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsPST), ex);
                return false;
            }
            finally
            {
                l_sysFolder = null;
            }
            return lblnStatus;
        }
        #endregion

        #region " Writing To Backup File "
        /// <summary>
        /// Sets up an Office365 writer from the mailbox parameters. It clears the registered
        /// folders, selects the Office365 type, resolves the DLL listed under Office365 relative to
        /// this assembly's folder, and creates the writer through its Office365Factory class. The
        /// outcome shows in m_objFileWriterMgr, which becomes the new writer or null; the returned
        /// value is false on every path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreateBackupFile(CreateMailboxWriterParams ee)
        {
            string p_strMethodName = "CreateBackupFile";

            bool retType = false;

            string l_strFileExtension = string.Empty;
            string l_strDllPath = string.Empty;
            // Because of this, every folder has to be registered again with writeFolder after this
            // call.
            m_objAddedFolderList.Clear();
            IWriter f_objPSTWriter = null;
            try
            {
                l_strFileExtension = "Office365";
                m_strOutPutFileType = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Office365;
                f_WriterType = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Office365.ToString();
                if (!m_objWriterDLLList.Contains(l_strFileExtension))
                {
                    return false;
                }

                // The Dll value from the XML is relative and is joined to this assembly's folder
                // with a backslash.
                l_strDllPath = m_objWriterDLLList[l_strFileExtension].ToString();
                l_strDllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + l_strDllPath;

                f_objPSTWriter = (IWriter)CreateWriterObject(ee, l_strDllPath);

                m_objFileWriterMgr = f_objPSTWriter;

            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), p_strMethodName, ex);
            }

            return retType;
        }

        /// <summary>
        /// Unsubscribes before subscribing, so repeated calls leave exactly one handler per event
        /// on the current writer. Call it after the writer is assigned; with no writer, the
        /// exception is swallowed. A writer assigned later is not subscribed by this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterWriterevents()
        {
            try
            {
                this.m_objFileWriterMgr.OnExportFailure -= new ExportFailure(m_objFileWriterMgr_OnExportFailure);
                this.m_objFileWriterMgr.OnExportSuccess -= new ExportSuccess(m_objFileWriterMgr_OnExportSuccess);
                this.m_objFileWriterMgr.OnExportFailure += new ExportFailure(m_objFileWriterMgr_OnExportFailure);
                this.m_objFileWriterMgr.OnExportSuccess += new ExportSuccess(m_objFileWriterMgr_OnExportSuccess);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Relays a writer success to eveExportStatus with true. Exceptions from subscribers are
        /// swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void m_objFileWriterMgr_OnExportSuccess(ItemInfo p_objItemInfo)
        {
            try
            {
                if (this.eveExportStatus != null)
                {
                    eveExportStatus(p_objItemInfo, true);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Relays a writer failure to eveExportStatus with false. Exceptions from subscribers are
        /// swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void m_objFileWriterMgr_OnExportFailure(ItemInfo p_objItemInfo)
        {
            try
            {
                if (this.eveExportStatus != null)
                {
                    eveExportStatus(p_objItemInfo, false);
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Records file name, destination, output type and date filter, then loads the writer for
        /// that type. Outlook writers are also registered in m_UserNWriterObj under the file name;
        /// a failed load falls back to a writer already registered under that name. MBOX assigns
        /// the result even when loading returned null. MSG enables DiskFullContinue and relays name
        /// changes. EML loads nothing, and Office365 only resolves the DLL path. retType is never
        /// set, so the result is false on every path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreateBackupFile(OnWriteOutputFileFromUserName ee)
        {
            bool retType = false;
            string l_strFileExtension = string.Empty;
            string l_strDllFilePath = string.Empty;

            m_strFileName = ee.FILE_NAME;
            m_strDestinationPath = ee.DESTINATION_PATH;
            m_strOutPutFileType = ee.OUTPUT_FILE_TYPE;
            // The filter dates are only taken when IsFilter is true; otherwise the earlier values
            // remain.
            m_IsDateFilter = ee.IsFilter;
            if (m_IsDateFilter)
            {
                m_ToDate = ee.TODate;
                m_FromDate = ee.FromDate;
            }
            IWriter l_objWriterObj = null;

            try
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(CreateBackupFile), "Insode The WriteTheOutPutFileFromUserName ");

                //Adding the date filtering.
                if (m_IsDateFilter)
                {
                    m_ToDate = ee.TODate;
                    m_FromDate = ee.FromDate;

                }
                switch (ee.OUTPUT_FILE_TYPE)
                {
                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Outlook:

                        f_WriterType = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Outlook.ToString();
                        l_strFileExtension = "Microsoft Outlook";

                        if (!m_objWriterDLLList.Contains(l_strFileExtension))
                        {
                            return false;
                        }

                        l_strDllFilePath = m_objWriterDLLList[l_strFileExtension].ToString();
                        l_strDllFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + l_strDllFilePath;
                        this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(CreateBackupFile), "DLL To LOAD = " + l_strDllFilePath);
                        l_objWriterObj = (IWriter)CreateWriterObject(ee, l_strDllFilePath);

                        if (l_objWriterObj == null)
                        {
                            if (m_UserNWriterObj.ContainsKey(m_strFileName))
                            {
                                m_objFileWriterMgr = (IWriter)m_UserNWriterObj[m_strFileName];
                            }
                            this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(CreateBackupFile), "Object Unablle To Initialsise\n" + l_strDllFilePath);
                        }
                        else
                        {
                            // Registration under lockobj keeps the assignment and the
                            // m_UserNWriterObj entry together for the locked write paths. A second
                            // call with the same file name throws on Add, and the catch returns
                            // false.
                            lock (lockobj)
                            {
                                l_objWriterObj.OnExportDriveFull += new ExportDriveFull(f_objPSTWriter_eOnDriveFull);
                                m_objFileWriterMgr = l_objWriterObj;
                                m_UserNWriterObj.Add(m_strFileName, m_objFileWriterMgr);
                            }
                        }
                        break;

                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MBOX:

                        f_WriterType = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MBOX.ToString();
                        l_strFileExtension = "MBOX";
                        if (!m_objWriterDLLList.Contains(l_strFileExtension))
                        {
                            return false;
                        }

                        l_strDllFilePath = m_objWriterDLLList[l_strFileExtension].ToString();
                        l_strDllFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + l_strDllFilePath;
                        l_objWriterObj = (IWriter)CreateWriterObject(ee, l_strDllFilePath);

                        if (l_objWriterObj != null)
                        {
                            l_objWriterObj.OnExportDriveFull += new ExportDriveFull(f_objPSTWriter_eOnDriveFull);
                        }
                        m_objFileWriterMgr = l_objWriterObj;

                        break;

                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML:
                        f_WriterType = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML.ToString();
                        // EML entries are copied or written directly by WriteEntryAsEML, so no
                        // writer is loaded for this type.
                        break;

                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MSG:
                        l_strFileExtension = "MSG";
                        f_WriterType = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MSG.ToString();
                        if (!m_objWriterDLLList.Contains(l_strFileExtension))
                        {
                            return false;
                        }

                        l_strDllFilePath = m_objWriterDLLList[l_strFileExtension].ToString();
                        l_strDllFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + l_strDllFilePath;
                        l_objWriterObj = (IWriter)CreateWriterObject(ee, l_strDllFilePath);

                        // Setting DiskFullContinue arms the one-shot drive-full relay in
                        // f_objPSTWriter_eOnDriveFull.
                        l_objWriterObj.DiskFullContinue = true;

                        l_objWriterObj.onExportFileNameChanged += new ExportFileNameChanged(f_objPSTWriter_onExportFileNameChanged);
                        l_objWriterObj.OnExportDriveFull += new ExportDriveFull(f_objPSTWriter_eOnDriveFull);

                        m_objFileWriterMgr = l_objWriterObj;

                        break;

                    case DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Office365:
                        l_strFileExtension = "Office365";
                        f_WriterType = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.Office365.ToString();
                        if (!m_objWriterDLLList.Contains(l_strFileExtension))
                        {
                            return false;
                        }
                        l_strDllFilePath = m_objWriterDLLList[l_strFileExtension].ToString();
                        l_strDllFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + l_strDllFilePath;

                        // The Office365 writer itself is created by the CreateMailboxWriterParams
                        // overload; this branch only checks the DLL entry and resolves its path.
                        break;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(CreateBackupFile), ex);
                return false;
            }
            finally
            {
                l_strDllFilePath = null;
            }
            return retType;
        }

        /// <summary>
        /// Forwards a writer's drive-full notice once. DiskFullContinue on the current writer is
        /// cleared before eOnDriveFull fires, so further notices are ignored until something sets
        /// it again. With no subscriber, the flag stays set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void f_objPSTWriter_eOnDriveFull()
        {
            try
            {
                if (eOnDriveFull != null && m_objFileWriterMgr.DiskFullContinue)
                {
                    m_objFileWriterMgr.DiskFullContinue = false;
                    eOnDriveFull.Invoke();
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(f_objPSTWriter_eOnDriveFull), ex);
            }
        }

        /// <summary>
        /// Forwards the writer's renamed-file notice unchanged to eFileNameChanged subscribers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void f_objPSTWriter_onExportFileNameChanged(ExportFileInfo p_objEptFileInfo)
        {
            try
            {
                if (eFileNameChanged != null)
                {
                    eFileNameChanged.Invoke(p_objEptFileInfo);
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(f_objPSTWriter_onExportFileNameChanged), ex);
            }
        }


        /// <summary>
        /// Fills m_objWriterDLLList from SYSDLLPaths.xml in the assembly folder. Every Writer
        /// element anywhere in the document must carry Name and Dll attributes. The first element
        /// with a given Name wins, and later duplicates are ignored. A missing file returns false.
        /// A missing attribute or malformed XML throws into the catch, which keeps the entries
        /// already added and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadTheWriterDLLFromXML()
        {
            string p_strMethodName = string.Empty;
            XmlDocument xmldoc = null;
            string m_strXmlDLLPathLocation = string.Empty;

            try
            {
                //Adding key to collection

                m_strXmlDLLPathLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\SYSDLLPaths.xml";
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadTheWriterDLLFromXML), "--->File Name = " + m_strXmlDLLPathLocation);

                if (!System.IO.File.Exists(m_strXmlDLLPathLocation))
                {
                    this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadTheWriterDLLFromXML), "--->File Not Present");
                    return false;
                }

                xmldoc = new XmlDocument();
                // A null XmlResolver stops the loader from fetching external DTDs or entities.
                xmldoc.XmlResolver = null;
                xmldoc.Load(m_strXmlDLLPathLocation);

                XmlNodeList l_objNodeList = xmldoc.SelectNodes("//Writer");

                string l_strTempName, l_strTempDLL;

                foreach (XmlNode l_objNode in l_objNodeList)
                {
                    l_strTempName = l_objNode.Attributes["Name"].Value;
                    l_strTempDLL = l_objNode.Attributes["Dll"].Value;

                    if (!m_objWriterDLLList.Contains(l_strTempName))
                    {
                        m_objWriterDLLList.Add(l_strTempName, l_strTempDLL);
                        this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadTheWriterDLLFromXML), "DLL = " + l_strTempDLL);
                    }

                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadTheWriterDLLFromXML), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reader counterpart of LoadTheWriterDLLFromXML. It applies the same rules to Reader
        /// elements in SYSReaderDLLPaths.xml and fills m_objReaderDLLList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadTheReaderDLLFromXML()
        {
            string p_strMethodName = string.Empty;
            XmlDocument xmldoc = null;
            string l_strXmlDLLPathLocation = string.Empty;

            try
            {
                //Adding key to collection

                l_strXmlDLLPathLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\SYSReaderDLLPaths.xml";
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadTheReaderDLLFromXML), "--->File Name = " + l_strXmlDLLPathLocation);

                if (!System.IO.File.Exists(l_strXmlDLLPathLocation))
                {
                    this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadTheReaderDLLFromXML), "--->File Not Present");
                    return false;
                }

                xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(l_strXmlDLLPathLocation);

                XmlNodeList l_objNodeList = xmldoc.SelectNodes("//Reader");

                string l_strTempName, l_strTempDLL;

                foreach (XmlNode l_objNode in l_objNodeList)
                {
                    l_strTempName = l_objNode.Attributes["Name"].Value;
                    l_strTempDLL = l_objNode.Attributes["Dll"].Value;

                    if (!m_objReaderDLLList.Contains(l_strTempName))
                    {
                        m_objReaderDLLList.Add(l_strTempName, l_strTempDLL);
                        this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadTheReaderDLLFromXML), "DLL = " + l_strTempDLL);
                    }

                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadTheReaderDLLFromXML), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds CreateWriterParams in binary mode for the destination path and instantiates the
        /// writer from the DLL. When the destination already exists as a file, nothing is created
        /// and null is returned. Exceptions are logged and also give null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object CreateWriterObject(OnWriteOutputFileFromUserName ee, string p_strDllFullPathToLoad)
        {
            object[] l_objParams = null;
            object l_objWriter = null;
            try
            {
                l_objParams = new object[1];
                CreateWriterParams l_objCreateParams = new CreateWriterParams();
                l_objCreateParams.objMode = TORTEZA.Writer.SysWriterCommon.Mode.Binary;

                l_objCreateParams.p_strPath = ee.DESTINATION_PATH;

                if (!File.Exists(l_objCreateParams.p_strPath))
                {
                    // The size limit from FILE_SIZE_LIMIT, or 1, is replaced by the version-based
                    // value computed below. A non-numeric FILE_SIZE_LIMIT throws and gives null.
                    if (!string.IsNullOrEmpty(MessageClass.FILE_SIZE_LIMIT))
                    {
                        l_objCreateParams.SizeLimit = Convert.ToInt64(MessageClass.FILE_SIZE_LIMIT);
                    }
                    else
                    {
                        l_objCreateParams.SizeLimit = 1L;
                    }

                    long l_lngMaxPstSizeInBytes = GetMaxPstSize();
                    long l_lngPSTLimit = 104857600;
                    // GetMaxPstSize returns gigabytes, which are multiplied out to bytes before
                    // 104857600 is subtracted. For 45 this is 48318382080 - 104857600 =
                    // 48213524480. The arithmetic is done in long, so it does not overflow.
                    l_objCreateParams.SizeLimit = (l_lngMaxPstSizeInBytes * 1024 * 1024 * 1024) - l_lngPSTLimit;
                    l_objParams[0] = l_objCreateParams;
                    l_objWriter = LoadDllFromPathUsingReflection(p_strDllFullPathToLoad, l_objParams);
                }

            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(CreateWriterObject), ex);
            }
            return l_objWriter;
        }
        /// <summary>
        /// Passes the mailbox parameters directly to the CreateInstance method of the class named
        /// Office365Factory in the DLL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object CreateWriterObject(CreateMailboxWriterParams ee, string p_strDllFullPathToLoad)
        {
            object[] l_objParams = null;
            object l_objWriter = null;
            try
            {
                l_objParams = new object[1];
                l_objParams[0] = ee;
                l_objWriter = LoadDllFromPathUsingReflection(p_strDllFullPathToLoad, "Office365Factory", l_objParams);
            }

            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(CreateWriterObject), ex);
            }
            return l_objWriter;
        }

        /// <summary>
        /// Reads the default value of HKEY_CLASSES_ROOT\Outlook.Application\CurVer; the text after
        /// its last dot selects a year. 9, 10, 11, 12, 14 and 15 give 2000, 2002, 2003, 2007, 2010
        /// and 2013, so Outlook.Application.15 gives 2013. Any other number, a missing key or an
        /// exception gives 2000. A missing value defaults to Outlook.Application.9, which also
        /// gives 2000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetOutlookVersion()
        {
            RegistryKey l_regKey = null;

            try
            {
                l_regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer", false);

                if (l_regKey != null)
                {
                    string strOutlookVersion = l_regKey.GetValue("", "Outlook.Application.9").ToString();
                    l_regKey.Close();

                    int intIndex = strOutlookVersion.LastIndexOf(".");
                    if (intIndex >= 0)
                    {
                        strOutlookVersion = strOutlookVersion.Remove(0, intIndex + 1);

                        if (strOutlookVersion.Equals("9"))
                        {
                            return 2000;
                        }
                        else if (strOutlookVersion.Equals("10"))
                        {
                            return 2002;
                        }
                        else if (strOutlookVersion.Equals("11"))
                        {
                            return 2003;
                        }
                        else if (strOutlookVersion.Equals("12"))
                        {
                            return 2007;
                        }
                        else if (strOutlookVersion.Equals("14"))
                        {
                            return 2010;
                        }
                        else if (strOutlookVersion.Equals("15"))
                        {
                            return 2013;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (l_regKey != null)
                {
                    l_regKey.Close();
                }
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(GetOutlookVersion), ex);
                return 2000;
            }
            return 2000;
        }

        /// <summary>
        /// Maps the year from GetOutlookVersion to a size that CreateWriterObject treats as
        /// gigabytes. The sizes are 2 for 2000 and 2002, 15 for 2003 and 2007, 45 for 2010 and
        /// 2013, and 18 for any other value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMaxPstSize()
        {
            int intOutloolVersion;
            int intMaxSize = 18;

            try
            {
                intOutloolVersion = GetOutlookVersion();
                switch (intOutloolVersion)
                {
                    case 2000:
                        intMaxSize = 2;
                        break;

                    case 2002:
                        intMaxSize = 2;
                        break;

                    case 2003:
                        intMaxSize = 15;
                        break;

                    case 2007:
                        intMaxSize = 15;
                        break;

                    case 2010:
                        intMaxSize = 45;
                        break;

                    case 2013:
                        intMaxSize = 45;
                        break;

                }

            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(GetMaxPstSize), ex);
            }

            return intMaxSize;
        }

        /// <summary>
        /// Loads the assembly with Assembly.LoadFrom and looks through GetTypes in order. It
        /// instantiates the first class whose base chain reaches IWriterFactory or
        /// IMailboxWriterFactory and whose direct base is abstract, calling its CreateInstance
        /// through process. A missing file returns the boxed bool false. No match, or an exception
        /// such as a type load failure, gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object LoadDllFromPathUsingReflection(string p_strDLLFullPathToLoad, object[] p_objParams)
        {
            Assembly l_objTempAssembly = null;
            string p_strDLLName = string.Empty;
            object l_objDLLInstance = null;

            try
            {
                if (!File.Exists(p_strDLLFullPathToLoad))
                {
                    return false;
                }

                l_objTempAssembly = Assembly.LoadFrom(p_strDLLFullPathToLoad);
                Type[] l_objTypes = l_objTempAssembly.GetTypes();

                foreach (var Type in l_objTypes)
                {
                    if (!Type.IsInterface && Type.IsClass && checkBaseType(Type) && null != Type.BaseType && Type.BaseType.IsAbstract)
                    {
                        l_objDLLInstance = process(Type, "CreateInstance", p_objParams);
                        return l_objDLLInstance;
                    }
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadDllFromPathUsingReflection), ex);
            }
            return l_objDLLInstance;
        }
        /// <summary>
        /// Same search, limited to types whose simple Name equals p_strFactoryClassName, so a DLL
        /// with several factories yields the named one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object LoadDllFromPathUsingReflection(string p_strDLLFullPathToLoad, string p_strFactoryClassName, object[] p_objParams)
        {
            Assembly l_objTempAssembly = null;
            string p_strDLLName = string.Empty;
            object l_objDLLInstance = null;

            try
            {
                if (!File.Exists(p_strDLLFullPathToLoad))
                {
                    return false;
                }

                l_objTempAssembly = Assembly.LoadFrom(p_strDLLFullPathToLoad);
                Type[] l_objTypes = l_objTempAssembly.GetTypes();

                foreach (var Type in l_objTypes)
                {
                    if (Type.Name.ToString().Equals(p_strFactoryClassName) && !Type.IsInterface && Type.IsClass && checkBaseType(Type) && null != Type.BaseType && Type.BaseType.IsAbstract)
                    {
                        l_objDLLInstance = process(Type, "CreateInstance", p_objParams);
                        return l_objDLLInstance;
                    }
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(LoadDllFromPathUsingReflection), ex);
            }
            return l_objDLLInstance;
        }


        /// <summary>
        /// Finds the public method named p_MethodName whose parameter types exactly match the
        /// runtime types of the arguments. It creates an instance through the public parameterless
        /// constructor and invokes the method on it. With one CreateWriterParams argument, this
        /// looks up CreateInstance(CreateWriterParams). A null argument, a missing method or
        /// constructor, or an exception inside the call is logged and gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object process(Type p_Type, string p_MethodName, object[] p_ParameterForMethod)
        {
            Type[] methodParam = null;
            MethodInfo invokedMethod = null;
            ConstructorInfo constructorInfo = null;
            Type type = p_Type;
            object invokeResult = null;
            object tt = null;
            int counter = 0;

            try
            {
                // GetUpperBound(0) + 1 is the array length, giving one Type slot per argument.
                methodParam = new Type[((p_ParameterForMethod.GetUpperBound(0) + 1))];

                foreach (object objTemp in p_ParameterForMethod)
                {
                    try
                    {
                        if (objTemp != null)
                        {
                            methodParam[counter] = objTemp.GetType();
                        }
                        counter++;
                    }
                    catch (Exception ex)
                    {
                    }
                }

                invokedMethod = type.GetMethod(p_MethodName, methodParam);
                constructorInfo = type.GetConstructor(Type.EmptyTypes);
                tt = constructorInfo.Invoke(null);

                invokeResult = invokedMethod.Invoke(tt, p_ParameterForMethod);
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(process), ex);
            }
            finally
            {
                invokedMethod = null;
                constructorInfo = null;
                tt = null;
                type = null;
                methodParam = null;
            }
            return invokeResult;
        }

        /// <summary>
        /// Walks up the base-type chain by simple name. It returns true as soon as a base is named
        /// IWriterFactory or IMailboxWriterFactory, and false on reaching Object or a type without
        /// a base. A class that derives from IMailboxWriterFactory through one intermediate class
        /// returns true on the second step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkBaseType(Type p_type)
        {
            try
            {
                if (p_type != null && p_type.BaseType != null)
                {
                    if (p_type.BaseType.Name.ToLower().CompareTo("object") != 0)
                    {
                        if (p_type.BaseType.Name.CompareTo("IWriterFactory") == 0 || p_type.BaseType.Name.CompareTo("IMailboxWriterFactory") == 0)
                        {
                            return true;
                        }
                        return checkBaseType(p_type.BaseType);
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(checkBaseType), e);
            }
            return false;
        }

        /// <summary>
        /// Appends the MIME text of OBJ_CHILKUT_MAIL, plus a line break, to the file at
        /// EML_WRITE_DESTINATION_PATH, which is a full file path. When that path exceeds 230
        /// characters, the file name keeps its first 10 characters plus SysTrimmedFile and the
        /// extension. The entry's path is updated so callers see the file actually used: Very long
        /// subject.eml becomes Very long SysTrimmedFile.eml.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteEntryAsEML(ref OnWriteEmailEntry ee)
        {
            bool lblnStatus = false;
            string strTempPath = string.Empty;
            string p_strFullPath = string.Empty;
            StreamWriter l_StreamWriter = null;
            try
            {
                #region EML LongPath
                if (ee.EML_WRITE_DESTINATION_PATH.Length > 230)
                {
                    string l_strTemp = ee.EML_WRITE_DESTINATION_PATH.Substring(0, ee.EML_WRITE_DESTINATION_PATH.LastIndexOf("\\"));
                    string l_strFullName = ee.EML_WRITE_DESTINATION_PATH.Substring(ee.EML_WRITE_DESTINATION_PATH.LastIndexOf("\\") + 1);
                    string l_strExt = ee.EML_WRITE_DESTINATION_PATH.Substring(ee.EML_WRITE_DESTINATION_PATH.LastIndexOf("."));
                    l_strFullName = l_strFullName.Substring(0, 10) + "SysTrimmedFile" + l_strExt;
                    l_strTemp = l_strTemp + "\\" + l_strFullName;
                    // StreamWriter with append set to true adds to an existing file instead of
                    // replacing it.
                    l_StreamWriter = new StreamWriter(l_strTemp, true);
                    ee.EML_WRITE_DESTINATION_PATH = l_strTemp;
                }
                else
                {
                    l_StreamWriter = new StreamWriter(ee.EML_WRITE_DESTINATION_PATH, true);
                }
                #endregion LongPath

                l_StreamWriter.WriteLine(ee.OBJ_CHILKUT_MAIL.GetMime());
                l_StreamWriter.Close();
                lblnStatus = true;
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteEntryAsEML), ex);
                return false;
            }
            return lblnStatus;
        }
        /// <summary>
        /// Returns true without writing anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WriteDocumentEntry()
        {
            return true;
        }
        /// <summary>
        /// Writes the ICS to Calender item
        /// </summary>
        /// <param name="p_objWriteCalenderEntry"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool WriteCalenderEntry(OnWriteCalenderEntry p_objWriteCalenderEntry)
        {

            // Serializes CAL_ENTRY_WRITE to a .ics file named after the cleaned FILE_NAME under
            // DESTINATION_PATH, and stores the final name back in FILE_NAME. For a PST run the
            // file is then split into one file per event, each written as an appointment into a
            // registered folder named Calendar\name. The result is the serializer's success,
            // replaced by the outcome of the last event write in a PST run. Failures check the
            // drive for eOnDriveFull and are logged.
            bool isSuccess = false;
            string l_strFileName = string.Empty;
            string l_strFolderPath = string.Empty;
            iCalendar l_objiCal = null;
            string p_newPath = string.Empty;
            int tempcounter = 0;
            TORTEZA.SysMessagingItems.AppointmentItem l_objAppItem = null;
            TORTEZA.SysMessagingItems.Folder l_sysFolder = null;
            try
            {
                try
                {
                    l_objAppItem = new TORTEZA.SysMessagingItems.AppointmentItem();
                    l_sysFolder = new TORTEZA.SysMessagingItems.Folder();
                    l_sysFolder.m_FolderType = TORTEZA.SysMessagingItems.FolderType.Calendar;
                    l_sysFolder.m_folderPath = "Calendar";
                    l_sysFolder.m_strFolderName = "Calendar";
                    l_strFileName = p_objWriteCalenderEntry.FILE_NAME;
                    l_sysFolder.m_folderPath = l_strFileName;
                    l_sysFolder.m_strFolderName = l_strFileName;
                    l_strFolderPath = p_objWriteCalenderEntry.DESTINATION_PATH;
                    l_objiCal = p_objWriteCalenderEntry.CAL_ENTRY_WRITE;
                    if (!Directory.Exists(l_strFolderPath))
                        Directory.CreateDirectory(l_strFolderPath);

                    iCalendarSerializer serializer = new iCalendarSerializer();
                    string l_strCalenderFileName = RemoveInvalidChar(l_strFileName);
                    p_objWriteCalenderEntry.FILE_NAME = l_strCalenderFileName;

                    p_newPath = l_strFolderPath;

                    // Empty names, names of 230 characters or more, and full paths over 244
                    // characters fall back to cal_Big_path.ics.
                    if (!string.IsNullOrEmpty(l_strCalenderFileName) && l_strCalenderFileName.Length < 230)
                        l_strCalenderFileName = p_newPath + @"\" + l_strCalenderFileName + ".ics";
                    else
                        l_strCalenderFileName = p_newPath + @"\" + "cal_Big_path" + ".ics";

                    if (l_strCalenderFileName.Length > 244)
                    {
                        l_strCalenderFileName = p_newPath + @"\" + "cal_Big_path" + ".ics";
                        this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteCalenderEntry), " **********************longFilePath truncate**************************");
                    }

                    while (File.Exists(l_strCalenderFileName))
                    {
                        // Suffixes accumulate on the file name: with Team.ics taken the name
                        // becomes Team_0, then Team_0_1 if that is taken too. The numbered
                        // fallback is cal_Big_path1.ics and so on.
                        l_strFileName = RemoveInvalidChar(l_strFileName) + "_" + (tempcounter++);
                        l_strCalenderFileName = l_strFileName;
                        p_objWriteCalenderEntry.FILE_NAME = l_strCalenderFileName;

                        p_newPath = l_strFolderPath;

                        if (!string.IsNullOrEmpty(l_strCalenderFileName) && l_strCalenderFileName.Length < 230)
                            l_strCalenderFileName = p_newPath + @"\" + l_strCalenderFileName + ".ics";
                        else
                            l_strCalenderFileName = p_newPath + @"\" + "cal_Big_path" + tempcounter + ".ics";

                        if (l_strCalenderFileName.Length > 244)
                        {
                            l_strCalenderFileName = p_newPath + @"\" + "cal_Big_path" + tempcounter + ".ics";
                            this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteCalenderEntry), "\n **********************longFilePath truncate**************************");
                        }
                    }

                    try
                    {
                        // A serializer failure only sets the result to false; the PST step below
                        // still runs.
                        serializer.Serialize(l_objiCal, l_strCalenderFileName);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        isSuccess = false;
                    }
                    if (p_objWriteCalenderEntry.IsPSt)
                    {
                        Folder folder = l_sysFolder;
                        // The appointment folder is registered as Calendar\file name, giving one
                        // folder per calendar.
                        folder.m_folderPath = @"Calendar" + @"\" + l_strFileName;
                        folder.m_strFolderName = l_strFileName;
                        string l_strDest = l_strFolderPath + @"\" + l_strFileName;

                        int counter = 1;
                        string l_Newpath = l_strDest;
                        while (Directory.Exists(l_Newpath))
                        {
                            l_Newpath = l_strFileName + "(" + (counter) + ")";
                            counter++;
                        }
                        Directory.CreateDirectory(l_Newpath);
                        // readICS writes the per-event files into l_strDest and returns their
                        // paths in order. Each file is written as an appointment and deleted once
                        // WriteEmailEntry succeeds.
                        ArrayList l_calenderList = this.readICS(l_strCalenderFileName, l_strDest);
                        this.writeFolder(folder);
                        foreach (string l_strCalenderList in l_calenderList)
                        {
                            if (File.Exists(l_strCalenderList))
                            {
                                // The same AppointmentItem is reused for every event; only its
                                // ICSPath changes.
                                l_objAppItem.ICSPath = l_strCalenderList;
                                l_objAppItem.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Appointment;
                                CreateParams CreateParams = new CreateParams();
                                CreateParams.DestinationFileNameWithoutExtension = m_strFileName;
                                CreateParams.objGenericMsgItem = l_objAppItem;
                                OnWriteEmailEntry ee = new OnWriteEmailEntry(l_objAppItem, this.m_strDestinationPath, m_strOutPutFileType);
                                ee.CREATE_PARAMS_FOR_SINGLE_ITEM = CreateParams;
                                ee.SYS_FOLDER = folder;
                                isSuccess = this.WriteEmailEntry(ee);
                                if (isSuccess)
                                {
                                    try
                                    {
                                        File.Delete(l_strCalenderList);
                                    }
                                    catch (Exception ex)
                                    {
                                        this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteCalenderEntry), ex.Message + ex.StackTrace + "\nerror in deleting ics");
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    System.IO.DriveInfo drive = new DriveInfo(Path.GetPathRoot(l_strFolderPath));
                    float l_flInMB = (drive.AvailableFreeSpace / 1048576);
                    if (l_flInMB < 10 && eOnDriveFull != null)
                    {
                        eOnDriveFull.Invoke();
                    }
                    this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(WriteCalenderEntry), ex.Message + ex.StackTrace + "\n");
                }

            }
            finally
            {
                l_strFileName = null;
                l_strFolderPath = null;

                l_objiCal = null;

            }
            return isSuccess;
        }

        /// <summary>
        /// Releases the current writer only for a PST run and then returns true. Otherwise nothing
        /// happens and false is returned. Exceptions are logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Release(bool p_isPSt)
        {
            bool lblnStatus = false;
            try
            {
                if (p_isPSt)
                {
                    m_objFileWriterMgr.Release();
                    lblnStatus = true;
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(Release), ex);
            }
            return lblnStatus;
        }
        /// <summary>
        /// Splits an .ics file into one file per VEVENT, named 1.ics, 2.ics and so on in
        /// f_DestPath, and returns their paths. Every line is converted to upper case. The first
        /// file copies everything up to the first END:VEVENT, including the original calendar
        /// header. Each later file starts with a new BEGIN:VCALENDAR, VERSION and PRODID header and
        /// copies lines until END:VEVENT or END:VCALENDAR. Every file is closed with END:VEVENT and
        /// END:VCALENDAR.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Collections.ArrayList readICS(string p_Path, string f_DestPath)
        {
            int counter = 1;
            ArrayList l_alistTempCalender = new ArrayList();
            StreamReader l_Reader = null;
            StreamWriter l_Writer = null;

            string l_TempValuetoWrite = string.Empty;
            string l_TempValue = string.Empty;
            string l_TempCalenderPath = string.Empty;

            try
            {
                l_TempCalenderPath = f_DestPath + "\\" + counter + ".ics";
                l_Reader = new StreamReader(p_Path);
                l_Writer = new StreamWriter(l_TempCalenderPath);
                // ReadLine returns null at the end of the file, so ToUpper throws. The inner catch
                // logs this and ends the first chunk at that point.
                l_TempValue = l_TempValue + l_Reader.ReadLine().ToUpper();
                while (!l_TempValue.Equals("END:VEVENT"))
                {
                    try
                    {
                        l_TempValuetoWrite += (l_TempValue + Environment.NewLine);
                        l_TempValue = l_Reader.ReadLine().ToUpper();
                    }
                    catch (System.Exception ex)
                    {
                        this.m_objExceptionLogger.LogError(nameof(FileWriterManager), "readICSreading ics file", ex);
                        break;
                    }
                }
                l_TempValuetoWrite = l_TempValuetoWrite + "END:VEVENT" + Environment.NewLine;
                l_TempValuetoWrite = l_TempValuetoWrite + "END:VCALENDAR" + Environment.NewLine;
                l_Writer.WriteLine(l_TempValuetoWrite);
                l_Writer.Flush();
                l_Writer.Close();
                l_TempValuetoWrite = string.Empty;
                l_TempValue = string.Empty;
                // The counter++ in this expression moves the next file on to the following number.
                string l_temppath = counter++ + ".ics";
                l_alistTempCalender.Add(l_TempCalenderPath);
                // Chunks continue until the reader reaches the end of the stream. A failed chunk
                // is logged and the loop goes on.
                while (!l_Reader.EndOfStream)
                {
                    try
                    {
                        l_TempValuetoWrite = string.Empty;
                        l_TempValue = string.Empty;
                        l_TempCalenderPath = f_DestPath + "\\" + counter + ".ics";
                        l_Writer = new StreamWriter(l_TempCalenderPath);
                        l_TempValue = string.Empty;
                        l_TempValuetoWrite = l_TempValuetoWrite + "BEGIN:VCALENDAR" + Environment.NewLine;
                        l_TempValuetoWrite = l_TempValuetoWrite + "VERSION:2.0" + Environment.NewLine;
                        l_TempValuetoWrite = l_TempValuetoWrite + "PRODID:-//ddaysoftware.com//NONSGML DDay.iCal 1.0//EN)" + Environment.NewLine;
                        l_TempValue += l_Reader.ReadLine().ToUpper();
                        while (!l_TempValue.Equals("END:VEVENT") && !l_TempValue.Equals("END:VCALENDAR"))
                        {
                            l_TempValuetoWrite = l_TempValuetoWrite + l_TempValue + Environment.NewLine;
                            l_TempValue = l_Reader.ReadLine().ToUpper();
                        }
                        l_TempValuetoWrite = l_TempValuetoWrite + "END:VEVENT" + Environment.NewLine;
                        l_TempValuetoWrite = l_TempValuetoWrite + "END:VCALENDAR" + Environment.NewLine;
                        l_Writer.WriteLine(l_TempValuetoWrite);
                        l_Writer.Flush();
                        l_Writer.Close();
                        l_temppath = counter++ + ".ics";
                        l_alistTempCalender.Add(l_TempCalenderPath);
                    }
                    catch (Exception ex)
                    {
                        this.m_objExceptionLogger.LogError(nameof(FileWriterManager), "readICS", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), "readICS", ex);
            }
            finally
            {
                // The last writer and the reader are closed even after an exception; earlier
                // writers are closed inside the loop.
                if (l_Reader != null)
                {
                    l_Reader.Close();
                    l_Reader.Dispose();
                    l_Reader = null;
                }
                if (l_Writer != null)
                {
                    l_Writer.Close();
                    l_Writer = null;
                }
            }

            return l_alistTempCalender;
        }
        /// <summary>
        /// Copy EML to Destination (New Path)
        /// </summary>
        /// <param name="p_ActiveDirectoryPath"></param>
        /// <param name="p_AppendPath"></param>
        /// <param name="p_newPath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateOutPutFolder(String p_ActiveDirectoryPath, string p_AppendPath, ref string p_newPath)
        {
            // Sets p_newPath to p_ActiveDirectoryPath\p_AppendPath and creates that folder.
            // Returns true only when the folder was newly created. An existing folder returns
            // false without changes, and exceptions are logged and return false.
            try
            {
                p_newPath = p_ActiveDirectoryPath + "\\" + p_AppendPath;
                if (Directory.Exists(p_newPath))
                {
                    return false;
                }
                Directory.CreateDirectory(p_newPath);
            }
            catch (Exception ex)
            {
                this.m_objExceptionLogger.LogError(nameof(FileWriterManager), nameof(CreateOutPutFolder), ex);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Replaces the nine characters / \ : * ? " &lt; &gt; | with underscores, so Team: A/B?
        /// becomes Team_ A_B_. Control characters are left unchanged. A null input throws inside
        /// the method, and null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RemoveInvalidChar(string strString)
        {
            try
            {
                if (strString.Contains("/"))
                {
                    strString = strString.Replace("/", "_");
                }
                if (strString.Contains(@"\"))
                {
                    strString = strString.Replace(@"\", "_");
                }
                if (strString.Contains(":"))
                {
                    strString = strString.Replace(":", "_");
                }
                if (strString.Contains("*"))
                {
                    strString = strString.Replace("*", "_");
                }
                if (strString.Contains("?"))
                {
                    strString = strString.Replace("?", "_");
                }
                if (strString.Contains("\""))
                {
                    strString = strString.Replace("\"", "_");
                }
                if (strString.Contains("<"))
                {
                    strString = strString.Replace("<", "_");
                }
                if (strString.Contains(">"))
                {
                    strString = strString.Replace(">", "_");
                }
                if (strString.Contains("|"))
                {
                    strString = strString.Replace("|", "_");
                }
                return strString;
            }
            catch (Exception ex)
            {

            }
            return null;
        }
        #endregion Namespace Functions

    }
}
