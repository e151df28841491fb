// Stand-in for the Google GData Contacts library (Google.GData.Client, .Contacts, .Extensions and
// Google.Contacts; not served): the members the project calls. A user's contacts are the file
// <user>/contacts.json of the test domain, a list of contacts in the feed's shape; a request
// reads the contacts of the user its access token was issued for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using Google.Standins;

namespace Google.GData.Client
{
    public class GDataCredentials
    {
        public GDataCredentials(string token) { Token = token; }
        internal string Token { get; private set; }
    }

    public class RequestSettings
    {
        /// <summary>
        /// The application name is dropped and Token stays null, so any Get through these settings
        /// fails in TokenUser as Unauthorized; the GData library keeps the name for its requests'
        /// user agent.
        /// </summary>
        public RequestSettings(string applicationName) { }
        public RequestSettings(string applicationName, string authSubToken) { Token = authSubToken; }
        public RequestSettings(string applicationName, GDataCredentials credentials) { Token = credentials.Token; }

        internal string Token { get; private set; }
        /// <summary>
        /// Only stored: Get answers one page whatever this holds, whereas in the GData library
        /// AutoPaging makes Entries fetch the following pages as it is enumerated.
        /// </summary>
        public bool AutoPaging { get; set; }
        /// <summary>
        /// Only stored: no request is sent, so it changes nothing here.
        /// </summary>
        public bool UseSSL { get; set; }
    }

    /// <summary>A page of a feed; NextChunk is the address of the next page, or null.</summary>
    public class Feed<T>
    {
        internal Feed(IEnumerable<T> entries, string nextChunk)
        {
            Entries = entries;
            AtomFeed = new AtomFeedData { NextChunk = nextChunk };
        }

        public IEnumerable<T> Entries { get; private set; }
        public AtomFeedData AtomFeed { get; private set; }

        public class AtomFeedData
        {
            public string NextChunk { get; internal set; }
        }
    }

    public class Service
    {
        /// <summary>A contact's photo: the file its photo address names in the user's folder.</summary>
        public Stream Query(Uri queryUri)
        {
            // Reads the file at the URI's local path instead of sending an authorised HTTP request
            // as the GData Service does; no token is checked.
            return File.OpenRead(queryUri.LocalPath);
        }
    }
}

namespace Google.GData.Contacts
{
    /// <summary>
    /// A contacts feed address: https://www.google.com/m8/feeds/contacts/USER/full, with
    /// start-index and max-results for a page.
    /// </summary>
    public class ContactsQuery
    {
        public ContactsQuery(string queryUri) { Uri = queryUri; }

        public string Uri { get; private set; }
        public int NumberToRetrieve { get; set; }

        public static string CreateContactsUri(string user)
        {
            return "https://www.google.com/m8/feeds/contacts/" + user + "/full";
        }
    }

    public class ContactsService
    {
        private string m_token;

        public ContactsService(string applicationName) { }

        public void SetAuthenticationToken(string token) { m_token = token; }

        /// <summary>The contacts feed at the address, as the contacts' count.</summary>
        public int Get(string feedUri)
        {
            return ContactsFeed.Read(m_token, feedUri).Count;
        }
    }

    public class ContactEntry
    {
        public string Nickname { get; set; }
        public string Birthday { get; set; }
        public List<Event> Events { get; set; } = new List<Event>();
        public List<Website> Websites { get; set; } = new List<Website>();
        public List<Relation> Relations { get; set; } = new List<Relation>();
        public List<UserDefinedField> UserDefinedFields { get; set; } = new List<UserDefinedField>();
    }

    public class UserDefinedField
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class Event
    {
        public string Relation { get; set; }
        public When When { get; set; }
    }

    public class Website
    {
        public string Rel { get; set; }
        public string Href { get; set; }
    }

