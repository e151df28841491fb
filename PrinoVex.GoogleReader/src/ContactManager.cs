/*
 * Downloads a Google account's contacts through the GData contacts feed and passes each one to
 * subscribers as a single-row DataTable; it can also write such rows out as vCard 2.1 files. The
 * constructor copies the user email and the service-account key material from ThreadUSerData.
 * ReadContacts then builds a ContactsRequest that acts as that user, stores it in
 * m_ContactsRequest and walks every feed page in CreateVCard. ResumeContactDownloadingItems reuses
 * the stored request, so ReadContacts must have run first, and it skips ids it has already
 * emitted. Both loops share m_StopProcess and m_IsNetConnectionNotAvailable: stopProcess and reset
 * change them, and ISContactDownloadCompleted is set only when a loop ends with neither flag
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Text;
using System.Runtime.CompilerServices;
using Google.GData;
using Google.GData.Contacts;
using Google.GData.Extensions;
using TORTEZA.Reader.Reader2;
using System.Threading;
using System.Collections;
using Google.Contacts;
using Google.Apis.Auth.OAuth2;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Services;
using Google.GData.Client;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Drive.v2;
using Google.Apis.Util.Store;
using ErrorCode_Messages = TORTEZA.Reader.Reader2.ICloudReader.ErrorCode_Messages;

namespace PrinoVex.GoogleReader
{
//-----------------------------------------------------------------------------------
internal class ContactManager
{
    /// <summary>
    /// Defines the Exception Logger
    /// </summary>
    public static Logger.ExceptionLogger m_objLogFile;
    /// <summary>
    /// Set once by the static constructor and passed as the source name on every LogError call in
    /// this class, so log entries from here can be told apart.
    /// </summary>
    private static string CLASS_NAME;
    /// <summary>
    /// Records why the last step failed: NetworkNotAvailable when any connectivity check fails, and
    /// InvalidVaultData when building the service-account credential or the request object throws.
    /// </summary>
    private ErrorCode_Messages LastErrorCode;

    // We need to keep this at Instance Level, so we can use this in Other method..
   internal string m_USerName;

   internal string m_readerID;

    /// <summary>
    /// Google Service Email value
    ///</summary>
   internal string m_ServiceEmail;

    /// <summary>
    /// Google developer application name
    ///</summary>
   internal string m_ProjectName;

    /// <summary>
    /// Password of the service account P12 key
    ///</summary>
   internal string m_p12Password;
    //-----------------------------------------------------------------------------------------

    /// <summary>
    /// Temp Folder Path.
    ///</summary>
   internal string m_TempFolderPath;

   internal string m_RootFolderName;
    //-------------------------------------------------------------------------

    /// <summary>
    ///Exception Message if Method or Process Cannot Execute  Sucessfully 
    ///</summary>
   internal string m_exceptionMsg;

    /// <summary>
    /// Demo version flag, only the first 25 contacts are read
    ///</summary>
   internal bool m_bIsDemoVersion;

    /// <summary>
    /// Built in GetContactsRequestObject. Its access token is requested once there and copied into
    /// the RequestSettings of the ContactsRequest, which then uses that token for every later feed
    /// and photo call.
    /// </summary>
    ServiceAccountCredential m_ServiceCredential;
    /// <summary>
    /// Filled by authenticateUser from the interactive OAuth flow. The contact readers do not use
    /// it; they use the service-account credential instead.
    /// </summary>
    Google.Apis.Auth.OAuth2.UserCredential m_UserCredentials;
    private ContactsService m_ContactsService;
    /// <summary>
    /// Set by ReadContacts and read by both CreateVCard and ResumeContactDownloadingItems for the
    /// first feed query, for paging and for photo downloads. It stays null until a ReadContacts
    /// call succeeds, and each ReadContacts call replaces it.
    /// </summary>
    private ContactsRequest m_ContactsRequest;
    /// <summary>
    /// Raised whenever a connectivity check fails, during setup or while reading. While it is true,
    /// neither download loop marks the download complete. Only reset clears it.
    /// </summary>
    internal bool m_IsNetConnectionNotAvailable;
    /// <summary>
    /// Raw bytes of the PKCS#12 key file. GetContactsRequestObject opens them with m_p12Password
    /// into a new X509Certificate2 on each call.
    /// </summary>
    byte[] m_P12FileBytes;
    char[] f_invalid;
    /// <summary>
    /// Ids of the contacts already emitted by ResumeContactDownloadingItems, which adds each id
    /// after building its row and skips any id already listed. CreateVCard neither reads nor adds
    /// to it, so it only dedupes across resume passes on this same instance.
    /// </summary>
    private List<string> m_ContactItemsDownloadList;
    /// <summary>
    /// Set to true by a loop that finishes every page with no stop request and no lost connection.
    /// No method here sets it back to false, including reset.
    /// </summary>
    public bool ISContactDownloadCompleted;
    /// <summary>
    /// Cooperative cancel flag. stopProcess sets it, and each loop checks it before reading and
    /// again before each contact. A contact whose row is already being built when the flag is set
    /// is still completed and emitted.
    /// </summary>
    public bool m_StopProcess;
    /// <summary>
    /// When true and eveCheckPreviousDownload has a subscriber, CreateVCard asks that subscriber
    /// about each contact id and skips the contacts it reports as already downloaded.
    /// </summary>
    public bool m_bIsResume;
    /// <summary>
    /// Set by ResumeContactDownloadingItems just before it returns on a stop request. Unlike
    /// CreateVCard, the resume path does not raise eveStopProcess.
    /// </summary>
    private ManualResetEvent StopPrcoessEvent;

    public event ContactManager.OnContactEventCreated OnContactEvent;

    /// <summary>
    /// Raised by CreateVCard after each contact's row has gone through eveContactEntryFound, with
    /// the user email and the contact id. ResumeContactDownloadingItems does not raise it.
    /// </summary>
    public event ContactManager.OnContactDownload eveOnContactDownload;

    /// <summary>
    /// Consulted only by CreateVCard and only in resume mode. A true result for a contact id skips
    /// that contact before any row is built for it.
    /// </summary>
    internal event ContactManager.CheckPreviousDownload eveCheckPreviousDownload;

    /// <summary>
    /// Raised by CreateVCard when it finds m_StopProcess set, either before the first query or
    /// before a contact, just before it returns.
    /// </summary>
    internal event ContactManager.StopProcess eveStopProcess;

    /// <summary>
    /// Raised once per contact with an empty file name, the user email and the shared DataTable
    /// that holds only that contact's row. The table is cleared as soon as the handler returns, so
    /// a subscriber must copy anything it wants to keep.
    /// </summary>
    public event ContactManager.OnContactEntryFoundEvent eveContactEntryFound;

    /// <summary>
    /// Runs before the class is first used, so CLASS_NAME and the shared logger are ready for every
    /// static and instance method.
    /// </summary>
    static ContactManager()
    {
        CLASS_NAME = "ContactManager";
        m_objLogFile = new Logger.ExceptionLogger(CLASS_NAME);
    }

    /// <summary>
    ///  Contact manager constructor, takes the account and service account settings from the user data
    /// </summary>
    /// <param name="p_UserData">User and download settings</param>
    /// <param name="p_bIsDemoVersion">Demo version flag</param>
    public ContactManager(ThreadUSerData p_UserData, bool p_bIsDemoVersion)
    {
        // The download list starts empty for each instance, so resume dedup only covers contacts
        // that this object has emitted.
        m_ContactItemsDownloadList = new List<string>();
        m_USerName = p_UserData.UserEmail;
        m_readerID = p_UserData.ReaderId;
        // The service-account email, app name, key password and key bytes all come from
        // POCParamObject. They are only used later, in GetContactsRequestObject, so a bad value
        // shows up there rather than here.
        m_ServiceEmail = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountEmail;
        m_ProjectName = p_UserData.p_objDownloadParams.POCParamObject.GoogleDeveloperAppName;
        m_p12Password = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountP12Pass;
        m_P12FileBytes = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountP12Key;
        m_bIsDemoVersion = p_bIsDemoVersion;
    }
    //-----------------------------------------------------------------------------------

    private ContactsRequest GetContactsRequestObject()
    {
        // The log labels say GetContactsServiceObject; they mark entry to and exit from this
        // method.
        m_objLogFile.LogDebug("-----In GetContactsServiceObject");
        ContactsRequest requestObject = null;
        try
        {

            // The key is loaded before the connectivity check. A wrong password or malformed key
            // throws here and lands in the outer catch, which only logs, leaves LastErrorCode as
            // it was and returns null. MachineKeySet keeps the private key in the machine key
            // store rather than the user profile.
            X509Certificate2 certificate = new X509Certificate2(m_P12FileBytes, m_p12Password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
            // When offline, the method returns null before any credential is built. ReadContacts
            // treats null as failure and stops.
            if (!MessageClass.CheckInternetConnection())
            {
                m_IsNetConnectionNotAvailable = true;
                LastErrorCode = ErrorCode_Messages.NetworkNotAvailable;
                return null;
            }
            try
            {
                // The User initializer makes the service account act for m_USerName, so the feed
                // that is read is that user's contacts. The only scope requested is the contacts
                // feed. FromCertificate signs the token request with the loaded key.
                m_ServiceCredential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(m_ServiceEmail, MessageClass.TokenServerUrl)
                {
                    User = m_USerName,
                    Scopes = new[] { "https://www.google.com/m8/feeds/" }
                }.FromCertificate(certificate));
                // Blocks on the async token request. A rejected request or an unknown user throws
                // into the inner catch, which logs it, records InvalidVaultData with the message
                // in m_exceptionMsg, and leaves requestObject null.
                bool result = m_ServiceCredential.RequestAccessTokenAsync(System.Threading.CancellationToken.None).Result;
                // The access token is passed once, as a fixed string, into RequestSettings. The
                // request built from it keeps using that token for the feed pages and photo
                // downloads that follow.
                RequestSettings settings = new RequestSettings(m_ProjectName, m_ServiceCredential.Token.AccessToken);
                requestObject = new ContactsRequest(settings);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " GetContactsServiceObject ", ex);
                LastErrorCode = ErrorCode_Messages.InvalidVaultData;
                m_exceptionMsg = ex.Message;
            }
        }
        catch (Exception ex)
        {
            m_objLogFile.LogError(CLASS_NAME, " GetContactsServiceObject ", ex);
        }
        m_objLogFile.LogDebug("-----Out GetContactsServiceObject");
        // Null on any failure: offline, certificate load error, or credential/token error.
        // Otherwise it returns a ready request.
        return requestObject;
    }

    //-----------------------------------------------------------------------------------   
    public bool authenticateUser(string p_strUserName, string p_FolderKind)
    {
        string strFunctionName = "authenticateUser";
        bool bRetVal = false;
        try
        {

            List<string> Scopes = new List<string>();
            // p_FolderKind is matched without regard to case through ToUpper. Any other value
            // leaves Scopes empty, and the empty list is still passed on to the authorization
            // call.
            switch (p_FolderKind.ToUpper())
            {
                case "CALENDAR":
                    Scopes.Add(Google.Apis.Calendar.v3.CalendarService.Scope.Calendar);
                    break;
                case "MAIL":
                    Scopes.Add(GmailService.Scope.MailGoogleCom);
                    break;
                case "CONTACTS":
                    Scopes.Add("https://www.google.com/m8/feeds");
                    break;
                case "DOCUMENTS":
                    Scopes.Add(DriveService.Scope.Drive);
                    // DOCUMENTS asks for both the full Drive scope and the read-only Drive scope.
                    Scopes.Add(DriveService.Scope.DriveReadonly);
                    break;
            }
            string sFilePath = null;
            ClientSecrets secrets = new ClientSecrets() { ClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com", ClientSecret = "YOUR_CLIENT_SECRET" };
            sFilePath = System.Windows.Forms.Application.StartupPath + "\\GoogleApiAuth\\" + p_strUserName.Substring(0, p_strUserName.LastIndexOf('@'));
            // The true argument tells FileDataStore that sFilePath is a full path, not a folder
            // name under the user's application data directory.
            FileDataStore store = new FileDataStore(sFilePath, true);
            // Blocks until authorization finishes. p_strUserName is the key under which the token
            // is stored, so each user gets a separate entry in that folder.
            m_UserCredentials = GoogleWebAuthorizationBroker.AuthorizeAsync(secrets, Scopes, p_strUserName, CancellationToken.None, store).Result;
            if (m_UserCredentials != null)
            {
                // A token refresh is forced, and its result decides the return value. The method
                // returns true only when authorization gave a credential and the refresh reports
                // success.
                bool tokenSuccess = m_UserCredentials.RefreshTokenAsync(CancellationToken.None).Result;
                if (tokenSuccess)
                {
                    bRetVal = true;
                }
            }
            return bRetVal;
        }
        catch (Exception ex)
        {
            // Failures are logged as two entries and reported as false. If the refresh step threw,
            // m_UserCredentials already holds the new credential; if authorization threw, it keeps
            // its earlier value.
            m_objLogFile.LogError(CLASS_NAME, strFunctionName, ex.Message);
            m_objLogFile.LogError("Stack Trace", null, ex.StackTrace);
            return bRetVal;
        }
    }


    //---------------------------------------------------------------------------
    public void ReadContacts()
    {
        string strLogMsg = "ReadContacts()";
        string strFunctionName = "ReadContacts()";
        // Without a user name the contacts URI cannot be formed. The method logs and returns
        // without touching m_ContactsRequest or any flag.
        if (string.IsNullOrEmpty(m_USerName))//if user name is null
        {
            m_objLogFile.LogError(CLASS_NAME, strFunctionName, "**********************************User Name is null**********************************");
            m_objLogFile.LogError(CLASS_NAME, strFunctionName, "**********************************Unable to download Contacts**********************************");
            return;
        }
        try
        {
            // The request is rebuilt on every call, so each ReadContacts gets a fresh access
            // token. It is kept in the field because CreateVCard and ResumeContactDownloadingItems
            // both read it from there.
            m_ContactsRequest = GetContactsRequestObject();
            if (m_ContactsRequest == null)
            {
                // Null means GetContactsRequestObject has already logged the cause and, where it
                // could, set LastErrorCode. Here only the user name is added to the log.
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "**********************************Contacts Request is null :: " + m_USerName + "**********************************");
                return;
            }
            if (m_ContactsRequest != null)
            {
                CreateVCard();
            }
        }
        catch (Exception ex)
        {
            // Logs message and stack trace as two entries. Nothing is rethrown, so the caller
            // learns the outcome only through the flags, LastErrorCode and the events.
            m_objLogFile.LogError(CLASS_NAME, strLogMsg, ex.Message);
            m_objLogFile.LogError("Stack Trace", null, ex.StackTrace);
        }
    }

    /// <summary>
    /// Only raises the flag. A running loop sees it at its next check, before the next contact, and
    /// the flag stays set until reset is called.
    /// </summary>
    internal void stopProcess()
    {
        if (!m_StopProcess)
        {
            m_StopProcess = true;
        }
    }

    /// <summary>
    /// Reset the status of the flags
    /// </summary>
    internal void reset()
    {
        // Clears both abort flags so that a later ReadContacts or resume pass can run.
        // ISContactDownloadCompleted and the resume id list are left as they are.
        m_StopProcess = false;
        m_IsNetConnectionNotAvailable = false;
    }

    /// <summary>
    /// Reads all contacts of the user and passes each one as a data row to the listeners.
    /// </summary>
    private void CreateVCard()
    {
        try
        {
            // A stop that was requested before reading starts notifies eveStopProcess and returns
            // without querying the feed, leaving ISContactDownloadCompleted untouched.
            if (m_StopProcess)
            {
                if (eveStopProcess != null)
                    eveStopProcess();
                return;
            }
            // Offline at the start means no query is sent; the flag set here also keeps the
            // completion flag false on any later pass until reset is called.
            if (!MessageClass.CheckInternetConnection())
            {
                m_IsNetConnectionNotAvailable = true;
                LastErrorCode = ErrorCode_Messages.NetworkNotAvailable;
                return;
            }
            // One table is built per call and reused for every contact. Each row is added, handed
            // to the listener and cleared, so the table holds at most one row at a time.
            DataTable dataTable = createDataTable();
            // Counts every entry seen, including those skipped as already downloaded, and drives
            // the 25-contact demo limit.
            int iCount = 0;          
            // The first page is the contacts feed of m_USerName. Later pages follow the feed's
            // next-chunk link at the bottom of the loop.
            ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri(m_USerName));
            Feed<Google.Contacts.Contact> feed = m_ContactsRequest.Get<Google.Contacts.Contact>(query);
            while (feed != null)
            {
                // Checked once per page, so once the demo limit has been passed no further page is
                // processed. Example: on a 40-entry page, entry 26 ends the inner loop; the next
                // page is still fetched, but this check ends the loop before any of its entries.
                if (m_bIsDemoVersion && iCount > 25)
                    break;
                foreach (Google.Contacts.Contact entry in feed.Entries)
                {
                    iCount++;
                    // Both a subscriber and resume mode are needed. Then a true answer for this id
                    // skips the contact. The skipped contact has already been counted, so
                    // previously downloaded contacts use up demo slots.
                    if (eveCheckPreviousDownload != null && m_bIsResume)
                    {
                        if (eveCheckPreviousDownload(entry.Id))
                        {
                            continue;
                        }
                    }
                    // Connectivity is checked for each contact. Losing it returns at once, which
                    // leaves ISContactDownloadCompleted false because the final check is never
                    // reached.
                    if (!MessageClass.CheckInternetConnection())
                    {
                        m_IsNetConnectionNotAvailable = true;
                        LastErrorCode = ErrorCode_Messages.NetworkNotAvailable;
                        return;
                    }
                    // This comes after the increment, so in demo mode rows are emitted only for
                    // entries 1 to 25. Entry 26 raises iCount to 26 and breaks before its row is
                    // built.
                    if (m_bIsDemoVersion && iCount > 25)
                        break;
                    try
                    {
                        // Checked inside the per-contact try, so a stop takes effect between
                        // contacts. The rest of the page is dropped and the completion flag stays
                        // false.
                        if (m_StopProcess)
                        {
                            if (eveStopProcess != null)
                                eveStopProcess();
                            return;
                        }
                        // NewRow gives a row whose columns are all DBNull. Fields the contact
                        // lacks stay DBNull, and DBNull.ToString gives an empty string, which the
                        // Title and e-mail comparisons below rely on.
                        DataRow dr = dataTable.NewRow();
                        if (entry.Name != null)
                        {
                            Name name = entry.Name;
                            if (!string.IsNullOrEmpty(name.FullName))
                            {
                                dr["Name"] = name.FullName;
                            }
                            if (!string.IsNullOrEmpty(name.GivenName))
                            {
                                dr["First Name"] = name.GivenName;
                            }
                            if (!string.IsNullOrEmpty(name.AdditionalName))
                            {
                                dr["Middle Name"] = name.AdditionalName;
                            }
                            if (!string.IsNullOrEmpty(name.FamilyName))
                            {
                                dr["Last Name"] = name.FamilyName;
                            }
                            if (!string.IsNullOrEmpty(name.NamePrefix))
                            {
                                dr["Title"] = name.NamePrefix;
                            }
                            // Prefix and suffix share the Title column, joined by ';'. Prefix Dr
                            // with suffix Jr gives Dr;Jr, and a suffix with no prefix is stored
                            // alone.
                            if (!string.IsNullOrEmpty(name.NameSuffix))
                            {
                                if (string.IsNullOrEmpty(dr["Title"].ToString()))
                                {
                                    dr["Title"] = name.NameSuffix;
                                }
                                else
                                {
                                    dr["Title"] = dr["Title"] + ";" + name.NameSuffix;
                                }
                            }

                        }
                        // Only the first organization is used, for both the company name and the
                        // job title.
                        if (entry.Organizations.Count > 0)
                        {
                           dr["Company"] = entry.Organizations[0].Name;
                           dr["Job Title"] = entry.Organizations[0].Title;
                        }
                        try
                        {
                            // Primary address first, otherwise the first in the list. With no
                            // addresses at all, Emails[0] throws, the empty catch swallows it and
                            // the column stays DBNull.
                            if (entry.PrimaryEmail != null)
                            {
                                dr["E-mail Address"] = entry.PrimaryEmail.Address;
                            }
                            else
                            {
                                dr["E-mail Address"] = entry.Emails[0].Address;
                            }
                        }
                        catch
                        { 
                        }
                        // Only the first IM address is kept.
                        if (entry.IMs.Count > 0)
                        {
                            dr["IM Address"] = entry.IMs[0].Address;
                        }
                        string strOtherMail = "";
                        // Alternate Emails gets every address other than the one stored above,
                        // joined by ';'. Example: addresses a, b and c with b primary give a;c.
                        // With one or no address the column is set to an empty string.
                        if (entry.Emails.Count > 1)
                        {
                            for (int email = 0; email < entry.Emails.Count; email++)
                            {
                                if (entry.Emails[email].Address != dr["E-mail Address"].ToString())
                                {
                                    if (strOtherMail == "")
                                    {
                                        strOtherMail = entry.Emails[email].Address;
                                    }
                                    else
                                    {
                                        strOtherMail = strOtherMail + ";" + entry.Emails[email].Address;
                                    }
                                }
                            }
                        }
                        dr["Alternate Emails"] = strOtherMail;
                        // Each known type is tested separately, so a number goes to every column
                        // whose type it matches, and a later number of the same type overwrites an
                        // earlier one. A number of an unlisted type is ignored, and an exception
                        // skips only that number.
                        foreach (PhoneNumber phno in entry.Phonenumbers)
                        {
                            try
                            {
                                if (phno.IsType("http://schemas.google.com/g/2005#home"))
                                {
                                    dr["Home Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#work"))
                                {
                                    dr["Business Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#mobile"))
                                {
                                    dr["Mobile Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#home_fax"))
                                {
                                    dr["Home Fax"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#work_fax"))
                                {
                                    dr["Business Fax"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#pager"))
                                {
                                    dr["Pager"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#other"))
                                {
                                    dr["Other Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#other_fax"))
                                {
                                    dr["Other Fax"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#assistant"))
                                {
                                    dr["Assistant Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#callback"))
                                {
                                    dr["Callback Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#car"))
                                {
                                    dr["Car Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#company_main"))
                                {
                                    dr["Company Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#isdn"))
                                {
                                    dr["ISDN Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#main"))
                                {
                                    dr["Primary Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#radio"))
                                {
                                    dr["Radio Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#tty_tdd"))
                                {
                                    dr["TTY_TDD Phone"] = phno.Value;
                                }
                                if (phno.IsType("http://schemas.google.com/g/2005#telex"))
                                {
                                  dr["Telex Phone"] = phno.Value;
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                        // Nickname, notes body and birthday are copied as the feed gives them. The
                        // birthday stays text here and is parsed only when exporting.
                        dr["Nickname"] = entry.ContactEntry.Nickname;
                        dr["Notes"] = entry.Content;
                        dr["Birthday"] = entry.ContactEntry.Birthday;
                        try
                        {
                            // Any event whose relation text contains 'anniversary' sets the
                            // column, so the last such event wins. An event with no relation
                            // throws, and the catch ends the scan of this contact's remaining
                            // events.
                            if (entry.ContactEntry.Events.Count > 0)
                            {
                                foreach (Google.GData.Contacts.Event eve in entry.ContactEntry.Events)
                                {
                                    if (eve.Relation.Contains("anniversary"))
                                    {
                                        dr["Anniversary"] = eve.When.StartTime;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        
                           

                        // Rel is matched by substring. A rel containing 'home' fills the personal
                        // page, one containing 'work' fills the business page, the last match of
                        // each kind wins, and a site with no rel is skipped by the catch.
                        foreach (Website web in entry.ContactEntry.Websites)
                        {
                            try
                            {
                                if (web.Rel.Contains("home") || web.Rel.Contains("home-page"))
                                {
                                   dr["Personal Web Page"] = web.Href;
                                }
                                if (web.Rel.Contains("work"))
                                {
                                    dr["Business Web Page"] = web.Href;
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }

                        // Each address goes to one group only. A rel containing 'work' wins over
                        // 'home', and a missing or other rel fills the Other columns. Addresses in
                        // the same group overwrite each other, so the last one is kept.
                        foreach (StructuredPostalAddress addr in entry.PostalAddresses)
                        {
                            try
                            {
                                if (addr.Rel != null && addr.Rel.Contains("work"))
                                {
                                    dr["Business Street"] = addr.Street;
                                    dr["Business State"] = addr.Region;
                                    dr["Business City"] = addr.City;
                                    dr["Business Country/Region"] = addr.Country;
                                    dr["Business Postal Code"] = addr.Postcode;
                                    dr["Business POBox"] = addr.Pobox;
                                }
                                else
                                    if (addr.Rel != null && addr.Rel.Contains("home"))
                                    {
                                        dr["Home Street"] = addr.Street;
                                        dr["Home State"] = addr.Region;
                                        dr["Home City"] = addr.City;
                                        dr["Home Country/Region"] = addr.Country;
                                        dr["Home Postal Code"] = addr.Postcode;
                                        dr["Home POBox"] = addr.Pobox;
                                    }
                                    else
                                    {
                                        dr["Other Street"] = addr.Street;
                                        dr["Other State"] = addr.Region;
                                        dr["Other City"] = addr.City;
                                        dr["Other Country/Region"] = addr.Country;
                                        dr["Other Postal Code"] = addr.Postcode;
                                        dr["Other POBox"] = addr.Pobox;
                                    }
                            }
                            catch (Exception)
                            {
                                continue;
                            }                          
                        }
                        try
                        {
                            // Only contacts with a photo etag get a photo request. The image is
                            // streamed in 8192-byte chunks into test.jpg in the process's current
                            // directory, read back, stored as Base64 and the file deleted. Any
                            // failure leaves ImageByteArray empty, and the row is still emitted.
                            if (entry.PhotoEtag != null)
                            {
                                Stream s = m_ContactsRequest.Service.Query(entry.PhotoUri);
                                FileStream fs = new FileStream("test.jpg", FileMode.Create, FileAccess.Write);
                                const int bufferSize = 8192;
                                byte[] bytes = new byte[bufferSize];
                                int read = s.Read(bytes, 0, bufferSize);
                                while (read > 0)
                                {
                                    fs.Write(bytes, 0, read);
                                    read = s.Read(bytes, 0, bufferSize);
                                }
                                s.Close();
                                fs.Close();
                                // Convert byte[] to Base64 String
                                dr["ImageByteArray"] = Convert.ToBase64String(File.ReadAllBytes("test.jpg"));
                                File.Delete("test.jpg");
                            }
                        }
                        catch (Exception)
                        {
                        }
                        
                        // Rel values are matched by substring and every check runs, so one
                        // relation can fill several columns. For example, a rel containing
                        // 'domestic-partner' also matches 'partner' and fills both columns.
                        if (entry.ContactEntry.Relations.Count > 0)
                        {

                            Hashtable dataHash = new Hashtable();
                            foreach (Google.GData.Contacts.Relation dataItem in entry.ContactEntry.Relations)
                            {
                                try
                                {
                                    if (dataItem.Rel.Contains("spouse"))
                                    {
                                        dr["spouse"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("sister"))
                                    {
                                        dr["sister"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("relative"))
                                    {
                                        dr["relative"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("referred-by"))
                                    {
                                        dr["referred-by"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("partner"))
                                    {
                                        dr["partner"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("parent"))
                                    {
                                        dr["parent"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("mother"))
                                    {
                                        dr["mother"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("manager"))
                                    {
                                        dr["manager"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("friend"))
                                    {
                                        dr["friend"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("father"))
                                    {
                                        dr["father"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("domestic-partner"))
                                    {
                                        dr["domestic-partner"] = dataItem.Value;
                                    }
                                    // Children collects every child value, comma-separated, so two
                                    // children give Ann,Ben. The Hashtable takes the key once. A
                                    // second child's Add throws on the duplicate key after the
                                    // value has already been appended, and the catch moves on to
                                    // the next relation.
                                    if (dataItem.Rel.Contains("child"))
                                    {
                                        if (string.IsNullOrEmpty(dr["Children"].ToString()))
                                            dr["Children"] = dataItem.Value;
                                        else
                                            dr["Children"] = dr["Children"] + "," + dataItem.Value;
                                        dataHash.Add("Children", dataItem.Value);
                                    }
                                    if (dataItem.Rel.Contains("brother"))
                                    {
                                        dr["brother"] = dataItem.Value;
                                    }
                                    if (dataItem.Rel.Contains("assistant"))
                                    {
                                        // The column was created as 'Assistant'.
                                        // DataColumnCollection falls back to a case-insensitive
                                        // name match when no exact name exists, so this lowercase
                                        // key reaches it.
                                        dr["assistant"] = dataItem.Value;
                                    }
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                        }
                        // The row is added, announced and then removed. eveContactEntryFound sees
                        // a table holding only this row, eveOnContactDownload then reports the id,
                        // and Rows.Clear empties the table for the next contact.
                        dataTable.Rows.Add(dr);
                        if (eveContactEntryFound != null)
                        {
                            eveContactEntryFound("", m_USerName, dataTable);
                        }
                        if (eveOnContactDownload != null)
                        {
                            eveOnContactDownload(m_USerName, entry.Id);
                        }
                        dataTable.Rows.Clear();
                    }
                    catch (Exception)
                    { }
                }
                try
                {
                    // Paging follows NextChunk until it is null. A failure fetching the next page
                    // returns without setting ISContactDownloadCompleted.
                    if (feed.AtomFeed.NextChunk != null)
                    {
                        query = new ContactsQuery(feed.AtomFeed.NextChunk);
                        feed = m_ContactsRequest.Get<Google.Contacts.Contact>(query);
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
            //----------------------------------------------------------------------
            if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
            {
                ISContactDownloadCompleted = true;
            }
        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    /// Reads the contacts of the user that were not downloaded yet and passes each one as a data row to the listeners.
    /// </summary>
    public void ResumeContactDownloadingItems()
    {
        try
        {
            // Unlike CreateVCard, a stop found here sets StopPrcoessEvent instead of raising
            // eveStopProcess.
            if (m_StopProcess)
            {
                StopPrcoessEvent.Set();
                return;
            }
            if (!MessageClass.CheckInternetConnection())
            {
                m_IsNetConnectionNotAvailable = true;
                LastErrorCode = ErrorCode_Messages.NetworkNotAvailable;
                return;
            }
            DataTable dataTable = createDataTable();
            int iCount = 0;
            // Starts again from the first page and walks every page. It needs m_ContactsRequest
            // from an earlier ReadContacts; if that is null, this call throws and the outer catch
            // returns without any notice.
            ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri(m_USerName));
            Feed<Google.Contacts.Contact> feed = m_ContactsRequest.Get<Google.Contacts.Contact>(query);
            while (feed != null)
            {
                // No demo limit applies here. Every contact not yet emitted, on every page, is
                // processed.
                foreach (Google.Contacts.Contact entry in feed.Entries)
                {
                    iCount++;
                    // Skips contacts that this method already emitted on this instance. Contacts
                    // sent by CreateVCard are not in the list, so they are sent again.
                    if (!m_ContactItemsDownloadList.Contains(entry.Id))
                    {
                    //-------------------------------------
                        try
                        {
                            if (m_StopProcess)
                            {
                                StopPrcoessEvent.Set();
                                return;
                            }
                            if (!MessageClass.CheckInternetConnection())
                            {
                                m_IsNetConnectionNotAvailable = true;
                                LastErrorCode = ErrorCode_Messages.NetworkNotAvailable;
                                return;
                            }
                            // The row is filled the same way as in CreateVCard, except for postal
                            // addresses and relations, which differ below.
                            DataRow dr = dataTable.NewRow();
                            if (entry.Name != null)
                            {
                                Name name = entry.Name;
                                if (!string.IsNullOrEmpty(name.FullName))
                                {
                                    dr["Name"] = name.FullName;
                                }
                                if (!string.IsNullOrEmpty(name.GivenName))
                                {
                                    dr["First Name"] = name.GivenName;
                                }
                                if (!string.IsNullOrEmpty(name.AdditionalName))
                                {
                                    dr["Middle Name"] = name.AdditionalName;
                                }
                                if (!string.IsNullOrEmpty(name.FamilyName))
                                {
                                    dr["Last Name"] = name.FamilyName;
                                }
                                if (!string.IsNullOrEmpty(name.NamePrefix))
                                {
                                    dr["Title"] = name.NamePrefix;
                                }
                                if (!string.IsNullOrEmpty(name.NameSuffix))
                                {
                                    if (string.IsNullOrEmpty(dr["Title"].ToString()))
                                    {
                                        dr["Title"] = name.NameSuffix;
                                    }
                                    else
                                    {
                                        dr["Title"] = dr["Title"] + ";" + name.NameSuffix;
                                    }
                                }

                            }
                            if (entry.Organizations.Count > 0)
                            {
                                dr["Company"] = entry.Organizations[0].Name;
                                dr["Job Title"] = entry.Organizations[0].Title;
                            }
                            try
                            {
                                if (entry.PrimaryEmail != null)
                                {
                                    dr["E-mail Address"] = entry.PrimaryEmail.Address;
                                }
                                else
                                {
                                    dr["E-mail Address"] = entry.Emails[0].Address;
                                }
                            }
                            catch
                            {
                            }
                            if (entry.IMs.Count > 0)
                            {
                                dr["IM Address"] = entry.IMs[0].Address;
                            }
                            string strOtherMail = "";
                            if (entry.Emails.Count > 1)
                            {
                                for (int email = 0; email < entry.Emails.Count; email++)
                                {
                                    if (entry.Emails[email].Address != dr["E-mail Address"].ToString())
                                    {
                                        if (strOtherMail == "")
                                        {
                                            strOtherMail = entry.Emails[email].Address;
                                        }
                                        else
                                        {
                                            strOtherMail = strOtherMail + ";" + entry.Emails[email].Address;
                                        }
                                    }
                                }
                            }
                            dr["Alternate Emails"] = strOtherMail;
                            foreach (PhoneNumber phno in entry.Phonenumbers)
                            {
                                try
                                {
                                    if (phno.IsType("http://schemas.google.com/g/2005#home"))
                                    {
                                        dr["Home Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#work"))
                                    {
                                        dr["Business Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#mobile"))
                                    {
                                        dr["Mobile Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#home_fax"))
                                    {
                                        dr["Home Fax"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#work_fax"))
                                    {
                                        dr["Business Fax"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#pager"))
                                    {
                                        dr["Pager"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#other"))
                                    {
                                        dr["Other Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#other_fax"))
                                    {
                                        dr["Other Fax"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#assistant"))
                                    {
                                        dr["Assistant Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#callback"))
                                    {
                                        dr["Callback Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#car"))
                                    {
                                        dr["Car Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#company_main"))
                                    {
                                        dr["Company Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#isdn"))
                                    {
                                        dr["ISDN Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#main"))
                                    {
                                        dr["Primary Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#radio"))
                                    {
                                        dr["Radio Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#tty_tdd"))
                                    {
                                        dr["TTY_TDD Phone"] = phno.Value;
                                    }
                                    if (phno.IsType("http://schemas.google.com/g/2005#telex"))
                                    {
                                        dr["Telex Phone"] = phno.Value;
                                    }

                                    
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                            dr["Nickname"] = entry.ContactEntry.Nickname;
                            dr["Notes"] = entry.Content;
                            dr["Birthday"] = entry.ContactEntry.Birthday;
                            try
                            {
                                if (entry.ContactEntry.Events.Count > 0)
                                {
                                    foreach (Google.GData.Contacts.Event eve in entry.ContactEntry.Events)
                                    {
                                        if (eve.Relation.Contains("anniversary"))
                                        {
                                            dr["Anniversary"] = eve.When.StartTime;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }



                            foreach (Website web in entry.ContactEntry.Websites)
                            {
                                try
                                {
                                    if (web.Rel.Contains("home") || web.Rel.Contains("home-page"))
                                    {
                                        dr["Personal Web Page"] = web.Href;
                                    }
                                    if (web.Rel.Contains("work"))
                                    {
                                        dr["Business Web Page"] = web.Href;
                                    }
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }

                            foreach (StructuredPostalAddress addr in entry.PostalAddresses)
                            {
                                try
                                {
                                    // Rel is used here with no null test, so an address with no
                                    // rel throws and the catch skips it instead of filing it under
                                    // Other.
                                    if (addr.Rel.Contains("work"))
                                    {
                                        dr["Business Street"] = addr.Street;
                                        dr["Business State"] = addr.Region;
                                        dr["Business City"] = addr.City;
                                        dr["Business Country/Region"] = addr.Country;
                                        dr["Business Postal Code"] = addr.Postcode;
                                        dr["Business POBox"] = addr.Pobox;
                                    }
                                    else
                                        if (addr.Rel.Contains("home"))
                                        {
                                            dr["Home Street"] = addr.Street;
                                            dr["Home State"] = addr.Region;
                                            dr["Home City"] = addr.City;
                                            dr["Home Country/Region"] = addr.Country;
                                            dr["Home Postal Code"] = addr.Postcode;
                                            dr["Home POBox"] = addr.Pobox;
                                        }
                                        else
                                        {
                                            dr["Other Street"] = addr.Street;
                                            dr["Other State"] = addr.Region;
                                            dr["Other City"] = addr.City;
                                            dr["Other Country/Region"] = addr.Country;
                                            dr["Other Postal Code"] = addr.Postcode;
                                            dr["Other POBox"] = addr.Pobox;
                                        }
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                            try
                            {
                                if (entry.PhotoEtag != null)
                                {
                                    Stream s = m_ContactsRequest.Service.Query(entry.PhotoUri);
                                    FileStream fs = new FileStream("test.jpg", FileMode.Create, FileAccess.Write);
                                    const int bufferSize = 8192;
                                    byte[] bytes = new byte[bufferSize];
                                    int read = s.Read(bytes, 0, bufferSize);
                                    while (read > 0)
                                    {
                                        fs.Write(bytes, 0, read);
                                        read = s.Read(bytes, 0, bufferSize);
                                    }
                                    s.Close();
                                    fs.Close();
                                    // Convert byte[] to Base64 String
                                    dr["ImageByteArray"] = Convert.ToBase64String(File.ReadAllBytes("test.jpg"));
                                    File.Delete("test.jpg");
                                }
                            }
                            catch (Exception)
                            {
                            }

                            if (entry.ContactEntry.Relations.Count > 0)
                            {

                                Hashtable dataHash = new Hashtable();
                                foreach (Google.GData.Contacts.Relation dataItem in entry.ContactEntry.Relations)
                                {
                                    try
                                    {
                                        // Relations here go to the single RelationType and
                                        // RelationWith pair. When a contact has several, the last
                                        // match in feed order overwrites the rest. Only Children
                                        // builds up a list, with the same duplicate-key behaviour
                                        // as in CreateVCard.
                                        if (dataItem.Rel.Contains("spouse"))
                                        {
                                            dr["RelationType"] = "Spouse";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                        if (dataItem.Rel.Contains("assistant"))
                                        {
                                            dr["RelationType"] = "assistant";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                        if (dataItem.Rel.Contains("manager"))
                                        {
                                            dr["RelationType"] = "manager";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                        if (dataItem.Rel.Contains("child"))
                                        {
                                            if (string.IsNullOrEmpty(dr["Children"].ToString()))
                                                dr["Children"] = dataItem.Value;
                                            else
                                                dr["Children"] = dr["Children"] + "," + dataItem.Value;
                                            dataHash.Add("Children", dataItem.Value);
                                        }
                                        if (dataItem.Rel.Contains("referred-by"))
                                        {
                                            dr["RelationType"] = "referred-by";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                        // String.Contains is ordinal and case-sensitive, so this
                                        // check and the Father, Parent and Brother checks match
                                        // only rel text that contains the capitalised word.
                                        if (dataItem.Rel.Contains("Mother"))
                                        {
                                            dr["RelationType"] = "Mother";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                        if (dataItem.Rel.Contains("Father"))
                                        {
                                            dr["RelationType"] = "Father";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                        if (dataItem.Rel.Contains("Parent"))
                                        {
                                            dr["RelationType"] = "Parent";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                        if (dataItem.Rel.Contains("Brother"))
                                        {
                                            dr["RelationType"] = "Brother";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                        if (dataItem.Rel.Contains("friend"))
                                        {
                                            dr["RelationType"] = "friend";
                                            dr["RelationWith"] = dataItem.Value;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                }
                            }

                            // The id is recorded right after the row is added and before the
                            // handler runs. If the handler throws, the contact still counts as
                            // emitted and a later resume pass skips it. Only eveContactEntryFound
                            // is raised on this path.
                            dataTable.Rows.Add(dr);
                            m_ContactItemsDownloadList.Add(entry.Id);
                            if (eveContactEntryFound != null)
                                eveContactEntryFound("", m_USerName, dataTable);
                            //----------------------------
                            dataTable.Rows.Clear();
                        }
                        catch (Exception)
                        { }
                    }
                }
                try
                {
                    // Paging follows NextChunk until it is null, as in CreateVCard.
                    if (feed.AtomFeed.NextChunk != null)
                    {
                        query = new ContactsQuery(feed.AtomFeed.NextChunk);
                        feed = m_ContactsRequest.Get<Google.Contacts.Contact>(query);
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception)
                { }
            }
            // Same completion rule as CreateVCard: set only when the walk ended with no stop and
            // no connection loss.
            if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
            {
                ISContactDownloadCompleted = true;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Builds the column set used by both readers and by ExportDataTableToVCARD. None of the
    /// columns is given a type, so all are string columns. Any name written or read elsewhere must
    /// exist here, apart from case, or the access throws.
    /// </summary>
    private DataTable createDataTable()
    {
        DataTable dataTable = new DataTable();
        try
        {
            dataTable.Columns.Add("Last Name");
            dataTable.Columns.Add("Middle Name");
            dataTable.Columns.Add("First Name");
            dataTable.Columns.Add("Name");
            // Gender, Department and Office Location are never filled by the readers. The exporter
            // still reads Gender and Department and writes them only when non-empty.
            dataTable.Columns.Add("Gender");
            dataTable.Columns.Add("Company");
            dataTable.Columns.Add("Department");
            dataTable.Columns.Add("Job Title");
            dataTable.Columns.Add("Business Phone");
            dataTable.Columns.Add("Home Phone");
            dataTable.Columns.Add("Home Fax");
            dataTable.Columns.Add("Mobile Phone");
            dataTable.Columns.Add("Business Fax");
            dataTable.Columns.Add("Home POBox");
            dataTable.Columns.Add("Business POBox");
            dataTable.Columns.Add("Home Street");
            dataTable.Columns.Add("Home City");
            dataTable.Columns.Add("Home State");
            dataTable.Columns.Add("Title");
            dataTable.Columns.Add("Home Country/Region");
            dataTable.Columns.Add("Home Postal Code");
            dataTable.Columns.Add("Business Street");
            dataTable.Columns.Add("Business City");
            dataTable.Columns.Add("Business State");
            dataTable.Columns.Add("Business Postal Code");
            dataTable.Columns.Add("Office Location");
            dataTable.Columns.Add("Business Country/Region");
            dataTable.Columns.Add("Personal Web Page");
            dataTable.Columns.Add("Business Web Page");
            dataTable.Columns.Add("E-mail Address");
            dataTable.Columns.Add("Alternate Emails");
            dataTable.Columns.Add("Other POBox");
            dataTable.Columns.Add("Other Street");
            dataTable.Columns.Add("Other City");
            dataTable.Columns.Add("Other State");
            dataTable.Columns.Add("Other Country/Region");
            dataTable.Columns.Add("Other Postal Code");
            dataTable.Columns.Add("Birthday");
            dataTable.Columns.Add("Notes");
            dataTable.Columns.Add("Nickname");
            dataTable.Columns.Add("Pager");
            dataTable.Columns.Add("IM Address");
            // RelationType and RelationWith are filled only by ResumeContactDownloadingItems. The
            // per-relation columns that follow are filled only by CreateVCard.
            dataTable.Columns.Add("RelationType");
            dataTable.Columns.Add("RelationWith");
            dataTable.Columns.Add("spouse");
            dataTable.Columns.Add("sister");
            dataTable.Columns.Add("relative");
            dataTable.Columns.Add("referred-by");
            dataTable.Columns.Add("partner");
            dataTable.Columns.Add("parent");
            dataTable.Columns.Add("mother");
            dataTable.Columns.Add("manager");
            dataTable.Columns.Add("friend");
            dataTable.Columns.Add("father");
            dataTable.Columns.Add("domestic-partner");
            dataTable.Columns.Add("Children");
            dataTable.Columns.Add("brother");
            dataTable.Columns.Add("Assistant");
            dataTable.Columns.Add("Other Phone");
            dataTable.Columns.Add("Other Fax");

            dataTable.Columns.Add("Assistant Phone");
            dataTable.Columns.Add("Callback Phone");
            dataTable.Columns.Add("Car Phone");
            dataTable.Columns.Add("Company Phone");
            dataTable.Columns.Add("ISDN Phone");
            dataTable.Columns.Add("Primary Phone");
            dataTable.Columns.Add("Radio Phone");
            dataTable.Columns.Add("TTY_TDD Phone");
            dataTable.Columns.Add("Telex Phone");
            dataTable.Columns.Add("Anniversary");
            // The data source's contact writer reads these too; the reader leaves them empty.
            dataTable.Columns.Add("WebSite");
            dataTable.Columns.Add("Hobby");
            dataTable.Columns.Add("Messaging Id");
            
            // Holds the Base64 photo text, which the exporter writes as a PHOTO property.
            dataTable.Columns.Add("ImageByteArray");

        }
        catch (Exception)
        {
        }
        return dataTable;
    }

    /// <summary>
    /// Writes one .vcf file per row into p_strDestPath through SaveSingleVCard. It returns false
    /// only for a null table or an empty path. Errors while building or saving a card are
    /// swallowed, and true is returned.
    /// </summary>
    private bool ExportDataTableToVCARD(DataTable p_dataTableObj, string p_strDestPath)
    {
        if (p_dataTableObj == null || p_strDestPath == string.Empty)
        {
            return false;
        }
        // return_value holds the card text for the current row and is reset after each save.
        string return_value = "";
        string text_data = "";
        int count = 0;
        try
        {
            foreach (DataRow datarow in p_dataTableObj.Rows)
            {
                // sEmail decides the file name. It takes the full name when one is present and is
                // replaced by the primary e-mail when that exists too. A row with neither gives an
                // empty name and a file called .vcf.
                string sEmail = "";
                try
                {
                    return_value = return_value + "BEGIN:VCARD";
                    return_value = return_value + Environment.NewLine + "VERSION:2.1";
                    // N is written when any name part is present, as Last;First;Middle with
                    // ';Title' added when a title exists. Smith, John, no middle name and title Dr
                    // give Smith;John;;Dr.
                    if (datarow["Last Name"].ToString() != "" || datarow["First Name"].ToString() != "" || datarow["Middle Name"].ToString() != "")
                    {
                        // TrimEnd with a one-element char array, whose only element is the default
                        // '\0', strips trailing NUL characters. The same trim is applied to every
                        // value written.
                        text_data = datarow["Last Name"].ToString().TrimEnd(new char[1]) + ";" + datarow["First Name"].ToString().TrimEnd(new char[1]) + ";" + datarow["Middle Name"].ToString().TrimEnd(new char[1]);
                        if (datarow["Title"].ToString() != "")
                        {
                            text_data = text_data + ";" + datarow["Title"].ToString().TrimEnd(new char[1]);
                        }
                        return_value = return_value + Environment.NewLine + "N;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Name"].ToString() != "")
                    {
                        // The UTF-16 round trip gives back the same text for well-formed strings.
                        // Unpaired surrogates come back as the replacement character U+FFFD.
                        UnicodeEncoding UnicodeEncoding = new UnicodeEncoding();
                        text_data = datarow["Name"].ToString().TrimEnd(new char[1]);
                        sEmail = text_data;
                        text_data = UnicodeEncoding.GetString(UnicodeEncoding.GetBytes(text_data));
                        return_value = return_value + Environment.NewLine + "FN;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Gender"].ToString() != "")
                    {
                        text_data = datarow["Gender"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "X-WAB-GENDER:" + text_data;
                    }
                    // ORG is the company, with ';Department' added when a department is set.
                    if (datarow["Company"].ToString() != "")
                    {
                        text_data = datarow["Company"].ToString().TrimEnd(new char[1]);
                        if (datarow["Department"].ToString() != "")
                        {
                            text_data = text_data + ";" + datarow["Department"].ToString().TrimEnd(new char[1]);
                        }
                        return_value = return_value + Environment.NewLine + "ORG;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Job Title"].ToString() != "")
                    {
                        text_data = datarow["Job Title"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TITLE;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    // Each non-empty phone column gives one line, and empty columns give nothing.
                    // Company Phone and Telex Phone are filled by the readers but are not written
                    // by this method.
                    if (datarow["Business Phone"].ToString() != "")
                    {
                        text_data = datarow["Business Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;WORK;VOICE;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Home Phone"].ToString() != "")
                    {
                        text_data = datarow["Home Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;HOME;VOICE;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Home Fax"].ToString() != "")
                    {
                        text_data = datarow["Home Fax"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;HOME;FAX;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Mobile Phone"].ToString() != "")
                    {
                        text_data = datarow["Mobile Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;CELL;VOICE;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Business Fax"].ToString() != "")
                    {
                        text_data = datarow["Business Fax"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;WORK;FAX;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Pager"].ToString() != "")
                    {
                        text_data = datarow["Pager"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;PAGER;VOICE;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Other Phone"].ToString() != "")
                    {
                        text_data = datarow["Other Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;VOICE;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Other Fax"].ToString() != "")
                    {
                        text_data = datarow["Other Fax"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;FAX;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Assistant Phone"].ToString() != "")
                    {
                        text_data = datarow["Assistant Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "X-MS-TEL;VOICE;ASSISTANT;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Callback Phone"].ToString() != "")
                    {
                        text_data = datarow["Callback Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "X-MS-TEL;VOICE;CALLBACK;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Car Phone"].ToString() != "")
                    {
                        text_data = datarow["Car Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;CAR;VOICE;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["ISDN Phone"].ToString() != "")
                    {
                        text_data = datarow["ISDN Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;ISDN;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Primary Phone"].ToString() != "")
                    {
                        text_data = datarow["Primary Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "TEL;PREF;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Radio Phone"].ToString() != "")
                    {
                        text_data = datarow["Radio Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "X-MS-TEL;VOICE;RADIO;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["TTY_TDD Phone"].ToString() != "")
                    {
                        text_data = datarow["TTY_TDD Phone"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "X-MS-TEL;TTYTDD;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    // Address lines take the form POBox;;Street;City;State;Postal code;Country,
                    // where the empty second field is the extended address. Street 1 Main St, city
                    // Springfield and postcode 12345 give ;;1 Main St;Springfield;;12345;.
                    if (datarow["Home POBox"].ToString() != "" || datarow["Home Street"].ToString() != "" || datarow["Home City"].ToString() != "" || datarow["Home Country/Region"].ToString() != "" || datarow["Home Postal Code"].ToString() != "")
                    {
                        text_data = datarow["Home POBox"].ToString().TrimEnd(new char[1]) + ";;" + datarow["Home Street"].ToString().TrimEnd(new char[1]) + ";" + datarow["Home City"].ToString().TrimEnd(new char[1]) + ";" + datarow["Home State"].ToString().TrimEnd(new char[1]) + ";" + datarow["Home Postal Code"].ToString().TrimEnd(new char[1]) + ";" + datarow["Home Country/Region"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "ADR;HOME;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Business POBox"].ToString() != "" || datarow["Business Street"].ToString() != "" || datarow["Business City"].ToString() != "" || datarow["Business State"].ToString() != "" || datarow["Business Postal Code"].ToString() != "")
                    {
                        text_data = datarow["Business POBox"].ToString().TrimEnd(new char[1]) + ";;" + datarow["Business Street"].ToString().TrimEnd(new char[1]) + ";" + datarow["Business City"].ToString().TrimEnd(new char[1]) + ";" + datarow["Business State"].ToString().TrimEnd(new char[1]) + ";" + datarow["Business Postal Code"].ToString().TrimEnd(new char[1]) + ";" + datarow["Business Country/Region"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "ADR;WORK;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    // The Other address group is written with the POSTAL type.
                    if (datarow["Other POBox"].ToString() != "" || datarow["Other Street"].ToString() != "" || datarow["Other City"].ToString() != "" || datarow["Other Country/Region"].ToString() != "" || datarow["Other Postal Code"].ToString() != "")
                    {
                        text_data = datarow["Other POBox"].ToString().TrimEnd(new char[1]) + ";;" + datarow["Other Street"].ToString().TrimEnd(new char[1]) + ";" + datarow["Other City"].ToString().TrimEnd(new char[1]) + ";" + datarow["Other State"].ToString().TrimEnd(new char[1]) + ";" + datarow["Other Postal Code"].ToString().TrimEnd(new char[1]) + ";" + datarow["Other Country/Region"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "ADR;POSTAL;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Personal Web Page"].ToString() != "")
                    {
                        text_data = datarow["Personal Web Page"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "URL;HOME;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Business Web Page"].ToString() != "")
                    {
                        text_data = datarow["Business Web Page"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "URL;WORK;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    // The primary address is marked PREF, and its untrimmed value becomes the file
                    // name.
                    if (datarow["E-mail Address"].ToString() != "")
                    {
                        text_data = datarow["E-mail Address"].ToString().TrimEnd(new char[1]);
                        sEmail = datarow["E-mail Address"].ToString();
                        return_value = return_value + Environment.NewLine + "EMAIL;PREF;INTERNET;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Alternate Emails"].ToString() != "")
                    {
                        text_data = datarow["Alternate Emails"].ToString().TrimEnd(new char[1]);
                        // The ';' list built by the readers is split back into addresses. Any
                        // entry equal to the primary address is skipped so it is not written
                        // twice.
                        string[] arr_otherMails = text_data.Split(new char[] { ';' });
                        for (int i = 0; i < arr_otherMails.Length; i++)
                        {
                            if (arr_otherMails[i] != datarow["E-mail Address"].ToString())
                                return_value = return_value + Environment.NewLine + "EMAIL;INTERNET;ENCODING=QUOTED-PRINTABLE:" + arr_otherMails[i].TrimEnd(new char[1]);
                        }
                    }
                    if (datarow["IM Address"].ToString() != "")
                    {
                        text_data = datarow["IM Address"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "X-MS-IMADDRESS:" + text_data;
                    }
                    // Convert.ToDateTime parses with the current culture. Text it cannot parse
                    // throws, and the catch drops only the BDAY line.
                    if (datarow["Birthday"].ToString() != "")
                    {
                        try
                        {
                            DateTime birthday = Convert.ToDateTime(datarow["Birthday"]);
                            // The month and the day are padded to two digits, so 5 March
                            // 2001 is written as "2001-03-05".
                            return_value = return_value + Environment.NewLine + "BDAY:" + birthday.Year + "-" + ((birthday.Month.ToString().Length == 2) ? birthday.Month.ToString() : "0" + birthday.Month) + "-" + ((birthday.Day.ToString().Length == 2) ? birthday.Day.ToString() : "0" + birthday.Day);

                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (datarow["Anniversary"].ToString() != "")
                    {
                        try
                        {
                            // An anniversary that cannot be parsed likewise drops only this line;
                            // the rest of the card is kept.
                            DateTime Anniversary = Convert.ToDateTime(datarow["Anniversary"]);
                            // Only the month is padded here; for example 9 November 2010 gives "2010-11-9".
                            return_value = return_value + Environment.NewLine + "X-MS-ANNIVERSARY:" + Anniversary.Year + "-" + ((Anniversary.Month.ToString().Length == 2) ? Anniversary.Month.ToString() : "0" + Anniversary.Month) + "-" + Anniversary.Day;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Notes are trimmed of trailing NULs before the line breaks are flattened.
                    if (datarow["Notes"].ToString() != "")
                    {
                        text_data = datarow["Notes"].ToString().TrimEnd(new char[1]);
                        // Environment.NewLine pairs and any lone '\n' or '\r' become spaces, so
                        // the note stays on one line.
                        text_data = text_data.Replace(Environment.NewLine, " ").Replace("\r", " ").Replace("\n", " ");
                        return_value = return_value + Environment.NewLine + "NOTE;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }
                    if (datarow["Nickname"].ToString() != "")
                    {
                        text_data = datarow["Nickname"].ToString().TrimEnd(new char[1]);
                        return_value = return_value + Environment.NewLine + "NICKNAME;ENCODING=QUOTED-PRINTABLE:" + text_data;
                    }

                    count++;
                    // The Base64 photo sits on its own line after the PHOTO header, followed by a
                    // blank line before END:VCARD.
                    if (datarow["ImageByteArray"].ToString() != "")
                    {                   
                        text_data = datarow["ImageByteArray"].ToString().TrimEnd(new char[1]);                       
                        return_value = return_value + Environment.NewLine + "PHOTO;ENCODING=BASE64;TYPE=JPEG:" + Environment.NewLine +  text_data + Environment.NewLine;
                    }
                    return_value = return_value + Environment.NewLine + "END:VCARD";
                    return_value += Environment.NewLine;

                }
                catch (Exception)
                {
                    try
                    {
                        if (datarow["Name"] != null)
                        {
                            datarow["Name"].ToString();
                        }
                        if (datarow["E-mail Address"] != null)
                        {
                            datarow["E-mail Address"].ToString();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Runs even after the row's try has thrown, so such a card is saved with the lines
                // built so far and without END:VCARD. A later row with the same e-mail or name
                // overwrites the earlier file.
                SaveSingleVCard(p_strDestPath, return_value, sEmail);
                return_value = "";
            }

        }
        catch (Exception)
        {
        }
        return true;
    }
    /// <summary>
    /// Builds &lt;strDestination&gt;\&lt;name&gt;.vcf and deletes any file of that name first, so
    /// cards with the same key replace each other. Returns false on any I/O error and true once the
    /// file is written.
    /// </summary>
    private bool SaveSingleVCard(string strDestination, string data, string sEmail)
    {
        try
        {
            strDestination = strDestination + @"\" + GetVCardFileName(sEmail) + ".vcf";
            if (File.Exists(strDestination))
            {
                File.Delete(strDestination);
            }
            FileStream output = System.IO.File.Create(strDestination);
            BinaryWriter writer = new BinaryWriter(output, Encoding.ASCII);
            // BinaryWriter.Write(byte[]) copies the bytes unchanged, so the writer's ASCII setting
            // has no effect. The text is encoded with Encoding.Default, which is the system ANSI
            // code page on .NET Framework.
            writer.Write(Encoding.Default.GetBytes(data));
            writer.Close();
            output.Close();
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Makes a name usable as a file name. Null becomes empty, and each character from
    /// Path.GetInvalidFileNameChars becomes '_'. On Windows, a:b/c gives a_b_c.
    /// </summary>
    private static string GetVCardFileName(string p_strName)
    {
        string strName = p_strName ?? string.Empty;
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            strName = strName.Replace(c, '_');
        }
        return strName;
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// Holds a contact entry that is to be written
    /// </summary>
    public class OnWriteContactEntry
    {
        private string m_strFileName;



        private string m_strDestinationPath;



        private DataTable m_objAContactDataTable;
        private bool m_isPSt;
        /// <summary>
        /// File Name ..
        /// </summary>
        public string FILE_NAME
        {
            // NoInlining keeps each accessor a separate call that the JIT does not fold into its
            // caller.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_strFileName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_strFileName = value;
            }
        }

        public bool IsPSt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_isPSt;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_isPSt = value;
            }
        }

        /// <summary>
        ///Destination Path
        /// </summary>
        public string DESTINATION_PATH
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_strDestinationPath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_strDestinationPath = value;
            }
        }

        /// <summary>
        /// The contact rows this entry carries. The property returns and stores the same DataTable
        /// instance, not a copy.
        /// </summary>
        public DataTable CONTACT_ENTRY_DATA
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_objAContactDataTable;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_objAContactDataTable = value;
            }
        }






        /// <summary>
        /// Fields are set straight from the arguments. The table is held by reference, so if a
        /// caller later clears or changes it, that change shows through this entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OnWriteContactEntry(string p_strFileName, string p_strDestinationPath, DataTable p_objContactDataTable, bool p_isPSt)
        {
            this.m_strFileName = string.Empty;
            this.m_strDestinationPath = string.Empty;

            this.m_strFileName = p_strFileName;
            this.m_strDestinationPath = p_strDestinationPath;
            this.m_objAContactDataTable = p_objContactDataTable;
            this.m_isPSt = p_isPSt;
        }
    }
    //-----------------------------------------------------------------------------------

    internal delegate bool CheckPreviousDownload(string p_DocID);

    /// <summary>
    /// Receives the user email and the id of a contact just emitted by CreateVCard.
    /// </summary>
    public delegate void OnContactDownload(string p_strUserName, string p_strContactID);

    /// <summary>
    /// Both readers pass an empty string as the file name. The table holds only the current
    /// contact's row and is cleared after the call returns.
    /// </summary>
    public delegate void OnContactEntryFoundEvent(string p_strFileName, string P_strUserName, DataTable p_objContactDataTable);

    public  delegate void OnContactEventCreated(int iCount);

    /// <summary>
    /// Takes no arguments. CreateVCard invokes it when it stops on request.
    /// </summary>
    internal delegate void StopProcess();
  }
}
