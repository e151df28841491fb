/*
 * Copies one user's Google Drive files into a local folder that mirrors their Drive folder tree.
 * It authenticates as a service account acting for that user. readDocuments builds the
 * DriveService and calls readGoogleDrive. readGoogleDrive pages through the file list, works out
 * each file's folder path with getDirectoryPath, and starts saveDocument on a task for every
 * downloadable item, with at most three tasks running at a time. saveDocument either downloads the
 * binary content or exports a native Google file, and hands anything over 20,000,000 bytes to
 * downloadLargeFiles. downloadLargeFiles fetches 10 MB byte ranges and records its progress in
 * m_LastDownloadedBytes so a later run can resume. Callers follow progress through the events, and
 * stopProcess and reset drive the shared stop flag.
 */
using System;
using System.IO;
using File = System.IO.File;
using System.Net;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Drive.v2;
using Google.Apis.Services;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Util.Store;
using System.Web;
using System.Threading;
using System.Net.Http;
using Google.GData.Contacts;
using Google.GData.Client;
using System.Configuration;
using System.Windows.Forms;
using Google.GData.Extensions;
using Google.Apis.Calendar.v3;
using Logger;
using TORTEZA.Reader.Reader2.ICloudReader;

namespace PrinoVex.GoogleReader
{
    /// <summary>
    /// One instance serves one user; m_TempFolderPath must be set before readDocuments is called,
    /// and the counters, flags and resume dictionary are shared by every task that instance starts.
    /// </summary>
    class DocumentManager
    {
        /// <summary>
        /// Tag passed to every logger call, including from the static RemoveInvalidChar.
        /// </summary>
        static string CLASS_NAME = "DocumentManager";
        #region Events & Delegates
        /// <summary>
        /// On Document Download event
        /// </summary>
        /// <param name="p_DownloadPath">Full path of the downloaded document including file name with extension</param>
        /// <param name="p_DocID">Document ID of the downloaded document</param>
        /// <param name="p_USer">USer name associated with the document.</param>
        internal delegate void OnDocumentDownload(string p_DownloadPath, string p_DocID, string p_USer, string p_OriFileName);
        /// <summary>
        /// Raised after a file is fully on disk, with the local path, the Drive file id, m_USerName
        /// and the Drive title as it was before invalid characters were replaced.
        /// </summary>
        internal event OnDocumentDownload eveOnDocumentDownload;

        /// <summary>
        /// Check previous downloaded Document Id
        /// </summary>
        /// <param name="p_DocID"></param>
        /// <returns></returns>
        internal delegate bool CheckPreviousDownload(string p_DocID);
        /// <summary>
        /// Consulted only while m_bIsResume is true; returning true for an id skips that file but
        /// still counts it in m_objiDocCount.
        /// </summary>
        internal event CheckPreviousDownload eveCheckPreviousDownload;

        /// <summary>
        /// Document Download Error
        /// </summary>
        internal delegate void DocumentDownloadError();
        internal event DocumentDownloadError eveDocumentDownloadError;
        
        /// <summary>
        /// Stop Downlaod Process event
        /// </summary>
        internal delegate void StopProcess();
        /// <summary>
        /// Raised when m_StopProcess is seen, whether in readDocuments, between items in
        /// readGoogleDrive, or between parts in downloadLargeFiles.
        /// </summary>
        internal event StopProcess eveStopProcess;

        /// <summary>
        /// Task executed successfully
        /// </summary>
        internal delegate void Onsuccess();
        internal event Onsuccess eveOnsuccess;

        /// <summary>
        /// Gets or sets the last downloaded bytes.
        /// </summary>
        /// <value>
        /// The last downloaded bytes.
        /// </value>
        internal delegate void LastDownloadStatus(Dictionary<string, long> p_DowloadStatus);
        /// <summary>
        /// Receives the live shared dictionary, not a snapshot; it is raised from
        /// downloadLargeFiles when stopping or when the connection is lost.
        /// </summary>
        internal event LastDownloadStatus eveLastDownloadStatus;

        internal delegate long GetLastDownloadedBytes(string p_DocID);
        /// <summary>
        /// Asked on resume for the last byte written for a file id; downloadLargeFiles starts its
        /// next range one byte after the returned value.
        /// </summary>
        internal event GetLastDownloadedBytes eveGetLastDownloadedBytes;
        #endregion

        #region Public Variables
        /// <summary>
        /// Static, so all instances and the static RemoveInvalidChar write to the same logger.
        /// </summary>
        public static Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger(CLASS_NAME);
        #endregion

        #region Private and Internal variables

        /// <summary>
        /// Set by GetDriveServiceObject; its Token is read directly for the ranged HttpWebRequest
        /// calls, so those need a service object to have been built first.
        /// </summary>
        Google.Apis.Auth.OAuth2.ServiceAccountCredential m_ServiceCredential = null;
        /// <summary>
        /// Filled by authenticateUser's interactive flow; the DriveService here is built from
        /// m_ServiceCredential instead.
        /// </summary>
        private UserCredential m_UserCredentials = null;
        private DriveService m_DriveService = null;
        /// <summary>
        /// Written from the reader thread and from download tasks alike; it holds whichever failure
        /// was recorded last.
        /// </summary>
        TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages LastErrorCode;

        internal string m_ServiceEmail = null;
        internal string m_ProjectName = null;
        internal string m_p12Password = null;
        /// <summary>
        /// PKCS#12 content, opened with m_p12Password when the certificate for the service account
        /// is built.
        /// </summary>
        byte[] m_P12FileBytes = null;
        internal string m_exceptionMsg = null;

        internal string m_strDownloadFolder = null;
        internal string m_USerName = null;
        internal string m_readerID = null;
        /// <summary>
        /// Root of all output; files land in m_TempFolderPath\m_USerName\&lt;Drive folder path&gt;.
        /// </summary>
        internal string m_TempFolderPath = null;
        internal string m_RootFolderName = null;

        List<string> m_DocItemsDownloadedList = new List<string>();
        /// <summary>
        /// Number of saveDocument tasks that readGoogleDrive has counted and that have not yet
        /// reached their finally block; changed only through Interlocked.
        /// </summary>
        internal int m_ThreadCount = 0;
        internal int m_DocumentCount = 0;
        /// <summary>
        /// Documents delivered or skipped as already downloaded; in demo mode every download path
        /// stops once it reaches 25.
        /// </summary>
        internal int m_objiDocCount = 0;
        internal bool m_bIsDemoVersion = true;
        public bool ISDocumentDownloadCompleted = false;

