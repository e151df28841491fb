/*
 * Implements the public side of a cloud mail reader that serves one mailbox. Folders, mail and
 * attachments are looked up in the cached folder list and handed to subscribers through the event
 * delegates. The reader's state is saved to a binary file and read back field by field, in one
 * fixed order that Serialize and DeSerialize must share. Scan reads app settings, stores the
 * download parameters, derives a throttle rate from them and then starts the download. Pause and
 * stop flags are checked during long loops, and m_StopingEvent is pulsed so that waiting threads
 * can move on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.SysMessagingItems;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.MailExaminerCommon;
using System.IO;
using Logger;
using TORTEZA.MessagingHelper;
using System.Net;
using System.Configuration;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
namespace TORTEZA.WebMailReader
{
    public partial class CloudMailReader :  ICloudReader
    {



        #region Events
        /// <summary>
        /// Each event forwards add and remove to a private delegate field, and the rest of the
        /// class raises the event by invoking that field.
        /// </summary>
        public event CalendarFound eventCalendarFound
        {
            add { m_CalendarFound += value; }
            remove { m_CalendarFound -= value; }
        }
        public event ContactFound eventContactFound
        {
            add { m_ContactFound += value; }
            remove { m_ContactFound -= value; }
        }
        public event DistributionListFound eventDistListFound
        {
            add { m_DistributionListFound += value; }
            remove { m_DistributionListFound -= value; }
        }
        public event JournalFound eventJournalFound
        {
            add { m_JournalFound += value; }
            remove { m_JournalFound -= value; }
        }
        public event NoteFound eventNoteFound
        {
            add { m_NoteFound += value; }
            remove { m_NoteFound -= value; }
        }
        public event TaskFound eventTaskFound
        {
            add { m_TaskFound += value; }
            remove { m_TaskFound -= value; }
        }
        public event FolderItemsCompletion eFolderItemsCompletion
        {
            add { m_FolderItemsCompletion += value; }
            remove { m_FolderItemsCompletion -= value; }
        }


        #endregion




        #region Public Methods
        /// <summary>
        /// Forwards the callback to the folder dictionary so that the restored dictionary can
        /// finish rebuilding its entries.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialization(Object sender)
        {
            this.m_folderList.OnDeserialization(sender);
        }


        
        /// <summary>
        /// Restores the reader from a file written by Serialize and returns false if the file is
        /// missing or any read fails.
        /// </summary>
        public bool DeSerialize(string p_strDeSerialiseFilePath)
        {
            string sOperation = "DeSerialize";

            System.IO.FileStream l_objFs = null;           
            BinaryFormatter objBiFormatter = null;
            string   f_strDestPath = null;
            
            

            try
            {

                m_objLogFile.LogError(CLASS_NAME, sOperation, "In DeSerialize Method.");

                

                objBiFormatter = new BinaryFormatter();
                // Only the types of a reader's state are read back from the file.
                objBiFormatter.Binder = new StateFileBinder(typeof(CloudMailReader).Assembly);

                // A missing file returns before any field is cleared, so the current state stays
                // as it was.
                if (!File.Exists(p_strDeSerialiseFilePath))
                {
                    return false;
                }

                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerializePath  = " + p_strDeSerialiseFilePath);

                // Folder list, mailbox and user name are cleared before reading, so a read that
                // fails partway leaves these empty or only partly restored, never mixed with the
                // old values.
                this.m_folderList = null;
                this.m_folderList = new Dictionary<string, FolderContainEntry>();
                this.m_objMailbox = null;
                this.m_sUserName = null;
                l_objFs = File.Open(p_strDeSerialiseFilePath, FileMode.Open);





                // Each Deserialize call reads the next object in the stream, so this order must
                // match the write order in Serialize exactly: guid, folder list, mailbox,
                // destination path, last percentage, throttle value, download params, host, port,
                // user name, password, throttling flag, invalid mail list.
                this.m_ReaderGuid = (Guid)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_ReaderGuid.");

                this.m_folderList = (Dictionary<string, FolderContainEntry>)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_folderList.");

                this.m_objMailbox = (Mailbox)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_objMailbox.");

                // The saved destination path goes into a local and not straight into the field, so
                // it can be used below only as a fallback.
                f_strDestPath = (string)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize f_strDestPath.");

                this.m_LastPercentage = (int)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_LastPercentage.");

                this.m_ThrottleValue = (int)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_ThrottleValue.");

                this.m_downLoadParams = (DownloadParams)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_downLoadParams.");

                this.m_hostName = (string)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_hostName.");

                this.PortNumber = (int)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize PortNumber.");

                this.m_sUserName = (string)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_sUserName.");

                this.m_sPassword = (string)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_sPassword.");

                this.m_bIsApplyThrottling = (bool)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_bIsApplyThrottling.");

                this.m_InvalidMailList = (Dictionary<string, ImproperMailInfo>)objBiFormatter.Deserialize(l_objFs);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "DeSerialize m_InvalidMailList.");

                // A destination path that was set before the restore takes priority, and the saved
                // path is used only when the field is null or empty.
                if (string.IsNullOrEmpty(this.m_DestinationPath))
                {
                    this.m_DestinationPath = f_strDestPath;
                }

                return true;

            }
            catch (Exception ex)
            {
                // Any failure while opening, reading or casting ends up here, and fields read
                // before the failure keep their restored values.
                m_objLogFile.LogError(CLASS_NAME, sOperation, ex);
                return false;
            }
            finally
            {
                // The stream is closed on every path, including failure and early return.
                if (l_objFs != null)
                {
                    l_objFs.Close();
                }
                m_objLogFile.LogError(CLASS_NAME, "Serialize", "Out DeSerialize Method.");
            }
        }

        

        

        



        #region GetAllFolder

        /// <summary>
        /// Raises the folder event for each cached folder and returns the number of folder-list
        /// entries.
        /// </summary>
        public uint GetAllFolders(MailboxID p_objMailBoxId)
        {
            uint m_FolderCount = 0;
            if (m_folderList == null || m_folderList.Count == 0)
            {
                return 0;
            }
            // Every key is counted, including entries whose value is null, so the count can be
            // higher than the number of events raised.
            foreach (string key in m_folderList.Keys)
            {
                m_FolderCount++;
                // Without a subscriber no event is raised, but the count is still returned.
                if (m_folderList[key] != null && m_FolderFound != null)
                    m_FolderFound(m_folderList[key].foder);
            }
            return m_FolderCount;
        }//ending


        #endregion

        #region GetAllMailboxes   
        /// <summary>
        /// Always returns 1, because the reader holds exactly one mailbox.
        /// </summary>
        public uint GetAllMailBoxes()
        {
            uint uiMailBoxCount = 0;

            uiMailBoxCount++;

            // The stored mailbox is passed as it is, even when it is null, for example before Scan
            // or DeSerialize has set it.
            if (m_MailboxFound != null)
                m_MailboxFound(m_objMailbox);

            return uiMailBoxCount;
        }//ending
        #endregion

        #region Get Attachments
        /// <summary>
        /// Finds the mail that owns the attachment through its folder id and unique mail id, then
        /// lets MailManipulator pull the attachment out of that mail's EML file using the folder
        /// path and the destination path.
        /// </summary>
        public Attachment GetAttachment(AttachmentID p_objAttachmentID)
        {
            Attachment l_objAttachment = null;
            string l_strEmlFileName = null;
            MailManipulator l_objAttachmentManipulator = null;

            try
            {
                // While paused, the stop event is set and then reset at once, which releases
                // threads waiting on it, and no attachment is returned.
                if (true == m_bPauseProcess)
                {
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                    return null;
                }

                if (null == p_objAttachmentID)
                {
                    return null;
                }

                // Returns null when the folder id is not in the cached folder list, or when the
                // mail is not in that folder's mail list.
                if (false == m_folderList.ContainsKey(p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID))
                {
                    return null;
                }

                // The item id is cast to MailID to get the unique key used in MailList; any other
                // id type throws here and is caught below, giving null.
                if (true == m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList.ContainsKey(((MailID)p_objAttachmentID.m_objItemID).GetUniqueID()))
                {
                    l_strEmlFileName = m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList[((MailID)p_objAttachmentID.m_objItemID).GetUniqueID()].EmlFileName;

                    l_objAttachmentManipulator = new MailManipulator();
                    l_objAttachment = l_objAttachmentManipulator.GetAttachment(l_strEmlFileName, p_objAttachmentID, this.m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].foder.m_folderPath, this.m_DestinationPath);
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " [GetAttachment] ", ex);
            }
            l_strEmlFileName = null;
            l_objAttachmentManipulator = null;
            return l_objAttachment;
        }


        #region
        /// <summary>
        /// Fetches each attachment in turn and returns how many were handed to a subscriber; the
        /// array must not be null.
        /// </summary>
        public uint GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds)
        {
            uint uiAttachmentCount = 0;

            Attachment l_objAttachment = null;

            // The stop flag is checked before each id, so a stop ends the loop between attachments
            // and not during one.
            foreach (AttachmentID objAttachmentID in p_objAttachmentIds)
            {
                if (this.m_bStopProcess == true)
                {
                    break;
                }

                // The count rises only when a subscriber exists and the attachment was found, so
                // with no subscriber the result is 0 even though each attachment is still fetched.
                l_objAttachment = GetAttachment(objAttachmentID);
                if (this.m_AttachmentFound != null && l_objAttachment != null)
                {
                    m_AttachmentFound(l_objAttachment);
                    uiAttachmentCount++;
                }

            }
            // After the loop, a paused reader pulses the stop event once more so that a thread
            // waiting on the pause is released.
            if (this.m_bPauseProcess == true)
            {
                m_StopingEvent.Set();
                m_StopingEvent.Reset();
            }
            return uiAttachmentCount;
        }//ending Attachments from Ids



        #endregion
        #endregion



        #region GetFolderItems
        /// <summary>
        /// Processing and event raising happen in processFolderItems, which is given null as its
        /// first argument.
        /// </summary>
        public uint GetFolderItems(FolderID p_objFolderIds)
        {
            return processFolderItems(null, p_objFolderIds);
        }//ending
        #endregion

        #region GetMail
        /// <summary>
        /// Returns the single mail built by ProcessMAIL, with null as its first argument.
        /// </summary>
        public Mail GetMail(MailID p_objMailId)
        {
           return ProcessMAIL(null, p_objMailId);
        }//ending



        #region GetmailList
        /// <summary>
        /// Builds each mail in turn and returns the number raised to the mail event subscriber.
        /// </summary>
        public uint GetMailList(MailID[] p_objMailId)
        {
            uint uiMailCount = 0;
         
            Mail l_objMail = null;

                foreach (MailID objmailID in p_objMailId)
                {
                    if (this.m_bStopProcess == true)
                    {
                        break;
                    }
                    l_objMail = ProcessMAIL(null, objmailID);
                    // The stop flag is checked again after processing, so a mail built while a
                    // stop was requested is not raised or counted.
                    if (this.m_MailFound != null && l_objMail != null && this.m_bStopProcess == false)
                    {
                        uiMailCount++;
                        m_MailFound(l_objMail);

                    }
                }//ending 
                // Same pause handshake as in GetAttachmentsFromAttachmentIds: pulse the stop event
                // so that a waiting thread can continue.
                if (this.m_bPauseProcess == true)
                {
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }
           


            return uiMailCount;
        }//ending GetMailList   
        #endregion
        #endregion

        /// <summary>
        /// The guid is written first by Serialize and restored first by DeSerialize, so a restored
        /// reader keeps its identity.
        /// </summary>
        public Guid GetReaderGuid()
        {
            return this.m_ReaderGuid;
        }

        #region Reset
        /// <summary>
        /// Clears the stop request, marks the connection as available again and pulses the stop
        /// event so that threads blocked on it are released.
        /// </summary>
        public void Reset()
        {
            try
            {
                this.m_bStopProcess = false;
                this.m_bInternetConnection = true;

                // Null when the event has not been created yet; in that case only the flags are
                // reset.
                if (this.m_StopingEvent != null)
                {
                    m_StopingEvent.Set();
                    m_StopingEvent.Reset();
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "Reset", ex);
            }
        }

        /// <summary>
        /// The reader holds one user's mailbox, so resetting that user resets the reader.
        /// </summary>
        public void Reset(ClsStopProcessParams p_objStopParams)
        {
            Reset();
        }
        #endregion
        #region ReadConfigValue
        /// <summary>
        /// Loads optional tuning values from app settings; a missing key keeps the current value of
        /// its field.
        /// </summary>
        public void ReadConfigValue()
        {
            try
            {
                //Read the Default Value of KBPS in config file
                try
                {
                    // Each setting has its own try block, so a non-numeric value such as "abc" is
                    // logged and skipped without blocking the settings after it.
                    if ((ConfigurationManager.AppSettings["ThrottlingValue"] != null))
                    {
                        DEFAULT_KBPS = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["ThrottlingValue"].ToString());
                    }

                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try
                {
                    //Read the Default Value of ReceiveTimeOut in config file
                    if ((ConfigurationManager.AppSettings["ReceiveTimeOut"] != null))
                    {
                        RECEIVE_tIMEOUT = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["ReceiveTimeOut"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try
                {
                    if ((ConfigurationManager.AppSettings["UseOneDayBeforeFromDate"] != null))
                    {
                        // The comparison ignores case, so "True" and "TRUE" enable the option,
                        // while any other value, including "yes", disables it.
                        if ((ConfigurationManager.AppSettings["UseOneDayBeforeFromDate"].ToString().ToLower().Equals("true")))
                        {
                            isUseOneDayBefore_FromDate = true;
                        }
                        else
                        {
                            isUseOneDayBefore_FromDate = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try
                {
                    if ((ConfigurationManager.AppSettings["IsUseMAXValueForReadTimeout"] != null))
                    {
                        if ((ConfigurationManager.AppSettings["IsUseMAXValueForReadTimeout"].ToString().ToLower().Equals("true")))
                        {
                            isUse_Max_Value = true;
                        }
                        else
                        {
                            isUse_Max_Value = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
            }
        }
        #endregion
        #region
        /// <summary>
        /// Sets m_ThrottleValue in bytes and m_bIsApplyThrottling from m_downLoadParams, which must
        /// be set first, as Scan does.
        /// </summary>
        public void CalcualteThrottling()
        {
            try
            {
                // With time slots, each slot gets its own value in m_ThrottleValueList, and
                // m_ThrottleValue is left unchanged.
                if (this.m_downLoadParams.IsUseTimeSloatThrottleList)
                {
                    GenerateThrottleList(this.m_downLoadParams);
                }
                else
                {
                    long kbps;
                    if (m_downLoadParams.Throttlingkbps != 0)
                    {

                        // Converts kilobits to bytes using integer steps: 800 gives 800 / 8 = 100,
                        // then 100 * 1024 = 102400. The division truncates, so 100 gives 12 and
                        // not 12.5.
                        kbps = this.m_downLoadParams.Throttlingkbps;
                        kbps = kbps / 8;
                        kbps = kbps * 1024;

                        this.m_bIsApplyThrottling = true;


                    }
                    else
                    {
                        // The default has no divide-by-8 step, only * 1024, and throttling is
                        // marked as not applied when no rate is given.
                        kbps = this.DEFAULT_KBPS;
                        kbps = kbps * 1024;

                        this.m_bIsApplyThrottling = false;
                    }
                    float percentage;
                    // A percentage of 0 means none was given, and DEFAULT_PERCENT is used instead.
                    if (this.m_downLoadParams.ThrottlingPercentage != 0)
                    {
                        percentage = this.m_downLoadParams.ThrottlingPercentage;

                    }
                    else
                    {
                        percentage = DEFAULT_PERCENT;
                    }
                    // kbps / 100 is integer division before the float multiply: 102400 / 100 =
                    // 1024, and 1024 * 50 = 51200 bytes for a 50 percent setting.
                    m_ThrottleValue = (int)((kbps / 100) * percentage);

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "CalcualteThrottling", ex);
            }
        }
        #endregion
        #region
        /// <summary>
        /// to check if the internet connection is available
        /// </summary>
        /// <returns></returns>
        private bool InternetConnectionCheck()
        {
            // Resolves a host name through DNS as the test; the host comes from the app setting
            // with that key, or the key text itself when the setting is absent. The result is also
            // stored in m_bInternetConnection.
            try
            {
                Dns.GetHostEntry(ConfigurationManager.AppSettings["www.google.com"] ?? "www.google.com");
                this.m_bInternetConnection = true;
                return true;
            }
            catch (Exception ex)
            {
                this.m_bInternetConnection = false;
                m_objLogFile.LogError(CLASS_NAME, "InternetConnectionCheck()", ex);
                return false;
            }
        }
        #endregion
        #region
        /// <summary>
        /// Runs one download pass and returns the result of StartDownloadingMails, or false if any
        /// step throws.
        /// </summary>
        public bool Scan(ScanParams p_objScanParams)
        {
            bool IsSuccess = false;
            string sOperation = "Scan";
            try
            {
                // Settings are read first so that DEFAULT_KBPS is current before
                // CalcualteThrottling falls back to it.
                ReadConfigValue();
                // The scan parameters must actually be DownloadParams; any other type throws here
                // and Scan returns false.
                this.m_downLoadParams = (DownloadParams)p_objScanParams;

                CalcualteThrottling();
                // Throttling is computed before the download starts, so the download runs with the
                // new rate.
                IsSuccess = StartDownloadingMails(this.m_downLoadParams);
            }
            catch (Exception ex)
            {
                // On failure the method returns at once, without writing the exit log entry.
                m_objLogFile.LogError(CLASS_NAME, sOperation, ex);
                return false;
            }



            m_objLogFile.LogInformation(CLASS_NAME + ":" + sOperation + " Out Scan Method.");
            return IsSuccess;
        }

        #endregion
        #region Calculate Throttle value and its Start,End Time
        /// <summary>
        /// Generate the Throttle List taking values from DownloadParams argument
        /// </summary>
        private void GenerateThrottleList(DownloadParams downloadParam)
        {
            ThrottleEntry throttleEntry = null;
            int ThrottleValue;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + ":GenerateThrottleList In GenerateThrottleList Method.");
                // A null or empty list turns throttling off, and the existing m_ThrottleValueList
                // is left unchanged rather than replaced.
                if ((downloadParam.ThrottleValueList != null))
                {
                    if (downloadParam.ThrottleValueList.Length > 0)
                    {
                        // A fresh list is created, so slots from an earlier scan do not carry
                        // over.
                        m_ThrottleValueList = new List<ThrottleEntry>();
                        foreach (ThrottleOptions throttlOp in downloadParam.ThrottleValueList)
                        {
                            // Null slots are skipped, so throttling stays on only if at least one
                            // slot is non-null.
                            if (throttlOp != null)
                            {
                                ThrottleValue = CalculateThrottleValue(throttlOp.Throttlingkbps, throttlOp.ThrottlingPercentage);
                                throttleEntry = new ThrottleEntry();
                                throttleEntry.StartTime = throttlOp.StartTime;
                                throttleEntry.EndTime = throttlOp.EndTime;
                                throttleEntry.ThrottleValue = ThrottleValue;
                                this.m_ThrottleValueList.Add(throttleEntry);
                            }
                        }
                        if (m_ThrottleValueList.Count == 0)
                            m_bIsApplyThrottling = false;
                        else
                            m_bIsApplyThrottling = true;
                    }
                    else
                    {
                        this.m_bIsApplyThrottling = false;
                    }
                }
                else
                {
                    this.m_bIsApplyThrottling = false;
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GenerateThrottleList", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + ":GenerateThrottleList Out GenerateThrottleList Method.");
        }//ending   
        #endregion
        #region
        /// <summary>
        /// Same byte conversion as CalcualteThrottling but for a single time slot: 800 kbps at 50
        /// percent gives 800 / 8 * 1024 = 102400, then 102400 / 100 * 50 = 51200. Returns 0 if
        /// anything throws.
        /// </summary>
        private int CalculateThrottleValue(long Throttlingkbps, float ThrottlingPercentage)
        {
            int kbpsInBytes = 0;
            try
            {
                if (Throttlingkbps != 0)
                {


                    Throttlingkbps = Throttlingkbps / 8;
                    Throttlingkbps = Throttlingkbps * 1024;
                }
                else
                {
                    // A rate of 0 falls back to DEFAULT_KBPS * 1024, with no divide-by-8 step,
                    // matching the non-slot path.
                    Throttlingkbps = this.DEFAULT_KBPS;
                    Throttlingkbps = Throttlingkbps * 1024;
                }
                if (ThrottlingPercentage == 0)
                {
                    ThrottlingPercentage = this.DEFAULT_PERCENT;
                }
                kbpsInBytes = (int)(Throttlingkbps / 100 * ThrottlingPercentage);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "[CalculateThrottleValue] ", ex);
            }
            return kbpsInBytes;
        }
        #endregion
        #region
        private void CalculateTheThrottleValue()
        {
            try
            {
                foreach (System.Net.NetworkInformation.NetworkInterface networkObj in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkObj.Name.ToLower() == "local area connection")
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "[CalculateTheThrottleValue] ", ex);
            }


        }
        #endregion
        #region
        /// <summary>
        /// Writes the reader state to a file, replacing any existing file, and returns true only if
        /// every field was written.
        /// </summary>
        public bool Serialize(string p_strSerialiseFilePath)
        {
            string sOperation = "Serialize";

            Stream l_objFs = null;
            BinaryFormatter objBiFormatter = null;

            try
            {
                m_objLogFile.LogError(CLASS_NAME, "Serialize", "In Serialize Method.");
                objBiFormatter = new BinaryFormatter();

                // A null or empty path is rejected before any file is opened.
                if (string.IsNullOrEmpty(p_strSerialiseFilePath))
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "SerializeFilePath is null.");
                    return false;
                }

                m_objLogFile.LogError(CLASS_NAME, sOperation, "SerializeFilePath = " + p_strSerialiseFilePath);

                l_objFs = File.Open(p_strSerialiseFilePath, FileMode.Create);

                // The write order here is the contract DeSerialize reads back, so adding, removing
                // or moving a field must be matched there.
                objBiFormatter.Serialize(l_objFs, this.m_ReaderGuid );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_ReaderGuid.");



                // Null fields are only logged and still written, so the stream layout stays the
                // same and DeSerialize reads back a null.
                if (this.m_folderList == null)
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_folderList is null.");
                }

                objBiFormatter.Serialize(l_objFs,this.m_folderList);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_folderList.");



                if (this.m_objMailbox == null)
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_objMailbox is null.");
                }

                objBiFormatter.Serialize(l_objFs, this.m_objMailbox);
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_objMailbox.");



                if (this.m_DestinationPath == null)
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_DestinationPath is null.");
                }

                // The destination path is saved, but on restore it is used only if the reader has
                // no path of its own.
                objBiFormatter.Serialize(l_objFs,this.m_DestinationPath );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_DestinationPath.");
                objBiFormatter.Serialize(l_objFs,this.m_LastPercentage );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_LastPercentage.");
                objBiFormatter.Serialize(l_objFs,this.m_ThrottleValue );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_ThrottleValue.");



                if (this.m_downLoadParams== null)
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_downLoadParams is null.");
                }

                objBiFormatter.Serialize(l_objFs,this.m_downLoadParams );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_downLoadParams.");



                if (this.m_hostName == null)
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_hostName is null.");
                }

                objBiFormatter.Serialize(l_objFs,this.m_hostName );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_hostName.");
                objBiFormatter.Serialize(l_objFs,this.PortNumber );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_ReaderGuid.");

                

                if (this.m_sUserName == null)
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_sUserName is null.");
                }

                objBiFormatter.Serialize(l_objFs,this.m_sUserName );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_sUserName.");



                if (this.m_sPassword == null)
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_sPassword is null.");
                }

                objBiFormatter.Serialize(l_objFs,this.m_sPassword );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_sPassword.");



                objBiFormatter.Serialize(l_objFs,this.m_bIsApplyThrottling );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_bIsApplyThrottling.");



                if (this.m_InvalidMailList == null)
                {
                    m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_InvalidMailList is null.");
                }

                objBiFormatter.Serialize(l_objFs,this.m_InvalidMailList );
                m_objLogFile.LogError(CLASS_NAME, sOperation, "Serialize m_InvalidMailList.");

                // If a write fails after the file was created, the partly written file stays on
                // disk and false is returned.
                return true;

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, sOperation, ex);
                return false;
            }
            finally
            {
                // The stream is closed whether or not the writes succeeded.
                if (l_objFs != null)
                {
                    l_objFs.Close();
                }
                m_objLogFile.LogError(CLASS_NAME, "Serialize", "Out Serialize Method.");
            }

        }
        #endregion
        #region StopProcess
        /// <summary>
        /// Requests a stop and blocks until the worker thread count falls to zero, waking each time
        /// m_ManualResetEvent is signalled.
        /// </summary>
        public bool StopProcess()
        {
            try
            {
                // A second call while a stop is already requested returns at once without waiting
                // again.
                if (!this.m_bStopProcess)
                {
                    this.m_bStopProcess = true;
                    while (this.m_intThreadCounter > 0)
                    {
                        m_ManualResetEvent.WaitOne();

                    }
                }
            }
            catch (Exception)
            {
            }
            // Exceptions during the wait are swallowed, so the return value is just the stop flag,
            // which is true after any call.
            return this.m_bStopProcess;
        }

        /// <summary>
        /// The reader holds one user's mailbox, so stopping that user stops the reader.
        /// </summary>
        public bool StopProcess(ClsStopProcessParams p_objStopParams)
        {
            return StopProcess();
        }
        #endregion
        #endregion

      


    }

}
