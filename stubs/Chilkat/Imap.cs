// Stand-in for Chilkat.Imap of the Chilkat .NET library, which no registry serves. It holds only
// the members this project calls, and hands the IMAP work to MailKit. UnlockComponent is a licence
// check and always refuses; the other members work whatever it answered. Searches, fetches and
// flags act on the mailbox that SelectMailbox opened.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;

namespace Chilkat
{
    public class Imap
    {
        private ImapClient m_client;
        private IMailFolder m_selected;

        public bool Ssl { get; set; }
        public bool PeekMode { get; set; }
        /// <summary>Whether appended mail gets the \Seen flag; true unless set otherwise.</summary>
        public bool AppendSeen { get; set; } = true;
        public int Port { get; set; } = 143;
        public string LastErrorText { get; private set; } = "";

        public void ClearSessionLog() { }

        /// <summary>The licence check: no key is made for the stand-in, so it always refuses.</summary>
        public bool UnlockComponent(string unlockCode)
        {
            LastErrorText = "UnlockComponent: no licence; the component stays locked.";
            return false;
        }

        public bool Connect(string hostname)
        {
            return Run(() =>
            {
                m_client = new ImapClient();
                // As Chilkat by default, the server's certificate is not verified.
                m_client.ServerCertificateValidationCallback = (s, c, h, e) => true;
                m_client.Connect(hostname, Port, Ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
            });
        }

        public bool Login(string login, string password)
        {
            return Run(() => m_client.Authenticate(login, password));
        }

        public string Capability()
        {
            if (m_client == null || !m_client.IsConnected) { LastErrorText = "Not connected."; return null; }
            return "* CAPABILITY " + m_client.Capabilities;
        }

        public bool CreateMailbox(string mailbox)
        {
            return Run(() =>
            {
                IMailFolder parent = m_client.GetFolder(m_client.PersonalNamespaces[0]);
                parent.Create(mailbox, true);
            });
        }

        /// <summary>Opens the mailbox read-write, so that flags can be set; PeekMode leaves \Seen alone.</summary>
        public bool SelectMailbox(string mailbox)
        {
            return Run(() =>
            {
                m_selected = m_client.GetFolder(mailbox);
                m_selected.Open(FolderAccess.ReadWrite);
            });
        }

        /// <summary>The mailboxes under the reference whose names match the wildcard (* or %).</summary>
        public Mailboxes ListMailboxes(string reference, string wildcardedMailbox)
        {
            List<string> names = null;
            Run(() =>
            {
                IMailFolder root = String.IsNullOrEmpty(reference) ? m_client.GetFolder(m_client.PersonalNamespaces[0]) : m_client.GetFolder(reference);
                string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(wildcardedMailbox ?? "*").Replace("\\*", ".*").Replace("%", "[^/]*") + "$";
                IEnumerable<IMailFolder> folders = root.GetSubfolders(false).SelectMany(Descendants);
                if (String.IsNullOrEmpty(reference))
                    folders = new[] { m_client.Inbox }.Concat(folders.Where(f => !f.FullName.Equals("INBOX", StringComparison.OrdinalIgnoreCase)));
                names = folders.Select(f => f.FullName).Where(n => System.Text.RegularExpressions.Regex.IsMatch(n, pattern)).Distinct().ToList();
            });
            return names == null ? null : new Mailboxes(names);
        }

        private static IEnumerable<IMailFolder> Descendants(IMailFolder folder)
        {
            return new[] { folder }.Concat(folder.GetSubfolders(false).SelectMany(Descendants));
        }

        /// <summary>The selected mailbox's mails that match IMAP search criteria: UIDs, or sequence numbers.</summary>
        public MessageSet Search(string criteria, bool bUid)
        {
            MessageSet set = null;
            Run(() =>
            {
                IList<UniqueId> uids = ((ImapFolder)m_selected).Search(criteria).UniqueIds;
                set = new MessageSet { HasUids = bUid };
                IList<IMessageSummary> all = bUid ? null : m_selected.Fetch(0, -1, MessageSummaryItems.UniqueId);
                foreach (UniqueId uid in uids)
                    set.InsertId(bUid ? (int)uid.Id : all.First(m => m.UniqueId == uid).Index + 1);
            });
            return set;
        }

        /// <summary>The mails of the set with their headers only.</summary>
        public EmailBundle FetchHeaders(MessageSet messageSet)
        {
            return Fetch(messageSet, true);
        }

        /// <summary>The whole mails of the set.</summary>
        public EmailBundle FetchBundle(MessageSet messageSet)
        {
            return Fetch(messageSet, false);
        }

        public Email FetchSingle(int msgId, bool bUid)
        {
            MessageSet set = new MessageSet { HasUids = bUid };
            set.InsertId(msgId);
            EmailBundle bundle = FetchBundle(set);
            return bundle == null || bundle.MessageCount == 0 ? null : bundle.GetEmail(0);
        }

        private EmailBundle Fetch(MessageSet messageSet, bool headersOnly)
        {
            EmailBundle bundle = null;
            Run(() =>
            {
                bundle = new EmailBundle();
                for (int i = 0; i < messageSet.Count; i++)
                {
                    IMessageSummary summary = messageSet.HasUids
                        ? m_selected.Fetch(new[] { new UniqueId((uint)messageSet.GetId(i)) }, MessageSummaryItems.UniqueId | MessageSummaryItems.Flags | MessageSummaryItems.Size).FirstOrDefault()
                        : m_selected.Fetch(messageSet.GetId(i) - 1, messageSet.GetId(i) - 1, MessageSummaryItems.UniqueId | MessageSummaryItems.Flags | MessageSummaryItems.Size).FirstOrDefault();
                    if (summary == null)
                        continue;
                    MimeMessage message = headersOnly
                        ? new MimeMessage(m_selected.GetHeaders(summary.UniqueId))
                        : (PeekMode ? m_selected.GetMessage(summary.UniqueId) : GetAndMarkSeen(summary.UniqueId));
                    bundle.Add(new Email(message, summary.UniqueId.Id, summary.Flags ?? MessageFlags.None, (int)(summary.Size ?? 0)));
                }
            });
            return bundle;
        }

        private MimeMessage GetAndMarkSeen(UniqueId uid)
        {
            MimeMessage message = m_selected.GetMessage(uid);
            m_selected.AddFlags(uid, MessageFlags.Seen, true);
            return message;
        }

        /// <summary>1 when the fetched mail has the flag (e.g. "\Seen"), else 0; -1 on failure.</summary>
        public int GetMailFlag(Email email, string flagName)
        {
            MessageFlags flag;
            if (!TryFlag(flagName, out flag)) return -1;
            return (email.Flags & flag) != 0 ? 1 : 0;
        }

        /// <summary>Sets (1) or clears (0) a flag of one mail in the selected mailbox.</summary>
        public bool SetMailFlag(Email email, string flagName, int value)
        {
            MessageFlags flag;
            return TryFlag(flagName, out flag) && Run(() =>
            {
                if (value != 0) m_selected.AddFlags(new UniqueId(email.Uid), flag, true);
                else m_selected.RemoveFlags(new UniqueId(email.Uid), flag, true);
            });
        }

        /// <summary>Sets (1) or clears (0) a flag of every mail in the set.</summary>
        public bool SetFlags(MessageSet messageSet, string flagName, int value)
        {
            MessageFlags flag;
            return TryFlag(flagName, out flag) && Run(() =>
            {
                foreach (UniqueId uid in Uids(messageSet))
                {
                    if (value != 0) m_selected.AddFlags(uid, flag, true);
                    else m_selected.RemoveFlags(uid, flag, true);
                }
            });
        }

        /// <summary>Copies the set's mails into another mailbox.</summary>
        public bool CopyMultiple(MessageSet messageSet, string copyToMailbox)
        {
            return Run(() => m_selected.CopyTo(Uids(messageSet), m_client.GetFolder(copyToMailbox)));
        }

        /// <summary>Removes the mails flagged \Deleted from the selected mailbox.</summary>
        public bool Expunge()
        {
            return Run(() => m_selected.Expunge());
        }

        private IList<UniqueId> Uids(MessageSet messageSet)
        {
            List<int> ids = Enumerable.Range(0, messageSet.Count).Select(messageSet.GetId).ToList();
            if (messageSet.HasUids)
                return ids.Select(id => new UniqueId((uint)id)).ToList();
            IList<IMessageSummary> all = m_selected.Fetch(0, -1, MessageSummaryItems.UniqueId);
            return ids.Where(id => id >= 1 && id <= all.Count).Select(id => all[id - 1].UniqueId).ToList();
        }

        private bool TryFlag(string flagName, out MessageFlags flag)
        {
            bool known = Enum.TryParse(flagName.TrimStart('\\'), true, out flag) && flag != MessageFlags.None;
            if (!known) LastErrorText = "Unknown flag: " + flagName;
            return known;
        }

        public bool Noop()
        {
            return Run(() => m_client.NoOp());
        }

        public bool AppendMimeWithDate(string mailbox, string mimeText, DateTime internalDate)
        {
            return Run(() =>
            {
                MimeMessage message = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mimeText)));
                m_client.GetFolder(mailbox).Append(new AppendRequest(message, AppendSeen ? MessageFlags.Seen : MessageFlags.None) { InternalDate = internalDate });
            });
        }

        public bool Logout()
        {
            return Run(() => { if (m_client != null && m_client.IsConnected) m_client.Disconnect(true); });
        }

        public bool Disconnect()
        {
            return Run(() => { if (m_client != null) m_client.Dispose(); m_client = null; });
        }

        /// <summary>
        /// Runs one IMAP step; a failure (a step before Connect included) answers false and leaves
        /// its reason in LastErrorText.
        /// </summary>
        private bool Run(Action step)
        {
            try
            {
                step();
                LastErrorText = "";
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.GetType().Name + ": " + ex.Message;
                return false;
            }
        }
    }
}
