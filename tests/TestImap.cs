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
    }
}
