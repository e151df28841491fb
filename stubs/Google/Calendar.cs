// Stand-in for the Google.Apis.Calendar.v3 package (not served): the members the project calls.
// A user's calendars are the files <user>/calendars/<calendar id>.json of the test domain, each
// a calendar in the API's JSON: {"summary": ..., "items": [events as the API gives them]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Google.Standins;

namespace Google.Apis.Calendar.v3
{
    /// <summary>
    /// Serves the calendar resources from the signed-in user's folder instead of the network. The
    /// constructor fixes that folder, each resource hands it to its requests, and Execute reads the
    /// matching JSON file. A missing calendar file raises a not-found GoogleApiException. Listing
    /// calendars names them by file, in ordinal order, and listing events returns the file's items
    /// as one page.
    /// </summary>
    public class CalendarService : IDisposable
    {
        public static class Scope
        {
            public const string Calendar = "https://www.googleapis.com/auth/calendar";
        }

        public CalendarService(BaseClientService.Initializer initializer)
        {
            string folder = Path.Combine(DomainFolder.User(SignedInUser.Of(initializer)), "calendars");
            CalendarList = new CalendarListResource(folder);
            Calendars = new CalendarsResource(folder);
            Events = new EventsResource(folder);
        }

        public CalendarListResource CalendarList { get; private set; }
        public CalendarsResource Calendars { get; private set; }
        public EventsResource Events { get; private set; }

        /// <summary>
        /// Does nothing here, unlike the library's service, which disposes its HTTP client.
        /// </summary>
        public void Dispose() { }

        internal static string CalendarFile(string folder, string calendarId)
        {
            string path = Path.Combine(folder, calendarId + ".json");
            if (!System.IO.File.Exists(path))
                throw new GoogleApiException("Calendar", "Not Found: " + calendarId) { HttpStatusCode = System.Net.HttpStatusCode.NotFound };
            return path;
        }
    }

    public class CalendarListResource
    {
        private readonly string m_folder;
        internal CalendarListResource(string folder) { m_folder = folder; }

        public ListRequest List() { return new ListRequest(m_folder); }

        public class ListRequest
        {
            private readonly string m_folder;
            internal ListRequest(string folder) { m_folder = folder; }

            public CalendarList Execute()
            {
                IEnumerable<string> files = Directory.Exists(m_folder) ? Directory.GetFiles(m_folder, "*.json").OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
                // Entries carry only the Id taken from the file name; the other fields the API
                // fills, such as the summary, are left unset.
                return new CalendarList { Items = files.Select(f => new CalendarListEntry { Id = Path.GetFileNameWithoutExtension(f) }).ToList() };
            }
        }
    }

    public class CalendarsResource
    {
        private readonly string m_folder;
        internal CalendarsResource(string folder) { m_folder = folder; }

        public GetRequest Get(string calendarId) { return new GetRequest(m_folder, calendarId); }

        public class GetRequest
        {
            private readonly string m_folder, m_calendarId;
            internal GetRequest(string folder, string calendarId) { m_folder = folder; m_calendarId = calendarId; }

            public Data.Calendar Execute()
            {
                Data.Calendar calendar = DomainFolder.ReadJson<Data.Calendar>(CalendarService.CalendarFile(m_folder, m_calendarId));
                calendar.Id = m_calendarId;
                return calendar;
            }
        }
    }

    public class EventsResource
    {
        private readonly string m_folder;
        internal EventsResource(string folder) { m_folder = folder; }

        public ListRequest List(string calendarId) { return new ListRequest(m_folder, calendarId); }

        public class ListRequest
        {
            private readonly string m_folder, m_calendarId;
            internal ListRequest(string folder, string calendarId) { m_folder = folder; m_calendarId = calendarId; }

            /// <summary>The page to list; a calendar file is listed whole, as one page.</summary>
            public string PageToken { get; set; }

            public Events Execute()
            {
                Events events = DomainFolder.ReadJson<Events>(CalendarService.CalendarFile(m_folder, m_calendarId));
                events.Items = events.Items ?? new List<Event>();
                return events;
            }
        }
    }
}

namespace Google.Apis.Calendar.v3.Data
{
    public class CalendarList
    {
        public IList<CalendarListEntry> Items { get; set; }
    }

    public class CalendarListEntry
    {
        public string Id { get; set; }
    }

    public class Calendar
    {
        public string Id { get; set; }
        public string Summary { get; set; }
    }

    public class Events
    {
        public string Summary { get; set; }
        public string NextPageToken { get; set; }
        public IList<Event> Items { get; set; }
    }

    public class Event
    {
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string Location { get; set; }
        public string Visibility { get; set; }
        public string HtmlLink { get; set; }
        public string ICalUID { get; set; }
        public string RecurringEventId { get; set; }
        public DateTime? Created { get; set; }
        public CreatorData Creator { get; set; }
        public EventDateTime Start { get; set; }
        public EventDateTime End { get; set; }
        public IList<string> Recurrence { get; set; }
        public IList<EventAttendee> Attendees { get; set; }
        public IList<EventAttachment> Attachments { get; set; }
        public RemindersData Reminders { get; set; }
        public bool? AnyoneCanAddSelf { get; set; }
        public bool? AttendeesOmitted { get; set; }
        public bool? EndTimeUnspecified { get; set; }
        public bool? PrivateCopy { get; set; }
        public string ColorId { get; set; }
        public int? Sequence { get; set; }
        public EventDateTime OriginalStartTime { get; set; }
        public SourceData Source { get; set; }
        public ExtendedPropertiesData ExtendedProperties { get; set; }

        public class SourceData
        {
            public string Title { get; set; }
            public string Url { get; set; }
        }

        public class ExtendedPropertiesData
        {
            [Newtonsoft.Json.JsonProperty("private")]
            public IDictionary<string, string> Private__ { get; set; }
            public IDictionary<string, string> Shared { get; set; }
        }

        public class CreatorData
        {
            public string Email { get; set; }
        }

        public class RemindersData
        {
            public IList<EventReminder> Overrides { get; set; }
        }
    }

    public class EventDateTime
    {
        public DateTime? DateTime { get; set; }
        public string Date { get; set; }
        public string TimeZone { get; set; }
    }

    public class EventAttendee
    {
        public string Email { get; set; }
    }

    public class EventAttachment
    {
        public string FileId { get; set; }
        public string Title { get; set; }
    }

    public class EventReminder
    {
        public string Method { get; set; }
        public int? Minutes { get; set; }
    }
}
