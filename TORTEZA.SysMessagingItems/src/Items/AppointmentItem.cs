using System;
using DataSourceCommon;

namespace TORTEZA.SysMessagingItems
{
    public enum RecType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly
    }

    public enum Months
    {
        January = 1, February, March, April, May, June, July, August, September, October, November, December
    }

    /// <summary>
    /// A calendar entry: its subject, people, place, times and zones, reminder and recurrence, and
    /// the .ics file it was read from.
    /// </summary>
    [Serializable]
    public class AppointmentItem : GenericMessageItem
    {
        public AppointmentItem()
        {
            m_objIPMClassType = IPMClassType.Appointment;
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public string Organizer { get; set; }
        public string Location { get; set; }
        public string RequiredAttendees { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime Start { get; set; }
        public string StartTimeZone { get; set; }
        public DateTime End { get; set; }
        public string EndTimeZone { get; set; }
        public bool IsRecurring { get; set; }
        public Recur RecurrenceType { get; set; }
        public string RecurrenceString { get; set; }
        public Recurrence RecurrenceObject { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public string ICSPath { get; set; }
    }

    /// <summary>
    /// How an entry recurs: the pattern, with the details of that pattern, and its dates.
    /// </summary>
    [Serializable]
    public class Recurrence
    {
        public RecType m_RecurrencePattern;
        public Daily DailyRecurrence;
        public Weekly WeeklyRecurrence;
        public Monthly MonthlyRecurrence;
        public Yearly YearlyRecurrence;
        public DateTime RecurrenceStartDate;
        public DateTime RecurrenceEndDate;
    }

    /// <summary>Every Interval days, Occurrence times (or with no end date).</summary>
    [Serializable]
    public class Daily
    {
        public int Interval;
        public int Occurrence;
        public bool NoEndDate;
    }

    /// <summary>Every Interval weeks on the WeekDays (names separated by ';').</summary>
    [Serializable]
    public class Weekly : Daily
    {
        public string WeekDays;
    }

    [Serializable]
    public class Monthly : Daily
    {
    }

    [Serializable]
    public class Yearly : Daily
    {
        public Months MonthOfYearEnum;
    }
}