    public class Relation
    {
        public string Rel { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Reads the contacts of the user a token was issued for.</summary>
    internal static class ContactsFeed
    {
        internal static List<Google.Contacts.Contact> Read(string token, string feedUri)
        {
            string user = TokenUser(token);
            if (feedUri.Length > 0 && feedUri.IndexOf("/contacts/" + user + "/", StringComparison.OrdinalIgnoreCase) < 0)
                throw new GDataRequestException("Forbidden: the token's user " + user + " may not read " + feedUri);
            // Contacts come from the user's contacts.json in the test domain, not from the
            // Contacts API; a user with no such file gets an empty list, not an error.
            string path = Path.Combine(DomainFolder.User(user), "contacts.json");
            return File.Exists(path) ? DomainFolder.ReadJson<List<Google.Contacts.Contact>>(path) : new List<Google.Contacts.Contact>();
        }

        /// <summary>The user of an access token of the token stand-in: "standin.BASE64(user).nonce".</summary>
        private static string TokenUser(string token)
        {
            string[] parts = (token ?? "").Split('.');
            if (parts.Length != 3 || parts[0] != "standin")
                throw new GDataRequestException("Unauthorized: no valid access token");
            return Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
        }
    }

    public class GDataRequestException : Exception
    {
        public GDataRequestException(string message) : base(message) { }
    }
}

namespace Google.GData.Extensions
{
    public class Name
    {
        public string FullName { get; set; }
        public string GivenName { get; set; }
        public string AdditionalName { get; set; }
        public string FamilyName { get; set; }
        public string NamePrefix { get; set; }
        public string NameSuffix { get; set; }
    }

    public class Organization
    {
        public string Name { get; set; }
        public string Title { get; set; }
    }

    public class EMail
    {
        public string Address { get; set; }
        public bool Primary { get; set; }
    }

    public class IMAddress
    {
        public string Address { get; set; }
    }

    public class PhoneNumber
    {
        public string Rel { get; set; }
        public string Value { get; set; }

        public bool IsType(string rel) { return rel == Rel; }
    }

    public class StructuredPostalAddress
    {
        public string Rel { get; set; }
        public string Street { get; set; }
        public string Region { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Postcode { get; set; }
        public string Pobox { get; set; }
    }

    public class When
    {
        public DateTime StartTime { get; set; }
    }
}

namespace Google.Contacts
{
    public class Contact
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public Name Name { get; set; }
        public string Content { get; set; }
        public string PhotoEtag { get; set; }
        public Uri PhotoUri { get; set; }
        public List<Organization> Organizations { get; set; } = new List<Organization>();
        public List<EMail> Emails { get; set; } = new List<EMail>();
        public List<IMAddress> IMs { get; set; } = new List<IMAddress>();
        public List<PhoneNumber> Phonenumbers { get; set; } = new List<PhoneNumber>();
        public List<StructuredPostalAddress> PostalAddresses { get; set; } = new List<StructuredPostalAddress>();
        public ContactEntry ContactEntry { get; set; } = new ContactEntry();

        /// <summary>The address marked primary, or null.</summary>
        public EMail PrimaryEmail
        {
            get { return Emails.FirstOrDefault(e => e.Primary); }
        }
    }

    public class ContactsRequest
    {
        private readonly RequestSettings m_settings;

        public ContactsRequest(RequestSettings settings)
        {
            m_settings = settings;
            Service = new Service();
        }

        public Service Service { get; private set; }

        /// <summary>
        /// A page of the feed the query names: NumberToRetrieve contacts (25 when unset) from its
        /// start-index; NextChunk names the page after it.
        /// </summary>
        public Feed<T> Get<T>(ContactsQuery query) where T : Contact
        {
            string address = query.Uri ?? "";
            int start = PageValue(address, "start-index", 1);
            int size = PageValue(address, "max-results", query.NumberToRetrieve > 0 ? query.NumberToRetrieve : 25);
            List<Contact> all = ContactsFeed.Read(m_settings.Token, address);
            string feed = address.Split('?')[0];
            string next = start - 1 + size < all.Count ? feed + "?start-index=" + (start + size) + "&max-results=" + size : null;
            return new Feed<T>(all.Skip(start - 1).Take(size).Cast<T>().ToList(), next);
        }

        /// <summary>Every contact of the token's user, on one page.</summary>
        public Feed<Contact> GetContacts()
        {
            // The empty address skips Read's user check, and int.MaxValue puts every contact on
            // one page with NextChunk null; the library's GetContacts gets the default feed, which
            // the server pages.
            return Get<Contact>(new ContactsQuery("") { NumberToRetrieve = int.MaxValue });
        }

        private static int PageValue(string address, string name, int fallback)
        {
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(address, "[?&]" + name + "=(\\d+)");
            return match.Success ? int.Parse(match.Groups[1].Value) : fallback;
        }
    }
}
