using System.Collections.Generic;
using System.Linq;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;

namespace GMailBackup.Tests
{
    /// <summary>
    /// The dovecot server of .ci/servers, read and emptied with MailKit, apart from the code under test.
    /// </summary>
    internal static class TestImap
    {
        public const string Host = "localhost";
        public const int Port = 993;

        public static ImapClient Open(string user, string password)
        {
            ImapClient client = new ImapClient();
            client.ServerCertificateValidationCallback = (s, c, h, e) => true;
            client.Connect(Host, Port, SecureSocketOptions.SslOnConnect);
            client.Authenticate(user, password);
            return client;
        }

        /// <summary>Deletes every folder but the inbox and empties the inbox.</summary>
        public static void Clear(string user, string password)
        {
            using (ImapClient client = Open(user, password))
            {
                foreach (IMailFolder folder in client.GetFolders(client.PersonalNamespaces[0]).OrderByDescending(f => f.FullName.Length))
                    if (!folder.FullName.Equals("INBOX", System.StringComparison.OrdinalIgnoreCase))
                        folder.Delete();
                client.Inbox.Open(FolderAccess.ReadWrite);
                client.Inbox.AddFlags(client.Inbox.Search(SearchQuery.All), MessageFlags.Deleted, true);
                client.Inbox.Expunge();
                client.Disconnect(true);
            }
        }

        /// <summary>Appends one small mail per subject to the folder, creating the folder.</summary>
        public static void Seed(string user, string password, string folderName, params string[] subjects)
        {
            Seed(user, password, folderName, 0, subjects);
        }

        /// <summary>Appends one mail per subject, its body padded to the size given.</summary>
        public static void Seed(string user, string password, string folderName, int bodySize, params string[] subjects)
        {
            Seed(user, password, folderName, null, bodySize, subjects);
        }

        /// <summary>Appends one small mail per subject, received (its IMAP internal date) on the date given.</summary>
        public static void Seed(string user, string password, string folderName, System.DateTimeOffset received, params string[] subjects)
        {
            Seed(user, password, folderName, received, 0, subjects);
        }

        private static void Seed(string user, string password, string folderName, System.DateTimeOffset? received, int bodySize, string[] subjects)
        {
            using (ImapClient client = Open(user, password))
            {
                IMailFolder folder = folderName == "INBOX" ? client.Inbox : client.GetFolder(client.PersonalNamespaces[0]).Create(folderName, true);
                foreach (string subject in subjects)
                {
                    MimeKit.MimeMessage message = new MimeKit.MimeMessage();
                    message.From.Add(new MimeKit.MailboxAddress("Sender", "sender@gmail.test"));
                    message.To.Add(new MimeKit.MailboxAddress("", user));
                    message.Subject = subject;
                    message.Date = new System.DateTimeOffset(2026, 3, 10, 9, 0, 0, System.TimeSpan.Zero);
                    message.Body = new MimeKit.TextPart("plain") { Text = ("Body of " + subject).PadRight(bodySize, '.') };
                    if (received.HasValue)
                        folder.Append(message, MessageFlags.None, received.Value);
                    else
                        folder.Append(message);
                }
                client.Disconnect(true);
            }
        }

        /// <summary>The names of the user's folders.</summary>
        public static List<string> Folders(string user, string password)
        {
            using (ImapClient client = Open(user, password))
            {
                List<string> names = client.GetFolders(client.PersonalNamespaces[0]).Select(f => f.FullName).ToList();
                client.Disconnect(true);
                return names;
            }
        }

        /// <summary>The subjects of the mails in one folder.</summary>
        public static List<string> Subjects(string user, string password, string folderName)
        {
            using (ImapClient client = Open(user, password))
            {
                IMailFolder folder = client.GetFolder(folderName);
                folder.Open(FolderAccess.ReadOnly);
                List<string> subjects = folder.Fetch(0, -1, MessageSummaryItems.Envelope).Select(m => m.Envelope.Subject).ToList();
                client.Disconnect(true);
                return subjects;
            }
        }

        /// <summary>The subjects of the mails without the \Seen flag in all of the user's folders, sorted.</summary>
        public static List<string> UnreadSubjects(string user, string password)
        {
            using (ImapClient client = Open(user, password))
            {
                List<string> subjects = new List<string>();
                foreach (IMailFolder folder in client.GetFolders(client.PersonalNamespaces[0]))
                {
                    folder.Open(FolderAccess.ReadOnly);
                    subjects.AddRange(folder.Fetch(folder.Search(SearchQuery.NotSeen), MessageSummaryItems.Envelope).Select(m => m.Envelope.Subject));
                }
                client.Disconnect(true);
                return subjects.OrderBy(s => s).ToList();
            }
        }

        /// <summary>The subjects of the mails in all of the user's folders, sorted.</summary>
        public static List<string> Subjects(string user, string password)
        {
            return Folders(user, password).SelectMany(f => Subjects(user, password, f)).OrderBy(s => s).ToList();
        }
    }
}
