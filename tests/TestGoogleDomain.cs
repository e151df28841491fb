using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GMailBackup.Tests
{
    /// <summary>
    /// The Google stand-ins' test domain (the folder the setting GoogleDataFolder names) and a
    /// service account's p12 key made with openssl.
    /// </summary>
    internal static class TestGoogleDomain
    {
        public const string Alice = "alice@gapps.test";
        public const string Bob = "bob@gapps.test";
        /// <summary>A Gmail user who signs in with a password, whose mail the IMAP server holds.</summary>
        public const string GmailUser = "gmail2@gmail.test";
        public const string ServiceAccount = "migrator@gapps-project.iam.gserviceaccount.test";
        public const string P12Password = "notasecret";
        private static readonly object s_lock = new object();
        private static byte[] s_p12;

        public static string Root { get { return Path.GetFullPath("google-domain"); } }

        /// <summary>
        /// Alice: mail under INBOX, Projects and Projects/Beta, two contacts, a calendar with one
        /// event and a Drive file in a folder. Bob: one mail and 30 contacts, calendars and
        /// documents, more than the demo takes.
        /// </summary>
        public static void Create()
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            AddMail(Alice, "INBOX", "a-inbox-1", "Welcome aboard", "2026-03-10");
            AddMail(Alice, "Projects", "a-proj-1", "Kick-off notes", "2026-01-05");
            AddMail(Alice, "Projects/Beta", "a-beta-1", "Beta plan", "2026-03-12");
            Write(Alice, "contacts.json", "[" + Contact("c1", "Carol Client", "carol@client.test") + "," + Contact("c2", "Dan Dealer", "dan@dealer.test") + "]");
            Write(Alice, "calendars/primary.json", Calendar("Alice's calendar", "Quarterly review", "2026-04-02T10:00:00"));
            Write(Alice, "drive/Reports/q1.txt", "Q1 figures");

            AddMail(Bob, "INBOX", "b-inbox-1", "Hello Bob", "2026-03-11");
            Write(Bob, "contacts.json", "[" + String.Join(",", Enumerable.Range(1, 30).Select(i => Contact("b" + i, "Contact " + i, "contact" + i + "@bob.test"))) + "]");
            for (int i = 1; i <= 30; i++)
            {
                Write(Bob, "calendars/calendar" + i + ".json", Calendar("Calendar " + i, "Event " + i, "2026-05-01T09:00:00"));
                Write(Bob, "drive/doc" + i + ".txt", "Document " + i);
            }
        }

        /// <summary>
        /// The Drive file, calendar and contact of the password user, and the token that user's
        /// earlier sign-in left in the program's store (GoogleApiAuth beside the program).
        /// </summary>
        public static void CreatePasswordUser()
        {
            Create();
            Write(GmailUser, "contacts.json", "[" + Contact("g1", "Gina Guest", "gina@guest.test") + "]");
            Write(GmailUser, "calendars/primary.json", Calendar("Gmail calendar", "Dentist", "2026-06-01T08:30:00"));
            Write(GmailUser, "drive/notes.txt", "Meeting notes");
            WriteToken(Path.Combine(System.Windows.Forms.Application.StartupPath, "GoogleApiAuth", GmailUser.Split('@')[0]), GmailUser);
        }

        /// <summary>The token an earlier browser sign-in of the user left in the store folder.</summary>
        public static void WriteToken(string store, string user)
        {
            string token = "standin." + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user)) + ".earlier";
            Directory.CreateDirectory(store);
            File.WriteAllText(Path.Combine(store, "Google.Apis.Auth.OAuth2.Responses.TokenResponse-" + user),
                "{\"access_token\":\"" + token + "\",\"token_type\":\"Bearer\",\"expires_in\":3600,\"refresh_token\":\"" + token +
                "\",\"Issued\":\"" + DateTime.Now.ToString("s") + "\",\"IssuedUtc\":\"" + DateTime.UtcNow.ToString("s") + "Z\"}");
        }

        /// <summary>The service account's p12 key, made once with openssl.</summary>
        public static byte[] P12Key()
        {
            lock (s_lock)
            {
                if (s_p12 == null)
                {
                    string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    Directory.CreateDirectory(folder);
                    Run(folder, "req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=" + ServiceAccount + " -keyout key.pem -out cert.pem");
                    // Google issues p12 keys with 3DES and a SHA-1 MAC, which Mono also reads.
                    Run(folder, "pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -inkey key.pem -in cert.pem -out key.p12 -passout pass:" + P12Password);
                    s_p12 = File.ReadAllBytes(Path.Combine(folder, "key.p12"));
                }
                return s_p12;
            }
        }

        private static void Run(string folder, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("openssl", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
            }
        }

        public static void AddMail(string user, string label, string id, string subject, string date)
        {
            Write(user, "mail/" + label + "/" + id + ".eml",
                "From: Sender <sender@gapps.test>\r\nTo: " + user + "\r\nSubject: " + subject + "\r\nDate: " +
                DateTime.Parse(date).ToString("ddd, dd MMM yyyy") + " 09:00:00 +0000\r\nMessage-ID: <" + id + "@gapps.test>\r\n\r\nBody of " + subject + "\r\n");
        }

        private static string Contact(string id, string name, string email)
        {
            return "{\"id\":\"" + id + "\",\"name\":{\"fullName\":\"" + name + "\"},\"emails\":[{\"address\":\"" + email + "\",\"primary\":true}]}";
        }

        private static string Calendar(string summary, string eventSummary, string start)
        {
            return "{\"summary\":\"" + summary + "\",\"items\":[{\"summary\":\"" + eventSummary + "\",\"status\":\"confirmed\",\"htmlLink\":\"https://calendar.google.com/event?eid=" + Uri.EscapeDataString(eventSummary) + "\",\"start\":{\"dateTime\":\"" + start +
                "\"},\"end\":{\"dateTime\":\"" + DateTime.Parse(start).AddHours(1).ToString("s") + "\"}}]}";
        }

        private static void Write(string user, string relativePath, string text)
        {
            string path = Path.Combine(Root, user, relativePath.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
    }
}
