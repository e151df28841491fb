/*
 * Converts Google Calendar v3 events into appointment items, splits a multi-event iCalendar file
 * into one file per event, and downloads Drive files in ranged chunks, with helpers for free file
 * names and CSV skip logs. CalEventToAppointmentItem copies plain fields, attendees, attachments,
 * start and end, DDay.iCal recurrence rules and reminder overrides onto one new item, logging and
 * carrying on past most per-element failures. downloadLargeFiles shares class state: it stops on
 * m_bPause or lost network, refreshes on m_ISTimerElapsed, authenticates with m_UserCredentials'
 * token, and on completion records the file id and raises the entry-found event through
 * DocumentEntryFound. createCalendarService keeps its service in m_objCalendarService and needs
 * m_UserCredentials set first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using DataSource;
using DataSourceCommon;
using Logger;
using System.Net;
using System.Runtime.CompilerServices;
using Google.GData.Client;
using Google.GData.Extensions;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;

namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
       /// <summary>
       /// Builds a new appointment item from one Calendar v3 event, field by field. Each section
       /// guards its own source field against null, so a missing part leaves the item's default in
       /// place. An exception that no inner handler catches is logged by the outer catch, and the
       /// partly filled item is returned. The result is null only if the item's constructor itself
       /// throws.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private TORTEZA.SysMessagingItems.AppointmentItem CalEventToAppointmentItem(Google.Apis.Calendar.v3.Data.Event cal_EventEntry)
        {
            TORTEZA.SysMessagingItems.AppointmentItem objAppointmentItem = null;
             IList<Google.Apis.Calendar.v3.Data.EventAttendee> attendees = null;
             IList<Google.Apis.Calendar.v3.Data.EventAttachment> attachments = null;
            TORTEZA.SysMessagingItems.Recurrence objCalRecurrence=null;
            try
            {
                objAppointmentItem = new TORTEZA.SysMessagingItems.AppointmentItem();
                DDay.iCal.IRecurrencePattern recpat=null;

                
                // The organizer is taken from the event's Creator email. Description, Summary and
                // Location are copied only when present.
                if (cal_EventEntry.Creator != null)
                {
                    objAppointmentItem.Organizer = cal_EventEntry.Creator.Email;
                    
                }
                if (cal_EventEntry.Description != null)
                {
                    objAppointmentItem.Body = cal_EventEntry.Description;

                }
                if (cal_EventEntry.Summary != null)
                {
                    objAppointmentItem.Subject = cal_EventEntry.Summary;
                }
                if (cal_EventEntry.Location != null)
                {
                    objAppointmentItem.Location = cal_EventEntry.Location;
                }
               
                // Attendee emails are joined, each followed by a semicolon, so two attendees a and
                // b give "a;b;". With no attendees, RequiredAttendees is still set, to the empty
                // string.
                string reqAtt = "";
                if (cal_EventEntry.Attendees != null && cal_EventEntry.Attendees.Count > 0)
                {
                    attendees=cal_EventEntry.Attendees;
                    if (attendees != null && attendees.Count > 0)
                    {
                        foreach (Google.Apis.Calendar.v3.Data.EventAttendee ea in attendees)
                        {
                            try
                            {
                                reqAtt = reqAtt + ea.Email + ";";
                                
                            }
                            catch (Exception ex)
                            {
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CalEventToAppointmentItem", ex);
                            }
                        }
                    }
                }
                objAppointmentItem.RequiredAttendees = reqAtt;
                ((TORTEZA.SysMessagingItems.GenericMessageItem)objAppointmentItem).Attachments = new ArrayList();
                TORTEZA.SysMessagingItems.Attachment objAttachment;
                if (cal_EventEntry.Attachments != null && cal_EventEntry.Attachments.Count > 0)
                {
                    attachments = cal_EventEntry.Attachments;
                    if (attachments != null && attachments.Count > 0)
                    {
                        foreach (Google.Apis.Calendar.v3.Data.EventAttachment a in attachments)
                        {
                            objAttachment = new TORTEZA.SysMessagingItems.Attachment();
                            // Each attachment's bytes are fetched by FileId inside the loop. An
                            // exception here is not caught per attachment: it reaches the outer
                            // catch, so the later sections are skipped and the partial item is
                            // returned.
                            objAttachment.AsArray = GetCalFileData(a.FileId);
                            objAttachment.FileName = a.Title;
                            ((TORTEZA.SysMessagingItems.GenericMessageItem)objAppointmentItem).Attachments.Add(objAttachment);
                        }
                    }
                   
                }


                if (cal_EventEntry.Created != null)
                {
                    // Created is converted with Convert.ToDateTime, which parses it using the
                    // current culture.
                    objAppointmentItem.CreationTime = Convert.ToDateTime(cal_EventEntry.Created);

                }
                if (cal_EventEntry.Start != null)
                {
                    // A timed start is rebuilt from its year-to-second parts. Milliseconds are
                    // dropped, so 10:15:30.250 becomes 10:15:30, and the new value has
                    // DateTimeKind Unspecified. The zone name is copied separately into
                    // StartTimeZone.
                    int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;
                    if (cal_EventEntry.Start.DateTime != null)
                    {
                        DateTime dt = Convert.ToDateTime(cal_EventEntry.Start.DateTime);


                        year = Convert.ToDateTime(cal_EventEntry.Start.DateTime).Year;
                        month = Convert.ToDateTime(cal_EventEntry.Start.DateTime).Month;
                        day = Convert.ToDateTime(cal_EventEntry.Start.DateTime).Day;
                        hour = Convert.ToDateTime(cal_EventEntry.Start.DateTime).Hour;
                        minute = Convert.ToDateTime(cal_EventEntry.Start.DateTime).Minute;
                        second = Convert.ToDateTime(cal_EventEntry.Start.DateTime).Second;
                        objAppointmentItem.Start = new DateTime(year, month, day, hour, minute, second);
                        objAppointmentItem.StartTimeZone = cal_EventEntry.Start.TimeZone;


                    }
                    else if (cal_EventEntry.Start.Date != null)
                    {
                        // An all-day start is read by position from a yyyy-MM-dd string:
                        // characters 0–3 give the year, 5–6 the month and 8–9 the day, and the
                        // time is midnight. A string of another shape throws and goes to the outer
                        // catch.
                        year = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(0, 4));
                        month = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(5, 2));
                        day = Convert.ToInt32(cal_EventEntry.Start.Date.Substring(8, 2));
                        objAppointmentItem.Start = new DateTime(year, month, day);
                        objAppointmentItem.StartTimeZone = cal_EventEntry.Start.TimeZone;
                    }


                    

                }
                // End follows the same two paths as Start: a timed value rebuilt to whole seconds,
                // or an all-day date read by position.
                if (cal_EventEntry.End != null)
                {
                    int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;
                    if (cal_EventEntry.End.DateTime != null)
                    {
                        DateTime dt = Convert.ToDateTime(cal_EventEntry.End.DateTime);
                        year = Convert.ToDateTime(cal_EventEntry.End.DateTime).Year;
                        month = Convert.ToDateTime(cal_EventEntry.End.DateTime).Month;
                        day = Convert.ToDateTime(cal_EventEntry.End.DateTime).Day;
                        hour = Convert.ToDateTime(cal_EventEntry.End.DateTime).Hour;
                        minute = Convert.ToDateTime(cal_EventEntry.End.DateTime).Minute;
                        second = Convert.ToDateTime(cal_EventEntry.End.DateTime).Second;
                        objAppointmentItem.End = new DateTime(year, month, day, hour, minute, second);
                        objAppointmentItem.EndTimeZone = cal_EventEntry.End.TimeZone;
                    }
                    else if (cal_EventEntry.End.Date != null)
                    {
                        year = Convert.ToInt32(cal_EventEntry.End.Date.Substring(0, 4));
                        month = Convert.ToInt32(cal_EventEntry.End.Date.Substring(5, 2));
                        day = Convert.ToInt32(cal_EventEntry.End.Date.Substring(8, 2));
                        objAppointmentItem.End = new DateTime(year, month, day);
                        objAppointmentItem.EndTimeZone = cal_EventEntry.End.TimeZone;
                    }

                }
                // Each non-empty rule string is parsed by DDay.iCal. Every recognised frequency
                // replaces objCalRecurrence with a new object, so when several rule lines parse,
                // the last one wins, both for the recurrence object and for the item's
                // RecurrenceType.
                if ((cal_EventEntry.Recurrence != null) && (cal_EventEntry.Recurrence.Count > 0))
                {
                    try
                    {
                        // IsRecurring is set before any rule is parsed, so it stays true even if
                        // every rule line fails to parse.
                        objAppointmentItem.IsRecurring = true;
                        objCalRecurrence = new TORTEZA.SysMessagingItems.Recurrence();

                        recpat = null;
                        foreach (string sr in cal_EventEntry.Recurrence)
                        {
                            try
                            {
                                if (string.IsNullOrEmpty(sr))
                                {
                                    continue;
                                }
                                // A frequency other than daily, weekly, monthly or yearly matches
                                // no branch. It leaves objCalRecurrence as it already was,
                                // starting with the empty object created above, and still reaches
                                // the RecurrenceString and start-date lines below.
                                recpat = new DDay.iCal.RecurrencePattern(sr);

                                if (recpat.Frequency == DDay.iCal.FrequencyType.Daily)
                                {
                                    objCalRecurrence = new TORTEZA.SysMessagingItems.Recurrence();
                                    objCalRecurrence.m_RecurrencePattern = TORTEZA.SysMessagingItems.RecType.Daily;
                                    objAppointmentItem.RecurrenceType = Recur.Daily;
                                    
                                    objCalRecurrence.DailyRecurrence = new TORTEZA.SysMessagingItems.Daily();

                                    // Interval and Count are copied only when non-negative; a
                                    // negative value leaves the sub-object's own value unchanged.
                                    if (recpat.Interval >= 0)
                                    {
                                        objCalRecurrence.DailyRecurrence.Interval = recpat.Interval;
                                    }

                                    if (recpat.Count >= 0)
                                    {
                                        objCalRecurrence.DailyRecurrence.Occurrence = recpat.Count;
                                       
                                    }

                                    // An Until equal to DateTime.MinValue is treated as no end.
                                    // The end date is then flagged on the frequency sub-object,
                                    // while a real Until goes onto the Recurrence itself.
                                    if (recpat.Until != DateTime.MinValue)
                                    {
                                        objCalRecurrence.RecurrenceEndDate = recpat.Until;
                                    }
                                    else
                                    {
                                        objCalRecurrence.DailyRecurrence.NoEndDate = true;
                                    }
                                }
                                if (recpat.Frequency == DDay.iCal.FrequencyType.Weekly)
                                {
                                    objCalRecurrence = new TORTEZA.SysMessagingItems.Recurrence();
                                    objCalRecurrence.m_RecurrencePattern = TORTEZA.SysMessagingItems.RecType.Weekly;
                                    objAppointmentItem.RecurrenceType = Recur.Weekly;
                                    objCalRecurrence.WeeklyRecurrence = new TORTEZA.SysMessagingItems.Weekly();

                                    if (recpat.Interval >= 0)
                                    {
                                        objCalRecurrence.WeeklyRecurrence.Interval = recpat.Interval;
                                    }

                                    if (recpat.Count >= 0)
                                    {
                                        objCalRecurrence.WeeklyRecurrence.Occurrence = recpat.Count;
                                    }

                                    // Weekday names are appended with a trailing semicolon. If
                                    // WeekDays starts null or empty, a BYDAY of MO,WE gives
                                    // "Monday;Wednesday;".
                                    for (int i = 0; i < recpat.ByDay.Count; i++)
                                    {
                                        objCalRecurrence.WeeklyRecurrence.WeekDays = objCalRecurrence.WeeklyRecurrence.WeekDays + ((DayOfWeek)recpat.ByDay[i].DayOfWeek).ToString() + ";";
                                    }
                                    if (recpat.Until != DateTime.MinValue)
                                    {
                                        objCalRecurrence.RecurrenceEndDate = recpat.Until;
                                    }
                                    else
                                    {
                                        objCalRecurrence.WeeklyRecurrence.NoEndDate = true;
                                    }
                                }
                                if (recpat.Frequency == DDay.iCal.FrequencyType.Monthly)
                                {
                                    objCalRecurrence = new TORTEZA.SysMessagingItems.Recurrence();
                                    objCalRecurrence.m_RecurrencePattern = TORTEZA.SysMessagingItems.RecType.Monthly;
                                    objAppointmentItem.RecurrenceType = Recur.Monthly;
                                    objCalRecurrence.MonthlyRecurrence = new TORTEZA.SysMessagingItems.Monthly();

                                    if (recpat.Interval >= 0)
                                    {
                                        objCalRecurrence.MonthlyRecurrence.Interval = recpat.Interval;
                                    }

                                    if (recpat.Count >= 0)
                                    {
                                        objCalRecurrence.MonthlyRecurrence.Occurrence = recpat.Count;
                                    }

                                    for (int i = 0; i < recpat.ByMonthDay.Count; i++)
                                    {
                                    }

                                  

                                    // Weekdays of a monthly rule are kept in a weekly sub-object,
                                    // which the fresh Recurrence does not have yet.
                                    if (recpat.ByDay.Count > 0)
                                    {
                                        objCalRecurrence.WeeklyRecurrence = new TORTEZA.SysMessagingItems.Weekly();
                                    }
                                    // Only the weekday name of each BYDAY entry is read here; any
                                    // ordinal position attached to it in the rule is not stored.
                                    for (int i = 0; i < recpat.ByDay.Count; i++)
                                    {
                                        objCalRecurrence.WeeklyRecurrence.WeekDays = objCalRecurrence.WeeklyRecurrence.WeekDays + ((DayOfWeek)recpat.ByDay[i].DayOfWeek).ToString() + ";";
                                    }

                                    if (recpat.Until != DateTime.MinValue)
                                    {
                                        objCalRecurrence.RecurrenceEndDate = recpat.Until;
                                    }
                                    else
                                    {
                                        objCalRecurrence.MonthlyRecurrence.NoEndDate = true;
                                    }

                                }
                                if (recpat.Frequency == DDay.iCal.FrequencyType.Yearly)
                                {
                                    objCalRecurrence = new TORTEZA.SysMessagingItems.Recurrence();
                                    objCalRecurrence.m_RecurrencePattern = TORTEZA.SysMessagingItems.RecType.Yearly;
                                    objAppointmentItem.RecurrenceType = Recur.Yearly;
                                    objCalRecurrence.YearlyRecurrence = new TORTEZA.SysMessagingItems.Yearly();

                                    if (recpat.Interval >= 0)
                                    {
                                        objCalRecurrence.YearlyRecurrence.Interval = recpat.Interval;
                                    }

                                    if (recpat.Count >= 0)
                                    {
                                        objCalRecurrence.YearlyRecurrence.Occurrence = recpat.Count;
                                    }

                                    // Each pass overwrites MonthOfYearEnum, so only the last
                                    // BYMONTH entry remains, stored as its month number cast to
                                    // the Months enum.
                                    for (int i = 0; i < recpat.ByMonth.Count; i++)
                                    {
                                        objCalRecurrence.YearlyRecurrence.MonthOfYearEnum = (TORTEZA.SysMessagingItems.Months)recpat.ByMonth[i];
                                    }
                                    
                                    if (recpat.Until != DateTime.MinValue)
                                    {
                                        objCalRecurrence.RecurrenceEndDate = recpat.Until;
                                    }
                                    else
                                    {
                                        objCalRecurrence.YearlyRecurrence.NoEndDate = true;
                                    }
                                }                                

                                // RecurrenceString is the enum member name of the pattern, for
                                // example "Weekly". RecurrenceStartDate copies the item's Start,
                                // so the start section above must run before this one.
                                objAppointmentItem.RecurrenceString = objCalRecurrence.m_RecurrencePattern.ToString();
                                objCalRecurrence.RecurrenceStartDate = objAppointmentItem.Start;
                            }
                            catch (Exception ex)
                            {
                                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CalEventToAppointmentItem", ex);
                            }
                        }
                        // Set once, after every rule line has been processed. This is the last
                        // recurrence object built, or the empty one from the start of this block
                        // if no line matched a known frequency.
                        objAppointmentItem.RecurrenceObject = objCalRecurrence;
                        
                    }
                    catch (Exception ex)
                    {
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CalEventToAppointmentItem", ex);
                    }
                }

                //Handling Reminders

                IList<Google.Apis.Calendar.v3.Data.EventReminder> reminderOverrides;
                DDay.iCal.IAlarm alarm;
                // Only the reminder overrides are read. ReminderSet becomes true as soon as the
                // override list is non-empty, even if no override carries minutes.
                Google.Apis.Calendar.v3.Data.Event.RemindersData rem = cal_EventEntry.Reminders;
                if (rem != null)
                {
                    if (rem.Overrides != null)
                    {
                        reminderOverrides = rem.Overrides;
                        alarm = new DDay.iCal.Alarm();                        
                        

                        if (reminderOverrides != null && reminderOverrides.Count > 0)
                        {
                            objAppointmentItem.ReminderSet = true;
                            foreach (Google.Apis.Calendar.v3.Data.EventReminder r in reminderOverrides)
                            {
                                try
                                {
                                    string strMethod = r.Method;
                                    if (!string.IsNullOrEmpty(strMethod) && strMethod.ToLower() == "popup")
                                    {
                                        alarm.Action = DDay.iCal.AlarmAction.Display;
                                    }
                                    if (!string.IsNullOrEmpty(strMethod) && strMethod.ToLower() == "email")
                                    {
                                        alarm.Action = DDay.iCal.AlarmAction.Email;
                                    }
                                    // ReminderMinutesBeforeStart is overwritten by each override
                                    // that has minutes, so the last one wins. With popup at 10 and
                                    // email at 30, in that order, the item keeps 30.
                                    Nullable<int> min = r.Minutes;
                                    if (min != null)
                                    {
                                        int intMin = 0;
                                        intMin = Convert.ToInt32(min);
                                        // The trigger is a negative offset, so 10 minutes gives
                                        // -00:10:00, which is before the start.
                                        DDay.iCal.ITrigger trig = new DDay.iCal.Trigger(new TimeSpan(0, -intMin, 0));
                                        alarm.Trigger = trig;
                                        objAppointmentItem.ReminderMinutesBeforeStart = intMin;
                                    }


                                }
                                catch (Exception ex)
                                {
                                    m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CalEventToAppointmentItem", ex);
                                }

                            }
                        }

                    }
                }

                return objAppointmentItem;

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "CalEventToAppointmentItem", ex);
            }

            return objAppointmentItem;
        }

       /// <summary>
       /// Splits an iCalendar file into numbered files 1.ics, 2.ics and so on under f_DestPath, one
       /// event per file, and returns their paths in write order. The first file keeps the source's
       /// own header lines. Later files get a fixed three-line calendar header. Every file is
       /// closed off with END:VEVENT and END:VCALENDAR.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList readICS(string p_Path, string f_DestPath)
        {


            int count = 1;
            StreamReader str = null;
            StreamWriter text = null;
            ArrayList arr = new ArrayList();
            string sData = string.Empty;
            string existingData = string.Empty;
            string p_NewPath = string.Empty;
            try
            {
                // Files are named only by the counter and joined with a backslash, so StreamWriter
                // overwrites any earlier file of the same name in that folder.
                p_NewPath = f_DestPath + "\\" + count + ".ics";
                str = new StreamReader(p_Path);
                text = new StreamWriter(p_NewPath);
                // Concatenating with an empty string turns a null first line, from an empty
                // source, into "", so the loop below is skipped and 1.ics holds only the closing
                // lines.
                existingData = existingData + str.ReadLine();
                // Copying stops at the first END:VEVENT line, which is not copied because it is
                // added again below, or at an empty line or end of file, where ReadLine returns
                // null.
                while (!string.IsNullOrEmpty(existingData))
                {
                    if (!existingData.Equals("END:VEVENT"))
                    {
                        try
                        {
                            sData = sData + existingData + Environment.NewLine;
                            existingData = str.ReadLine();
                        }
                        catch (Exception ex)
                        {
                            m_objExceptionLogger.LogError("GMailDownloaderDataSource", "readICSreading ics file", ex);
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }

                }

                sData = sData + "END:VEVENT" + Environment.NewLine;
                sData = sData + "END:VCALENDAR" + Environment.NewLine;
                text.WriteLine(sData);
                text.Flush();
                text.Close();
                sData = string.Empty;
                arr.Add(p_NewPath);
                count++;
                // Each pass writes one more event file. It reads until END:VEVENT or
                // END:VCALENDAR, and the stopping line itself is not copied.
                while (!str.EndOfStream)
                {
                    try
                    {
                        
                        
                        sData = string.Empty;
                        p_NewPath = string.Empty;
                        p_NewPath = f_DestPath + "\\" + count + ".ics";
                        text = new StreamWriter(p_NewPath);         
                        existingData = string.Empty;
                        sData = sData + "BEGIN:VCALENDAR" + Environment.NewLine;
                        sData = sData + "VERSION:2.0" + Environment.NewLine;
                        // These header lines are fixed text and are not taken from the source
                        // file.
                        sData = sData + "PRODID:-//ddaysoftware.com//NONSGML DDay.iCal 1.0//EN)" + Environment.NewLine;
                        existingData = existingData + str.ReadLine();
                        
                        // ReadLine returns null at end of file, and calling Equals on it throws.
                        // That exception is logged by the catch below, and the outer loop then
                        // ends because the stream is at its end.
                        while (!(existingData.Equals("END:VEVENT") || (existingData.Equals("END:VCALENDAR"))))
                        {
                            sData = sData + existingData + Environment.NewLine;
                            existingData = str.ReadLine();

                        }
                        sData = sData + "END:VEVENT" + Environment.NewLine;
                        sData = sData + "END:VCALENDAR" + Environment.NewLine;
                        text.WriteLine(sData);
                        text.Flush();
                        text.Close();
                        arr.Add(p_NewPath);
                        count++;
                    }
                    catch (Exception ex)
                    {
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "readICS", ex);
                    }

                }
            }
            catch(Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "readICS", ex);
            }
            finally
            {
                // The finally block closes the reader and the most recent writer. Earlier writers
                // are closed inside the loops as each file is finished.
                if (str != null)
                {
                    str.Close();
                    str.Dispose();
                    str = null;
                }
                if (text != null)
                {
                    text.Close();
                    text = null;
                }
            }
            return arr;

        }

       /// <summary>
       /// Returns p_FilePath when no file exists there. Otherwise it tries name(1).ext, name(2).ext
       /// and upward until a free name is found, so with report.pdf and report(1).pdf taken the
       /// result is report(2).pdf. There is no upper bound on the count, and any exception is
       /// swallowed, returning the original path.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private string getFileName(string p_FilePath)
        {
            int count = 1;
            string p_NewFilePath = p_FilePath;
            string extension = null;
            string fileNameWOExt = null;
            string directoryPath = null;

            try
            {
                fileNameWOExt = Path.GetFileNameWithoutExtension(p_FilePath);
                extension = Path.GetExtension(p_FilePath);
                directoryPath = Path.GetDirectoryName(p_FilePath);
                if (File.Exists(p_NewFilePath))
                {

                    string p_TempFilePath = p_FilePath;
                    while (File.Exists(p_TempFilePath))
                    {
                        p_TempFilePath = directoryPath + @"\" + fileNameWOExt + "(" + count + ")" + extension;
                        count++;
                    }

                    p_NewFilePath = p_TempFilePath;
                }
            }
            catch (Exception)
            {

            }
            return p_NewFilePath;

        }

       /// <summary>
       /// Builds a Calendar v3 service from m_UserCredentials, stores it in m_objCalendarService
       /// and returns it. On failure it logs the message and stack trace and returns whatever the
       /// field held before.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private Google.Apis.Calendar.v3.CalendarService createCalendarService(string p_strUserName)
        {
            try
            {
                m_objCalendarService = new Google.Apis.Calendar.v3.CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
                {
                    HttpClientInitializer = m_UserCredentials,
                    ApplicationName = ""
                });

                if (m_objCalendarService != null)
                {
                    m_objExceptionLogger.LogInformation(p_strUserName + "=> Calendar Service is created.");
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "createCalendarService", ex.Message);
                m_objExceptionLogger.LogError("Stack Trace", null, ex.StackTrace);
            }
            return m_objCalendarService;
        }

       /// <summary>
       /// Downloads a Drive file by HTTP byte ranges of about 10 MB, appending each range to
       /// f_File_Desti_Path. The URL comes from p_FileItem.DownloadUrl. AddRange is inclusive, so
       /// the first request covers bytes 0–10,000,000. For a 25,000,000-byte file the ranges are
       /// 0–10,000,000, then 10,000,001–20,000,001, then 20,000,002–25,000,000, and the last range
       /// ends the loop.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private void downloadLargeFiles(string downloadlink, Google.Apis.Drive.v2.Data.File p_FileItem, string f_File_Desti_Path)
        {

            try
            {

                long? fileSize = p_FileItem.FileSize;
                long from = 0;
                long to = 10000000;
                ArrayList downloadFilePath = new ArrayList();
                byte[] dataArray = null;
                bool isFlushFileToDrive = false;
                HttpWebRequest downloadReq = null;
                HttpWebResponse downloadRes = null;
                Stream responseStream = null;               
                Google.Apis.Auth.OAuth2.Responses.TokenResponse p_TokenResponse = m_UserCredentials.Token;
                // OpenOrCreate starts writing at offset 0 of any existing file. The stream is
                // closed, and the document recorded, only when the last range has been written.
                FileStream fs = new FileStream(f_File_Desti_Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

                bool isLarge = true;
                while (isFlushFileToDrive==false)
                    {
                        try
                        {
                            // Each pass stops the download when the network check fails (setting
                            // m_ISNetworkNotAvailable) or when m_bPause is set. If
                            // m_ISTimerElapsed is set, the flag is cleared, RestartServiceObject
                            // must succeed, and the token is read again from m_UserCredentials.
                            if (CheckForInternetConnection() == false)
                            {
                                m_ISNetworkNotAvailable = true;
                            break;
                            }
                            if (m_bPause==true)
                            {
                                break;
                            }
                            if (m_ISTimerElapsed)
                            {
                                m_ISTimerElapsed = false;
                                if (RestartServiceObject() == false)
                                {
                                    break;
                                }
                                p_TokenResponse = m_UserCredentials.Token;

                            }
                            downloadReq = (HttpWebRequest)WebRequest.Create(new Uri(p_FileItem.DownloadUrl));
                            // The header is the token type and the access token joined by a space,
                            // for example "Bearer" followed by the token.
                            downloadReq.Headers.Add("Authorization", p_TokenResponse.TokenType + " " + p_TokenResponse.AccessToken);
                            downloadReq.AddRange(from, to);
                            downloadReq.KeepAlive = true;
                            // ReadWriteTimeout is in milliseconds, so 2,500,000 is about 41.7
                            // minutes for reading one range.
                            downloadReq.ReadWriteTimeout = 2500000;
                            downloadRes = (HttpWebResponse)downloadReq.GetResponse();
                            // Any status other than 206 Partial Content writes nothing and leaves
                            // from and to unchanged, so the next pass asks for the same range
                            // again.
                            if (downloadRes.StatusCode == HttpStatusCode.PartialContent)
                            {
                                if (CheckForInternetConnection() == false)
                                {
                                    m_ISNetworkNotAvailable = true;
                                break;
                                }
                                responseStream = downloadRes.GetResponseStream();
                                // The whole range, up to about 10 MB, is buffered in memory before
                                // it is written. Writes happen in order, so the file position
                                // stays equal to from.
                                using (MemoryStream bufferStream = new MemoryStream())
                                {
                                        dataArray = null;
                                        responseStream.CopyTo(bufferStream);
                                        dataArray = bufferStream.ToArray();
                                        fs.Write(dataArray, 0, dataArray.Length);
                                        dataArray = null;
                                        bufferStream.Close();
                                        bufferStream.Dispose();
                                
                                }
                                if (isLarge == false)
                                {
                                    isFlushFileToDrive = true;
                                    break;
                                }
                                // Ranges advance by 10,000,001 bytes. Once the new end reaches
                                // FileSize, it is clamped to FileSize and marked as the last
                                // range. For a 5,000,000-byte file, after the first range from is
                                // 10,000,001, which is already past FileSize, so the download ends
                                // with no second request.
                                from = to + 1;
                                to = from + 10000000;
                                if (fileSize <= to)
                                {
                                    to = (long)fileSize;
                                    isLarge = false;
                                    if (fileSize <= from)
                                    {
                                        isFlushFileToDrive = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        DriveInfo d = new DriveInfo(Path.GetPathRoot(f_File_Desti_Path));
                        // This is integer division, so the value is whole megabytes rounded down.
                        // For example, 15,728,639 free bytes gives 14. Below 10 MB the m_DriveFull callback
                        // is told, with the user name.
                        float availble_space_in_MB = d.AvailableFreeSpace / 1048576;
                        if (availble_space_in_MB < 10)
                        {
                            if (m_DriveFull != null)
                            {
                                m_DriveFull(this.m_UserName);
                            }

                        }
                        m_objExceptionLogger.LogError("GMailDownloaderDataSource", "downloadLargeFiles", ex);
                            break;
                        }
                    }
                // On completion the file id goes into both m_DocumentIDList and
                // m_ArrDocumentEntry, and the running document count is incremented and passed to
                // DocumentEntryFound.
                if (isFlushFileToDrive == true)
                {
                    fs.Close();
                    fs = null;
                    m_DocumentIDList.Add(p_FileItem.Id);
                    m_objiDocCount++;
                    DocumentEntryFound(m_objiDocCount, 4);
                    m_ArrDocumentEntry.Add(p_FileItem.Id);
                }
               
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "downloadLargeFiles", ex);
            }
        }

       /// <summary>
       /// Stores the user name and password from the credentials, clears the domain, caches the
       /// characters that are invalid in file names, and sets the download folder to the user's
       /// destination folder plus "Documents", creating it if needed. The download call sits after
       /// the catch, so it runs even if this setup threw.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllDocuments(ClsSourceCredentials p_objSourceCredentials)
        {

            try
            {
                m_UserName = ((ClsSourceCredentials)p_objSourceCredentials).STR_USER_NAME;
                m_Password = ((ClsSourceCredentials)p_objSourceCredentials).STR_USER_PASSWORD;
                m_strDomain = "";


                m_objInvalidCharArray = System.IO.Path.GetInvalidFileNameChars();

                m_strDownloadFolder = m_strDestinationFolderPathWithUser;

                m_bMaintainRevisions = false;
                // Create the folder path where the documents will be downloaded
                m_strDownloadFolder = System.IO.Path.Combine(m_strDownloadFolder, "Documents");
                if (!System.IO.Directory.Exists(m_strDownloadFolder))
                {
                    System.IO.Directory.CreateDirectory(m_strDownloadFolder);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "GetAllDocuments", ex);
            }

            DownloadDocs(m_strDownloadFolder);
        }

       [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DownloadDocs()
        {
        }

       /// <summary>
       /// Returns a free path by trying the name before the last dot plus "(n)." and strExt, so
       /// strExt is expected without a leading dot. For a.txt with a.txt taken, the result is
       /// a(1).txt. If the path has no dot, Substring throws on every pass and the original path is
       /// returned. After 999 tries the last candidate built is returned without being checked.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFilePath(string sDownloadFilePath, string strExt)
        {
            string sModDownloadFilePath = sDownloadFilePath;
            for (int iTmpCnt = 1; iTmpCnt < 1000; iTmpCnt++)
            {
                try
                {
                    if (File.Exists(sModDownloadFilePath))
                    {
                        sModDownloadFilePath = sDownloadFilePath.Substring(0, sDownloadFilePath.LastIndexOf('.')) + "(" + iTmpCnt + ")." + strExt;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    MessageClass.m_objLogFile.Error("Documents Class -> DownloadDocs() Error while cheching file exist or not Due to:-  " + ex.Message);
                    MessageClass.m_objLogFile.Error(Environment.NewLine + "Stack Strace :: " + ex.StackTrace);
                }
            }
            MessageClass.m_objAppLogFile.Error("DocumentLog:-  GMailDownloaderDataSource-->GetFilePath  Sucessfullu Out.");
            return sModDownloadFilePath;
        }


       [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessTheFeedForFindingDocuments()
        {
        }

       /// <summary>
       /// Appends one CSV row of user name, item name and reason to MailSkipError.csv in
       /// MessageClass.sDestination, writing the header row first when the file is new. Fields are
       /// joined with commas as passed, with no quoting or escaping.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        internal void writeToFile(string UserName, string DocumentName, string reason, bool isMail)
        {
            try
            {
                TextWriter mailFile = null;
                string mailFilepath = null;
                mailFilepath = MessageClass.sDestination;
                mailFilepath += "\\MailSkipError.csv";
                if (!File.Exists(mailFilepath))
                {
                    mailFile = new StreamWriter(mailFilepath);
                    mailFile.WriteLine("UserName,Document Name,Reason");
                }
                else
                {
                    mailFile = new StreamWriter(mailFilepath, true);
                }
                mailFile.WriteLine(UserName + "," + DocumentName + "," + reason);
                mailFile.Flush();
                mailFile.Close();

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "writeToFile", ex);
            }

        }

       /// <summary>
       /// Same as the overload above, but writes to DocumentsError.csv.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        internal void writeToFile(string UserName, string DocumentName, string reason)
        {
            try
            {
                TextWriter mailFile = null;
                string mailFilepath = null;
                mailFilepath = MessageClass.sDestination;
                mailFilepath += "\\DocumentsError.csv";
                if (!File.Exists(mailFilepath))
                {
                    mailFile = new StreamWriter(mailFilepath);
                    mailFile.WriteLine("UserName,Document Name,Reason");
                }
                else
                {
                    mailFile = new StreamWriter(mailFilepath, true);
                }
                mailFile.WriteLine(UserName + "," + DocumentName + "," + reason);
                mailFile.Flush();
                mailFile.Close();

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError("GMailDownloaderDataSource", "writeToFile", ex);
            }

        }

       /// <summary>
       /// Creates a Documents object with the revisions option, routes its OnDocEvent to
       /// DocumentEntryFound so its progress reaches this class's subscribers, and then calls
       /// DownloadDocs.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllDocuments(ClsSourceCredentials p_objSourceCredentials, ClsGMailDownLoadOptions p_objGMailDownLoadOption)
        {
            bool ISRIVISIONS = p_objGMailDownLoadOption.ISRIVISIONS;
            Documents p_objDocuments = new Documents(p_objSourceCredentials, ISRIVISIONS);

            p_objDocuments.OnDocEvent += new Documents.OnDocEventCreated(DocumentEntryFound);
            DownloadDocs();
        }

       /// <summary>
       /// Raises m_EntryFound with the count, the GMAIL_DOCUMENTS download type and this source's
       /// user name. Without a subscriber nothing happens, and exceptions thrown by handlers are
       /// swallowed so the download keeps going.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
        private void DocumentEntryFound(int iCount, double rate)
        {
            try
            {
                if (m_EntryFound != null)
                {
                    GoogleMailDownloaderDataSource.Events.OnEntryFoundEventArgs DownloadEntryFoundEvent = new GoogleMailDownloaderDataSource.Events.OnEntryFoundEventArgs(iCount, (DataSourceCommon.DOWNLOAD_TYPE)DOWNLOAD_TYPE.GMAIL_DOCUMENTS, this.m_UserName);
                    m_EntryFound(this, DownloadEntryFoundEvent);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
