/*
 * Exports each of a user's Google calendars to iCalendar (.ics) files and, for PST or CSV output,
 * passes them to the file writer. CreateICSFile authenticates the user and lists calendars through
 * the Calendar API. It turns every fetched event into a DDay.iCal event with createCalendarEvent
 * and passes the result in a WriteCalendarEntry to WriteCalenderEntry. That method serializes a
 * uniquely named .ics file and, for PST or CSV, feeds items to m_objFileWriteManager before
 * deleting the temporary files. GetCalFileData fetches attachment bytes through the Drive service,
 * and getDirectoryPath builds a backslash-separated folder path by walking Drive parents. The
 * methods share instance state such as m_objCalendarService, m_UserCredentials, m_ObjDriveService,
 * m_CalendarIDList and m_objiCalCount, plus the pause, network and timer flags that CreateICSFile
 * checks between calendars and events.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using DataSource;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Drive.v2;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using Logger;
using System.Runtime.CompilerServices;
using DDay.iCal;
using DDay.iCal.Serialization.iCalendar;
using DataSourceCommon;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        #region Auxillary Methods

        /// <summary>
        /// Builds a folder path for a Drive parent reference by fetching that item, cleaning its
        /// title with removeInvalidChar, and prefixing the recursively built path of each non-root
        /// parent with a backslash. For example, a folder Reports whose parent is Work, whose own
        /// parent is root, gives Work\Reports, while a folder directly under root gives just its
        /// title. Each level costs one Files.Get request through m_ObjDriveService, so that service
        /// must exist before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getDirectoryPath(Google.Apis.Drive.v2.Data.ParentReference objParentFolder)
        {
            // Stays null when the first Files.Get request throws, for example when
            // m_ObjDriveService has not been created, so callers can get null back.
            string strDirectoryPath = null;
            try
            {
                FilesResource.GetRequest getRequest = m_ObjDriveService.Files.Get(objParentFolder.Id);
                Google.Apis.Drive.v2.Data.File objFileLive = getRequest.Execute();
                strDirectoryPath = objFileLive.Title;
                if (objFileLive.Parents != null && objFileLive.Parents.Count > 0)
                {
                    foreach (var parent in objFileLive.Parents)
                    {
                        strDirectoryPath = removeInvalidChar(strDirectoryPath);
                        if (parent.IsRoot == false)
                        {
                            // The parent's full path comes first and this level's cleaned title is
                            // appended; recursion ends at an item whose parents are root or
                            // absent.
                            strDirectoryPath = getDirectoryPath(parent) + "\\" + strDirectoryPath;
                        }
                    }
                }
                else
                {
                    strDirectoryPath = removeInvalidChar(strDirectoryPath);
                }
            }
            catch (Exception ex)
            {
            }
            return strDirectoryPath;
        }

        #endregion
        /// <summary>
        /// Exports every calendar in the user's calendar list that is not already in
        /// m_CalendarIDList, writing one .ics file per calendar under
        /// p_strDestPathWithUser\Calendars. It returns early and sets m_ISNetworkNotAvailable
        /// whenever CheckForInternetConnection reports no connection, and stops when m_bPause is
        /// set. Each calendar that is written and whose folder exists increments m_objiCalCount and
        /// fires m_objCalender_OnCalEvent. With p_IsPST true, the .ics file and its destination
        /// folder are deleted after writing. The finally block stops m_timer on every exit,
        /// including the early returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void  CreateICSFile(string p_strUserName,string p_strDestPathWithUser,bool p_IsPST)
        {
            string humanReaderError = "CreateICSFile()";
            bool bRetVal = false;
            bool bIsWritten = false;
            try
            {
                    // This check runs before authentication so no request is made while offline;
                    // because the method returns void, the caller learns of it only through
                    // m_ISNetworkNotAvailable.
                    if (CheckForInternetConnection() == false)
                    {
                        m_ISNetworkNotAvailable = true;
                        return;
                    }
                    // m_FolderType is shared instance state and is passed to authenticateUser
                    // next, so it has to be set first.
                    m_FolderType = "CALENDAR";

                    bRetVal = authenticateUser(p_strUserName, m_FolderType);

                    if (bRetVal == true)
                    {
                        // The service uses m_UserCredentials, read only after authenticateUser has
                        // returned true; each call replaces any earlier service object.
                        m_objCalendarService = new CalendarService(
                                 new Google.Apis.Services.BaseClientService.Initializer()
                                 {
                                     HttpClientInitializer = m_UserCredentials,
                                     ApplicationName = ""
                                 }
                               );

                        if (m_objCalendarService != null)
                        {
                            m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar Service is created.");
                        }

                        if (m_objCalendarService != null)
                        {
                            IList<CalendarListEntry> obj_CalendarList = null;

                            if (m_objCalendarService.CalendarList != null)
                            {
                                // One List request is made, and its Items become the list of
                                // calendars to walk.
                                obj_CalendarList = m_objCalendarService.CalendarList.List().Execute().Items;
                            }

                            if (obj_CalendarList != null)
                            {
                                // An empty calendar list is only logged; nothing is written and
                                // the counters are left unchanged.
                                if (obj_CalendarList.Count > 0)
                                {
                                    foreach (var calendarEntry in obj_CalendarList)
                                    {
                                        try
                                        {
                                            if (m_bPause == true)
                                            {
                                                break;
                                            }

                                            // When the demo flag is set, the export stops once
                                            // m_objiCalCount reaches 25. That field is an instance
                                            // field, so the count carries over between calls.
                                            if (m_bISDemoVersion == true && m_objiCalCount >= 25)
                                            {
                                                break;
                                            }

                                            if (CheckForInternetConnection() == false)
                                            {
                                                m_ISNetworkNotAvailable = true;
                                                return;
                                            }

                                            // m_ISTimerElapsed is not set in this method. When it
                                            // is set, the flag is cleared and RestartServiceObject
                                            // is called, and a failed restart ends the calendar
                                            // loop.
                                            if (m_ISTimerElapsed == true)
                                            {
                                                m_ISTimerElapsed = false;
                                                bool IsSuccess = RestartServiceObject();
                                                if (IsSuccess == false)
                                                {
                                                    break;
                                                }
                                            }

                                            if (calendarEntry != null)
                                            {
                                                CalendarsResource.GetRequest getRequest = m_objCalendarService.Calendars.Get(calendarEntry.Id);

                                                if (getRequest != null)
                                                {
                                                    if (m_CalendarIDList != null)
                                                    {
                                                        // Calendars already recorded in m_CalendarIDList are
                                                        // skipped. Because an ID is recorded after any write
                                                        // attempt, a calendar whose earlier write failed is
                                                        // also skipped on a repeated call.
                                                        if (m_CalendarIDList.Contains(calendarEntry.Id) == true)
                                                        {
                                                            continue;
                                                        }
                                                    }


                                                    Google.Apis.Calendar.v3.Data.Calendar calendar = getRequest.Execute();

                                                    if (calendar != null)
                                                    {
                                                        // One events List request is made per calendar; its
                                                        // Items feed the event loop and its Summary becomes
                                                        // the file name below.
                                                        EventsResource.ListRequest eventsListRequest = m_objCalendarService.Events.List(calendar.Id);
                                                        Google.Apis.Calendar.v3.Data.Events calendarEvents = eventsListRequest.Execute();

                                                        // One iCalendar collects every event of this
                                                        // calendar and is what gets written, unless the
                                                        // output type is CSV.
                                                        iCalendar cal = new iCalendar();
                                                        m_CalendarEntryID = calendarEntry.Id;
                                                        foreach (var item in calendarEvents.Items)
                                                        {
                                                            if (m_bPause == true)
                                                            {
                                                                // A pause inside the event loop returns at once. The
                                                                // partly built calendar is then not written and its
                                                                // ID is not added to m_CalendarIDList, so a later
                                                                // call processes it again.
                                                                return;
                                                            }
                                                            if (CheckForInternetConnection() == false)
                                                            {
                                                                m_ISNetworkNotAvailable = true;
                                                                return;
                                                            }
                                                            if (m_ISTimerElapsed == true)
                                                            {
                                                                m_ISTimerElapsed = false;
                                                                bool IsSuccess = RestartServiceObject();
                                                                if (IsSuccess == false)
                                                                {
                                                                    // A failed restart here only ends the event loop;
                                                                    // the events gathered so far are still written
                                                                    // below.
                                                                    break;
                                                                }
                                                            }

                                                            // The event is created inside cal before it is
                                                            // filled, so it stays in the calendar even if
                                                            // createCalendarEvent stops partway.
                                                            DDay.iCal.Event obj_iCalEvent = cal.Create<DDay.iCal.Event>();
                                                            try
                                                            {
                                                                createCalendarEvent(ref obj_iCalEvent, item);
                                                            }
                                                            catch (Exception exp)
                                                            {
                                                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", humanReaderError + ":: Inside Foreach : ", exp.Message);
                                                                m_objExceptionLogger.LogError("Stack Trace", null, exp.StackTrace);
                                                            }
                                                        }

                                                        // All calendars of the user go into the same
                                                        // Calendars subfolder of the destination path.
                                                        string strDestinationPath = p_strDestPathWithUser;
                                                        strDestinationPath = Path.Combine(strDestinationPath,"Calendars");

                                                        // The Summary of the events result is the calendar's
                                                        // title. After removeInvalidChar, it names the .ics
                                                        // file and, for PST or CSV output, the calendar
                                                        // folder.
                                                        string _strFileName = calendarEvents.Summary;
                                                        _strFileName = removeInvalidChar(_strFileName);

                                                        WriteCalendarEntry objWriteCalendarEntry = null;
                                                        // For CSV output the raw API events are passed and
                                                        // converted later in WriteCalenderEntry; otherwise
                                                        // the iCalendar built above is passed.
                                                        if (m_objClassDownLoadOptions.EMLFORMAT == OUTPUT_MAILSTORE_TYPE.CSV)
                                                        {
                                                            objWriteCalendarEntry = new WriteCalendarEntry(_strFileName, strDestinationPath, calendarEvents, p_IsPST);
                                                        }
                                                        else
                                                        {
                                                            objWriteCalendarEntry = new WriteCalendarEntry(_strFileName, strDestinationPath, cal, p_IsPST);
                                                        }

                                                        bIsWritten = WriteCalenderEntry(objWriteCalendarEntry);

                                                        // The ID is recorded whether or not the write
                                                        // succeeded.
                                                        m_CalendarIDList.Add(calendarEntry.Id);

                                                        if (bIsWritten == true)
                                                        {
                                                            // Counting and the m_objCalender_OnCalEvent
                                                            // notification depend on the destination folder
                                                            // existing. This check runs before the PST clean-up
                                                            // below deletes that folder.
                                                            if (Directory.Exists(objWriteCalendarEntry.m_strDestinationPath))
                                                            {
                                                                m_objiCalCount++;
                                                                m_objCalender_OnCalEvent(m_objiCalCount);
                                                                m_ArrCalenderEntry.Add(calendarEntry.Id);
                                                            }

                                                            if (p_IsPST == true)
                                                            {
                                                                // m_strFileName here is the cleaned and possibly
                                                                // suffixed name that WriteCalenderEntry stored back
                                                                // into the entry object, so the exact file that was
                                                                // written is deleted.
                                                                File.Delete(objWriteCalendarEntry.m_strDestinationPath + "\\" + objWriteCalendarEntry.m_strFileName + ".ics");

                                                                try
                                                                {
                                                                    if (Directory.Exists(objWriteCalendarEntry.m_strDestinationPath))
                                                                    {
                                                                        // The whole destination folder is then removed
                                                                        // recursively, and any failure to remove it is
                                                                        // ignored.
                                                                        Directory.Delete(objWriteCalendarEntry.m_strDestinationPath, true);
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // An error in one calendar is logged, and the loop
                                            // moves on to the next calendar.
                                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", humanReaderError + ": : Iterating each google calendar : ", ex.Message);
                                            m_objExceptionLogger.LogError("Stack Trace", null, ex.StackTrace);
                                        }
                                    }
                                }
                                else
                                {
                                    m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar count is zero");
                                }
                            }
                            else
                            {
                                m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar list  is null");
                            }
                        }
                        else
                        {
                            m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar Service is null.");
                        }
                    }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", humanReaderError, ex.Message);
                m_objExceptionLogger.LogError("Stack Trace", null, ex.StackTrace);
            }
            finally
            {
                m_timer.Stop();
            }
        }

        /// <summary>
        /// Copies one Calendar API event into the given DDay.iCal event. It sets the summary,
        /// organizer, description, status, location, class, link, UID, attendees, attachments,
        /// creation time, start and end, recurrence rules and reminder alarms. Callers create the
        /// event inside their iCalendar first, so the method fills an object that is already
        /// attached. An exception outside the per-item try blocks is logged and ends the copy,
        /// leaving only the fields set up to that point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createCalendarEvent(ref DDay.iCal.Event iCalEvent, Google.Apis.Calendar.v3.Data.Event cal_EventEntry)
        {
            try
            {
                DateTime dtMin = System.DateTime.MinValue;

                IList<EventAttendee> arrEventAttendees = null;
                IList<EventAttachment> arrAttachments = null;

                iCalEvent.Summary = cal_EventEntry.Summary;
                object anyoneCanAddSelf = cal_EventEntry.AnyoneCanAddSelf;
                object attendeesOmitted = cal_EventEntry.AttendeesOmitted;
                object colorId = cal_EventEntry.ColorId;

                if (cal_EventEntry.Creator != null)
                {
                    // The creator's email is prefixed with MailTo: to form the URI-style organizer
                    // value.
                    iCalEvent.Organizer = new Organizer("MailTo:" + cal_EventEntry.Creator.Email);
                }

                iCalEvent.Description = cal_EventEntry.Description;
                int sequence = Convert.ToInt32(cal_EventEntry.Sequence);
                if (cal_EventEntry.Source != null)
                {
                    object sourceName = cal_EventEntry.Source.Title;
                }

                // Status is compared in lower case against confirmed, cancelled and tentative; any
                // other value leaves Status unset. A null status throws at ToLower and ends the
                // copy through the outer catch.
                string _status = cal_EventEntry.Status;
                if (_status.ToLower() == "confirmed")
                {
                    iCalEvent.Status = EventStatus.Confirmed;
                }
                if (_status.ToLower() == "cancelled")
                {
                    iCalEvent.Status = EventStatus.Cancelled;
                }
                if (_status.ToLower() == "tentative")
                {
                    iCalEvent.Status = EventStatus.Tentative;
                }

                iCalEvent.Location = cal_EventEntry.Location;


                string _class = cal_EventEntry.Visibility; //event visibility
                // The visibility string, for example public or private, is copied unchanged into
                // the iCalendar CLASS value.
                iCalEvent.Class = _class;
               
                bool? endTimeUnspecified = cal_EventEntry.EndTimeUnspecified;

                // new Uri throws on a null or relative HtmlLink, and only the outer handler
                // catches that. In that case attendees, times, recurrence and alarms are not set.
                iCalEvent.Url = new Uri(cal_EventEntry.HtmlLink);

                iCalEvent.UID = cal_EventEntry.ICalUID;

                bool? bisPrivate = cal_EventEntry.PrivateCopy;

                if (cal_EventEntry.Attendees != null && cal_EventEntry.Attendees.Count > 0)
                {
                    arrEventAttendees = cal_EventEntry.Attendees;
                    if (arrEventAttendees != null && arrEventAttendees.Count > 0)
                    {
                        foreach (var attendee in arrEventAttendees)
                        {
                            try
                            {
                                // Each attendee has its own try block, so an address that cannot
                                // form a mailto URI skips only that attendee.
                                iCalEvent.Attendees.Add(new Attendee(new Uri("mailto:" + attendee.Email)));
                            }
                            catch (Exception e)
                            {
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "createCalendarEvent:", e);
                            }
                        }
                    }
                }

                if (cal_EventEntry.Attachments != null && cal_EventEntry.Attachments.Count > 0)
                {
                    arrAttachments = cal_EventEntry.Attachments;
                    if (arrAttachments != null && arrAttachments.Count > 0)
                    {
                        foreach (var attachObject in arrAttachments)
                        {
                            DDay.iCal.Attachment objiCalAttach = new DDay.iCal.Attachment();
                            // The attachment bytes are fetched through Drive by FileId;
                            // GetCalFileData returns null on failure, which leaves Data null.
                            objiCalAttach.Data = GetCalFileData(attachObject.FileId);
                            // The attachment title travels as the X-FILENAME parameter, because
                            // Data holds only the bytes.
                            objiCalAttach.Parameters.Add("X-FILENAME", attachObject.Title);
                            iCalEvent.Attachments.Add(objiCalAttach);
                        }
                    }
                }

                if (cal_EventEntry.Created != null)
                {
                    // Created is a nullable DateTime, so it is cast only after the null check.
                    iCalEvent.Created = new iCalDateTime((DateTime)cal_EventEntry.Created);
                }

                if (cal_EventEntry.Start != null)
                {
                    int iStartYear = 0, iStartMonth = 0, iStartDay = 0;
                    // Timed starts are written as the same instant in UTC, without a TZID.
                    if (cal_EventEntry.Start.DateTime != null)
                    {
                        // ToUniversalTime treats a DateTime of unspecified kind as local time
                        // before it converts.
                        DateTime dt = (DateTime)cal_EventEntry.Start.DateTime;
                        iCalEvent.Start = new iCalDateTime(dt.ToUniversalTime());
                        iCalEvent.Start.IsUniversalTime = true;
                    }
                    else if (cal_EventEntry.Start.Date != null)
                    {
                        // All-day dates arrive as YYYY-MM-DD, so the fixed offsets 0, 5 and 8 pick
                        // out the four-digit year, the two-digit month and the two-digit day.
                        iStartYear = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(0, 4));
                        iStartMonth = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(5, 2));
                        iStartDay = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(8, 2));

                        iCalEvent.Start = new iCalDateTime(iStartYear, iStartMonth, iStartDay);
                        // Start.TimeZone is attached as the TZID of the date-only value.
                        iCalEvent.Start.TZID = cal_EventEntry.Start.TimeZone;           
                    }

                }

                if (cal_EventEntry.End != null)
                {
                    int EndYear = 0, Endmonth = 0, EndDay = 0;
                    // The end follows the same rules as the start: a timed end is converted to
                    // UTC, and an all-day end is parsed from its date string at the same offsets.
                    if (cal_EventEntry.End.DateTime != null)
                    {
                        DateTime dt = (DateTime)cal_EventEntry.End.DateTime;
                        iCalEvent.End = new iCalDateTime(dt.ToUniversalTime());
                        iCalEvent.End.IsUniversalTime = true;
                    }
                    else if (cal_EventEntry.End.Date != null)
                    {
                        EndYear = Convert.ToInt32(cal_EventEntry.End.Date.Substring(0, 4));
                        Endmonth = Convert.ToInt32(cal_EventEntry.End.Date.Substring(5, 2));
                        EndDay = Convert.ToInt32(cal_EventEntry.End.Date.Substring(8, 2));
                        iCalEvent.End = new iCalDateTime(EndYear, Endmonth, EndDay);
                        iCalEvent.End.TZID = cal_EventEntry.End.TimeZone;
                    }
                }

                if (cal_EventEntry.ExtendedProperties != null)
                {
                    if (cal_EventEntry.ExtendedProperties.Private__ != null && cal_EventEntry.ExtendedProperties.Private__.Count > 0)
                    {
                        object privateExProp = cal_EventEntry.ExtendedProperties.Private__;

                    }
                    if (cal_EventEntry.ExtendedProperties.Shared != null && cal_EventEntry.ExtendedProperties.Shared.Count > 0)
                    {
                        object sharedProps = cal_EventEntry.ExtendedProperties.Shared;

                    }
                }

                if (cal_EventEntry.Recurrence != null && cal_EventEntry.Recurrence.Count > 0)
                {
                    /*
                     * Recurrence -----------------------------
                     */
                    try
                    {
                        /**
                         * RRULE:FREQ=DAILY;INTERVAL=1;UNTIL=YYYYMMDDTHHMMSSZ
                         */
                        IRecurrencePattern objIRecursPtrn = null;
                        foreach (var item in cal_EventEntry.Recurrence)
                        {
                            try
                            {
                                if (string.IsNullOrEmpty(item))
                                    continue;

                                // Each non-empty recurrence line is parsed into its own pattern
                                // and added to RecurrenceRules, so an event with several lines
                                // gets several rules.
                                objIRecursPtrn = new RecurrencePattern(item);
                                if (item.Contains("UNTIL="))
                                {
                                    string _date = null;
                                    string _month = null;
                                    string _year = null;
                                    string _hours = null;
                                    string _min = null;
                                    string _sec = null;
                                    string _timings = null;
                                    string _timings_utc = null;

                                    // The text from just after UNTIL= to the end of the line is
                                    // taken. For FREQ=DAILY;INTERVAL=1;UNTIL=YYYYMMDDTHHMMSSZ, as
                                    // in the example above, this yields YYYYMMDDTHHMMSSZ.
                                    _timings = item.Substring(item.IndexOf("UNTIL=") + 6, item.Length - item.IndexOf("UNTIL=") - 6);
                                    if (!string.IsNullOrEmpty(_timings))
                                    {
                                        // A date-only UNTIL has no 'T', so it is read as midnight
                                        // on that date.
                                        if (_timings.IndexOf('T') < 0)
                                        {
                                            _timings = _timings + "T000000";
                                        }
                                        // The part before T is split at fixed offsets into a
                                        // four-digit year followed by a two-digit month and a
                                        // two-digit day.
                                        _timings_utc = _timings.Substring(0, _timings.IndexOf('T'));
                                        _year = _timings_utc.Substring(0, 4);
                                        _month = _timings_utc.Substring(4, 2);
                                        _date = _timings_utc.Substring(6, 2);

                                        // The time part is split into two-digit hours, minutes and
                                        // seconds. A trailing Z lies past offset 6 and is not
                                        // read, so the DateTime built below has unspecified Kind.
                                        string _timings_body = _timings.Substring(_timings.IndexOf('T') + 1, _timings.Length - _timings.IndexOf('T') - 1);

                                        _hours = _timings_body.Substring(0, 2);
                                        _min = _timings_body.Substring(2, 2);
                                        _sec = _timings_body.Substring(4, 2);

                                        // An out-of-range part makes the DateTime constructor
                                        // throw into the per-item catch, so that rule is never
                                        // added to RecurrenceRules.
                                        DateTime dtValue = new DateTime(Convert.ToInt32(_year), Convert.ToInt32(_month), Convert.ToInt32(_date), Convert.ToInt32(_hours), Convert.ToInt32(_min), Convert.ToInt32(_sec));

                                        // This replaces whatever Until value the RecurrencePattern
                                        // parser read from the same string.
                                        objIRecursPtrn.Until = dtValue;

                                    }

                                }
                                iCalEvent.RecurrenceRules.Add(objIRecursPtrn);
                            }
                            catch (Exception e)
                            {
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "createCalendarEvent::recurrence", e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "createCalendarEvent::recurrence", e);
                    }

                    if (cal_EventEntry.OriginalStartTime != null)
                    {
                        object objOriginalStartTime = cal_EventEntry.OriginalStartTime;
                    }

                    RecurringComponent recurringComponent = new RecurringComponent(cal_EventEntry.RecurringEventId);
                    iCalEvent.RecurrenceID = recurringComponent.RecurrenceID;
                }


                var reminders = cal_EventEntry.Reminders;
                // Only explicit reminder overrides become alarms; the Reminders object is not read
                // for anything else.
                if (reminders != null && reminders.Overrides != null)
                {
                    var _objreminders = reminders.Overrides;
                    IAlarm _objIAlarm = null;

                    if (_objreminders != null && _objreminders.Count > 0)
                    {
                        foreach (var value in _objreminders)
                        {
                            try
                            {
                                _objIAlarm = new Alarm();
                                string method = value.Method;
                                // The method is compared in lower case: popup maps to Display,
                                // email maps to Email, and any other value leaves Action unset.
                                if (!string.IsNullOrEmpty(method) && method.ToLower() == "popup")
                                {
                                    _objIAlarm.Action = AlarmAction.Display;
                                }
                                if (!string.IsNullOrEmpty(method) && method.ToLower() == "email")
                                {
                                    _objIAlarm.Action = AlarmAction.Email;
                                }

                                int? iminutes = value.Minutes;

                                if (iminutes.HasValue)
                                {
                                    int _minutes = Convert.ToInt32(iminutes);
                                    // The trigger is set to the override's minutes before the start
                                    // as a negative offset. For example, 10 gives a TimeSpan of -00:10:00.
                                    ITrigger _objITriggerMinutes = new Trigger(new System.TimeSpan(0, -_minutes, 0));
                                    _objIAlarm.Trigger = _objITriggerMinutes;
                                }

                                // The alarm is added even when Minutes is null, and in that case
                                // it has no trigger.
                                iCalEvent.Alarms.Add(_objIAlarm);
                            }
                            catch (Exception e)
                            {
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "createCalendarEvent:::Reminder", e);
                                continue;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "createCalendarEvent", ex);
            }
            return;
        }

        /// <summary>
        /// Downloads a Drive file's content by ID for an event attachment. On first use it creates
        /// the Drive service with m_UserCredentials and keeps it in m_ObjDriveService, the same
        /// field getDirectoryPath reads. It then reads the file metadata and fetches DownloadUrl
        /// through the service's HttpClient. It returns null when the file has no DownloadUrl or
        /// any step fails, and logs the failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] GetCalFileData(string p_strFileID)
        {
            byte[] calFileData = null;
            try
            {
                //Create Drive Service Object
                if (m_ObjDriveService == null)
                {
                    m_ObjDriveService = new DriveService(new BaseClientService.Initializer()
                    {
                        HttpClientInitializer = m_UserCredentials,
                        ApplicationName = ObjectHolder.ApplicationName
                    });
                }

                //getting file meta data
                Google.Apis.Drive.v2.Data.File fileObject = m_ObjDriveService.Files.Get(p_strFileID).Execute();

                if (fileObject.DownloadUrl != null)
                {
                    Task<byte[]> fileData = m_ObjDriveService.HttpClient.GetByteArrayAsync(fileObject.DownloadUrl);
                    // Result blocks the calling thread until the download finishes; a failure
                    // arrives wrapped in an AggregateException and is logged below.
                    calFileData = fileData.Result;
                }
            }
            catch (Exception e)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "GetCalFileData", e);
            }
            return calFileData;
        }

        /// <summary>
        /// Serializes the entry's iCalendar to a uniquely named .ics file in its destination folder
        /// and returns whether that succeeded. If the entry carries raw API events instead, an
        /// iCalendar is built from them first. For PST or CSV output it then writes a Calendar
        /// folder record, hands items to m_objFileWriteManager and removes the temporary .ics file
        /// and folder. In that case the return value is the result of the last writer call, if
        /// there was one. The cleaned, possibly suffixed file name is stored back into
        /// m_strFileName so the caller can find the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool WriteCalenderEntry(WriteCalendarEntry p_objWriteCalenderEntry)
        {
            bool bIsWritten = false;
            string strFileName = String.Empty;
            string strDestFolder = String.Empty;
            iCalendar objiCalEntry = null;
            string strPath = String.Empty;
            int iicsCount = 1;
            AppointmentItem obj = null;
            Folder sys_pstFolder = null;
            OnWriteEmailEntry onWriteEmailEntryEvent = null;
            try
            {
                obj = new AppointmentItem();

                strFileName = p_objWriteCalenderEntry.m_strFileName;
                strDestFolder = p_objWriteCalenderEntry.m_strDestinationPath;
                objiCalEntry = p_objWriteCalenderEntry.m_objCalenderEntry;
                // An entry made from the Calendar API's events becomes an iCalendar here, event by
                // event, as CreateICSFile builds one.
                if (objiCalEntry == null && p_objWriteCalenderEntry.m_Cal_Events != null)
                {
                    objiCalEntry = new iCalendar();
                    foreach (Google.Apis.Calendar.v3.Data.Event objEvent in p_objWriteCalenderEntry.m_Cal_Events.Items)
                    {
                        DDay.iCal.Event obj_iCalEvent = objiCalEntry.Create<DDay.iCal.Event>();
                        createCalendarEvent(ref obj_iCalEvent, objEvent);
                    }
                }

                // The folder is created first so the serializer can write into a path that did not
                // exist yet.
                if (Directory.Exists(strDestFolder) == false)
                {
                    Directory.CreateDirectory(strDestFolder);
                }
                iCalendarSerializer serializer = new iCalendarSerializer();
                
                string strFilePath = removeInvalidChar(strFileName);
                p_objWriteCalenderEntry.m_strFileName = strFilePath;
                strPath = strDestFolder;

                // A cleaned name shorter than 230 characters is used as is; an empty or longer
                // name, or a full path over 244 characters, falls back to cal_Big_path. For
                // example, a 10-character name in a 240-character folder gives 240 + 1 + 10 + 4 =
                // 255 characters, which triggers the fallback.
                if (!string.IsNullOrEmpty(strFilePath) && strFilePath.Length < 230)
                {
                    strFilePath = strPath + "\\" + strFilePath + ".ics";
                }
                else
                {
                    strFilePath = strPath + "\\" + "cal_Big_path" + ".ics";
                }

                if (strFilePath.Length > 244)
                {
                    strFilePath = strPath + "\\" + "cal_Big_path" + ".ics";
                }

                // On a name clash, (1), (2) and so on are appended to the cleaned name
                // until an unused path is found. For example, Work becomes Work(1). When the
                // name falls back to cal_Big_path, the same count is appended to that name.
                while (File.Exists(strFilePath))
                {
                    // iicsCount starts at 1 for every call, so suffix numbering restarts at (1)
                    // for each entry.
                    int iSuffix = iicsCount++;
                    var strLocalFileName = removeInvalidChar(strFileName) + "(" + iSuffix + ")";
                    strFilePath = strLocalFileName;
                    p_objWriteCalenderEntry.m_strFileName = strFilePath;
                    strPath = strDestFolder;

                    if (!string.IsNullOrEmpty(strFilePath) && strFilePath.Length < 230)
                    {
                        strFilePath = strPath + "\\" + strFilePath + ".ics";
                    }
                    else
                    {
                        strFilePath = strPath + "\\" + "cal_Big_path" + "(" + iSuffix + ")" + ".ics";
                    }

                    if (strFilePath.Length > 244)
                    {
                        strFilePath = strPath + "\\" + "cal_Big_path" + "(" + iSuffix + ")" + ".ics";
                    }
                }
                try
                {
                    // A serializer failure only sets the result to false; the PST and CSV steps
                    // below still run.
                    serializer.Serialize(objiCalEntry, strFilePath);
                    bIsWritten = true;
                }
                catch
                {
                    bIsWritten = false;
                }

                if (p_objWriteCalenderEntry.m_IsPst || m_objClassDownLoadOptions.EMLFORMAT == OUTPUT_MAILSTORE_TYPE.CSV)
                {
                    // The folder record ends up named after the entry, with the path Calendar\
                    // followed by the name, because the later assignments replace the first two.
                    sys_pstFolder = new Folder();
                    sys_pstFolder.m_FolderType = FolderType.CALENDER;
                    sys_pstFolder.m_folderPath = "Calendar";
                    sys_pstFolder.m_strFolderName = "Calendar";
                    sys_pstFolder.m_folderPath = "Calendar" + "\\" + strFileName;
                    sys_pstFolder.m_strFolderName = strFileName;

                    string destinationPath_Journalfolder = strDestFolder + "\\" + strFileName;
                    var j = 1;
                    string modifiedDestinationPath_FolderName = destinationPath_Journalfolder;
                    while (Directory.Exists(modifiedDestinationPath_FolderName))
                    {
                        modifiedDestinationPath_FolderName = strFileName + "(" + j + ")";
                        j++;
                    }

                    Directory.CreateDirectory(modifiedDestinationPath_FolderName);
                    // readICS gets the written .ics path and destinationPath_Journalfolder, and
                    // the list it returns is treated below as file paths.
                    ArrayList objics = readICS(strFilePath, destinationPath_Journalfolder);
                    // The folder record is written before any item, and the same record is set as
                    // SYS_FOLDER on each item event.
                    m_objFileWriteManager.writeFolder(sys_pstFolder);
                    
                    if (m_objClassDownLoadOptions.EMLFORMAT == OUTPUT_MAILSTORE_TYPE.CSV)
                    {
                        var gCalEvents = p_objWriteCalenderEntry.m_Cal_Events;
                        // CSV output writes one AppointmentItem per API event, converted by
                        // CalEventToAppointmentItem, instead of using the files returned by
                        // readICS.
                        foreach (Google.Apis.Calendar.v3.Data.Event gcalevent in gCalEvents.Items)
                        {
                            AppointmentItem objCalEventToJournal = CalEventToAppointmentItem(gcalevent);
                            objCalEventToJournal.m_objIPMClassType = IPMClassType.REPORT;
                            CreateParams paramFunc_item = new CreateParams();
                            paramFunc_item.DestinationFileNameWithoutExtension = strFileName;
                            paramFunc_item.objGenericMsgItem = objCalEventToJournal;

                            onWriteEmailEntryEvent = new OnWriteEmailEntry(objCalEventToJournal, strDestFolder, OUTPUT_MAILSTORE_TYPE.CSV);
                            onWriteEmailEntryEvent.CREATE_PARAMS_FOR_SINGLE_ITEM = paramFunc_item;
                            onWriteEmailEntryEvent.SYS_FOLDER = sys_pstFolder;
                            bIsWritten = m_objFileWriteManager.WriteEmailEntry(onWriteEmailEntryEvent);
                        }
                    }
                    else
                    {
                        foreach (string item in objics)
                        {
                            if (File.Exists(item))
                            {
                                // One AppointmentItem instance is reused for every file; only
                                // ICSPath changes between writes.
                                obj.ICSPath = item;
                                obj.m_objIPMClassType = IPMClassType.REPORT;
                                CreateParams paramFunc_item = new CreateParams();
                                paramFunc_item.DestinationFileNameWithoutExtension = strFileName;
                                paramFunc_item.objGenericMsgItem = obj;

                                // Every file gets a writer event for the configured output format.
                                onWriteEmailEntryEvent = new OnWriteEmailEntry(obj, strDestFolder, m_objClassDownLoadOptions.EMLFORMAT);

                                onWriteEmailEntryEvent.CREATE_PARAMS_FOR_SINGLE_ITEM = paramFunc_item;
                                onWriteEmailEntryEvent.SYS_FOLDER = sys_pstFolder;
                                bIsWritten = m_objFileWriteManager.WriteEmailEntry(onWriteEmailEntryEvent);

                                if (bIsWritten == true)
                                {
                                    try
                                    {
                                        // Each file from readICS is deleted only after the writer
                                        // reported success for it.
                                        File.Delete(item);
                                    }
                                    catch (Exception ex)
                                    {
                                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "WriteCalenderEntry", ex.Message + ex.StackTrace + "\nerror in deleting ics");
                                    }
                                }
                            }
                        }
                    }
                    // The main .ics file and the temporary folder are removed whether or not the
                    // item writes succeeded.
                    if (File.Exists(strFilePath))
                    {
                        File.Delete(strFilePath);
                    }                    
                    if (Directory.Exists(destinationPath_Journalfolder))
                    {
                        Directory.Delete(destinationPath_Journalfolder, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // When less than 10 MB is free on the destination drive after a failure, the m_DriveFull
                // callback is told which user was affected. The division is integer division, so
                // the value is whole megabytes.
                DriveInfo d = new DriveInfo(Path.GetPathRoot(strDestFolder));
                float fsize = d.AvailableFreeSpace / (1024 * 1024);
                if (fsize < 10)
                {
                    if (m_DriveFull != null)
                    {
                        m_DriveFull(this.m_UserName);
                    }
                }
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "WriteCalenderEntry", ex.Message + ex.StackTrace + "\n");
            }
            finally
            {
                strFileName = null;
                strDestFolder = null;
                objiCalEntry = null;
            }
            return bIsWritten;
        }
    }
}
