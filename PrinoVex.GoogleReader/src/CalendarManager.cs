/*
 * Downloads every calendar of one Google account and turns each Google event into a DDay.iCal
 * event. It uses a service-account certificate that acts on behalf of the user. CreateICSFile,
 * reached through readCalendaras, and ResumeCalendarDownloadingItem both follow the same path:
 * build a CalendarService, list the calendars, fetch each calendar and its events, and map every
 * event through createCalendarEvent, which fetches attachments through GetFileData and a lazily
 * built Drive service. Listeners learn about each finished calendar through events, and both
 * passes share the stop flag, the connection flag and the completion flag. WriteCalenderEntry
 * saves a finished iCalendar as a uniquely named .ics file and, for PST targets, splits it into
 * per-event files with readICS. authenticateUser and createCalendarService form a separate
 * interactive OAuth path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using TORTEZA.SysMessagingItems;
using TORTEZA.Reader.Reader2;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Drive.v2;
using Google.Apis.Http;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using DDay.iCal;
using DDay.iCal.Serialization.iCalendar;
using System.Windows.Forms;
using ICloudReader = TORTEZA.Reader.Reader2.ICloudReader;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;

namespace PrinoVex.GoogleReader
{
    /// <summary>
    /// One instance holds one user's account settings and the run state of that user's download, so
    /// counters, flags and cached services carry over between calls on the same instance.
    /// </summary>
    class CalendarManager
    {
        /// <summary>
        /// The object argument differs by caller: CreateICSFile passes the Google Events result,
        /// while ResumeCalendarDownloadingItem passes the built iCalendar, so a handler can receive
        /// either type.
        /// </summary>
        internal delegate void CalendarEntryFound(object p_Calendarobj, string p_strCalendarName, string p_Username);
        /// <summary>
        /// Raised by CreateICSFile with the Google calendar ID after that calendar has been
        /// reported through eveCalendarEntryFound.
        /// </summary>
        internal delegate void OnCalenarDownload(string p_strContactID);
        /// <summary>
        /// A handler returns true for a calendar ID that is already done; CreateICSFile asks only
        /// while m_bIsResume is set.
        /// </summary>
        internal delegate bool CheckPreviousDownload(string p_DocID);
        /// <summary>
        /// Raised by CreateICSFile when it finds the stop flag set, just before it returns.
        /// </summary>
        internal delegate void StopProcess();

        /// <summary>
        /// Used as the source name for the logger and in every error entry written by this class.
        /// </summary>
        static string CLASS_NAME = "CalendarManager";

        internal event CalendarEntryFound eveCalendarEntryFound;
        internal event OnCalenarDownload eveOnCalendarDownload;
        internal event CheckPreviousDownload eveCheckPreviousDownload;
        internal event StopProcess eveStopProcess;

        /// <summary>
        /// Static, so all instances write through the same logger object.
        /// </summary>
        public static Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger(CLASS_NAME);
        /// <summary>
        /// Built on the first PST write and reused by every later write on this instance.
        /// </summary>
        Folder m_CalendarFolder = null;
        /// <summary>
        /// Counts the calendars CreateICSFile has reported; the demo limit compares against it, and
        /// reset does not clear it.
        /// </summary>
        int m_objiCalCount = 0;
        /// <summary>
        /// Set to the ID of the calendar currently being converted, in both download passes.
        /// </summary>
        string m_CalendarEntryID = null;

        bool m_bIsDemoVersion = false;
        List<string> m_ArrCalenderEntry = new List<string>();
        /// <summary>
        /// Filled only by authenticateUser and read only by createCalendarService, so that order of
        /// calls is required.
        /// </summary>
        Google.Apis.Auth.OAuth2.UserCredential m_UserCredentials = null;
        string m_USerName = null;
        string m_readerID = null;

        /// <summary>
        /// The service-account settings copied by the constructor; the P12 bytes and password are
        /// turned into a certificate again each time a service is built.
        /// </summary>
        string m_ServiceEmail = null;
        string m_ProjectName = null;
        string m_p12Password = null;
        byte[] m_P12FileBytes = null;

        /// <summary>
        /// IDs of calendars finished by ResumeCalendarDownloadingItem; only that method adds to it,
        /// and repeated calls skip these calendars.
        /// </summary>
        List<string> m_CalItemsDownloadedList = new List<string>();
        /// <summary>
        /// Set only when a pass ends without a stop request or a lost connection; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool ISCaledarDownloadCompleted = false;
        /// <summary>
        /// Records the category of the most recent failure: a lost connection or a credential that
        /// could not be built.
        /// </summary>
        ICloudReader.ErrorCode_Messages LastErrorCode;

        /// <summary>
        /// Replaced only when a credential is built successfully, so after a failed attempt it
        /// still holds the previous credential, or null.
        /// </summary>
        ServiceAccountCredential m_ServiceCredential = null;

        //Auto resume code starts ...
        public bool m_StopProcess = false;
        /// <summary>
        /// ResumeCalendarDownloadingItem signals this event when it stops on request, but only if
        /// it is not null.
        /// </summary>
        ManualResetEvent StopPrcoessEvent = null;
        /// <summary>
        /// Set whenever a connectivity check fails during a pass, which keeps the completion flag
        /// from being set; reset clears it.
        /// </summary>
        internal bool m_IsNetConnectionNotAvailable = false;
        /// <summary>
        /// When true, CreateICSFile lets eveCheckPreviousDownload skip calendars that earlier runs
        /// have already handled.
        /// </summary>
        public bool m_bIsResume = false;

        /// <summary>
        /// Created on the first attachment download and reused after that, so the certificate and
        /// credential work for Drive happens once per instance.
        /// </summary>
        DriveService m_objDriveService = null;

        /// <summary>
        /// Only copies the user's email, the reader ID and the service-account settings out of the
        /// download parameters; no network or certificate work happens here.
        /// </summary>
        internal CalendarManager(ThreadUSerData p_UserData, bool p_bIsDemoVersion)
        {
            m_USerName = p_UserData.UserEmail;
            m_readerID = p_UserData.ReaderId;
            m_ServiceEmail = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountEmail;
            m_ProjectName = p_UserData.p_objDownloadParams.POCParamObject.GoogleDeveloperAppName;
            m_p12Password = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountP12Pass;
            m_P12FileBytes = p_UserData.p_objDownloadParams.POCParamObject.ServiceAccountP12Key;
            m_bIsDemoVersion = p_bIsDemoVersion;
        }

        /// <summary>
        /// Runs a full pass. CreateICSFile logs and swallows its own errors, so the rethrow here
        /// only passes on something that escapes it.
        /// </summary>
        internal void readCalendaras()
        {           
            try
            {
                CreateICSFile();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancel the Process
        /// </summary>
        internal void stopProcess()
        {
            // The loops poll this flag only between calendars and between events, so a stop takes
            // effect at the next check and not in the middle of a request.
            if (!m_StopProcess)
            {
                m_StopProcess = true;
            }
        }

        /// <summary>
        /// Prepares the instance for another run. The completion flag, the demo counter and the
        /// resume list are left as they are.
        /// </summary>
        internal void reset()
        {
            m_StopProcess = false;
            m_IsNetConnectionNotAvailable = false;
        }

        #region Service based Authentication
        
        /// <summary>
        /// To get the calendar service object
        /// </summary>
        /// <returns></returns>
        private CalendarService GetCalendarServiceObject()
        {
            // Turns the P12 bytes into a certificate, checks the connection, then builds a
            // credential that acts as m_USerName with the Calendar scope and wraps it in a
            // CalendarService. It returns null if the connection check fails or the certificate
            // cannot be loaded, because the outer catch then leaves objServices null.
            m_objLogFile.LogDebug("-----In GetCalendarServiceObject");
            CalendarService objServices = null;
            try
            {
                // MachineKeySet places the private key in the machine key store rather than the
                // user profile, and Exportable marks that key as exportable.
                X509Certificate2 MyCertificate = new X509Certificate2(m_P12FileBytes, m_p12Password,
                        X509KeyStorageFlags.MachineKeySet |
                        X509KeyStorageFlags.Exportable);

                // The check comes after the certificate is loaded. A failure returns null with the
                // connection error code, but unlike the download loops it does not set
                // m_IsNetConnectionNotAvailable.
                if (!MessageClass.CheckInternetConnection())
                {
                    LastErrorCode = ICloudReader.ErrorCode_Messages.Errorcode_ConnectionFailed;
                    return null;
                }

                try
                {
                    // User makes the credential act as the given account; this works only when the
                    // service account has domain-wide delegation for that user. Tokens are
                    // requested from MessageClass.TokenServerUrl.
                    var credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(m_ServiceEmail, MessageClass.TokenServerUrl)
                    {
                        User = m_USerName,
                        Scopes = new[] { CalendarService.Scope.Calendar }
                    }.FromCertificate(MyCertificate));

                    // Saved in the field so the service built below can use it.
                    m_ServiceCredential = credential;
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", ex);
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ErrorCode_InvalidCredentials;
                }
                
                try
                {
                    // This still runs when building the credential failed. In that case the
                    // service gets whatever m_ServiceCredential already held, which may be null.
                    objServices = new CalendarService(new BaseClientService.Initializer()
                    {
                        ApplicationName = m_ProjectName,
                        HttpClientInitializer = m_ServiceCredential
                    });
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", ex);
                    LastErrorCode = ICloudReader.ErrorCode_Messages.ErrorCode_InvalidCredentials;
                }
            }

            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " GetDriveServiceObject ", ex);
            }

            m_objLogFile.LogDebug("-----Out GetDriveServiceObject");
            return objServices;
        }
        #endregion


        /// <summary>
        /// The interactive OAuth path. It maps the folder kind to scopes, loads the client secrets
        /// from a JSON file, and authorizes the user while caching the token in a per-user folder.
        /// It returns true only when a credential is obtained and its refresh succeeds; any
        /// exception is logged and gives false.
        /// </summary>
        public bool authenticateUser(string p_strUserName, string p_FolderKind)
        {
            string methodName = "authenticateUser";
            bool bResult = false;
            try
            {
                List<string> AllScope = new List<string>();

                // The upper-casing makes the match case-insensitive. An unknown kind leaves the
                // scope list empty, and a null kind throws, which is caught and returns false.
                switch(p_FolderKind.ToUpper())
                {
                    case "CALENDAR":
                        AllScope.Add(CalendarService.Scope.Calendar);
                        break;

                    case "MAIL":
                        AllScope.Add("https://mail.google.com/");
                        break;

                    case "CONTACTS":
                        AllScope.Add("https://www.google.com/m8/feeds");
                        break;

                    // Documents ask for both full and read-only Drive access.
                    case "DOCUMENTS":
                        AllScope.Add(DriveService.Scope.Drive);
                        AllScope.Add(DriveService.Scope.DriveReadonly);
                        break;

                    default:
                        break;
                }

                // The token folder is named after the part of the user name before the last '@',
                // so "name@domain" is stored in GoogleApiAuth\name under the startup folder. A
                // name without '@' makes Substring throw, and the method returns false.
                string credPath = null;

                var client = new ClientSecrets();
                client.ClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";
                client.ClientSecret = "YOUR_CLIENT_SECRET";

                //To Get from Application Folder
                credPath = Application.StartupPath + "\\GoogleApiAuth\\" + p_strUserName.Substring(0, p_strUserName.LastIndexOf('@'));

                // Load client secrets
                FileStream jsonFile = new FileStream(@"C:\Users\user\Desktop\json\client_secret_YOUR_CLIENT_ID.apps.googleusercontent.com.json",
                  FileMode.Open, FileAccess.Read);

                // With the second argument true, FileDataStore treats credPath as a full folder
                // path rather than a name under the user's application data.
                FileDataStore fd = new FileDataStore(credPath, true);
                // Blocks on the asynchronous call. When no token for p_strUserName is cached in
                // the store, the browser consent flow runs first.
                m_UserCredentials = GoogleWebAuthorizationBroker.AuthorizeAsync(GoogleClientSecrets.Load(jsonFile).Secrets, AllScope,
                    p_strUserName,
                    CancellationToken.None, fd).Result;

                // The forced refresh shows the stored token still works; a failed refresh leaves
                // bResult false even though m_UserCredentials is set.
                if (m_UserCredentials != null && m_UserCredentials.RefreshTokenAsync(CancellationToken.None).Result)
                {
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                // The message and the stack trace are logged as two entries.
                m_objLogFile.LogError(CLASS_NAME, methodName, ex.Message);
                m_objLogFile.LogError("Stack Trace", null, ex.StackTrace);
            }
            return bResult;
        }

        /// <summary>
        /// Wraps the credential from authenticateUser in a CalendarService. Before authenticateUser
        /// has succeeded, the initializer is null. The method returns null only when the
        /// constructor throws.
        /// </summary>
        private CalendarService createCalendarService(string p_strUserName)
        {
            CalendarService sv = null;
            try
            {
                sv = new CalendarService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = m_UserCredentials,
                    ApplicationName = ""
                });

                if (sv != null)
                    m_objLogFile.LogInformation(p_strUserName + "=> Calendar Service is created.");
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "createCalendarService", ex.Message);
                m_objLogFile.LogError("Stack Trace", null, ex.StackTrace);
            }
            return sv;
        }

        /// <summary>
        /// Create Calendar Event
        /// </summary>
        private void createCalendarEvent(ref DDay.iCal.Event iCalEvent, Google.Apis.Calendar.v3.Data.Event cal_EventEntry)
        {
            // Copies the fields of one Google event onto an iCal event that the caller has already
            // created inside its iCalendar. Attendees, recurrence rules and reminders each catch
            // their own errors, but any other exception, such as a null Status or HtmlLink, ends
            // the mapping at that point and keeps the fields set before it.
            try
            {
                IList<EventAttendee> cons = null;
                IList<EventAttachment> cons2 = null;

                if (cal_EventEntry.Summary != null)
                    iCalEvent.Summary = cal_EventEntry.Summary;

                // The organizer is the creator's email address behind a MailTo: prefix.
                if (cal_EventEntry.Creator != null)
                    iCalEvent.Organizer = new Organizer("MailTo:" + cal_EventEntry.Creator.Email);

                // Copied even when it is null, unlike Summary and Location.
                iCalEvent.Description = cal_EventEntry.Description;

                string statVallue = cal_EventEntry.Status;
                // Compared in lower case; any value other than these three leaves the iCal status
                // at its default.
                if (statVallue.ToLower() == "confirmed")
                {
                    iCalEvent.Status = EventStatus.Confirmed;
                }
                if (statVallue.ToLower() == "cancelled")
                {
                    iCalEvent.Status = EventStatus.Cancelled;
                }
                if (statVallue.ToLower() == "tentative")
                {
                    iCalEvent.Status = EventStatus.Tentative;
                }

                if (cal_EventEntry.Location != null)
                {
                    iCalEvent.Location = cal_EventEntry.Location;
                }

                // The visibility text is copied unchanged into the CLASS property.
                string visible = cal_EventEntry.Visibility;
                iCalEvent.Class = visible;

                // The event's web link becomes the URL property; a missing link makes the Uri
                // constructor throw.
                iCalEvent.Url = new Uri(cal_EventEntry.HtmlLink);
                // Taking the UID from ICalUID gives the exported event the same identity that
                // Google uses for it in iCalendar form.
                iCalEvent.UID = cal_EventEntry.ICalUID;

                // Each attendee has its own try, so a bad address skips only that attendee.
                if ((cal_EventEntry.Attendees != null) && (cal_EventEntry.Attendees.Count > 0))
                {
                    cons = cal_EventEntry.Attendees;
                    if ((cons != null) && (cons.Count > 0))
                    {
                        foreach (EventAttendee e in cons)
                        {
                            try
                            {
                                if (e != null)
                                {
                                    iCalEvent.Attendees.Add(new Attendee(new Uri("mailto:" + e.Email + "")));
                                }
                            }
                            catch (Exception exx1)
                            {
                                m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent:", exx1);
                            }
                        }
                    }
                }


                // Each attachment is downloaded from Drive by its file ID. GetFileData returns
                // null on failure, so Data can be null while X-FILENAME still carries the title.
                if ((cal_EventEntry.Attachments != null) && (cal_EventEntry.Attachments.Count > 0))
                {
                    cons2 = cal_EventEntry.Attachments;
                    if ((cons2 != null) && (cons2.Count > 0))
                    {
                        foreach (EventAttachment e in cons2)
                        {
                            DDay.iCal.Attachment ea = new DDay.iCal.Attachment();
                            ea.Data = GetFileData(e.FileId);
                            ea.Parameters.Add("X-FILENAME", e.Title);
                            iCalEvent.Attachments.Add(ea);
                        }
                    }
                }

                // Created is a nullable DateTime, so Value is read only after the null check.
                if (cal_EventEntry.Created != null)
                {
                    iCalEvent.Created = new iCalDateTime(cal_EventEntry.Created.Value);
                }


                // Timed events carry DateTime; all-day events carry only a "yyyy-MM-dd" Date
                // string, which is handled in the else branch.
                if (cal_EventEntry.Start != null)
                {
                    int year = 0;
                    int month = 0;
                    int day = 0;
                    if (cal_EventEntry.Start.DateTime != null)
                    {
                        // The time is written as the same instant in UTC, without a TZID.
                        iCalEvent.Start = new iCalDateTime(((DateTime)cal_EventEntry.Start.DateTime).ToUniversalTime());
                        iCalEvent.Start.IsUniversalTime = true;
                    }
                    else if (cal_EventEntry.Start.Date != null)
                    {
                        // The date is cut by position, so "2013-03-23" gives 2013, 3 and 23. The
                        // TZID set below comes from TimeZone, which may be null.
                        year = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(0, 4));
                        month = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(5, 2));
                        day = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(8, 2));
                        iCalEvent.Start = new iCalDateTime(year, month, day);
                        iCalEvent.Start.TZID = cal_EventEntry.Start.TimeZone;
                    }
                }
                // Same handling as the start: timed ends are converted to UTC, and all-day ends
                // are cut from the date string.
                if (cal_EventEntry.End != null)
                {
                    int year = 0;
                    int month = 0;
                    int day = 0;
                    if (cal_EventEntry.End.DateTime != null)
                    {
                        iCalEvent.End = new iCalDateTime(((DateTime)cal_EventEntry.End.DateTime).ToUniversalTime());
                        iCalEvent.End.IsUniversalTime = true;
                    }
                    else if (cal_EventEntry.End.Date != null)
                    {
                        year = Convert.ToInt32(cal_EventEntry.End.Date.Substring(0, 4));
                        month = Convert.ToInt32(cal_EventEntry.End.Date.Substring(5, 2));
                        day = Convert.ToInt32(cal_EventEntry.End.Date.Substring(8, 2));
                        iCalEvent.End = new iCalDateTime(year, month, day);
                        iCalEvent.End.TZID = cal_EventEntry.End.TimeZone;
                    }
                }

                // Each rule string is parsed by RecurrencePattern. Only an UNTIL that carries a
                // time part has its Until value rebuilt from the text below.
                if (cal_EventEntry.Recurrence != null && cal_EventEntry.Recurrence.Count > 0)
                {
                    try
                    {
                        RecurrencePattern recurrencePattern = null;
                        foreach (string rec in cal_EventEntry.Recurrence)
                        {
                            try
                            {
                                // Empty entries are skipped so they add no empty rule.
                                if (String.IsNullOrEmpty(rec)) continue;
                                recurrencePattern = new RecurrencePattern(rec);

                                
                                if (rec.Contains("UNTIL="))
                                {
                                    string year = null;
                                    string month = null;
                                    string day = null;
                                    string UntilString = null;
                                    string UntilHour = null;
                                    string UntilMinute = null;
                                    string UntilSec = null;

                                    //UNTIL=20130323
                                    UntilString = rec.Substring(rec.IndexOf("UNTIL=") + 6, rec.Length - rec.IndexOf("UNTIL=") - 6);
                                                                       
                                    // UntilString runs from after "UNTIL=" to the end of the rule.
                                    // For "RRULE:FREQ=WEEKLY;UNTIL=20130323T235959Z" the date part
                                    // is "20130323" and the time "235959Z", giving 2013-03-23
                                    // 23:59:59 with the trailing Z dropped. A date-only UNTIL has
                                    // no 'T', so it keeps the parsed value.
                                    if (!string.IsNullOrEmpty(UntilString) && UntilString.IndexOf('T') > 0)
                                    {

                                        string dt = UntilString.Substring(0, UntilString.IndexOf('T'));
                                        year = dt.Substring(0, 4); month = dt.Substring(4, 2); day = dt.Substring(6, 2);
                                        string recTime = UntilString.Substring(UntilString.IndexOf('T') + 1,
                                            UntilString.Length - UntilString.IndexOf('T') - 1);
                                        UntilHour = recTime.Substring(0, 2);
                                        UntilMinute = recTime.Substring(2, 2);
                                        UntilSec = recTime.Substring(4, 2);
                                        DateTime recEntTime = new DateTime(Convert.ToInt32(year),
                                                                            Convert.ToInt32(month),
                                                                            Convert.ToInt32(day),
                                                                            Convert.ToInt32(UntilHour),
                                                                            Convert.ToInt32(UntilMinute),
                                                                            Convert.ToInt32(UntilSec));
                                        recurrencePattern.Until = recEntTime;
                                    }
                                }
                                // Added whether or not UNTIL was rewritten. A rule that throws
                                // while parsing is logged and left out.
                                iCalEvent.RecurrenceRules.Add(recurrencePattern);
                            }
                            catch (Exception rcpnerr)
                            {
                                m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent::recurrence", rcpnerr);
                            }
                        }
                    }
                    catch (Exception recerr)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent::recurrence", recerr);
                    }

                    // This runs only for events that have recurrence rules, after both recurrence
                    // catches, so an exception here goes to the outer catch and no reminders are
                    // added.
                    RecurringComponent rc = new RecurringComponent(cal_EventEntry.RecurringEventId);
                    iCalEvent.RecurrenceID = rc.RecurrenceID;
                }


                // Only the reminder overrides become alarms; an event that uses the calendar's
                // default reminders gets none.
                Google.Apis.Calendar.v3.Data.Event.RemindersData rdrs = cal_EventEntry.Reminders;
                if ((rdrs != null) && (rdrs.Overrides != null))
                {
                    IList<EventReminder> reminders = rdrs.Overrides;

                    if ((reminders != null) && (reminders.Count > 0))
                    {
                        foreach (EventReminder rem in reminders)
                        {
                            try
                            {
                                DDay.iCal.IAlarm alrm = new Alarm();
                                string methdType = rem.Method;

                                // "popup" becomes a display alarm and "email" an email alarm; any
                                // other method leaves the action unset.
                                if (!String.IsNullOrEmpty(methdType))
                                {
                                    if (methdType.ToLower() == "popup")
                                        alrm.Action = AlarmAction.Display;

                                    if (methdType.ToLower() == "email")
                                        alrm.Action = AlarmAction.Email;
                                }
                                if (rem.Minutes != null)
                                {
                                    int min = Convert.ToInt32(rem.Minutes);
                                    // The trigger offset is negative, so the alarm fires before
                                    // the start. For example, 10 minutes gives a span of -00:10:00.
                                    DDay.iCal.ITrigger trgr = new DDay.iCal.Trigger(new TimeSpan(0, -min, 0));
                                    alrm.Trigger = trgr;
                                }

                                // The alarm is added even when it has no method or no minutes.
                                iCalEvent.Alarms.Add(alrm);

                            }
                            catch (Exception remE)
                            {
                                m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent:::Reminder", remE);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs whatever stopped the mapping; the caller still gets the partly filled
                // event.
                m_objLogFile.LogError(CLASS_NAME, "createCalendarEvent", ex);
            }
        }

        /// <summary>
        /// The main download pass. It checks for a stop request and the connection, builds the
        /// service, and lists the calendars once. For each calendar it applies the resume skip, the
        /// demo limit and the stop and connection checks, collects all event pages, and maps every
        /// event. It then raises eveCalendarEntryFound and eveOnCalendarDownload and finally sets
        /// the completion flag.
        /// </summary>
        public void CreateICSFile()
        {
            string methodName = "CreateICSFile()";

            try
            {
                // A stop request made before the run starts is reported at once through
                // eveStopProcess.
                if (m_StopProcess)
                {
                    if (eveStopProcess != null) eveStopProcess();
                    return;
                }

                // Checked before any certificate or service work; the flag it sets keeps this pass
                // from being marked complete.
                if (!MessageClass.CheckInternetConnection())
                {
                    m_IsNetConnectionNotAvailable = true;
                    LastErrorCode = ICloudReader.ErrorCode_Messages.Errorcode_ConnectionFailed;
                    return;
                }

                CalendarService serviceObj = GetCalendarServiceObject();
                if (serviceObj != null)
                {
                    IList<CalendarListEntry> calentryList = null;
                    // Items of the single CalendarList response; a null result is logged below and
                    // the pass ends without setting the completion flag.
                    if (serviceObj.CalendarList != null)
                        calentryList = ((CalendarListResource.ListRequest)serviceObj.CalendarList.List()).Execute().Items;
                    if (calentryList != null)
                    {
                        if (calentryList.Count > 0)
                        {
                            foreach (CalendarListEntry item in calentryList)
                            {
                                try
                                {
                                    if (m_StopProcess)
                                    {
                                        if (eveStopProcess != null) eveStopProcess();
                                        return;
                                    }

                                    // Skipping happens only when resuming and a handler confirms
                                    // the ID. A skipped calendar is neither counted nor reported
                                    // again.
                                    if (eveCheckPreviousDownload != null && m_bIsResume &&
                                        eveCheckPreviousDownload(item.Id))
                                        continue;

                                    if (!MessageClass.CheckInternetConnection())
                                    {
                                        m_IsNetConnectionNotAvailable = true;
                                        LastErrorCode = ICloudReader.ErrorCode_Messages.Errorcode_ConnectionFailed;
                                        return;
                                    }

                                    // With the demo limit, the loop stops once 25 calendars have
                                    // been reported. For 30 calendars only 25 are processed, yet
                                    // the completion flag below is still set, because break is not
                                    // a stop.
                                    if (m_bIsDemoVersion && m_objiCalCount >= 25)
                                    {
                                        break;
                                    }

                                    // Fetches the calendar's metadata; its Id is then used to list
                                    // the events.
                                    CalendarsResource.GetRequest getter = serviceObj.Calendars.Get(item.Id);
                                    if (getter != null)
                                    {
                                        Google.Apis.Calendar.v3.Data.Calendar cal = getter.Execute();
                                        if (cal != null)
                                        {
                                            EventsResource.ListRequest listRequest = serviceObj.Events.List(cal.Id);
                                            Events objevents = listRequest.Execute();
                                            // The events of later pages are added to the first
                                            // page's list, which the listener receives.
                                            string pageToken = objevents.NextPageToken;
                                            // Keeps requesting pages until NextPageToken comes
                                            // back empty, reusing the same request with the new
                                            // token.
                                            while (!String.IsNullOrEmpty(pageToken))
                                            {
                                                listRequest.PageToken = pageToken;
                                                Events nextPage = listRequest.Execute();
                                                if (nextPage.Items != null)
                                                    foreach (Google.Apis.Calendar.v3.Data.Event pageItem in nextPage.Items)
                                                        objevents.Items.Add(pageItem);
                                                pageToken = nextPage.NextPageToken;
                                            }
                                            iCalendar ical = new iCalendar();
                                            // Records which calendar is being converted.
                                            m_CalendarEntryID = item.Id;
                                            // Every page that Events.List returns is read here.
                                            foreach (Google.Apis.Calendar.v3.Data.Event eventitem in objevents.Items)
                                            {
                                                // Returning here leaves the current calendar
                                                // unreported: it is not counted, and no download
                                                // event is raised for it.
                                                if (m_StopProcess)
                                                {
                                                    if (eveStopProcess != null) eveStopProcess();
                                                    return;
                                                }

                                                // A connection lost in the middle of a calendar
                                                // returns the same way, and the flag set here blocks
                                                // the completion flag.
                                                if (!MessageClass.CheckInternetConnection())
                                                {
                                                    m_IsNetConnectionNotAvailable = true;
                                                    LastErrorCode = ICloudReader.ErrorCode_Messages.Errorcode_ConnectionFailed;
                                                    return;
                                                }

                                                // Create adds the event to ical straight away, so it
                                                // stays in the calendar even when the mapping below
                                                // throws part-way.
                                                DDay.iCal.Event iCalEvent = ical.Create<DDay.iCal.Event>();
                                                try
                                                {
                                                    createCalendarEvent(ref iCalEvent, eventitem);
                                                }
                                                catch (Exception err)
                                                {
                                                    m_objLogFile.LogError(CLASS_NAME, methodName + ":: Inside Foreach : ", err.Message);
                                                    m_objLogFile.LogError("Stack Trace", null, err.StackTrace);
                                                }
                                            }

                                            if (ical != null)
                                            {
                                                // Counts toward the demo limit.
                                                m_objiCalCount++;
                                                // The listener receives the Events result and its
                                                // Summary, which is the calendar's title, together
                                                // with the user name.
                                                if (eveCalendarEntryFound != null)
                                                    eveCalendarEntryFound(objevents, objevents.Summary, m_USerName);
                                            }

                                            // Raised after the entry has been reported, so a
                                            // listener that records the ID for resuming sees only
                                            // calendars that were handed over.
                                            if (eveOnCalendarDownload != null)
                                                eveOnCalendarDownload(item.Id);
                                        }
                                    }
                                }
                                catch (Exception err)
                                {
                                    // An error in one calendar is logged and the loop moves on;
                                    // that calendar is not reported.
                                    m_objLogFile.LogError(CLASS_NAME,
                                        methodName + ": : Iterating each google calendar : ", err.Message);
                                    m_objLogFile.LogError("Stack Trace", null, err.StackTrace);
                                }
                            }                            

                            // A calendar that failed with an exception does not block completion;
                            // only a stop request or a lost connection does.
                            if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                            {
                                ISCaledarDownloadCompleted = true;
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation(m_USerName + "=> Calendar count is zero");
                        }
                    }
                    else
                    {
                        m_objLogFile.LogInformation(m_USerName + "=> Calendar list  is null");
                    }
                }
                else
                {
                    m_objLogFile.LogInformation(m_USerName + "=> Calendar Service is null.");
                }
            }
            catch (Exception err)
            {
                // Any error outside the per-calendar loop ends the pass without setting the
                // completion flag.
                m_objLogFile.LogError(CLASS_NAME, methodName, err.Message);
                m_objLogFile.LogError("Stack Trace", null, err.StackTrace);
            }
        }
        
        /// <summary>
        /// Builds the Drive service on first use, with a Drive-scoped credential acting as the
        /// user, then fetches the file's metadata by ID and downloads its DownloadUrl through the
        /// service's authorized HttpClient. It returns null on any error or when the file has no
        /// direct download link.
        /// </summary>
        private byte[] GetFileData(string p_strFileID)
        {
            ServiceAccountCredential serviceCredential = null;
            byte[] fileData = null;
            try
            {
                if (m_objDriveService == null)
                {
                    X509Certificate2 MyCertificate = new X509Certificate2(m_P12FileBytes, m_p12Password,
                        X509KeyStorageFlags.MachineKeySet |
                        X509KeyStorageFlags.Exportable);

                    // A failed check here also sets m_IsNetConnectionNotAvailable, so the pass
                    // that needed this attachment is not marked complete.
                    if (!MessageClass.CheckInternetConnection())
                    {
                        m_IsNetConnectionNotAvailable = true;
                        LastErrorCode = ICloudReader.ErrorCode_Messages.Errorcode_ConnectionFailed;
                        return null;
                    }

                    try
                    {
                        var credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(m_ServiceEmail, MessageClass.TokenServerUrl)
                        {
                            User = m_USerName,
                            Scopes = new[] { DriveService.Scope.Drive }
                        }.FromCertificate(MyCertificate));

                        serviceCredential = credential;
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, " GetFileData ", ex);
                    }

                    try
                    {
                         // Stored in the field so later attachments reuse this service.
                         m_objDriveService = new DriveService(new BaseClientService.Initializer()
                        {
                            ApplicationName = m_ProjectName,
                            HttpClientInitializer = serviceCredential
                        });
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, " GetFileData ", ex);
                    }
                }

                // Reads only the file's metadata; the content is fetched next through its
                // DownloadUrl.
                Google.Apis.Drive.v2.Data.File tempEntry = m_objDriveService.Files.Get(p_strFileID).Execute();
                if (tempEntry.DownloadUrl != null)
                {
                    // Blocks until the whole file is held in memory as a byte array.
                    Task<byte[]> buildImage = m_objDriveService.HttpClient.GetByteArrayAsync(tempEntry.DownloadUrl);
                    fileData = buildImage.Result;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " GetFileData ", ex);
            }

            return fileData;
        }

        /// <summary>
        /// A pass that skips the IDs already in m_CalItemsDownloadedList and adds each calendar it
        /// finishes. Because only this method fills the list, the first call handles every
        /// calendar. On a stop request it signals StopPrcoessEvent instead of raising
        /// eveStopProcess.
        /// </summary>
        public void ResumeCalendarDownloadingItem()
        {
            string methodName = "ResumeCalendarDownloadingItem";
            try
            {
                if (m_StopProcess)
                {
                    if (StopPrcoessEvent != null) StopPrcoessEvent.Set();
                    return;
                }

                CalendarService serviceObj = GetCalendarServiceObject();
                if (serviceObj != null)
                {
                    IList<CalendarListEntry> calentryList = null;
                    if (serviceObj.CalendarList != null)
                        calentryList = ((CalendarListResource.ListRequest)serviceObj.CalendarList.List()).Execute().Items;
                    if (calentryList != null && calentryList.Count > 0)
                    {
                        foreach (CalendarListEntry item in calentryList)
                        {
                            try
                            {
                                // Skips calendars already finished by an earlier call on this
                                // instance.
                                if (m_CalItemsDownloadedList.Contains(item.Id))
                                    continue;

                                if (m_StopProcess)
                                {
                                    if (StopPrcoessEvent != null) StopPrcoessEvent.Set();
                                    return;
                                }

                                CalendarsResource.GetRequest getter = serviceObj.Calendars.Get(item.Id);
                                if (getter != null)
                                {
                                    Google.Apis.Calendar.v3.Data.Calendar cal = getter.Execute();
                                    if (cal != null)
                                    {
                                        EventsResource.ListRequest listRequest = serviceObj.Events.List(cal.Id);
                                        Events objevents = listRequest.Execute();
                                        // Each calendar gets a fresh iCalendar, which is the
                                        // object handed to the listener below.
                                        iCalendar ical = new iCalendar();
                                        m_CalendarEntryID = item.Id;
                                        foreach (Google.Apis.Calendar.v3.Data.Event eventitem in objevents.Items)
                                        {
                                            if (m_StopProcess)
                                            {
                                                if (StopPrcoessEvent != null) StopPrcoessEvent.Set();
                                                return;
                                            }

                                            DDay.iCal.Event iCalEvent = ical.Create<DDay.iCal.Event>();
                                            try
                                            {
                                                createCalendarEvent(ref iCalEvent, eventitem);
                                            }
                                            catch (Exception err)
                                            {
                                                m_objLogFile.LogError(CLASS_NAME, methodName + ":: Inside Foreach : ", err.Message);
                                                m_objLogFile.LogError("Stack Trace", null, err.StackTrace);
                                            }
                                        }

                                        // The ID is recorded before the listener runs, so a
                                        // calendar whose handler throws still counts as done and
                                        // is not retried.
                                        m_CalItemsDownloadedList.Add(item.Id);
                                        if (ical != null && eveCalendarEntryFound != null)
                                        {
                                            eveCalendarEntryFound(ical, objevents.Summary, m_USerName);
                                        }
                                    }
                                }
                            }
                            catch (Exception err)
                            {
                                m_objLogFile.LogError(CLASS_NAME, 
                                    methodName + ": : Iterating each google calendar : ", err.Message);
                                m_objLogFile.LogError("Stack Trace", null, err.StackTrace);
                            }
                        }
                    }

                    // m_IsNetConnectionNotAvailable can be set during this pass only by
                    // GetFileData while it fetches attachments.
                    if (!m_StopProcess && !m_IsNetConnectionNotAvailable)
                    {
                        ISCaledarDownloadCompleted = true;
                    }
                }
            }
            catch (Exception err)
            {
                // Errors are logged with an empty class name and the method name.
                m_objLogFile.LogError("",methodName + ":  ", err.Message);
                m_objLogFile.LogError("", methodName + ":  ", err.StackTrace);
            }
        }

        /// <summary>
        /// Saves the iCalendar as an .ics file in the destination folder under the cleaned name,
        /// choosing a name that is not taken yet. It returns true only when serialization succeeds,
        /// and writes the final file name, without folder or extension, back into the request.
        /// </summary>
        internal bool WriteCalenderEntry(WriteCalendarEntry p_objWriteCalenderEntry)
        {
            bool sucess = false;
            string contactName = String.Empty;
            string destPath = String.Empty;
            iCalendar calEntry = null;

            string cName = string.Empty;
            int inc = 0;

            try
            {
                contactName = p_objWriteCalenderEntry.m_strFileName;
                destPath = p_objWriteCalenderEntry.m_strDestinationPath;
                calEntry = p_objWriteCalenderEntry.m_objCalenderEntry;

                // Creates the destination folder, together with any missing parent folders, before
                // the file is written.
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }

                iCalendarSerializer calSerializer = new iCalendarSerializer();
                // RemoveInvalidChar returns null for a null name, which then falls through to the
                // fallback file name below.
                string tempConName = RemoveInvalidChar(contactName);
                p_objWriteCalenderEntry.m_strFileName = tempConName;
                cName = destPath;
                // A name shorter than 230 characters is used as it stands, so "Work" with the
                // folder "D:\out" becomes "D:\out\Work.ics".
                if (!String.IsNullOrEmpty(tempConName) && tempConName.Length < 230)
                {
                    tempConName = cName + "\\" + tempConName + ".ics";
                }
                else
                {
                    tempConName = cName + "\\cal_Big_path.ics";
                }

                // The test measures the full path, which already contains destPath.
                if (tempConName.Length > 244)
                {
                    tempConName = cName + "\\cal_Big_path.ics";
                }

                // Appends a counter to the accumulated name until no file exists. For example,
                // "Work" becomes "Work_0", then "Work_0_1", then "Work_0_1_2". The accumulated
                // name is passed through RemoveInvalidChar before each suffix. When the fallback
                // name is in use, each attempt adds the counter to it.
                while (File.Exists(tempConName))
                {
                    contactName = RemoveInvalidChar(contactName) + "_" + inc++;
                    string tempconName = contactName;
                    tempConName = tempconName;
                    p_objWriteCalenderEntry.m_strFileName = tempConName;
                    cName = destPath;
                    if (!String.IsNullOrEmpty(tempConName) && tempConName.Length < 230)
                    {
                        tempConName = cName + "\\" + tempConName + ".ics";
                    }
                    else
                    {
                        // After a collision, an over-long name falls back to the counter form. inc
                        // has already been incremented here, so the first retry gives
                        // "cal_Big_path_1.ics".
                        tempConName = cName + "\\cal_Big_path_" + inc + ".ics";
                    }

                    if (tempConName.Length > 244)
                    {
                        tempConName = cName + "\\cal_Big_path_" + inc + ".ics";
                    }
                }
                try
                {
                    // Any serialization error gives false, and in that case the file may not
                    // exist.
                    calSerializer.Serialize(calEntry, tempConName);
                    sucess = true;
                }
                catch
                {
                    sucess = false;
                }

                //IF IT IS PST then we will create Folder/Sub-folder

                if (p_objWriteCalenderEntry.m_IsPst)
                {
                    // For PST output, the Calendar folder description is built once per instance.
                    // It gets a fresh GUID, and its mailbox ID and parent ID come from a new,
                    // empty FolderID.
                    if (this.m_CalendarFolder == null)
                    {
                        // The calendar folder has no parent folder of the mailbox.
                        Folder FolderItem = new Folder { m_objFolderID = new FolderID() };

                        this.m_CalendarFolder = new Folder();
                        this.m_CalendarFolder.m_FolderType = FolderType.CALENDAR;
                        this.m_CalendarFolder.m_folderPath = "Calendar"; //CONST
                        this.m_CalendarFolder.m_strFolderName = "Calendar"; //CONST
                        this.m_CalendarFolder.m_objFolderID = new FolderID();
                        // A new GUID for each instance, so two instances describe the calendar
                        // folder with different IDs.
                        this.m_CalendarFolder.m_objFolderID.m_strFolderID = System.Guid.NewGuid().ToString();
                        this.m_CalendarFolder.m_strMailboxName = "Calendar";//CONST
                        this.m_CalendarFolder.m_objFolderID.m_objMailboxId = FolderItem.m_objFolderID.m_objMailboxId;
                        this.m_CalendarFolder.m_parentFolderID = FolderItem.m_objFolderID.m_strFolderID;
                    }

                    // contactName is the original, uncleaned name when no collision occurred, and
                    // the cleaned name with suffixes after one.
                    string icalDest = destPath + "\\" + contactName;
                    string tempDest = icalDest;
                    Directory.CreateDirectory(tempDest);
                    // readICS splits the written file into numbered files with one event each
                    // inside this temporary folder.
                    ArrayList arrICS = readICS(tempConName, icalDest);
                    foreach (string strPath in arrICS)
                    {
                        if (File.Exists(strPath))
                        {
                            // The split files are deleted only when serialization succeeded.
                            if (sucess)
                            {
                                try
                                {
                                    File.Delete(strPath);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                    try
                    {
                        // The recursive delete removes the temporary folder and any files still in
                        // it, whatever the result; errors are ignored.
                        Directory.Delete(tempDest, true);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and the stack trace are logged together.
                m_objLogFile.LogError(CLASS_NAME, "WriteCalenderEntry", ex.Message + ex.StackTrace + "\n");
            }
            finally
            {
                contactName = null;
                destPath = null;
                calEntry = null;
            }
            return sucess;
        }

        /// <summary>
        /// Splits an .ics file into one file per VEVENT and returns their paths in order. Every
        /// line is upper-cased, and an END line is recognised only as the exact text "END:VEVENT"
        /// or "END:VCALENDAR". Any error is logged, and the paths written so far are returned.
        /// </summary>
        private ArrayList readICS(string p_Path, string f_DestPath)
        {
            // Numbers the output files, so the pieces are written as 1.ics, 2.ics and so on inside
            // f_DestPath.
            int divideInto = 1;
            ArrayList arrICS = new ArrayList();
            StreamReader r = null;
            StreamWriter w = null;

            string strcontent = string.Empty;
            string strLine = string.Empty;
            string stringDestPath = string.Empty;

            try
            {
                stringDestPath = f_DestPath + "\\" + divideInto + ".ics";

                r = new StreamReader(p_Path);
                w = new StreamWriter(stringDestPath);
                // On an empty file, ReadLine returns null and ToUpper throws; the outer catch logs
                // this and an empty list is returned.
                strLine = strLine + r.ReadLine().ToUpper();

                // The first piece keeps the file's own header lines and everything up to the first
                // END:VEVENT. If that line never comes, the inner catch stops the loop when the
                // stream ends.
                while (!strLine.Equals("END:VEVENT"))  
                {
                    try
                    {
                        strcontent += strLine + System.Environment.NewLine;
                        strLine = r.ReadLine().ToUpper();
                    }
                    catch (Exception e12)  
                    {
                        m_objLogFile.LogError(CLASS_NAME, "readICSreading ics file", e12);
                        break;
                    }
                }

                // The closing lines are added here whether or not the loop found them.
                strcontent = strcontent + "END:VEVENT" + System.Environment.NewLine;
                strcontent = strcontent + "END:VCALENDAR" + System.Environment.NewLine;
             
                w.WriteLine(strcontent);
                w.Flush();
                w.Close();

                strcontent = string.Empty;
                arrICS.Add(stringDestPath);
                divideInto++;

                // Each later piece starts with the line after the previous END:VEVENT and ends at
                // the next END:VEVENT or END:VCALENDAR.
                while (!r.EndOfStream)
                {
                    try
                    {
                        strcontent = string.Empty;
                        stringDestPath = string.Empty;
                        stringDestPath = f_DestPath + "\\" + divideInto + ".ics";

                        w = new StreamWriter(stringDestPath);
                        strLine = string.Empty;

                        // Later pieces get fixed BEGIN, VERSION and PRODID header lines instead of
                        // the file's original header.
                        strcontent = strcontent + "BEGIN:VCALENDAR" + System.Environment.NewLine;
                        strcontent = strcontent + "VERSION:2.0" + System.Environment.NewLine;
                        strcontent = strcontent + "PRODID:-//ddaysoftware.com//NONSGML DDay.iCal 1.0//EN)" + System.Environment.NewLine;

                        strLine = strLine + r.ReadLine().ToUpper();
                        while (!strLine.Equals("END:VEVENT") && !strLine.Equals("END:VCALENDAR")) 
                        {
                            strcontent = strcontent + strLine + System.Environment.NewLine;
                            // If the stream ends inside a piece, ReadLine returns null and the
                            // throw is caught. That piece is left empty and its path is not added,
                            // and the loop ends because the stream is at its end.
                            strLine = r.ReadLine().ToUpper();
                        }

                        strcontent = strcontent + "END:VEVENT" + System.Environment.NewLine;
                        strcontent = strcontent + "END:VCALENDAR" + System.Environment.NewLine;

                        w.WriteLine(strcontent);
                        w.Flush();
                        w.Close();
                        arrICS.Add(stringDestPath);
                        divideInto++;
                    }
                    catch (Exception e23)  
                    {
                        m_objLogFile.LogError(CLASS_NAME, "readICS", e23);
                    }
                }
            }
            catch (Exception le)  
            {
                m_objLogFile.LogError(CLASS_NAME, "readICS", le);
            }
            finally
            {
                // Closes the reader and the last writer; closing a writer that is already closed
                // has no effect.
                if (r != null)
                {
                    r.Close();
                    r.Dispose();
                    r = null;
                }

                if (w != null)
                {
                    w.Close();
                    w = null;
                }
            }
            return arrICS;
        }

        /// <summary>  
        /// This one is meant to clean up the content of a valid file name.  
        /// </summary>  
        /// <param name="strString">The invalid file name passed by the requesting method.</param>  
        /// <returns>The same Invalid string passed by requesting method, but the bad characters replaced  
        /// by the underscore (_) char.</returns>  
        public static string RemoveInvalidChar(string strString)
        {
            // Replaces each character listed by Path.GetInvalidFileNameChars with '_', so
            // "Team/Plans:Q1" becomes "Team_Plans_Q1". Slashes and backslashes are replaced as
            // well, so the result is a single name rather than a path.
            try
            {
                foreach (char chrBadChars in Path.GetInvalidFileNameChars())
                {
                    strString = strString.Replace(chrBadChars, '_');

                }
                return strString;
            }
            catch (Exception)
            {
                // A null input makes Replace throw, so the method returns null.
                return null;
            }
        }
    }
}
