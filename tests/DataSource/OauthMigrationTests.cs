/*
 * Drives the OAuth migration end to end. Source builds the data source from its factory with the
 * service account's name, P12 password and hex-encoded key, maps each Google user to an IMAP login
 * in a DataTable, and wires the data source's events into lists. Migrate then calls
 * MigrateOauthUsers for the mapped users in the given order. The tests check the IMAP targets'
 * folders, the export events, the local files for contacts, calendars and documents, and the order
 * in which users complete. The constructor rebuilds the Google domain and empties both IMAP
 * targets, so every test starts from the same data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using DataSource;
using DataSourceCommon;
using GoogleMailDownloaderDataSource;
using GoogleMailDownloaderDataSource.Events;
using TORTEZA.Writer;
using Xunit;

namespace GMailBackup.Tests.DataSourceTests
{
    /// <summary>
    /// The OAuth migration as the progress screen drives it (the target's folders are named
    /// user\label\sublabel): the data source from its factory with
    /// the admin's service account, each Google user mapped to an IMAP login, MigrateOauthUsers.
    /// </summary>
    public class OauthMigrationTests
    {
        /// <summary>
        /// Two IMAP targets. A test maps each Google user to one of them with a row of Google user,
        /// IMAP user and IMAP password.
        /// </summary>
        private const string Verse1 = "verse1@verse.test", Verse1Password = "Verse1Pass";
        private const string Verse2 = "verse2@verse.test", Verse2Password = "Verse2Pass";

        /// <summary>
        /// The export and entry handlers lock their lists because those events may arrive from
        /// worker threads. The pause test reads m_exported from its own thread under the same lock.
        /// </summary>
        private readonly List<string> m_exported = new List<string>();
        private readonly List<OnEntryFoundEventArgs> m_entries = new List<OnEntryFoundEventArgs>();
        private readonly List<string> m_invalidLogins = new List<string>();
        private readonly List<string> m_completedUsers = new List<string>();
        private readonly string m_destination = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public OauthMigrationTests()
        {
            TestGoogleDomain.Create();
            TestImap.Clear(Verse1, Verse1Password);
            TestImap.Clear(Verse2, Verse2Password);
            Directory.CreateDirectory(m_destination);
        }

        private GMailDownloaderDataSource Source(out ClsGetFileParam fileParam, params string[][] users)
        {
            // BitConverter.ToString writes the key bytes as dash-separated hex, so {0x0A, 0xFF}
            // becomes "0A-FF". Removing the dashes gives "0AFF", the form m_p12FileBytes is given
            // in.
            GMailDownloaderDataSourceFactory factory = new GMailDownloaderDataSourceFactory
            {
                m_projname = "gapps-project",
                m_SerEmailID = TestGoogleDomain.ServiceAccount,
                m_p12Key = TestGoogleDomain.P12Password,
                m_p12FileBytes = BitConverter.ToString(TestGoogleDomain.P12Key()).Replace("-", "")
            };
            ClsSourceCredentials credentials = new ClsSourceCredentials(m_destination, "admin@gapps.test", null, 0, true, true, m_destination, new ManualResetEvent(false), null, null, "gapps.test");
            // CreateInstance is reached through the IDataSourceFactory interface. The cast to the
            // concrete type gives the tests members such as m_SelectedUsersDetails, m_Reader2Obj
            // and m_bPause.
            GMailDownloaderDataSource source = (GMailDownloaderDataSource)((IDataSourceFactory)factory).CreateInstance("", credentials);

            DataTable mapping = new DataTable();
            mapping.Columns.Add("UserName");
            mapping.Columns.Add("IMAPUserName");
            mapping.Columns.Add("IMAPPassword");
            // Each user array fills one row in column order, so its elements must be the Google
            // user, the IMAP user and the IMAP password, in that order.
            foreach (string[] user in users)
                mapping.Rows.Add(user);
            source.m_SelectedUsersDetails = mapping;
            // Records the first segment of the item's backslash-separated FolderPath, which is the
            // Google user, with the success flag and the count. The count runs per user: Alice's
            // three mails log 1, 2, 3 and Bob's one mail logs 1.
            source.eveExportStatus += (item, ok, count) => { lock (m_exported) m_exported.Add(item.FolderPath.Split('\\')[0] + " " + ok + " " + count); };
            source.OnEntryFound += (sender, e) => { lock (m_entries) m_entries.Add(e); };
            source.OnLoginFailed += m_invalidLogins.Add;
            source.OnDownloadSuccess += (sender, e) => m_completedUsers.Add(e.ENTRY_BELONG_USER_NAME);

            // OAuth is set on the options. Both dates are DateTime.MinValue, and with them the
            // tests expect every mail to be moved.
            ClsGMailDownLoadOptions options = new ClsGMailDownLoadOptions(true, true, true, true, false, OUTPUT_MAILSTORE_TYPE.IBM_VERSE, m_destination,
                DateTime.MinValue, DateTime.MinValue, false, "1", Path.GetTempPath(), null, false, null) { IsOauthCredential = true };
            // fileParam hands MigrateOauthUsers the same credentials the factory got, together
            // with the options.
            fileParam = new ClsGetFileParam { m_objSourceCredentials = credentials, m_objGMailDownLoadOptions = options };
            return source;
        }

        private void Migrate(bool demo, params string[][] users)
        {
            ClsGetFileParam fileParam;
            // The ArrayList holds only the first element of each row, the Google user names, in
            // the order given; that order is the order in which the tests expect users to
            // complete.
            Source(out fileParam, users).MigrateOauthUsers(fileParam, new ArrayList(users.Select(u => u[0]).ToArray()), demo);
        }

        private int Count(DOWNLOAD_TYPE type, string user)
        {
            // Takes the highest ENTRY_COUNT among the entries of that type and user. For example,
            // counts 1 then 2 for Alice's contacts give 2. DefaultIfEmpty(0) makes the result 0
            // when nothing matches; without it, Max would throw on an empty sequence.
            return m_entries.Where(e => e.DOWNLOAD_TYPE == type && e.ENTRY_BELONG_USER_NAME == user).Select(e => e.ENTRY_COUNT).DefaultIfEmpty(0).Max();
        }

        [Fact]
        public void MigrateOauthUsers_MovesEachUsersLabelsAndMailsToTheirImapMailbox_AndSavesTheRestLocally()
        {
            // Alice goes to Verse1 and Bob to Verse2. Each label lands on the target as a folder
            // under the Google user's name, and nested labels become nested folders.
            Migrate(false, new[] { TestGoogleDomain.Alice, Verse1, Verse1Password }, new[] { TestGoogleDomain.Bob, Verse2, Verse2Password });

            Assert.Equal(new[] { "Welcome aboard" }, TestImap.Subjects(Verse1, Verse1Password, TestGoogleDomain.Alice + @"\INBOX"));
            Assert.Equal(new[] { "Kick-off notes" }, TestImap.Subjects(Verse1, Verse1Password, TestGoogleDomain.Alice + @"\Projects"));
            Assert.Equal(new[] { "Beta plan" }, TestImap.Subjects(Verse1, Verse1Password, TestGoogleDomain.Alice + @"\Projects\Beta"));
            Assert.Equal(new[] { "Hello Bob" }, TestImap.Subjects(Verse2, Verse2Password, TestGoogleDomain.Bob + @"\INBOX"));
            // Four exports, all successful and in order: three for Alice, then one for Bob.
            Assert.Equal(new[] { "alice@gapps.test True 1", "alice@gapps.test True 2", "alice@gapps.test True 3", "bob@gapps.test True 1" }, m_exported);

            // Contacts, calendars and documents are not sent to the IMAP target; they are saved
            // locally under <destination>\<user>.
            Assert.Equal(2, Count(DOWNLOAD_TYPE.CONTACT, TestGoogleDomain.Alice));
            Assert.Equal(1, Count(DOWNLOAD_TYPE.CALENDER, TestGoogleDomain.Alice));
            Assert.Equal(1, Count(DOWNLOAD_TYPE.DOCUMENT, TestGoogleDomain.Alice));
            string alice = Path.Combine(m_destination, TestGoogleDomain.Alice);
            Assert.Contains("Carol Client", string.Concat(Directory.GetFiles(alice, "*.vcf", SearchOption.AllDirectories).Select(File.ReadAllText)));
            // Every vCard file must end with END:VCARD followed by CRLF, the line ending vCard
            // uses.
            Assert.All(Directory.GetFiles(alice, "*.vcf", SearchOption.AllDirectories), f => Assert.EndsWith("END:VCARD\r\n", File.ReadAllText(f)));
            Assert.Contains("SUMMARY:Quarterly review", string.Concat(Directory.GetFiles(alice, "*.ics", SearchOption.AllDirectories).Select(File.ReadAllText)));
            Assert.Equal("Q1 figures", File.ReadAllText(Directory.GetFiles(alice, "q1.txt", SearchOption.AllDirectories).Single()));
            Assert.Equal(new[] { TestGoogleDomain.Alice, TestGoogleDomain.Bob }, m_completedUsers);
        }
    

        [Fact]
        public void MigrateOauthUsers_SavesATimedEventAtItsInstant_WithItsReminderBeforeTheStart()
        {
            // Replaces Alice's primary calendar with one timed event in a +02:00 zone that has a
            // 10-minute popup reminder.
            File.WriteAllText(Path.Combine(TestGoogleDomain.Root, TestGoogleDomain.Alice, "calendars", "primary.json"),
                "{\"summary\":\"Alice's calendar\",\"items\":[{\"summary\":\"Berlin call\",\"status\":\"confirmed\",\"htmlLink\":\"https://calendar.google.com/event?eid=berlin\"," +
                "\"start\":{\"dateTime\":\"2026-04-02T10:00:00+02:00\",\"timeZone\":\"Europe/Berlin\"},\"end\":{\"dateTime\":\"2026-04-02T11:00:00+02:00\",\"timeZone\":\"Europe/Berlin\"}," +
                "\"reminders\":{\"overrides\":[{\"method\":\"popup\",\"minutes\":10}]}}]}");

            Migrate(false, new[] { TestGoogleDomain.Alice, Verse1, Verse1Password });

            string ics = string.Concat(Directory.GetFiles(Path.Combine(m_destination, TestGoogleDomain.Alice), "*.ics", SearchOption.AllDirectories).Select(File.ReadAllText));
            // 10:00 at +02:00 is 08:00 UTC and 11:00 is 09:00 UTC. The event must be saved at its
            // instant in UTC with a Z suffix, not at its local clock time.
            Assert.Contains("DTSTART:20260402T080000Z", ics);
            Assert.Contains("DTEND:20260402T090000Z", ics);
            // The 10-minute reminder becomes a negative duration, meaning 10 minutes before the
            // start.
            Assert.Contains("TRIGGER:-PT0H10M0S", ics);
        }

        [Fact]
        public void MigrateOauthUsers_WithoutAWorkingImapLogin_WritesNoMailAndStillEnds()
        {
            // The IMAP password is wrong, so the target can't be logged into.
            Migrate(false, new[] { TestGoogleDomain.Alice, Verse1, "wrong" });

            // Checked with the right password, the target holds nothing but INBOX. Even so, no
            // mail was exported and Alice still counts as completed.
            Assert.Empty(TestImap.Folders(Verse1, Verse1Password).Where(f => f != "INBOX"));
            Assert.Empty(m_exported);
            Assert.Equal(new[] { TestGoogleDomain.Alice }, m_completedUsers);
        }

        [Fact]
        public void MigrateOauthUsers_InTheDemo_MovesOneHundredMailsOfEachUser()
        {
            // 103 Bulk mails on top of Bob's existing one give him 104 mails.
            for (int i = 1; i <= 103; i++)
                TestGoogleDomain.AddMail(TestGoogleDomain.Bob, "Bulk", "bulk-" + i, "Bulk " + i, "2026-02-01");

            Migrate(true, new[] { TestGoogleDomain.Bob, Verse2, Verse2Password }, new[] { TestGoogleDomain.Alice, Verse1, Verse1Password });

            // With demo true, Bob's 104 mails are cut to 100 while all 3 of Alice's move, so the
            // limit counts per user, not per run.
            Assert.Equal(100, TestImap.Subjects(Verse2, Verse2Password).Count);
            Assert.Equal(3, TestImap.Subjects(Verse1, Verse1Password).Count);
        }

        [Fact]
        public void APausedRun_ResumedFromItsSavedState_EndsEveryUserWithEveryMailOnce()
        {
            // 40 extra mails for Bob make the run long enough for the pause to land in the middle
            // of his mails.
            List<string> bulk = Enumerable.Range(1, 40).Select(i => "Bulk " + i).ToList();
            foreach (string subject in bulk)
                TestGoogleDomain.AddMail(TestGoogleDomain.Bob, "Bulk", subject.Replace(' ', '-'), subject, "2026-02-01");
            ClsGetFileParam fileParam;
            GMailDownloaderDataSource source = Source(out fileParam, new[] { TestGoogleDomain.Bob, Verse2, Verse2Password }, new[] { TestGoogleDomain.Alice, Verse1, Verse1Password });
            // The migration runs on its own thread so the test can pause it midway. The wait gives
            // up after 60 seconds if five exports never arrive.
            Thread run = new Thread(() => source.MigrateOauthUsers(fileParam, new ArrayList(new[] { TestGoogleDomain.Bob, TestGoogleDomain.Alice }), false));
            run.Start();
            SpinWait.SpinUntil(() => { lock (m_exported) return m_exported.Count >= 5; }, 60000);

            // Bob's row's Action link: pause, as the progress screen's PauseThread does on an OAuth run, ...
            source.m_bPause = true;
            TORTEZA.MailExaminerCommon.ClsStopProcessParams stop = new TORTEZA.MailExaminerCommon.ClsStopProcessParams { UserName = TestGoogleDomain.Bob };
            // StopProcess gets Bob's name, the user whose row the pause targets. The next line
            // saves the reader's state to m_StrSerializePath, and Join then waits for the
            // migration thread to return.
            source.m_Reader2Obj.StopProcess(stop);
            ((TORTEZA.Reader.IReader)source.m_Reader2Obj).Serialize(source.m_StrSerializePath);
            run.Join();
            // Read after Join, so exports that finished during the stop are counted too. No user
            // may have completed at this point.
            int pausedAt = m_exported.Count;
            Assert.Empty(m_completedUsers);

            // ... and resume, as its ResumeThread does: Bob goes on, then Alice, whom the pause came before.
            source.m_bPause = false;
            // Reset takes the same stop parameters. DeSerialize then loads the state saved at the
            // pause, and Resume runs the rest on this thread before the asserts.
            source.m_Reader2Obj.Reset(stop);
            ((TORTEZA.Reader.IReader)source.m_Reader2Obj).DeSerialize(source.m_StrSerializePath);
            source.m_Reader2Obj.Resume();

            // The pause must land after the fifth export and no later than the 40th, so at least
            // one of Bob's 41 mails was still left.
            Assert.InRange(pausedAt, 5, 40);
            // Every subject must appear exactly once; a mail moved both before and after the pause
            // would make the list longer.
            Assert.Equal(bulk.Concat(new[] { "Hello Bob" }).OrderBy(s => s), TestImap.Subjects(Verse2, Verse2Password));
            Assert.Equal(new[] { "Beta plan", "Kick-off notes", "Welcome aboard" }, TestImap.Subjects(Verse1, Verse1Password));
            // Bob completes first, then Alice, whose turn came after the pause.
            Assert.Equal(new[] { TestGoogleDomain.Bob, TestGoogleDomain.Alice }, m_completedUsers);
        }
    }
}