        internal bool m_bPause = false;
        /// <summary>
        /// While true, previously downloaded ids are skipped, an existing file at the target path
        /// is reused instead of renamed, and large files continue from the stored byte offset.
        /// </summary>
        public bool m_bIsResume = false;
        /// <summary>
        /// Set on any failed connectivity check; only reset clears it.
        /// </summary>
        internal bool m_IsNetConnectionNotAvailable = false;
        /// <summary>
        /// Polled rather than waited on; stopProcess sets it and reset clears it.
        /// </summary>
        public bool m_StopProcess = false;
        private ManualResetEvent StopPrcoessEvent = null;
        /// <summary>
        /// File id to the end offset of the last range written. The value is -1 when a download was
        /// abandoned for lack of connection before it started, and 0 when a large file failed
        /// before its first part. Every access is under lock because the download tasks share it;
        /// Add throws if the id is already present.
        /// </summary>
        internal Dictionary<string, long> m_LastDownloadedBytes = new Dictionary<string, long>();
        
        /// <summary>
        /// Manual-reset event that every finishing saveDocument sets; readGoogleDrive and
        /// stopProcess wait on it and then recheck m_ThreadCount.
        /// </summary>
        private ManualResetEvent m_WaitThread = new ManualResetEvent(false);
        private ManualResetEvent m_PauseEvent = new ManualResetEvent(false);
        #endregion

        #region constructor
        /// <summary>
        /// Only copies the user's identity and service account settings; no network call happens
        /// until readDocuments.
        /// </summary>
        internal DocumentManager(ThreadUSerData p_UserData, bool p_bIsDemoVersion)
        {
            m_USerName = p_UserData.UserEmail;
            m_readerID = p_UserData.ReaderId;
            m_ServiceEmail = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountEmail;
            m_ProjectName = p_UserData.p_objDownloadParams.POCParamObject.GoogleDeveloperAppName;
            m_p12Password = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountP12Pass;
            m_P12FileBytes = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountP12Key;
            m_bIsDemoVersion = p_bIsDemoVersion;
        }

        #endregion

        #region Get DriveService Object

        /// <summary>
        /// Get Drive Service Object
        /// </summary>
        /// <returns>Drive Service</returns>
        private DriveService GetDriveServiceObject()
        {
            // Loads the service account certificate, checks connectivity, and builds a credential
            // that acts for m_USerName with full Drive scope. It then wraps that credential in a
            // DriveService. It returns null when the connection check fails or the certificate
            // cannot be opened. Failures while building the credential or the service are logged
            // and stored in LastErrorCode and m_exceptionMsg.
            m_objLogFile.LogDebug("-----In GetDriveServiceObject");
            DriveService objDriveService = null;
            try
            {
                X509Certificate2 objX509Cerificate;
                // MachineKeySet keeps the private key in the machine store rather than the user
                // profile. Exportable lets the credential read the key to sign its token requests.
                objX509Cerificate = new X509Certificate2(m_P12FileBytes, m_p12Password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                if (!MessageClass.CheckInternetConnection())
                {
                    m_IsNetConnectionNotAvailable = true;
                    LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                    return null;
                }

                try
                {
                    // User names the account to act for, so every Drive call sees that user's
                    // files; MessageClass.TokenServerUrl is the token endpoint.
                    m_ServiceCredential = new Google.Apis.Auth.OAuth2.ServiceAccountCredential(
                                             new Google.Apis.Auth.OAuth2.ServiceAccountCredential.Initializer(m_ServiceEmail, MessageClass.TokenServerUrl)
                                             {
                                                 User = m_USerName,
                                                 Scopes = new string[] { DriveService.Scope.Drive, }
                                             }.FromCertificate(objX509Cerificate));
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", ex);
                    LastErrorCode = ErrorCode_Messages.Access_Token_Problem;
                    m_exceptionMsg = ex.Message;
                }

                try
                {
                    // The credential, passed as HttpClientInitializer, adds authorization to every
                    // request, including the direct HttpClient downloads in saveDocument.
                    objDriveService = new DriveService(new Google.Apis.Services.BaseClientService.Initializer()
                    {
                        ApplicationName = m_ProjectName,
                        HttpClientInitializer = m_ServiceCredential,
                    });
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", ex);
                    LastErrorCode = ErrorCode_Messages.Access_Token_Problem;
                    m_exceptionMsg = ex.Message;
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", ex);
            }

            m_objLogFile.LogDebug("-----Out GetDriveServiceObject");
            return objDriveService;
        }

        #endregion


        #region Authenticte user

        /// <summary>
        /// Authentication
        /// </summary>
        /// <returns></returns>
        public Boolean authenticateUser(string p_strUserName, string p_FolderKind)
        {

            // Function name
            string strFunName = "authenticateUser";
            // Runs the installed-app OAuth flow for p_strUserName with scopes chosen by
            // p_FolderKind, compared case-insensitively. An unrecognised kind requests an empty
            // scope list. It returns true only when a stored or new token can also be refreshed;
            // every exception is logged and gives false.
            bool result = false;
            try
            {
                List<String> l_Scope;
                l_Scope = new List<string>();
                // Example: "documents" becomes "DOCUMENTS" and requests both the full and the
                // read-only Drive scopes.
                switch (p_FolderKind.ToUpper())
                {
                    case "CALENDAR":
                        l_Scope.Add(CalendarService.Scope.Calendar);
                        break;


                    case "MAIL":
                        l_Scope.Add("https://mail.google.com/");
                        break;

                    case "CONTACTS":
                        l_Scope.Add("https://www.google.com/m8/feeds");
                        break;

                    case "DOCUMENTS":
                        l_Scope.Add(DriveService.Scope.Drive);
                        l_Scope.Add(DriveService.Scope.DriveReadonly);
                        break;
                }

                // Identifies this application to the authorization server for the flow below.
                ClientSecrets cs = new ClientSecrets();
                cs.ClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";
                cs.ClientSecret = "YOUR_CLIENT_SECRET";

                string FileDataStore = null;

                FileDataStore = Application.StartupPath + "\\GoogleApiAuth\\" + p_strUserName.Substring(0, p_strUserName.LastIndexOf('@'));
                // The true argument makes FileDataStore use this path as given instead of placing
                // it under the application data folder.
                var dataStore = new Google.Apis.Util.Store.FileDataStore(FileDataStore, true);
                // Blocks until the user finishes in the browser, or until a cached token is found
                // in dataStore; failures surface as an AggregateException and are caught below.
                m_UserCredentials = GoogleWebAuthorizationBroker.AuthorizeAsync(cs, l_Scope, p_strUserName, CancellationToken.None, dataStore).Result;
               
            
                    if (m_UserCredentials != null)
                    {
                        // Forces a round trip to the token server, so a revoked or expired grant
                        // yields false even when a cached token exists.
                        if (m_UserCredentials.RefreshTokenAsync(CancellationToken.None).Result)
                        {
                            result = true;
                        }
                    }
                
                return result;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strFunName, ex.Message);
                m_objLogFile.LogError("Stack Trace", null, ex.StackTrace);
                return result;
            }

        }
        #endregion

        #region Read all Google Drive documents

        /// <summary>
        /// Read Drive Documents and Store in local system
        /// </summary>
        internal void readDocuments()
        {
          
            // Entry point for one download run. The stop check comes first, so a run requested
            // after stopProcess only raises eveStopProcess.
            if (m_StopProcess)
            {
                if (eveStopProcess != null)
                {
                    eveStopProcess();
                }
                return;
            }

            // This runs outside the try, so a null m_TempFolderPath throws to the caller.
            if (!Directory.Exists(m_TempFolderPath))
            {
                Directory.CreateDirectory(m_TempFolderPath);
            }
            // function name
            string strFunName = "downlaodDocuments()";
            // Without a user name, nothing is downloaded and no event is raised; only the log
            // shows it.
            if (string.IsNullOrEmpty(m_USerName))
            {
                m_objLogFile.LogError(CLASS_NAME, strFunName, "**********************************User Name is null**********************************");
                m_objLogFile.LogError(CLASS_NAME, strFunName, "**********************************Unable to download documents**********************************");
                return;
            }
            try
            {
                 // A fresh service and credential are built on every run.
                 m_DriveService = GetDriveServiceObject();
                if (m_DriveService == null)
                {
                    m_objLogFile.LogError(CLASS_NAME, strFunName, "**********************************Drive Service is null :: " + m_USerName  + "**********************************");
                    return;
                }
                #region Read Drive Documents
                if (m_DriveService != null)
                {
                    //Extended TimeOut
                    TimeSpan readWriteTimeout = new TimeSpan(0, 0, 0, 0, 400000);
                    // 400,000 ms is 6 min 40 s per request on the shared HttpClient, which
                    // saveDocument's direct downloads also use. HttpClient accepts this setting
                    // only before its first request, which holds because the service was just
                    // created.
                    m_DriveService.HttpClient.Timeout = readWriteTimeout;

                    readGoogleDrive();
                }
               
                #endregion
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strFunName, ex);
            }
        }
        #endregion

