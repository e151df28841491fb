/*
 * Runs one Gmail user with a password through ThreadPoolCallback, moving its mail to one IMAP
 * target. The constructor resets the source mailbox to two INBOX invoices and one receipt, empties
 * the target, and prepares the user's domain data. Source builds the data source from a factory
 * with no service-account fields, maps the user to the target, and records exports, login
 * failures, completions and entries. The pause test then repeats, in order, the calls made after a
 * resume.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using DataSource;
using DataSourceCommon;
using GoogleMailDownloaderDataSource;
using Xunit;

namespace GMailBackup.Tests.DataSourceTests
{
    /// <summary>
    /// The per-user run of a Gmail user with a password, as the progress screen drives it: a data
    /// source per user from the factory, then ThreadPoolCallback.
    /// </summary>
    public class PasswordMigrationTests
    {
        private const string Gmail = TestGoogleDomain.GmailUser, GmailPassword = "Gmail2Pass";
        private const string Verse = "verse2@verse.test", VersePassword = "Verse2Pass";

        private readonly List<string> m_exported = new List<string>();
        private readonly List<string> m_invalidLogins = new List<string>();
        private readonly List<string> m_completed = new List<string>();
        /// <summary>
        /// Keeps the type and count of each entry event, so a test can check that each kind was
        /// counted once.
        /// </summary>
        private readonly List<Tuple<DOWNLOAD_TYPE, int>> m_entries = new List<Tuple<DOWNLOAD_TYPE, int>>();
        private readonly string m_destination = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public PasswordMigrationTests()
        {
            TestImap.Clear(Gmail, GmailPassword);
            TestImap.Clear(Verse, VersePassword);
            TestImap.Seed(Gmail, GmailPassword, "INBOX", "Invoice 1", "Invoice 2");
            TestImap.Seed(Gmail, GmailPassword, "Receipts", "Receipt 1");
            TestGoogleDomain.CreatePasswordUser();
        }

        private GMailDownloaderDataSource Source(string password, out ClsGetFileParam fileParam)
        {
            // The Gmail login and password travel in the credentials; the failure test passes
            // "wrong" here.
            ClsSourceCredentials credentials = new ClsSourceCredentials(m_destination, Gmail, password, 0, true, true, m_destination, new ManualResetEvent(false), null, null, "gmail.test");
            GMailDownloaderDataSource source = (GMailDownloaderDataSource)((IDataSourceFactory)new GMailDownloaderDataSourceFactory()).CreateInstance("", credentials);
            DataTable mapping = new DataTable();
            mapping.Columns.Add("UserName");
            mapping.Columns.Add("IMAPUserName");
            mapping.Columns.Add("IMAPPassword");
            mapping.Rows.Add(Gmail, Verse, VersePassword);
            source.m_SelectedUsersDetails = mapping;
            // Records the subject and success flag. The handler locks because export events may be
            // raised from several threads.
            source.eveExportStatus += (item, ok, count) => { lock (m_exported) m_exported.Add(item.Subject + " " + ok); };
            source.OnLoginFailed += m_invalidLogins.Add;
            source.OnDownloadSuccess += (sender, e) => m_completed.Add(e.ENTRY_BELONG_USER_NAME);
            source.OnEntryFound += (sender, e) => { lock (m_entries) m_entries.Add(Tuple.Create(e.DOWNLOAD_TYPE, e.ENTRY_COUNT)); };

            ClsGMailDownLoadOptions options = new ClsGMailDownLoadOptions(true, true, true, true, false, OUTPUT_MAILSTORE_TYPE.IBM_VERSE, m_destination,
                DateTime.MinValue, DateTime.MinValue, false, "1", Path.GetTempPath(), null, false, null);
            // Set by hand to <destination>\<user>; the tests look for the local files under this
            // folder.
            options.DESTINATION_FOLDER_WITH_USER = Path.Combine(m_destination, Gmail);
            fileParam = new ClsGetFileParam { m_objSourceCredentials = credentials, m_objGMailDownLoadOptions = options };
            return source;
        }

        private List<string> TargetSubjects()
        {
            return TestImap.Subjects(Verse, VersePassword);
        }

        [Fact]
        public void ThreadPoolCallback_MovesEveryMailOfTheUserToTheImapTarget()
        {
            ClsGetFileParam fileParam;
            // The asserts follow directly, so the whole migration has ended by the time
            // ThreadPoolCallback returns.
            Source(GmailPassword, out fileParam).ThreadPoolCallback(fileParam);

            Assert.Equal(new[] { "Invoice 1", "Invoice 2", "Receipt 1" }, TargetSubjects());
            // Every moved mail arrives unread, so the unread list equals the full list.
            Assert.Equal(TargetSubjects(), TestImap.UnreadSubjects(Verse, VersePassword));
            // Sorted, because export events need not arrive in a fixed order.
            Assert.Equal(new[] { "Invoice 1 True", "Invoice 2 True", "Receipt 1 True" }, m_exported.OrderBy(s => s));
            Assert.Equal(new[] { Gmail }, m_completed);

            string user = Path.Combine(m_destination, Gmail);
            // Besides the mail, one calendar, one document and one contact are saved under the
            // user's folder, and each is counted with 1 by its entry event.
            Assert.Contains("SUMMARY:Dentist", string.Concat(Directory.GetFiles(user, "*.ics", SearchOption.AllDirectories).Select(File.ReadAllText)));
            Assert.Equal("Meeting notes", File.ReadAllText(Directory.GetFiles(user, "notes.txt", SearchOption.AllDirectories).Single()));
            Assert.Contains("Gina Guest", string.Concat(Directory.GetFiles(user, "*.vcf", SearchOption.AllDirectories).Select(File.ReadAllText)));
            Assert.Contains(Tuple.Create(DOWNLOAD_TYPE.CALENDER, 1), m_entries);
            Assert.Contains(Tuple.Create(DOWNLOAD_TYPE.DOCUMENT, 1), m_entries);
            Assert.Contains(Tuple.Create(DOWNLOAD_TYPE.CONTACT, 1), m_entries);
        }

        [Fact]
        public void ThreadPoolCallback_WithAWrongSourcePassword_ReportsTheLoginFailure()
        {
            ClsGetFileParam fileParam;
            Source("wrong", out fileParam).ThreadPoolCallback(fileParam);

            // The failure is reported once, under the Gmail login, and nothing reaches the target.
            Assert.Equal(new[] { Gmail }, m_invalidLogins);
            Assert.Empty(TargetSubjects());
        }
    

        [Fact]
        public void APausedRun_ResumedFromItsSavedState_EndsWithEveryMailOnce()
        {
            // 40 archived mails make 43 in all, enough for the pause to land midway.
            TestImap.Seed(Gmail, GmailPassword, "Archive", Enumerable.Range(1, 40).Select(i => "Archived " + i).ToArray());
            ClsGetFileParam fileParam;
            GMailDownloaderDataSource source = Source(GmailPassword, out fileParam);
            // Runs on its own thread so the test can pause it after five exports, waiting up to 60
            // seconds for them.
            Thread run = new Thread(() => source.ThreadPoolCallback(fileParam));
            run.Start();
            SpinWait.SpinUntil(() => { lock (m_exported) return m_exported.Count >= 5; }, 60000);

            // The row's Action link: pause, as the progress screen's PauseThread does.
            source.m_bPause = true;
            ((TORTEZA.Reader.IReader)source.m_Reader2Obj).StopProcess();
            ((TORTEZA.Reader.IReader)source.m_Reader2Obj).Serialize(source.m_StrSerializePath);
            // StopProcess here takes no user, unlike the OAuth run. After it and Serialize, Join
            // waits for the thread to end, and nothing may count as completed yet.
            run.Join();
            int pausedAt = m_exported.Count;
            Assert.Empty(m_completed);

            // ... and resume, as its ResumeThread does.
            source.m_bPause = false;
            ((TORTEZA.Reader.IReader)source.m_Reader2Obj).Reset();
            ((TORTEZA.Reader.IReader)source.m_Reader2Obj).DeSerialize(source.m_StrSerializePath);
            // Resume continues the mail run on this thread.
            source.m_Reader2Obj.Resume();
            string message;
            // The reader's last error code is copied onto the data source before the remaining
            // steps run.
            source.m_iErrorCode = source.m_Reader2Obj.GetLastErrorCode(out message);
            // ResumeOthers, then progressUpdate for the user and their folder. Only after both
            // does the test expect the Gmail user to be completed.
            source.ResumeOthers();
            source.progressUpdate(source.m_UserName, source.m_strDestinationFolderPathWithUser);

            List<string> expected = new[] { "Invoice 1", "Invoice 2", "Receipt 1" }.Concat(Enumerable.Range(1, 40).Select(i => "Archived " + i)).OrderBy(s => s).ToList();
            // The pause must have come before the last of the 43 mails, and every mail must reach
            // the target exactly once.
            Assert.True(pausedAt < expected.Count);
            Assert.Equal(expected, TargetSubjects());
            Assert.Equal(new[] { Gmail }, m_completed);
        }
    }
}
