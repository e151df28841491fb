// Stand-in for the DDay.iCal library (not served): the members the project calls. The objects
// hold an iCalendar's calendar, events, attendees, attachments, recurrence rules and alarms, and
// iCalendarSerializer writes them as iCalendar (RFC 5545) text.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace DDay.iCal
{
    public enum EventStatus { Tentative, Confirmed, Cancelled }

    public enum AlarmAction { Audio, Display, Email, Procedure }

    public class iCalendar
    {
        public IList<Event> Events { get; } = new List<Event>();

        /// <summary>A new component of the calendar.</summary>
        public T Create<T>() where T : Event, new()
        {
            T component = new T();
            Events.Add(component);
            return component;
        }
    }

    public class Event
    {
        public string UID { get; set; } = Guid.NewGuid().ToString();
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Class { get; set; }
        public Uri Url { get; set; }
        public EventStatus? Status { get; set; }
        public Organizer Organizer { get; set; }
        public iCalDateTime Created { get; set; }
        public iCalDateTime Start { get; set; }
        public iCalDateTime End { get; set; }
        public iCalDateTime RecurrenceID { get; set; }
        public IList<Attendee> Attendees { get; } = new List<Attendee>();
        public IList<Attachment> Attachments { get; } = new List<Attachment>();
        public IList<IRecurrencePattern> RecurrenceRules { get; } = new List<IRecurrencePattern>();
        public IList<IAlarm> Alarms { get; } = new List<IAlarm>();
    }

    public class Organizer
    {
        public Organizer(string value) { Value = value; }
        public string Value { get; private set; }
    }

    public class Attendee
    {
        public Attendee(Uri value) { Value = value; }
        public Uri Value { get; private set; }
    }

    public class Attachment
    {
        public byte[] Data { get; set; }
        public NameValueCollection Parameters { get; } = new NameValueCollection();
    }

    /// <summary>A date, or a date and time, in the zone TZID names (floating without one).</summary>
    public class iCalDateTime
    {
        public iCalDateTime(DateTime value) : this(value, true) { }
        public iCalDateTime(int year, int month, int day, int hour, int minute, int second) : this(new DateTime(year, month, day, hour, minute, second), true) { }
        public iCalDateTime(int year, int month, int day) : this(new DateTime(year, month, day), false) { }

        private iCalDateTime(DateTime value, bool hasTime)
        {
            Value = value;
            HasTime = hasTime;
        }

        public DateTime Value { get; private set; }
        public bool HasTime { get; private set; }
        public string TZID { get; set; }

        /// <summary>Whether the value is in UTC, which the text marks with a trailing Z.</summary>
        public bool IsUniversalTime
        {
            get { return Value.Kind == DateTimeKind.Utc; }
            set { Value = DateTime.SpecifyKind(Value, value ? DateTimeKind.Utc : DateTimeKind.Local); }
        }
    }

    public enum FrequencyType { None, Secondly, Minutely, Hourly, Daily, Weekly, Monthly, Yearly }

    /// <summary>A weekday of a BYDAY list, with its offset ("-1FR", the last Friday).</summary>
    public class WeekDay
    {
        public DayOfWeek DayOfWeek { get; set; }
        public int Offset { get; set; }
    }

    public interface IRecurrencePattern
    {
        FrequencyType Frequency { get; }
        int Interval { get; }
        int Count { get; }
        DateTime Until { get; set; }
        IList<WeekDay> ByDay { get; }
        IList<int> ByMonthDay { get; }
        IList<int> ByMonth { get; }
    }

    /// <summary>
    /// A recurrence rule, read from its RRULE text ("FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,WE", with or
    /// without "RRULE:"). Interval and Count are -1 when the rule leaves them out.
    /// </summary>
    public class RecurrencePattern : IRecurrencePattern
    {
        private static readonly string[] s_days = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

        public RecurrencePattern(string value)
        {
            Value = value.StartsWith("RRULE:", StringComparison.OrdinalIgnoreCase) ? value.Substring(6) : value;
            Interval = Count = -1;
            foreach (string part in Value.Split(';'))
            {
                string[] pair = part.Split('=');
                if (pair.Length != 2) continue;
                string name = pair[0].Trim().ToUpperInvariant(), item = pair[1].Trim();
                if (name == "FREQ") Frequency = (FrequencyType)Enum.Parse(typeof(FrequencyType), item, true);
                else if (name == "INTERVAL") Interval = int.Parse(item);
                else if (name == "COUNT") Count = int.Parse(item);
                else if (name == "UNTIL") Until = DateTime.ParseExact(item.TrimEnd('Z'), item.Contains("T") ? "yyyyMMdd'T'HHmmss" : "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                else if (name == "BYMONTHDAY") ByMonthDay = item.Split(',').Select(int.Parse).ToList();
                else if (name == "BYMONTH") ByMonth = item.Split(',').Select(int.Parse).ToList();
                else if (name == "BYDAY") ByDay = item.Split(',').Select(d => new WeekDay
                {
                    DayOfWeek = (DayOfWeek)Array.IndexOf(s_days, d.Substring(d.Length - 2).ToUpperInvariant()),
                    Offset = d.Length > 2 ? int.Parse(d.Substring(0, d.Length - 2)) : 0
                }).ToList();
            }
        }

        public string Value { get; private set; }
        public FrequencyType Frequency { get; private set; }
        public int Interval { get; private set; }
        public int Count { get; private set; }
        public DateTime Until { get; set; }
        public IList<WeekDay> ByDay { get; private set; } = new List<WeekDay>();
        public IList<int> ByMonthDay { get; private set; } = new List<int>();
        public IList<int> ByMonth { get; private set; } = new List<int>();
    }

    /// <summary>
    /// The recurring event an instance belongs to. Its ID ("eventid_20260310T090000Z") ends with
    /// the instance's original start, which is the instance's RECURRENCE-ID.
    /// </summary>
    public class RecurringComponent
    {
        /// <summary>
        /// The argument is read as an instance ID. Text after its last underscore, as
        /// yyyyMMddTHHmmssZ or yyyyMMdd, becomes RecurrenceID, with HasTime true even for the
        /// date-only form. A null ID, or one that fits neither form, leaves RecurrenceID null.
        /// DDay.iCal's RecurringComponent(string) takes the component's name instead.
        /// </summary>
        public RecurringComponent(string recurringEventId)
        {
            int mark = (recurringEventId ?? "").LastIndexOf('_');
            DateTime start;
            if (mark >= 0 && DateTime.TryParseExact(recurringEventId.Substring(mark + 1), new[] { "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd" },
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out start))
                RecurrenceID = new iCalDateTime(start);
        }

        public iCalDateTime RecurrenceID { get; private set; }
    }

    public interface ITrigger
    {
        TimeSpan Duration { get; }
    }

    /// <summary>An alarm's trigger: its offset from the event's start.</summary>
    public class Trigger : ITrigger
    {
        public Trigger(TimeSpan duration) { Duration = duration; }
        public TimeSpan Duration { get; private set; }
    }

    public interface IAlarm
    {
        AlarmAction Action { get; set; }
        ITrigger Trigger { get; set; }
    }

    public class Alarm : IAlarm
    {
        public AlarmAction Action { get; set; } = AlarmAction.Display;
        public ITrigger Trigger { get; set; }
    }
}