        #region Read Google Drive Documents
        /// <summary>
        /// Read Google Drive Documents
        /// </summary>
        private void readGoogleDrive()
        {
            // Lists the user's files page by page and starts a saveDocument task for each eligible
            // item. Before fetching the next page it waits until every task from the current page
            // has finished. A lost connection or a stop request returns at once, leaving already
            // started tasks to finish on their own.
            string strFunName = "readGoogleDrive()";

            List<Google.Apis.Drive.v2.Data.File> lstGoogleFiles = new List<Google.Apis.Drive.v2.Data.File>();
            FilesResource.ListRequest request = null;
            try
            {
                if (m_DriveService != null && (m_DriveService.Files != null))
                {
                    if (!MessageClass.CheckInternetConnection())
                    {
                        m_IsNetConnectionNotAvailable = true;
                        LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                        return;
                    }

                    FileList l_GoogleFiles = null;
                    request = m_DriveService.Files.List();
                    // Up to 1000 entries per page; the same request object is reused with a page
                    // token for later pages.
                    request.MaxResults = 1000;
                    if (request != null)
                    {
                        l_GoogleFiles = request.Execute();
                    }

                    /// Call the foreach to get drive docs list
                    
                    while (l_GoogleFiles != null && l_GoogleFiles.Items != null)
                    {
                        // The demo cap is checked per page here and again per item below, because
                        // tasks raise m_objiDocCount while the loop runs.
                        if ((m_bIsDemoVersion) && (m_objiDocCount >= 25))
                        {
                            break;
                        }
                        try
                        {

                            if (!MessageClass.CheckInternetConnection())
                            {
                                m_IsNetConnectionNotAvailable = true;
                                LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                                return;
                            }
                            foreach (var _docItem in l_GoogleFiles.Items)
                            {
                               
                                try
                                {
                                    if (m_StopProcess)
                                    {
                                        if (eveStopProcess != null)
                                        {
                                            eveStopProcess();
                                        }
                                        return;
                                    }
                                    if (_docItem != null)
                                    {
                                        if ((m_bIsDemoVersion) && (m_objiDocCount >= 25))
                                        {
                                            break;
                                        }
                                        // Skipped ids still count toward m_objiDocCount, so in
                                        // demo mode already downloaded files use up the 25.
                                        if (m_bIsResume == true && eveCheckPreviousDownload != null)
                                        {
                                            if (eveCheckPreviousDownload(_docItem.Id) == true)
                                            {
                                                Interlocked.Increment(ref m_objiDocCount);
                                                continue;
                                            }
                                        }
                                        /// Check for the document type, type may not be
                                        /// of folder, form or map
                                        if ((_docItem.MimeType == "application/vnd.google-apps.folder") || (_docItem.MimeType == "application/vnd.google-apps.form")
                                               || (_docItem.MimeType == "application/vnd.google-apps.map"))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // Folders, forms and maps have already been skipped
                                            // above, so they never take a download slot.
                                            if (!MessageClass.CheckInternetConnection())
                                            {
                                                m_IsNetConnectionNotAvailable = true;
                                                m_objLogFile.LogError(CLASS_NAME, strFunName, "::  Documents Feed could not retrieved.");
                                                LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                                                return;
                                            }
                                            // The count includes the item about to start. The
                                            // first three items bring it to 1, 2 and 3 and start
                                            // at once; the fourth makes it 4 and waits until a
                                            // task finishes. So at most three saveDocument tasks
                                            // run together. The event is reset first, and the loop
                                            // rechecks the count after every wake.
                                            if (Interlocked.Increment(ref m_ThreadCount) >= 4)
                                            {
                                                m_WaitThread.Reset();
                                                while (m_ThreadCount >= 4)
                                                {
                                                    m_WaitThread.WaitOne();
                                                }
                                            }

                                            /// Make directory path mirror for documents
                                            string f_DirectoryPath = null;
                                            if (_docItem != null)
                                            {
                                                /// Review on parents list
                                                var structureJSON = _docItem.Parents;
                                                /// Make final directory path mirror structure
                                                if (structureJSON != null)
                                                {
                                                    foreach (var obj in structureJSON)
                                                    {
                                                        // Each parent overwrites the path, so a file listed
                                                        // in several folders is stored under the last one. A
                                                        // file with no parents goes straight into the user
                                                        // folder. Every ancestor costs one Files.Get call.
                                                        f_DirectoryPath = "\\" + getDirectoryPath(obj);
                                                    }
                                                }
                                                f_DirectoryPath = m_TempFolderPath + "\\" + m_USerName + f_DirectoryPath;
                                                /// Async call for the saveDocument to be downloaded on disk
                                                Task.Factory.StartNew(() => saveDocument(_docItem, f_DirectoryPath));
                                            }

                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "readDriveDocuments() : Foreach Loop ::  ", ex);
                                    m_objLogFile.LogError(null, "Stack Trace : ", ex.StackTrace);
                                }

                            }
                            // Waits for the whole page to finish before paging on, so an item's
                            // download never overlaps with the next page's listing.
                            if (m_ThreadCount > 0)
                            {
                                while (m_ThreadCount > 0)
                                {
                                    m_WaitThread.WaitOne();
                                }
                            }
                            /// Check for the token as last pagination point
                            /// If has next page token the make the list again and call foreach
                            if (l_GoogleFiles.NextPageToken != null)
                            {
                                // Execute is called again on the same request with only the page
                                // token changed, so MaxResults carries over.
                                request.PageToken = l_GoogleFiles.NextPageToken;
                                l_GoogleFiles = request.Execute();
                            }
                            else
                            {
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while listing or paging ends the whole listing; the wait
                            // below still lets started tasks finish.
                            m_objLogFile.LogError(CLASS_NAME, "readDriveDocuments() : While Loop ::  ", ex);
                            m_objLogFile.LogError(null, "Stack Trace : ", ex.StackTrace);
                            break;
                        }

                    }
                    if (m_ThreadCount > 0)
                    {
                        while (m_ThreadCount > 0)
                        {
                            m_WaitThread.WaitOne();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "readDriveDocuments", ex);
                m_objLogFile.LogError(null, "Stack Trace : ", ex.StackTrace);
            }
        }
        #endregion

        #region Start Parallel Download
        private void startParallelDownload(ThreadData p_ThreadData)
        {
            // Requests the inclusive byte range rangeFrom..rangeTO of p_ThreadData.downloadUri,
            // using the service account's current access token. Only a 206 Partial Content reply
            // is read into memory. The finally always decrements m_ThreadCount, so each call must
            // have been counted beforehand.
            long RangeFrom = 0;
            long RangeTO = 0;
            string docUri=null;
            HttpWebRequest objDOwnlaodRequest = null;
            HttpWebResponse objDownloadResponse = null;
            Stream objstream = null;
            string strFunName = "startparalleldownload()::";
            
            try
            {
                RangeFrom = p_ThreadData.rangeFrom;
                RangeTO = p_ThreadData.rangeTO;
                docUri = p_ThreadData.downloadUri;
               
                // Whatever token the credential last obtained is reused as is; no refresh is
                // attempted here.
                var accessKey = m_ServiceCredential.Token;
                if (!MessageClass.CheckInternetConnection())
                {
                    m_IsNetConnectionNotAvailable = true;
                    LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                    return;
                }
                objDOwnlaodRequest = (HttpWebRequest)WebRequest.Create(new Uri(docUri));

                objDOwnlaodRequest.Headers.Add("Authorization", accessKey.TokenType + " " + accessKey.AccessToken);
                // Both ends are inclusive, so 0..10000000 asks for 10,000,001 bytes.
                objDOwnlaodRequest.AddRange(RangeFrom, RangeTO);
                objDOwnlaodRequest.KeepAlive = true;
                //Extended timeout
                objDOwnlaodRequest.ReadWriteTimeout = 2500000;
                // Error statuses make GetResponse throw a WebException, which is handled by the
                // catch below.
                objDownloadResponse = (System.Net.HttpWebResponse)objDOwnlaodRequest.GetResponse();


                // A 200 reply, meaning the server ignored the range, is not read.
                if (objDownloadResponse.StatusCode == HttpStatusCode.PartialContent)
                {
                    if (!MessageClass.CheckInternetConnection())
                    {
                        m_IsNetConnectionNotAvailable = true;
                        LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                        return;
                    }
                    objstream = objDownloadResponse.GetResponseStream();

                    //read the response stream to 'dataBytes' byte array
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        byte[] dataBytes = null;
                        objstream.CopyTo(ms);
                        dataBytes = ms.ToArray();
                        dataBytes = null;
                        ms.Close();
                        ms.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strFunName, ex);
                m_objLogFile.LogError(CLASS_NAME, "StackTrace :: ", ex.StackTrace);
            }
            finally
            {
                objDOwnlaodRequest  = null;
                if (objDownloadResponse != null)
                {
                    objDownloadResponse.Close();
                }
                objDownloadResponse = null;
                if (objstream != null)
                {
                    objstream.Close();
                }
                objstream = null;
                Interlocked.Decrement(ref m_ThreadCount);
               

            }
        }
        #endregion

        #region Save Documents
        /// <summary>
        /// Save Google Documents locally on disk
        /// </summary>
        /// <param name="p_FileItem">Drive File object for a particular document</param>
        /// <param name="p_FolderPath">Path of the folder for mirror structure</param>
        private void saveDocument(
                        Google.Apis.Drive.v2.Data.File p_FileItem,
                        string p_FolderPath)
        {
            // Runs on a task thread for one Drive item. Items with a DownloadUrl are fetched as
            // they are, and native Google files are exported to the format their mime type
            // selects. Whatever happens, the finally releases the slot that readGoogleDrive
            // counted and signals m_WaitThread; it is the only place that wakes the reader.
            string f_File_Desti_Path = null;
            try
            {
                string strFileExtension = null;

                string title = p_FileItem.Title;
                // Here a failed check is recorded as Access_Denied, unlike the other checks.
                if (!MessageClass.CheckInternetConnection())
                {
                    m_IsNetConnectionNotAvailable = true;
                    LastErrorCode = ErrorCode_Messages.Access_Denied;
                    m_objLogFile.LogInformation("saveDocument () :: Documents Feed object could not be retrieved");
                    return;
                }

                /// Invalid file name charactors from file name
                if (!string.IsNullOrEmpty(title))
                    title = RemoveInvalidChar(title);

                // Local file path where files are to be stored
                f_File_Desti_Path = Path.Combine(p_FolderPath, title);

               
                // Shorten the path if it is too long, and make the file name unique if the file already exists
                if (f_File_Desti_Path.Length >= 255)
                {
                    // Paths of 255 or more characters are cut down by changeFilepath, which may
                    // also add a numeric suffix.
                    f_File_Desti_Path = changeFilepath(f_File_Desti_Path, p_FileItem.FileExtension);
                }
                // When not resuming, an existing file gets a "(n)" sibling name. When resuming,
                // the same path is reused so a partial large file can be continued.
                if (File.Exists(f_File_Desti_Path) && (!m_bIsResume))
                {
                    string oldfilename = null, newfilename = null;
                    oldfilename = f_File_Desti_Path;
                    f_File_Desti_Path = getFileName(f_File_Desti_Path);
                    newfilename = f_File_Desti_Path;
                }

                /// Create the directory to store data
                if (!Directory.Exists(p_FolderPath))
                {
                    // Creates the whole mirrored folder chain in one call.
                    Directory.CreateDirectory(p_FolderPath);
                }
                // Items with a DownloadUrl have binary content and never reach the export switch
                // below: every branch here returns.
                if (p_FileItem.DownloadUrl != null)
                {
                    try
                    {
                        var item = p_FileItem.FileSize;
                        if (item != null)
                        {
                            var size = p_FileItem.FileSize;

                            // FileSize is a nullable long; above 20,000,000 bytes the file goes to
                            // ranged download, otherwise it is loaded whole into memory.
                            if (size > 20000000)
                            {
                                if (!MessageClass.CheckInternetConnection())
                                {
                                    m_IsNetConnectionNotAvailable = true;
                                    // Marks the file as not started (-1) so the status consumer
                                    // can tell it apart from a partial large download.
                                    lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, -1);
                                    LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                                    return;
                                }
                                //For Large file download
                                downloadLargeFiles(p_FileItem.DownloadUrl, p_FileItem, f_File_Desti_Path);
                                return;
                            }
                        }
                        if (!MessageClass.CheckInternetConnection())
                        {
                            lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, -1);
                            m_IsNetConnectionNotAvailable = true;
                            LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                            return;
                        }

                        // Goes through the service's authorized HttpClient; .Result blocks this
                        // task thread until the whole body is in memory.
                        var getFileStream = m_DriveService.HttpClient.GetByteArrayAsync(p_FileItem.DownloadUrl);
                        byte[] fileData = getFileStream.Result;
                        // WriteAllBytes replaces any existing file at this path.
                        File.WriteAllBytes(f_File_Desti_Path, fileData);

                        if (eveOnDocumentDownload != null)
                        {
                            // Counting and the demo cap apply here only when a handler is
                            // attached. Once the cap is reached the file is already written but no
                            // event is raised.
                            if ((m_bIsDemoVersion) && (m_objiDocCount >= 25))
                            {
                                return;
                            }
                            Interlocked.Increment(ref m_objiDocCount);
                            eveOnDocumentDownload(f_File_Desti_Path, p_FileItem.Id, m_USerName, p_FileItem.Title);
                        }
                        fileData = null;
                        return;
                    }
                    catch (Exception ex)
                    {
                        // A failure while offline is recorded as not started; any other failure is
                        // only logged.
                        if (!MessageClass.CheckInternetConnection())
                        {
                            m_IsNetConnectionNotAvailable = true;
                            lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, -1);
                            LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                            return;
                        }
                        m_objLogFile.LogError(CLASS_NAME, "SaveDocument", ex);
                        return;
                    }
                }

                string file_location = null;
                string f_FileURL = null;
                Task<byte[]> getFileExtResponse = null;
                byte[] fileExtData = null;
                //Finding out the FileType/MimeType from GoogleDrive
                strFileExtension = null;
                file_location = null;
                f_FileURL = null;
                getFileExtResponse = null;
                fileExtData = null;
                if (!MessageClass.CheckInternetConnection())
                {
                    m_IsNetConnectionNotAvailable = true;
                    LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                    return;
                }
                // Mime types without an export case (audio, photo, video, scripts and others)
                // leave both the link and the extension null.
                switch (p_FileItem.MimeType.ToLower())
                {

                    #region Audio
                    //Type:Audio
                    case "application/vnd.google-apps.audio":
                        break;
                    #endregion

                    #region Document
                    //Type:Document 
                    //Download Formats: DOCX      ODT       PDF (only first page)      TXT
                    case "application/vnd.google-apps.document":
                        // The extension comes from the DocumentFormat app setting. If the Word
                        // export key exists with a link, the search stops. If its link is null,
                        // later keys are compared against the OpenDocument type and the extension
                        // becomes "txt".
                        strFileExtension = System.Configuration.ConfigurationManager.AppSettings["DocumentFormat"];
                        f_FileURL = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";

                        #region Check if the File Url is Null then get it from Export Links
                        if (p_FileItem.ExportLinks != null)
                        {
                            foreach (string f_fileType in p_FileItem.ExportLinks.Keys)
                            {
                                try
                                {
                                    if (f_fileType == f_FileURL)
                                    {
                                        file_location = p_FileItem.ExportLinks[f_fileType];
                                        if (file_location == null)
                                        {
                                            f_FileURL = "application/vnd.oasis.opendocument.text";
                                            strFileExtension = "txt";
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "saveDocument:: Document Type", ex);
                                }
                            }
                        }
                        #endregion

                        break;
                    #endregion

                    #region Drawing
                    //Type:Drawing
                    //Download Formats: JPEG      PDF (first page only)      PNG     SVG
                    case "application/vnd.google-apps.drawing":
                        // Same search as for documents: a JPEG link is preferred, then PNG with a
                        // "png" extension, starting from the DrawingFormat setting.
                        strFileExtension = System.Configuration.ConfigurationManager.AppSettings["DrawingFormat"];
                        f_FileURL = "image/jpeg";

                        if (p_FileItem.ExportLinks != null)
                        {
                            foreach (string f_fileType in p_FileItem.ExportLinks.Keys)
                            {
                                try
                                {
                                    if (f_fileType == f_FileURL)
                                    {
                                        file_location = p_FileItem.ExportLinks[f_fileType];
                                        if (file_location == null)
                                        {
                                            f_FileURL = "image/png";
                                            strFileExtension = "png";
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "saveDocument:: Drawing Type", ex);
                                }
                            }
                        }

                        break;
                    #endregion

                    #region Fusion Table
                    //Type:Fusion Table
                    case "application/vnd.google-apps.fusiontable":
                        break;
                    #endregion

                    #region Photo
                    case "application/vnd.google-apps.photo":
                        break;
                    #endregion

                    #region Presentation
                    //Type:Presentation
                    //Download formats: PDF     PPTX     TXT (text file per slide in a ZIP file)
                    case "application/vnd.google-apps.presentation":
                        // The PresentationFormat setting is kept unless a PowerPoint export link
                        // is found, in which case the extension becomes "pptx".
                        strFileExtension = System.Configuration.ConfigurationManager.AppSettings["PresentationFormat"];
                        f_FileURL = "application/vnd.openxmlformats-officedocument.presentationml.presentation";

                        if (p_FileItem.ExportLinks != null)
                        {
                            foreach (string f_fileType in p_FileItem.ExportLinks.Keys)
                            {
                                try
                                {
                                    if (f_fileType == f_FileURL)
                                    {
                                        file_location = p_FileItem.ExportLinks[f_fileType];
                                        strFileExtension = "pptx";
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "saveDocument:: Presentation Type", ex);
                                }
                            }
                        }

                        break;
                    #endregion

                    #region Scripts
                    //Type:Scripts
                    case "application/vnd.google-apps.script":
                        break;
                    #endregion

                    #region Sites

                    case "application/vnd.google-apps.sites":
                        break;
                    #endregion

                    #region Spreadsheet
                    //Type:Spreadsheet
                    //Download Formats: CSV     ODS     PDF (first sheet only)     TSV (first sheet only)     XLS     XLSX 
                    case "application/vnd.google-apps.spreadsheet":
                        // The SpreadsheetFormat setting is kept unless an Excel export link is
                        // found, in which case the extension becomes "xlsx".
                        strFileExtension = System.Configuration.ConfigurationManager.AppSettings["SpreadsheetFormat"];
                        f_FileURL = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

                        if (p_FileItem.ExportLinks != null)
                        {
                            foreach (string f_fileType in p_FileItem.ExportLinks.Keys)
                            {
                                try
                                {
                                    if (f_fileType == f_FileURL)
                                    {
                                        file_location = p_FileItem.ExportLinks[f_fileType];
                                        strFileExtension = "xlsx";
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "saveDocument:: SpreadSheet Type", ex);
                                }
                            }
                        }

                        break;
                    #endregion

                    #region Unknown
                    //Type:Unkonwn 
                    case "application/vnd.google-apps.unknown":
                        break;
                    #endregion

                    #region Video
                    //Type:Video
                    case "application/vnd.google-apps.video":
                        break;
                    #endregion
                }

                // A null extension leaves the name ending in a bare dot, e.g. "Report.".
                f_File_Desti_Path = f_File_Desti_Path + "." + strFileExtension;
                // Unlike the earlier check, this renaming happens even when resuming.
                if (File.Exists(f_File_Desti_Path))
                {
                    f_File_Desti_Path = getFileName(f_File_Desti_Path);
                }

                var item1 = p_FileItem.FileSize;

                // When FileSize is null the ranged path is skipped and the export is fetched
                // whole.
                if (item1 != null)
                {
                    var size = p_FileItem.FileSize;

                    if (size > 20000000)
                    {
                        if (!MessageClass.CheckInternetConnection())
                        {
                            m_IsNetConnectionNotAvailable = true;
                            lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, -1);
                            LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                            return;
                        }
                        //For Large file download
                        downloadLargeFiles(file_location, p_FileItem, f_File_Desti_Path);
                        return;
                    }
                }
                if (!MessageClass.CheckInternetConnection())
                {
                    m_IsNetConnectionNotAvailable = true;
                    lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, -1);
                    LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                    return;
                }
                // Get the bytes from the download link
                getFileExtResponse = m_DriveService.HttpClient.GetByteArrayAsync(file_location);
                fileExtData = getFileExtResponse.Result;
                File.WriteAllBytes(f_File_Desti_Path, fileExtData);

                // Unlike the direct-download path, the event here is raised without a demo check,
                // and the count grows even with no handler attached.
                if (eveOnDocumentDownload != null)
                {
                    eveOnDocumentDownload(f_File_Desti_Path, p_FileItem.Id, m_USerName, p_FileItem.Title);
                }
                Interlocked.Increment(ref m_objiDocCount);

            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, "saveDocument", ex);
            }
            finally
            {
                // Must run on every exit, including the early returns above, or readGoogleDrive
                // and stopProcess would wait forever on m_ThreadCount.
                Interlocked.Decrement(ref m_ThreadCount);
                m_WaitThread.Set();
            }
        }
        #endregion

