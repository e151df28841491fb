/*
 * Connects one user's account to downloads and to file writing. Mail export is handed to an email
 * component in the chosen mailbox format. Writer events pass folders and messages to a file writer
 * manager, which reports renamed files and a full disk back through this class's events. Documents
 * are downloaded by signing in to Google with OAuth, building a Drive client, and paging through
 * the files to save each one under the download folder. A 50-minute timer sets a flag, and the
 * paging loop checks that flag before each item to sign in again and rebuild the client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Globalization;
using Logger;

using System.Xml;
using System.IO;
using TORTEZA.Reader;
using System.Reflection;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using GoogleMailDownloaderDataSource.Reader;
using System.Windows.Forms;
using System.Threading;
using DataSource;
using DataSourceCommon;

using GoogleMailDownloaderDataSource;
using System.Windows;
using GoogleMailDownloaderDataSource.Events;

using DDay.iCal.Serialization.iCalendar;
using System.Threading.Tasks;
using System.Configuration;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {

        /// <summary>
        /// Maps the chosen output format to the same OUTPUT_MAILSTORE_TYPE value and calls
        /// DownloadEmails once with it. A format other than OST, PST, EML or MSG starts no
        /// download. The credentials argument is not read here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetAllMails(ClsSourceCredentials p_objSourceCredentials, ClsGMailDownLoadOptions p_objGMailDownLoadOption)
        {
            if (p_objGMailDownLoadOption.EMLFORMAT.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.OST))
            {
                m_objEmail.DownloadEmails(OUTPUT_MAILSTORE_TYPE.OST);

            }
            else if (p_objGMailDownLoadOption.EMLFORMAT.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.PST))
            {
                m_objEmail.DownloadEmails(OUTPUT_MAILSTORE_TYPE.PST);
            }
            else if (p_objGMailDownLoadOption.EMLFORMAT.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.EML))
            {
                m_objEmail.DownloadEmails(OUTPUT_MAILSTORE_TYPE.EML);
            }
            else if (p_objGMailDownLoadOption.EMLFORMAT.Equals(DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MSG))
            {
                m_objEmail.DownloadEmails(OUTPUT_MAILSTORE_TYPE.MSG);
            }
        }

        #region Event Handling and Methods.


        /// <summary>
        /// For getting the Writer instance to write mailfolders.
        /// </summary>
        /// <param name="p_FolderObj"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool m_objEmail_OnWriteFolder(object p_FolderObj)
        {
            // Returns the writer's own result, or false when the writer throws.
            bool status = false;
            Folder oFolder = null;
            try
            {
                // The "as" cast gives null for an object that is not a Folder, and that null is
                // still passed to writeFolder.
                oFolder = p_FolderObj as Folder;
                status = m_objFileWriteManager.writeFolder(oFolder);
            }

            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "m_objEmail_OnWriteFolder", Ex);
            }
            return status;
        }

        /// <summary>
        /// Builds the reader table from SYSReaderDLLPaths.xml, which sits beside the running
        /// assembly. It returns false when that file is absent or on any exception, and true
        /// otherwise. CreateReaderObject later looks up readers by name in this table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool LoadTheReaderDLLFromXML()
        {
            string sReader = string.Empty;
            XmlDocument doc = null;
            string sFileName = string.Empty;
            object[] arr = null;
            try
            {
                // Get the Reader DLL paths from the SYSReaderDLLPaths.xml file
                // and fill in the Hashtable.

                sFileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                                + "\\SYSReaderDLLPaths.xml";

                // Progress messages go through LogError as well as real errors.
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "LoadTheReaderDLLFromXML", "--->File Name = " + sFileName);

                if (!System.IO.File.Exists(sFileName))
                {
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "LoadTheReaderDLLFromXML", "--->File Not Present");
                    return false;
                }

                doc = new XmlDocument();
                // With no resolver, Load does not fetch DTDs or external entities that the file
                // refers to.
                doc.XmlResolver = null;
                doc.Load(sFileName);

                // Every Reader element at any depth is read, not only those under the root.
                XmlNodeList nodelist = doc.SelectNodes("//Reader");

                string sRdrName;
                string sRdrDLLName;
                string sClassName;

                foreach (XmlNode nn in nodelist)
                {
                    // A Reader element that lacks Name, Dll or ClassName throws a
                    // NullReferenceException here. The catch then returns false, but entries added
                    // before that element stay in the table.
                    sRdrName = nn.Attributes["Name"].Value;
                    sRdrDLLName = nn.Attributes["Dll"].Value;
                    sClassName = nn.Attributes["ClassName"].Value;
                    
                    // Each table value is a two-item array: the DLL file name at index 0 and the
                    // class name at index 1.
                    arr = new object[2];
                    arr[0] = sRdrDLLName;
                    arr[1] = sClassName;

                    //if DLL is not present in the list, then put that 
                    //If present, donot put it

                    if (!m_objReaderDLLList.Contains(sRdrName))
                    {

                        // When two Reader elements share a Name, the first one loaded wins and
                        // later ones are ignored.
                        m_objReaderDLLList.Add(sRdrName, arr);
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "LoadTheReaderDLLFromXML", "DLL = " + sRdrDLLName);
                    }
                }

            }
            catch (Exception Ex)
            {
               m_objExceptionLogger.LogError("GMailDownloaderDataSource", "LoadTheReaderDLLFromXML", Ex);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Picks the reader entry by login type and loads it through m_ReaderMangObj. It returns
        /// null when the chosen key is absent from the table. Exceptions are not caught here and
        /// reach the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private  ICloudReader CreateReaderObject(object[] p_parms)
        {
            ICloudReader p_Reader = null;
            string sRdrDLLName = string.Empty;
            string sRdrClassName = string.Empty;
            object[] rdrparams = null;

            // With OAuth credentials only "oauthWebMailReader" is tried. A missing key does not
            // fall back to "WebMailReader".
            if (m_objClassDownLoadOptions.IsOauthCredential)
            {

                if (m_objReaderDLLList.ContainsKey("oauthWebMailReader"))
                {
                    rdrparams = (object[])m_objReaderDLLList["oauthWebMailReader"];
                }
            }
           
            else if (m_objReaderDLLList.ContainsKey("WebMailReader"))
            {
                rdrparams = (object[])m_objReaderDLLList["WebMailReader"];
            }
            
            if (rdrparams != null)
            {

                // The DLL is resolved from the directory of the running assembly. For example, an
                // entry "X.dll" becomes "<assembly folder>\X.dll".
                sRdrDLLName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + rdrparams[0];
                    sRdrClassName = rdrparams[1].ToString();
                    // The cast throws InvalidCastException if the loaded object does not implement
                    // ICloudReader.
                    p_Reader = (ICloudReader)m_ReaderMangObj.GetReader(sRdrDLLName, sRdrClassName, p_parms);
                
            }
            return (p_Reader);
        }


        /// <summary>
        /// This function will create the respective Writer Object depending on the 
        /// output format selected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CreateWriterObject(Events.WriterEvents.OnWriteOutputFileFromUserName p_param)
        {
            // Opens the output file for this user's request, then subscribes to the rename and
            // disk-full events. The method returns true even when an exception was logged.
            try
            {
                m_objFileWriteManager.CreateBackupFile(p_param);
                // Each call adds one more subscription of each handler. After two calls, for
                // example, each rename adds two rows to the table. When CreateBackupFile throws,
                // neither handler is attached.
                m_objFileWriteManager.eFileNameChanged += new FileWriterManager.FileNameChanged(m_objFileWriteManager_eFileNameChanged);
                m_objFileWriteManager.eOnDriveFull += new FileWriterManager.OnDriveFull(m_objFileWriteManager_eOnDriveFull);
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CreateWriterObject", Ex);
            }
            return true;
        }

        /// <summary>
        /// Same as the overload above, but for mailbox writer parameters and without subscribing to
        /// writer events.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CreateWriterObject(CreateMailboxWriterParams p_param)
        {
            try
            {
                m_objFileWriteManager.CreateBackupFile(p_param);
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CreateWriterObject", Ex);
            }
            return true;
        }       


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void m_objFileWriteManager_eOnDriveFull()
        {
            try
            {
                // Raises the drive-full event with the user name first, and then sends a status
                // text. Either step is skipped when it has no subscriber.
                if (m_DriveFull != null)
                    m_DriveFull(m_UserName);

                if (m_Status != null)
                {
                    m_Status("Disk full...");
                }
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "m_objFileWriteManager_eOnDriveFull", Ex);
            }
        }



        /// <summary>
        /// This event fires when a file name is changed...
        /// </summary>
        /// <param name="p_ExortFileInfoObj"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void m_objFileWriteManager_eFileNameChanged(ExportFileInfo p_ExortFileInfoObj)
        {
            try
            {
                // Records one rename per row, with the original name first and the new name
                // second. The row layout must match m_DataTableObj's column order.
                m_DataTableObj.Rows.Add(new object[] { p_ExortFileInfoObj.OriginalFileName, p_ExortFileInfoObj.ChangedFileName });

            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "m_objFileWriteManager_eFileNameChanged", Ex);
            }
        }

        //Kick off Writer class from here...

        /// <summary>
        /// This will be used to give permission to create the writer class, based on user name.
        /// and output type, so we can append the mails to existing files...!!!
        /// </summary>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool m_objEmail_OnWriteFileType(object sender, Events.WriterEvents.OnWriteOutputFileFromUserName p_param)
        {
            // Runs the same backup-file creation as CreateWriterObject, but adds no event
            // subscriptions. It reports true even when that creation failed and was logged.
            try
            {
                m_objFileWriteManager.CreateBackupFile(p_param);
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "m_objEmail_OnWriteFileType", Ex);
            }
            return true;
        }

        /// <summary>
        /// Write each mail downloaded. This event will fire once for each mail in 
        /// folder.
        /// </summary>
        /// <param name="p_param"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool WriteMail(Events.WriterEvents.OnWriteEmailEntry p_param)
        {
            bool status = false;
            try
            {
                // Called once per downloaded mail, and passes the writer's result back to the
                // sender. Any exception is logged and turned into false.
                status = m_objFileWriteManager.WriteEmailEntry(p_param);


            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "WriteMail", Ex);
                return false;
            }
            return status;
        }



        /// <summary>
        /// Raises m_EntryFound with the running count, the EMAIL download type and the current user
        /// name, and does nothing when there is no subscriber. The rate argument is not passed on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MailFound(int iCount, string rate)
        {
            try
            {
                if (m_EntryFound != null)
                {
                    OnEntryFoundEventArgs p_EntryEvent = new OnEntryFoundEventArgs(iCount, DataSourceCommon.DOWNLOAD_TYPE.EMAIL, m_UserName);
                    m_EntryFound(this, p_EntryEvent);
                }
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "MailFound", Ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Authenticate ourselves with Google Account in 2 steps. Refer to the MSDN link for Google Oauth 2.0
        /// http://code.msdn.microsoft.com/windowsapps/OAuth-20-client-samples-23ebc0d5/sourcecode?fileId=47990&pathId=639155617
        /// </summary>
        /// <param name="p_strUserName"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool authenticateUser(string p_strUserName, string p_FolderKind)
        {

            // Signs the user in with scopes chosen by folder kind, waiting on each async call
            // through .Result. It returns true only when a credential was obtained and its token
            // refresh reported success. Any exception, such as a name without '@', is logged and
            // gives false.
            string methodName = "authenticateUser";
            bool returnValue = false;
            try
            {
                
                    var scopes = new List<string>();
                    // The match ignores case. A kind other than CALENDAR, CONTACTS or DOCUMENTS
                    // leaves the scope list empty, and a null kind throws and returns false.
                    switch (p_FolderKind.ToUpper())
                    {
                        case "CALENDAR":
                            scopes.Add(Google.Apis.Calendar.v3.CalendarService.Scope.Calendar);
                            scopes.Add(Google.Apis.Drive.v2.DriveService.Scope.Drive);
                            scopes.Add(Google.Apis.Drive.v2.DriveService.Scope.DriveReadonly);
                            break;
                        case "CONTACTS":
                            scopes.Add("https://www.google.com/m8/feeds");
                            break;
                        case "DOCUMENTS":
                            scopes.Add(Google.Apis.Drive.v2.DriveService.Scope.Drive);
                            scopes.Add(Google.Apis.Drive.v2.DriveService.Scope.DriveReadonly);
                            break;
                    }

                    string credentialsPath = null;
                    ////create timer for authentication.
                    m_timer = new System.Timers.Timer();


                    // Each call makes a new timer, so the handler is attached exactly once to that
                    // timer and the countdown starts again from zero.
                    m_timer.Elapsed -= new System.Timers.ElapsedEventHandler(m_timer_Elapsed);
                    m_timer.Elapsed += new System.Timers.ElapsedEventHandler(m_timer_Elapsed);
                    // The interval is in milliseconds, so 3,000,000 ms is 50 minutes. With
                    // AutoReset false the timer fires once, setting the flag that
                    // readDriveDocuments checks to sign in again.
                    m_timer.Interval = 3000000;
                    m_timer.AutoReset = false;
                    m_timer.Start();

                var clientSecrets = new Google.Apis.Auth.OAuth2.ClientSecrets()
                {

                    ClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com",
                    ClientSecret = "YOUR_CLIENT_SECRET"
                };


                    credentialsPath = Application.StartupPath + Path.DirectorySeparatorChar + "GoogleApiAuth" + Path.DirectorySeparatorChar + p_strUserName.Substring(0, p_strUserName.LastIndexOf('@'));
                    // The true argument makes FileDataStore treat credentialsPath as a full path
                    // rather than a folder under the user's application data.
                    var dataStore = new Google.Apis.Util.Store.FileDataStore(credentialsPath, true);

                    // This blocks until the user completes browser consent or a cached token is
                    // loaded from the data store.
                    // The token server is Google's, unless the app setting GoogleTokenServerUrl
                    // names another.
                    var flowInitializer = new TokenServerFlowInitializer(ConfigurationManager.AppSettings["GoogleTokenServerUrl"] ?? Google.Apis.Auth.OAuth2.GoogleAuthConsts.OidcTokenUrl)
                    {
                        ClientSecrets = clientSecrets
                    };
                    m_UserCredentials = Google.Apis.Auth.OAuth2.GoogleWebAuthorizationBroker.AuthorizeAsync(
                        flowInitializer, scopes, p_strUserName, System.Threading.CancellationToken.None, dataStore).Result;
                 
               
                if (m_UserCredentials != null)
                {
                    // Refreshing right away means that a true result comes with a fresh access
                    // token, even when the credential was loaded from the cache.
                    if (m_UserCredentials.RefreshTokenAsync(System.Threading.CancellationToken.None).Result)
                    {
                        returnValue = true;
                    }
                }
                return returnValue;
            }
            catch (Exception exp)
            {
                // Only the message and stack trace are logged, and returnValue is still false at
                // this point.
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", methodName, exp.Message);
                m_objExceptionLogger.LogError("Stack Trace", null, exp.StackTrace);
                return returnValue;
            }
        }

        /// <summary>
        /// Google's sign-in flow with the token server it is given.
        /// </summary>
        private class TokenServerFlowInitializer : Google.Apis.Auth.OAuth2.Flows.GoogleAuthorizationCodeFlow.Initializer
        {
            /// <summary>
            /// Keeps Google's sign-in and revoke endpoints and uses only the token endpoint given
            /// by the caller.
            /// </summary>
            internal TokenServerFlowInitializer(string p_strTokenServerUrl)
                : base(Google.Apis.Auth.OAuth2.GoogleAuthConsts.OidcAuthorizationUrl, p_strTokenServerUrl, Google.Apis.Auth.OAuth2.GoogleAuthConsts.RevokeTokenUrl)
            {
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the 50-minute timer fires. It only raises
        /// m_ISTimerElapsed, which readDriveDocuments clears after it signs in again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void m_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                m_ISTimerElapsed = true;

                m_timer.Stop();
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "m_timer_Elapsed", Ex);
            }
        }

        /// <summary>
        /// Signs in again with the stored user name and folder type, then rebuilds the matching
        /// service so it carries the new credential. It returns false when sign-in fails, when the
        /// folder type is not one of the three cases, or on an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RestartServiceObject()
        {
            bool returnVal = false;
            try
            {
                if (authenticateUser(this.m_UserName, this.m_FolderType))
                {
                    // Unlike authenticateUser, this switch is case-sensitive, so m_FolderType must
                    // already be upper case, as DownloadDocs sets it.
                    switch (this.m_FolderType)
                    {
                        case "DOCUMENTS":
                            m_ObjDriveService = new Google.Apis.Drive.v2.DriveService(new Google.Apis.Services.BaseClientService.Initializer()
                            {
                                HttpClientInitializer = m_UserCredentials,
                                ApplicationName = GoogleMailDownloaderDataSource.Classes.ObjectHolder.ApplicationName,

                            });

                            if (m_ObjDriveService != null)
                            {
                                // 400,000 ms gives a 6 minute 40 second HTTP timeout, the same
                                // value DownloadDocs uses.
                                TimeSpan t = new TimeSpan(0, 0, 0, 0, 400000);
                                m_ObjDriveService.HttpClient.Timeout = t;

                                returnVal = true;
                            }
                            break;
                        case "CALENDAR":
                            m_objCalendarService = new Google.Apis.Calendar.v3.CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
                            {
                                HttpClientInitializer = m_UserCredentials,
                                ApplicationName = GoogleMailDownloaderDataSource.Classes.ObjectHolder.ApplicationName,

                            });
                            if (m_objCalendarService != null)
                            {
                                returnVal = true;
                            }
                            break;
                        case "CONTACTS":
                            // The contacts request uses only the current access token, so it has
                            // to be rebuilt after each sign-in.
                            m_requestSetting = new Google.GData.Client.RequestSettings("exampleCo-exampleApp-1", m_UserCredentials.Token.AccessToken);
                            m_contactsRequest = new Google.Contacts.ContactsRequest(m_requestSetting);

                            if (m_contactsRequest != null)
                            {
                                returnVal = true;
                            }
                            break;
                    }

                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "RestartServiceObject", "Service restarted successfully");
                    return returnVal;
                }
            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "RestartServiceObject", Ex);
            }
            return returnVal;
        }



        /// <summary>
        /// This subroutine will download the documents.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DownloadDocs(string p_strDestpathWithUser)
        {

            // Runs the documents download end to end: a network check, the destination folder,
            // sign-in with Drive scopes, a Drive client with a longer timeout, and then
            // readDriveDocuments. A network failure only sets m_ISNetworkNotAvailable and returns,
            // and the finally block stops the sign-in timer on every exit.
            string strEmailId = string.Empty;
            try
            {
                if (!CheckForInternetConnection())
                {
                    m_ISNetworkNotAvailable = true;
                    return;
                }

                m_strDownloadFolder = p_strDestpathWithUser;
                try
                {
                    // Errors while creating the folder are ignored here, so a folder that cannot
                    // be created shows up later when files are written.
                    if (!Directory.Exists(m_strDownloadFolder))
                    {
                        Directory.CreateDirectory(m_strDownloadFolder);
                    }
                }
                catch
                {

                }
                strEmailId = m_UserName;
                bool bOauth_Required = false;
                // This must be set before signing in, because RestartServiceObject reads it to
                // rebuild the Drive service when the timer fires during the download.
                m_FolderType = "DOCUMENTS";
                bOauth_Required = authenticateUser(strEmailId, m_FolderType);
                if (bOauth_Required)
                {
                   
                    // Created unsignaled on each successful sign-in.
                    m_DriveManReset = new ManualResetEvent(false);
                    
                    if (!CheckForInternetConnection())
                    {
                        m_ISNetworkNotAvailable = true;
                        return;
                    }

                    m_ObjDriveService = new Google.Apis.Drive.v2.DriveService(new Google.Apis.Services.BaseClientService.Initializer()
                    {
                        HttpClientInitializer = m_UserCredentials,
                        ApplicationName = GoogleMailDownloaderDataSource.Classes.ObjectHolder.ApplicationName,

                    });
                    if (m_ObjDriveService == null)
                    {
                        m_objExceptionLogger.LogError(
                               "GMailDownloaderDataSource", "DownloadDocs",
                               strEmailId + " :: DriveService object could not be retrieved");
                        return;
                    }

                    // 400,000 ms, which is 6 minutes 40 seconds, replaces the HttpClient's default
                    // timeout for Drive requests, including file content downloads.
                    TimeSpan t = new TimeSpan(0, 0, 0, 0, 400000);
                    m_ObjDriveService.HttpClient.Timeout = t;

                    readDriveDocuments();

                }

            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "DownloadDocs", Ex.Message);
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "DownloadDocs", Ex.StackTrace);


              
                try
                {
               
                    string sKind = "";

                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "DownloadDocs", strEmailId + "=>" + sKind + "=>" + Ex.Message);
                   
                    
                }

                catch (Exception err)
                {
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "DownloadDocs", err.Message);
                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "DownloadDocs", err.StackTrace);
                }


            }
            finally
            {
                m_timer.Stop();
            }
        }

        /// <summary>
        /// Lists Drive files 1000 per page and saves each one that passes the filters. It stops on
        /// a network failure, which also sets m_ISNetworkNotAvailable. Errors on a single item are
        /// logged and the next item is tried.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void readDriveDocuments()
        {
            List<Google.Apis.Drive.v2.Data.File> itemList = new List<Google.Apis.Drive.v2.Data.File>();
            Google.Apis.Drive.v2.FilesResource.ListRequest request = null;

            try
            {
                if (m_ObjDriveService != null && m_ObjDriveService.Files != null)
                {

                    if (!CheckForInternetConnection())
                    {
                        m_ISNetworkNotAvailable = true;
                        return;
                    }
                    Google.Apis.Drive.v2.Data.FileList files = null;
                    request = m_ObjDriveService.Files.List();
                    // 1000 is the page size requested. Later pages reuse this request with the
                    // token from the previous page.
                    request.MaxResults = 1000;
                    if (request != null)
                        files = request.Execute();

                    // The loop ends on a null page, a null item list, a missing next-page token, a
                    // pause, an error while handling a page, or the network check failing.
                    while (files != null && files.Items != null)
                    {
                        try
                        {
                            if (!CheckForInternetConnection())
                            {
                                m_ISNetworkNotAvailable = true;
                                return;
                            }

                            // A break here, or an error while fetching a page, ends paging. A
                            // break inside the item loop below leaves only the current page, and
                            // the next page is still fetched.
                            if (m_bPause)
                                break;
                            foreach (var item in files.Items)
                            {
                                try
                                {
                                    if (m_bPause)
                                        break;
                                    // The flag is cleared before signing in again, so a failed
                                    // restart does not retry on every following item. It only
                                    // stops the current page.
                                    if (m_ISTimerElapsed)
                                    {
                                        m_ISTimerElapsed = false;

                                        //authenticate user again and get access token
                                        if (!RestartServiceObject())
                                            break;
                                    }
                                    // In the demo version the cap is 25 documents, counted by
                                    // m_objiDocCount across pages.
                                    if (m_bISDemoVersion && m_objiDocCount >= 25)
                                        break;


                                    // Skip the document if its ID exists.
                                    if (m_DocumentIDList != null && m_DocumentIDList.Contains(item.Id))
                                    {
                                        // An ID already in m_DocumentIDList is skipped, so a file
                                        // downloaded earlier in this run is not saved twice.
                                        continue;
                                    }


                                    //skip the document if its a Google Form, Map or Folder
                                    if (item.MimeType == "application/vnd.google-apps.form"
                                         || item.MimeType == "application/vnd.google-apps.map"
                                          || item.MimeType == "application/vnd.google-apps.folder")
                                    {
                                        // Forms, maps and folders are skipped before any path is
                                        // built or any download is made.
                                        continue;
                                    }


                                    if (!CheckForInternetConnection())
                                    {
                                        m_ISNetworkNotAvailable = true;
                                        return;
                                    }

                                    string strFolderPath = null;
                                    if (item != null)
                                    {
                                        var parents = item.Parents;
                                        if (parents != null)
                                        {

                                            foreach (var oparents in parents)
                                            {

                                                // Each parent overwrites strFolderPath, so a file
                                                // with several parents is saved under the last one's
                                                // path. With no parents the path stays null, and the
                                                // file goes straight into the download folder.
                                                strFolderPath = @"\" + getDirectoryPath(oparents);
                                            }
                                        }

                                        saveDocument(item, strFolderPath);
                                    }

                                }
                                catch (Exception Ex)
                                {
                                    m_objExceptionLogger.LogError(
                                        "GMailDownloaderDataSource", "readDriveDocuments() : Foreach Loop ::  ",
                                        Ex);
                                    m_objExceptionLogger.LogError(
                                        null, "Stack Trace : ", Ex.StackTrace);
                                }


                            }


                            // A null NextPageToken marks the last page. Otherwise the same request
                            // fetches the next page with that token.
                            if (files.NextPageToken != null)
                            {
                                request.PageToken = files.NextPageToken;
                                files = request.Execute();
                            }
                            else
                            {
                                break;
                            }
                        }
                        catch (Exception Ex)
                        {
                            m_objExceptionLogger.LogError(
                                "GMailDownloaderDataSource", "readDriveDocuments() : While Loop ::  ", Ex);
                            m_objExceptionLogger.LogError(
                                null, "Stack Trace : ", Ex.StackTrace);
                            break;
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                m_objExceptionLogger.LogError(
                    "GMailDownloaderDataSource", "readDriveDocuments", Ex);
                m_objExceptionLogger.LogError(
                    null, "Stack Trace : ", Ex.StackTrace);
            }
        }

        //-------------------------------------------------------------
        /// <summary>
        /// This subroutine will save the document to disk.
        /// </summary>
        /// <param name="p_FileItem"></param>
        /// <param name="p_FolderPath"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void saveDocument(Google.Apis.Drive.v2.Data.File p_FileItem, string p_FolderPath)
        {


            // Saves one Drive file under the download folder. Files with a DownloadUrl are fetched
            // as they are. Google-native documents, drawings, presentations and spreadsheets are
            // exported through their ExportLinks. A saved file's ID is added to the download lists
            // and the document count is raised. Errors are logged, and a nearly full drive also
            // raises m_DriveFull.
            string path = null;
            try
            {
                // Remove invalid chars from the file title.	
                string filename = null;
                string title = p_FileItem.Title;

                if (!CheckForInternetConnection())
                {
                    m_ISNetworkNotAvailable = true;
                    return;
                }
                // A null or empty title skips cleaning and is passed to Path.Combine as it is.
                if (!string.IsNullOrEmpty(title))
                {
                    title = removeInvalidChar(title);
                }

                path = Path.Combine(m_strDownloadFolder + p_FolderPath, title);

                // 255 characters is the limit checked. At or above it, changeFilepath supplies the
                // path used instead, given the file's extension.
                if (path.Length >= 255)
                {
                    path = changeFilepath(path, p_FileItem.FileExtension);
                }

                // Both the folder and the final path are resolved and must stay under the download
                // folder. For example, a cleaned title holding "..\" that resolves outside it is
                // logged and not saved.
                if (!isInsideDownloadFolder(m_strDownloadFolder + p_FolderPath) || !isInsideDownloadFolder(path))
                {
                    m_objExceptionLogger.LogError(
                       "GMailDownloaderDataSource", "saveDocument",
                       p_FileItem.Id + " :: path outside the download folder");
                    return;
                }


                // When a file already exists at the path, getFileName supplies the name used
                // instead.
                if (System.IO.File.Exists(path))
                    path = getFileName(path);

                if (!System.IO.Directory.Exists(m_strDownloadFolder + p_FolderPath))
                    System.IO.Directory.CreateDirectory(m_strDownloadFolder + p_FolderPath);

                if (p_FileItem.DownloadUrl != null)
                {

                    try
                    {
                        // Files over 20,000,000 bytes (about 19 MiB) go to downloadLargeFiles.
                        // Smaller files, or files with no size, are read into memory in one
                        // request.
                        long? size = p_FileItem.FileSize;
                        if (size != null && size > 20000000 && size != null)
                        {

                            downloadLargeFiles(p_FileItem.DownloadUrl, p_FileItem, path);
                        }
                        else
                        {
                            if (!CheckForInternetConnection())
                            {
                                m_ISNetworkNotAvailable = true;
                                return;
                            }
                            // Blocks on the async download through .Result. A failure surfaces as
                            // an AggregateException, which the catch below logs.
                            var x = m_ObjDriveService.HttpClient.GetByteArrayAsync(p_FileItem.DownloadUrl);
                            var arrFileContent = x.Result;
                            //Write the content to a file...
                            File.WriteAllBytes(path, arrFileContent);


                            // The ID, count and entry event are updated only after the bytes are
                            // written, so a failed download is not counted. On this branch they
                            // are not updated here for files sent to downloadLargeFiles.
                            m_DocumentIDList.Add(p_FileItem.Id);

                            m_objiDocCount = m_objiDocCount + 1;

                            DocumentEntryFound(m_objiDocCount, 4);

                            m_ArrDocumentEntry.Add(p_FileItem.Id);
                            arrFileContent = null;
                        }

                    }
                    catch (Exception Ex)
                    {
                        m_objExceptionLogger.LogError(
                           "GMailDownloaderDataSource", "SaveDocument",
                           Ex);
                    }
                    // Returning here keeps the export branch below from running for binary files.
                    return;
                }
                else
                {
                    //  Set the media export format.
                    string strFormat = null;
                    string strDocExtn = null;
                    string outputcontentType = null;
                    Task<byte[]> myResult = null;
                    byte[] arrFileContent = null;

                    if (!CheckForInternetConnection())
                    {
                        m_ISNetworkNotAvailable = true;
                        return;
                    }
                    // Each native type sets a default extension from app settings, then looks for
                    // an export link of its preferred content type. Audio, unknown, video and
                    // other types set neither a link nor an extension.
                    switch (p_FileItem.MimeType.ToLower())
                    {
                        case "application/vnd.google-apps.document":
                            strDocExtn = ConfigurationManager.AppSettings["DocumentFormat"];
                            outputcontentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";


                            {
                                if (p_FileItem.ExportLinks != null)
                                {
                                    foreach (var kvp in p_FileItem.ExportLinks)
                                    {
                                        try
                                        {
                                            // When the docx link exists with a non-null URL, the
                                            // loop stops and the DocumentFormat setting stays the
                                            // extension. A null URL switches to the OpenDocument
                                            // type with a "txt" extension, but no link is taken
                                            // for it.
                                            if (kvp.Key == outputcontentType)
                                            {
                                                strFormat = p_FileItem.ExportLinks[kvp.Key];
                                                if (strFormat == null)
                                                {
                                                    outputcontentType = "application/vnd.oasis.opendocument.text";
                                                    strDocExtn = "txt";
                                                }
                                                else
                                                    break;
                                            }
                                        }
                                        catch (Exception Ex)
                                        {
                                            m_objExceptionLogger.LogError(
                                            "GMailDownloaderDataSource", "saveDocument:: Document Type",
                                            Ex);
                                        }
                                    }
                                }
                            }

                            break;
                        case "application/vnd.google-apps.drawing":
                            strDocExtn = ConfigurationManager.AppSettings["DrawingFormat"];
                            outputcontentType = "image/jpeg";

                            if (p_FileItem.ExportLinks != null)
                            {
                                foreach (var kvp in p_FileItem.ExportLinks)
                                {
                                    try
                                    {
                                        // JPEG is tried first, with the DrawingFormat setting as
                                        // the extension. A null JPEG link switches to PNG with a
                                        // "png" extension, with no link taken.
                                        if (kvp.Key == outputcontentType)
                                        {
                                            strFormat = p_FileItem.ExportLinks[kvp.Key];
                                            if (strFormat == null)
                                            {
                                                outputcontentType = "image/png";
                                                strDocExtn = "png";
                                            }
                                            else
                                                break;
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        m_objExceptionLogger.LogError(
                                       "GMailDownloaderDataSource", "saveDocument:: Drawing Type",
                                       Ex);
                                    }
                                }
                            }

                            break;
                        case "application/vnd.google-apps.presentation":

                            strDocExtn = ConfigurationManager.AppSettings["PresentationFormat"];
                            outputcontentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";

                            if (p_FileItem.ExportLinks != null)
                            {
                                foreach (var kvp in p_FileItem.ExportLinks)
                                {
                                    try
                                    {
                                        if (kvp.Key == outputcontentType)
                                        {
                                            strFormat = p_FileItem.ExportLinks[kvp.Key];
                                            // A found pptx link fixes the extension to "pptx",
                                            // replacing the PresentationFormat setting. Without
                                            // the link, the setting remains.
                                            strDocExtn = "pptx";
                                            break;
                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        m_objExceptionLogger.LogError(
                                        "GMailDownloaderDataSource", "saveDocument:: Presentation Type",
                                        Ex);
                                    }
                                }
                            }

                            break;
                        case "application/vnd.google-apps.spreadsheet":

                            strDocExtn = ConfigurationManager.AppSettings["SpreadsheetFormat"];
                            outputcontentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

                            if (p_FileItem.ExportLinks != null)
                            {
                                foreach (var kvp in p_FileItem.ExportLinks)
                                {
                                    try
                                    {
                                        if (kvp.Key == outputcontentType)
                                        {
                                            strFormat = p_FileItem.ExportLinks[kvp.Key];
                                            // A found xlsx link fixes the extension to "xlsx",
                                            // replacing the SpreadsheetFormat setting.
                                            strDocExtn = "xlsx";
                                            break;

                                        }
                                    }
                                    catch (Exception Ex)
                                    {
                                        m_objExceptionLogger.LogError(
                                       "GMailDownloaderDataSource", "saveDocument:: SpreadSheet Type",
                                       Ex);
                                    }
                                }
                            }
                            break;

                        //other types:
                        case "application/vnd.google-apps.audio":
                            break;
                        case "application/vnd.google-apps.unknown":
                            break;
                        case "application/vnd.google-apps.video":
                            break;
                    }

                    // The extension is appended to the cleaned title. For example, "Budget" with
                    // an xlsx link becomes "Budget.xlsx". When no extension was set, the name ends
                    // in a bare dot.
                    path = path + "." + strDocExtn;
                    if (System.IO.File.Exists(path))
                        path = getFileName(path);

                    // The same 20,000,000-byte limit as above applies, but here the export link is
                    // downloaded instead of DownloadUrl.
                    long? arrSize = p_FileItem.FileSize;
                    if (arrSize != null && arrSize > 20000000 && arrSize != null)
                    {
                        CheckForInternetConnection();
                        downloadLargeFiles(strFormat, p_FileItem, path);
                    }
                    else
                    {
                        // The connection result is not checked here, so the download is attempted
                        // either way.
                        CheckForInternetConnection();
                        myResult = m_ObjDriveService.HttpClient.GetByteArrayAsync(strFormat);
                        arrFileContent = myResult.Result;
                        File.WriteAllBytes(path, arrFileContent);


                        // m_DocumentIDList and the count change only for in-memory exports, while
                        // the entry event and m_ArrDocumentEntry below are updated for both sizes.
                        m_DocumentIDList.Add(p_FileItem.Id);

                        m_objiDocCount = m_objiDocCount + 1;

                    }

                    DocumentEntryFound(m_objiDocCount, 4);
                    m_ArrDocumentEntry.Add(p_FileItem.Id);


                }
                return;
            }
            catch (Exception Ex)
            {
                // Free space is checked on the root of the target path after any failure, so a
                // write that failed because the disk is full is reported.
                var drive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(path));
                // Converts bytes to whole MiB. For example, 8,388,608 bytes gives 8, which is
                // under 10 and raises m_DriveFull.
                var freeSpace = (drive.AvailableFreeSpace / (1024 * 1024));
                if (freeSpace < 10 && m_DriveFull != null)
                {
               
                        m_DriveFull(m_UserName);
                }

                m_objExceptionLogger.LogError(
                  "GMailDownloaderDataSource", "saveDocument", Ex);
                return;
            }
        }


        /// <summary>
        /// Tells whether the given path lies within the download folder.
        /// </summary>
        private bool isInsideDownloadFolder(string p_Path)
        {
            // A trailing separator is added to both paths, so "C:\dl" only matches paths under
            // "C:\dl\" and not a sibling such as "C:\dl2". A null download folder is treated as an
            // empty string.
            string basePath = Path.GetFullPath((m_strDownloadFolder ?? string.Empty).TrimEnd('\\', '/') + Path.DirectorySeparatorChar);
            // GetFullPath resolves "..". For example, "C:\dl\..\x" becomes "C:\x\", which does not
            // start with "C:\dl\".
            string fullPath = Path.GetFullPath(p_Path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            // The comparison ignores case, as Windows paths do.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Downloads the content at the given URL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async Task<byte[]> getDriveFiles(string p_Fileid, string p_Downloadurl)
        {
            // Returns the bytes at the URL, or null after logging the file ID, the URL and the
            // exception. The file ID is used only in that log line.
            try
            {
                // The connection result is ignored, so the request is made either way.
                CheckForInternetConnection();
                return await m_ObjDriveService.HttpClient.GetByteArrayAsync(p_Downloadurl);
            }
            catch (Exception exp)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "getDriveFiles",
                   p_Fileid + " :: " + "DownloadURL-" + p_Downloadurl + exp);
            }
            return null;
        }

        #endregion

    }
}
