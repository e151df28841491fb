// Part of the stand-in for the DDay.iCal library (not served): writes an iCalendar as RFC 5545
// text, with escaped values and lines folded at 75 octets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DDay.iCal.Serialization.iCalendar
{
    /// <summary>
    /// Builds the whole calendar as one string of CRLF-ended lines, then writes it as UTF-8 without
    /// a byte order mark. Each event gives only the properties listed in SerializeToString, in a
    /// fixed order, with its alarms nested inside it. Every value is escaped before its line is
    /// folded.
    /// </summary>
    public class iCalendarSerializer
    {
        public void Serialize(DDay.iCal.iCalendar calendar, string filename)
        {
            File.WriteAllText(filename, SerializeToString(calendar), new UTF8Encoding(false));
        }

        public string SerializeToString(DDay.iCal.iCalendar calendar)
        {
            List<string> lines = new List<string> { "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//GMailBackup//DDay.iCal stand-in//EN" };
            foreach (Event item in calendar.Events)
            {
                lines.Add("BEGIN:VEVENT");
                Add(lines, "UID", item.UID);
                // DTSTAMP is the time of serializing, so two runs over the same calendar give
                // different text.
                lines.Add("DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'"));
                Add(lines, "CREATED", item.Created);
                Add(lines, "DTSTART", item.Start);
                Add(lines, "DTEND", item.End);
                Add(lines, "RECURRENCE-ID", item.RecurrenceID);
                Add(lines, "SUMMARY", item.Summary);
                Add(lines, "DESCRIPTION", item.Description);
                Add(lines, "LOCATION", item.Location);
                Add(lines, "CLASS", item.Class == null ? null : item.Class.ToUpperInvariant());
                if (item.Url != null) lines.Add("URL:" + item.Url.AbsoluteUri);
                if (item.Status != null) lines.Add("STATUS:" + item.Status.Value.ToString().ToUpperInvariant());
                if (item.Organizer != null) lines.Add("ORGANIZER:" + item.Organizer.Value);
                foreach (Attendee attendee in item.Attendees)
                    lines.Add("ATTENDEE:" + attendee.Value.OriginalString);
                foreach (RecurrencePattern rule in item.RecurrenceRules.Cast<RecurrencePattern>())
                    lines.Add("RRULE:" + (rule.Until == DateTime.MinValue || rule.Value.Contains("UNTIL=") ? rule.Value : rule.Value + ";UNTIL=" + rule.Until.ToString("yyyyMMdd'T'HHmmss")));
                foreach (Attachment attachment in item.Attachments)
                {
                    string parameters = String.Concat(attachment.Parameters.AllKeys.Select(k => ";" + k + "=" + attachment.Parameters[k]));
                    lines.Add("ATTACH;ENCODING=BASE64;VALUE=BINARY" + parameters + ":" + Convert.ToBase64String(attachment.Data ?? new byte[0]));
                }
                foreach (IAlarm alarm in item.Alarms)
                {
                    lines.Add("BEGIN:VALARM");
                    lines.Add("ACTION:" + alarm.Action.ToString().ToUpperInvariant());
                    if (alarm.Trigger != null) lines.Add("TRIGGER:" + Duration(alarm.Trigger.Duration));
                    lines.Add("DESCRIPTION:" + Escape(item.Summary ?? "Reminder"));
                    lines.Add("END:VALARM");
                }
                lines.Add("END:VEVENT");
            }
            lines.Add("END:VCALENDAR");
            return String.Concat(lines.Select(l => Fold(l) + "\r\n"));
        }

        private static void Add(List<string> lines, string name, string value)
        {
            if (value != null) lines.Add(name + ":" + Escape(value));
        }

        private static void Add(List<string> lines, string name, iCalDateTime value)
        {
            if (value == null) return;
            string zone = String.IsNullOrEmpty(value.TZID) ? "" : ";TZID=" + value.TZID;
            lines.Add(value.HasTime
                ? name + zone + ":" + value.Value.ToString("yyyyMMdd'T'HHmmss") + (value.Value.Kind == DateTimeKind.Utc && zone == "" ? "Z" : "")
                : name + ";VALUE=DATE:" + value.Value.ToString("yyyyMMdd"));
        }

        /// <summary>A duration: "-PT15M" is fifteen minutes before.</summary>
        private static string Duration(TimeSpan span)
        {
            TimeSpan length = span.Duration();
            return (span < TimeSpan.Zero ? "-" : "") + "P" + (length.Days > 0 ? length.Days + "D" : "") + "T" + length.Hours + "H" + length.Minutes + "M" + length.Seconds + "S";
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

        /// <summary>Folds a content line: at most 75 octets a line, continuation lines start with a space.</summary>
        private static string Fold(string line)
        {
            StringBuilder folded = new StringBuilder();
            int octets = 0;
            foreach (char c in line)
            {
                int size = Encoding.UTF8.GetByteCount(c.ToString());
                if (octets + size > 75)
                {
                    folded.Append("\r\n ");
                    octets = 1;
                }
                folded.Append(c);
                octets += size;
            }
            return folded.ToString();
        }
    }
}