        #region Get File Name

        /// <summary>
        /// Change file name based on duplicate name found Append with [x]
        /// </summary>
        /// <param name="p_FilePath">File path parameter</param>
        /// <returns>returned back the different path</returns>
        private string getFileName(string p_FilePath)
        {

            // Returns p_FilePath unchanged when no file is there. Otherwise it tries name(1),
            // name(2), … in the same folder until one is free. For C:\d\a.txt with a.txt and
            // a(1).txt present, the result is C:\d\a(2).txt. Any exception returns the input path.
            int fileno = 1;
            string old = p_FilePath;
            try
            {
                string FileName = null;
                string FileExtension = null;
                string FileDirectory = null;
                //Retrieve the file name
                FileName = Path.GetFileNameWithoutExtension(p_FilePath);
                FileExtension = Path.GetExtension(p_FilePath);
                FileDirectory = Path.GetDirectoryName(p_FilePath);

                //Check whether a file exist on the path or not
                if (File.Exists(old))
                {
                    string tempPath = p_FilePath;
                    while (File.Exists(tempPath))
                    {
                        // This code is executed when atleast one duplicate file exist
                        tempPath = FileDirectory + "\\" + FileName + "(" + fileno + ")" + FileExtension;
                        fileno = fileno + 1;
                    }
                    old = tempPath;
                }
            }
            catch (Exception)
            { }
            return old;
        }
        #endregion


