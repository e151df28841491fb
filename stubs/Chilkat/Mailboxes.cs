// Stand-ins for Chilkat's Mailboxes, MessageSet, EmailBundle and Mime (Chilkat .NET library, not
// served): the members this project calls.
using System.Collections.Generic;

namespace Chilkat
{
    /// <summary>The mailbox names a LIST answered.</summary>
    public class Mailboxes
    {
        private readonly List<string> m_names;
        internal Mailboxes(List<string> names) { m_names = names; }

        public int Count { get { return m_names.Count; } }
        public string GetName(int index) { return m_names[index]; }
    }

    /// <summary>Message IDs: UIDs (the default) or sequence numbers.</summary>
    public class MessageSet
    {
        private readonly List<int> m_ids = new List<int>();

        public bool HasUids { get; set; } = true;
        public int Count { get { return m_ids.Count; } }
        public int GetId(int index) { return m_ids[index]; }
        public void InsertId(int id) { if (!m_ids.Contains(id)) m_ids.Add(id); }
        public void RemoveId(int id) { m_ids.Remove(id); }
    }

    /// <summary>The mails a fetch answered.</summary>
    public class EmailBundle
    {
        private readonly List<Email> m_emails = new List<Email>();
        internal void Add(Email email) { m_emails.Add(email); }

        public int MessageCount { get { return m_emails.Count; } }
        public Email GetEmail(int index) { return m_emails[index]; }
    }

    /// <summary>A MIME entity; the project only creates one.</summary>
    public class Mime
    {
    }
}