        #region For files of size greater than 20mb download in ranges

        /// <summary>
        /// Downloads the large files.
        /// Downloads in parts of 10MB to support file size > 20MB
        /// </summary>
        /// <param name="downloadlink">The downloadlink.</param>
        /// <param name="p_FileItem">The drive file.</param>
        /// <param name="f_File_Desti_Path">The f_ file_ desti_ path.</param>
        private void downloadLargeFiles(string downloadlink, Google.Apis.Drive.v2.Data.File p_FileItem, string f_File_Desti_Path)
        {
            try
            {

                // Fetches the file in inclusive ranges of about 10 MB and writes each part in
                // order into one FileStream. It records the end offset after each part so an
                // interrupted run can continue. Example for 25,000,000 bytes: 0–10,000,000, then
                // 10,000,001–20,000,001, then 20,000,002–25,000,000. The last end is clamped to
                // the size and marked as final; servers treat an end past the last byte as the
                // last byte.
                var itemsize = p_FileItem.FileSize;
                long RangeFrom = 0;
                // The first range ends at 10,000,000; each later range starts one byte past the
                // previous end.
                long RangeTO = 10000000;
                bool NewPartRequired = false;
                // Stays false until the first part is written; until then a failure records 0 for
                // this id.
                bool readValue = false;
                // The token is read once, so every part of a long download uses the same access
                // token.
                var accessKey = m_ServiceCredential.Token;
                
                //for getting value of the resume
                if (!MessageClass.CheckInternetConnection())
                {
                    if (!readValue)
                    {
                        RangeTO = 0;
                        lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, RangeTO);
                    }
                    m_IsNetConnectionNotAvailable = true;
                    if (eveLastDownloadStatus != null)
                    {
                        eveLastDownloadStatus(m_LastDownloadedBytes);
                    }
                    LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                    return;
                }

                HttpWebRequest objDOwnlaodRequest = null;
                HttpWebResponse objDownloadResponse = null;
                Stream objstream = null;

                // OpenOrCreate keeps existing content, which the resume path relies on when it
                // seeks past the bytes already written.
                FileStream objCurrstream = new FileStream(f_File_Desti_Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

                bool firstpart = true;//create the stream from 0 to RangeTO for the first
                var checkFile = p_FileItem.DownloadUrl;
                // If the stored end is 10,000,000, the next range is 10,000,001–20,000,001 and
                // writing starts at offset 10,000,001. With no handler attached, the initial
                // 10,000,000 is used as the stored end.
                if (m_bIsResume)
                {
                    if (eveGetLastDownloadedBytes != null)
                    {
                        RangeTO = eveGetLastDownloadedBytes(p_FileItem.Id);
                    }
                    RangeFrom = RangeTO + 1;
                    RangeTO = RangeFrom + 10000000;
                    objCurrstream.Seek(RangeFrom, SeekOrigin.Begin);
                    // A resume that already reaches the end of the file goes straight to a final,
                    // clamped part.
                    if (itemsize != null && itemsize <= RangeTO)
                    {
                        RangeTO = (long)itemsize;
                        firstpart = false;  // the remaining part is the last one
                    }
                }
                //Read the stream in small cached buffer of 10MB
                while (true)
                {
                    try
                    {
                        if ((m_bIsDemoVersion) && (m_objiDocCount >= 25))
                        {
                            return;
                        }
                        // On stop, the latest offsets are reported and the file is closed, so a
                        // later resume can continue from them.
                        if (m_StopProcess)
                        {
                            if (eveLastDownloadStatus != null)
                            {
                                eveLastDownloadStatus(m_LastDownloadedBytes);
                            }
                            if (eveStopProcess != null)
                            {
                                eveStopProcess();
                            }
                            objCurrstream.Close();
                            return;

                        }
                        if (!MessageClass.CheckInternetConnection())
                        {
                            if (!readValue)
                            {
                                RangeTO = 0;
                                lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, RangeTO);
                            }
                            m_IsNetConnectionNotAvailable = true;
                            if (eveLastDownloadStatus != null)
                            {
                                eveLastDownloadStatus(m_LastDownloadedBytes);
                            }
                            objCurrstream.Close();
                            LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                            return;
                        }

                        objDOwnlaodRequest = (HttpWebRequest)WebRequest.Create(new Uri(p_FileItem.DownloadUrl));

                        objDOwnlaodRequest.Headers.Add("Authorization", accessKey.TokenType + " " + accessKey.AccessToken);
                        // Inclusive on both ends, matching the +1 step between parts.
                        objDOwnlaodRequest.AddRange(RangeFrom, RangeTO);
                        objDOwnlaodRequest.KeepAlive = true;
                        //Extended timeout
                        objDOwnlaodRequest.ReadWriteTimeout = 2500000;
                        objDownloadResponse = (System.Net.HttpWebResponse)objDOwnlaodRequest.GetResponse();

                        if (objDownloadResponse.StatusCode == HttpStatusCode.PartialContent)
                        {
                            //Get the response stream
                            objstream = objDownloadResponse.GetResponseStream();
                            //read the response stream to 'dataBytes' byte array
                            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                            {
                                byte[] dataBytes = null;

                                if (!MessageClass.CheckInternetConnection())
                                {
                                    m_IsNetConnectionNotAvailable = true;
                                    if (!readValue)
                                    {
                                        RangeTO = 0;
                                        lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, RangeTO);
                                    }
                                    if (eveLastDownloadStatus != null)
                                    {
                                        eveLastDownloadStatus(m_LastDownloadedBytes);
                                    }
                                    LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                                    return;
                                }
                                // The whole part, about 10 MB, is buffered in memory before it is
                                // written at the stream's current position.
                                objstream.CopyTo(ms);
                                dataBytes = ms.ToArray();
                                readValue = true;

                                //write to file
                                objCurrstream.Write(dataBytes, 0, dataBytes.Length);
                                //Keep the resume data
                                lock (m_LastDownloadedBytes)
                                {
                                    // The end offset is recorded only after its bytes are written,
                                    // so a resume never skips unwritten data.
                                    if (!m_LastDownloadedBytes.ContainsKey(p_FileItem.Id))
                                    {
                                        m_LastDownloadedBytes.Add(p_FileItem.Id, RangeTO);
                                    }
                                    else
                                    {
                                        m_LastDownloadedBytes[p_FileItem.Id] = RangeTO;
                                    }
                                }
                                dataBytes = null;
                                objDownloadResponse = null;
                                objDOwnlaodRequest = null;
                                objstream = null;
                                ms.Close();
                                ms.Dispose();

                            }

                            // firstpart false means the range just written was the final one, so
                            // the loop ends with completion.
                            if (!firstpart)
                            { //last part downloaded
                                NewPartRequired = true;
                                break;
                            }

                            RangeFrom = RangeTO + 1;
                            RangeTO = RangeFrom + 10000000;

                            // Example: with 15,000,000 bytes, the second range
                            // 10,000,001–20,000,001 is clamped to end at 15,000,000 and marked
                            // final.
                            if (itemsize != null && itemsize <= RangeTO)
                            {
                                RangeTO = (long)itemsize;
                                firstpart = false; //next part is the last one
                            }
                        }


                    }

                    catch (Exception ex)
                    {
                        // When offline, the offsets are reported and the method returns. Any other
                        // failure is logged and ends the loop without completion, leaving the
                        // partial file and its stored offset for a resume.
                        if (!MessageClass.CheckInternetConnection())
                        {
                            m_IsNetConnectionNotAvailable = true;
                            if (!readValue)
                            {
                                RangeTO = 0;
                                lock (m_LastDownloadedBytes) m_LastDownloadedBytes.Add(p_FileItem.Id, RangeTO);
                            }
                            if (eveLastDownloadStatus != null)
                            {
                                eveLastDownloadStatus(m_LastDownloadedBytes);
                            }
                            LastErrorCode = ErrorCode_Messages.No_Internet_Connection;
                            return;
                        }
                        m_objLogFile.LogError(CLASS_NAME, "downloadLargeFiles() ::WhileLoop:: ", ex);
                        m_objLogFile.LogError(null, "Stack Trace : ", ex.StackTrace);
                        break;
                    }
                }
                //close file on completion
                if (NewPartRequired)
                {
                    objCurrstream.Close();
                    objCurrstream = null;
                    //Remove Entry from Dictionary
                    lock (m_LastDownloadedBytes)
                    {
                        if (m_LastDownloadedBytes.ContainsKey(p_FileItem.Id))
                        {
                            m_LastDownloadedBytes.Remove(p_FileItem.Id);
                        }
                    }

                    if (eveOnDocumentDownload != null)
                    {
                        if ((m_bIsDemoVersion) && (m_objiDocCount >= 25))
                        {
                            return;
                        }
                        Interlocked.Increment(ref m_objiDocCount);
                        eveOnDocumentDownload(f_File_Desti_Path, p_FileItem.Id, m_USerName, p_FileItem.Title);
                    }
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "downloadLargeFiles() ::  ", ex);
                m_objLogFile.LogError(null, "Stack Trace : ", ex.StackTrace);
            }

        }
        #endregion

        #region STOP PROCESS OF DOWNLOAD
        /// <summary>
        /// Stops the process.
        /// </summary>
        internal void stopProcess()
        {
            // Sets the stop flag, then blocks until every counted task has finished. It must be
            // called from a thread other than the one running readDocuments. A second call returns
            // at once. Only downloadLargeFiles and the reader loop check the flag; a direct
            // download already running finishes normally.
            if (!m_StopProcess)
            {
                m_StopProcess = true;
                while (m_ThreadCount > 0)
                {
                    m_WaitThread.WaitOne();
                }
            }
        }
        #endregion


        #region Reset

        internal void reset()
        {
            // Clears only the two flags; counters, resume offsets and LastErrorCode are kept.
            m_StopProcess = false;
            m_IsNetConnectionNotAvailable = false;
        }

        #endregion

        #region Remove Invalid Char from Document Title

        /// <summary>
        /// Remove invalid characters from Email Server Version Document
        /// </summary>
        /// <param name="strString"></param>
        /// <returns></returns>
        public static string RemoveInvalidChar(string strString)
        {
            // Replaces every character from Path.GetInvalidFileNameChars with '_'; on Windows
            // "a/b:c" becomes "a_b_c". A null input throws inside the try, so the method returns
            // null.
            string strFName = "RemoveInvalidChar";
            try
            {
                Char[] strChars = System.IO.Path.GetInvalidFileNameChars();
                foreach (Char strChar in strChars)
                {
                    strString = strString.Replace(strChar, '_');
                }
                return strString;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strFName, ex);
            }
            return null;
        }
        #endregion

        #region Get Directory Path

        /// <summary>
        /// Get the Directory path
        /// </summary>
        /// <param name="objParentFolder">Parent folder object</param>
        /// <returns>Returns directory path</returns>
        private string getDirectoryPath(
                        Google.Apis.Drive.v2.Data.ParentReference objParentFolder)
        {

            // Builds the folder path from the Drive root down to the given parent folder, making
            // one Files.Get call per level. For a folder Reports inside Work at the root, the
            // result is <root title>\Work\Reports. Each parent listed prepends its own path. Any
            // failure is swallowed, and the method returns whatever it built so far, possibly
            // null.
            string ParentFolderTitle = null;

            try
            {

                FilesResource.GetRequest request = m_DriveService.Files.Get(objParentFolder.Id);
                var itemPath = request.Execute();
                ParentFolderTitle = itemPath.Title;

                if (itemPath.Parents != null && itemPath.Parents.Count > 0)
                {
                    foreach (var objParentData in itemPath.Parents)
                    {
                        ParentFolderTitle = RemoveInvalidChar(ParentFolderTitle);
                        if (objParentData.IsRoot == false)
                        {
                            // Recursion ends at the first ancestor whose parent is the root.
                            ParentFolderTitle = getDirectoryPath(objParentData) + "\\" + ParentFolderTitle;
                        }
                        else
                        {
                            string grandDadTitle = null;
                            FilesResource.GetRequest request1 = m_DriveService.Files.Get(objParentData.Id);
                            var grandDad = request1.Execute();
                            // The root folder's title is prepended as returned, without replacing
                            // invalid characters.
                            grandDadTitle = grandDad.Title;
                            ParentFolderTitle = grandDadTitle + "\\" + ParentFolderTitle;
                        }

                    }
                }
                else
                {
                    // A folder with no parents contributes only its own title.
                    return (ParentFolderTitle = RemoveInvalidChar(ParentFolderTitle));
                }
            }
            catch (Exception)
            { }

            return ParentFolderTitle;
        }
        #endregion

        #region Check Internet Connection
        /// <summary>
        /// Internet check without destroying the connection
        /// </summary>
        private void checkInternet1()
        {
            // Blocks the calling thread, retrying the DNS check every 60 seconds until it
            // succeeds.
            try
            {
                if (!InternetConnectionCheck())
                {
                    bool isOnline = false;
                    object lockingObject = new object();

                    while (!isOnline)
                    {
                        Thread.Sleep(1000 * 60); isOnline = InternetConnectionCheck();

                        if (isOnline)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "checkInternet", ex);
            }
        }

        /// <summary>
        /// check for the internet connection is up or not
        /// </summary>
        /// <returns></returns>
        private bool InternetConnectionCheck()
        {
            try
            {
                // Counts as online when the host name resolves; any resolution failure is logged
                // and gives false.
                System.Net.Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "InternetConnectionCheck()", ex);
                return false;
            }
        }

        /// <summary>
        /// Call to CheckForInternetConnection
        /// </summary>
        /// <returns>True or False</returns>
        public bool CheckForInternetConnection()
        {
            // Online means the page stream could be opened. Both settings must be present and
            // TimeIntervel nonzero; otherwise Convert or the division throws and the method
            // returns false without trying the network.
            bool status = false;
            try
            {
                DateTime currentDateTime = DateTime.Now;
                int retryCount = 0;
                int timeSpan = 0;
                int Interval = 60000; //In miliseconds 
                if (ConfigurationManager.AppSettings["TimeIntervel"] != null)
                {
                    retryCount = Convert.ToInt32(ConfigurationManager.AppSettings["TimeIntervel"].ToString());
                }
                if (ConfigurationManager.AppSettings["TimeSpan"] != null)
                {
                    timeSpan = Convert.ToInt32(ConfigurationManager.AppSettings["TimeSpan"].ToString());
                }
                int ConnectionRetryCount = timeSpan / retryCount;

                // Both the client and the response stream are disposed before the method returns.
                using (var client = new WebClient())
                using (var stream = client.OpenRead("http://www.google.com"))
                {
                    status = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                m_objLogFile.LogError(CLASS_NAME, "CheckForInternetConnection", ex);

            }
            return status;


        }
        #endregion

        #region Change File Path
        /// <summary>
        /// changes the full path of the google file
        /// and calls the file name based on the protocol
        /// https://tools.ietf.org/html/rfc0821#section-4.5.3 sec 4.5.3 length limit for 255 bytes
        /// </summary>
        /// <param name="f_File_Desti_Path"></param>
        /// <param name="f_FileExtenstion"></param>
        /// <returns></returns>
        private string changeFilepath(string f_File_Desti_Path, string f_FileExtenstion)
        {

            // Cuts the whole path, folders included, to its first 250 characters and appends the
            // Drive extension when there is one. A 300-character path with extension "pdf" becomes
            // 250 characters plus ".pdf". If that file exists, suffixes _1, _2, … are tried. Any
            // exception returns the path unchanged.
            try
            {
                string originalpath = f_File_Desti_Path;
                string filename = null;
                int fileno = 1;
                #region shorten the name
                // Substring counts from the start of the full path, so a long folder part can
                // leave little or none of the file name.
                filename = f_File_Desti_Path.Substring(0, 250);
                if (f_FileExtenstion != null)
                {
                    filename = filename + "." + f_FileExtenstion;
                }
                #endregion

                if (File.Exists(filename))
                {
                    string FileDirectory = Path.GetDirectoryName(filename);
                    string FileName = Path.GetFileNameWithoutExtension(filename);
                    string tempPath = filename;
                    while (File.Exists(tempPath))
                    {
                        // This code is executed when atleast one duplicate file exist
                        tempPath = FileDirectory + "\\" + FileName + "_" + fileno + "." + f_FileExtenstion;
                        fileno = fileno + 1;
                    }
                    f_File_Desti_Path = tempPath;
                }
                else
                {
                    f_File_Desti_Path = filename;
                }

            }
            catch (Exception)
            { }
            return f_File_Desti_Path;
        }
        #endregion
    }
}
