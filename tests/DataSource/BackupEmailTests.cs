/*
 * Runs two IMAP backup engines against a Gmail mailbox that the constructor rebuilds before every
 * test: INBOX with two invoices plus one mail dated years earlier, and a Receipts folder with one
 * receipt. Each test wires the engine's events into m_events as short strings, runs Start, then
 * checks the saved files and the exact event sequence. BackupEmail saves under Profile\<user>\<run
 * name>\<folder>. BackupEmailProgress has a FileWriterManager listener write straight into
 * <destination>\<folder>.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataSourceCommon;
using GoogleMailDownloaderDataSource;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using Xunit;

namespace GMailBackup.Tests.DataSourceTests
{
    /// <summary>
    /// 002's two IMAP backup engines, BackupEmail and BackupEmailProgress, on a Gmail user of the
    /// Gmail IMAP stand-in: two folders, and one mail received before the date range.
    /// </summary>
    public class BackupEmailTests
    {
        private const string Gmail = TestGoogleDomain.GmailUser, GmailPassword = "Gmail2Pass";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder under
        /// the temp path and never sees another test's files.
        /// </summary>
        private readonly string m_destination = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The range runs from a year before today to two days after. The mail seeded as "Old
        /// invoice", dated years earlier, falls before it, while the test expects the other seeded
        /// mails inside it.
        /// </summary>
        private readonly DateTime m_from = DateTime.Today.AddYears(-1), m_to = DateTime.Today.AddDays(2);
        private readonly List<string> m_events = new List<string>();

        public BackupEmailTests()
        {
            // Clearing first keeps mails seeded by an earlier test on the same mailbox out of the
            // counts and file lists.
            TestImap.Clear(Gmail, GmailPassword);
            TestImap.Seed(Gmail, GmailPassword, "INBOX", "Invoice 1", "Invoice 2");
            TestImap.Seed(Gmail, GmailPassword, "INBOX", new DateTimeOffset(2020, 1, 5, 9, 0, 0, TimeSpan.Zero), "Old invoice");
            TestImap.Seed(Gmail, GmailPassword, "Receipts", "Receipt 1");
        }

        private BackupEmail Backup(string password)
        {
            BackupEmail backup = new BackupEmail(Gmail, password, 993, true, false, m_destination);
            // Tests later filter these lines by prefix. The trailing space in "mail " is what
            // keeps the "mailbox" line out of the mail filter, so the prefixes must stay distinct.
            backup.OnLoginSuccessEvent += (s, e) => m_events.Add("login " + e.UserName);
            backup.OnLoginFailureEvent += (s, e) => m_events.Add("login failed " + e.UserName);
            backup.OnMailboxReadEvent += (s, e) => m_events.Add("mailbox");
            backup.OnFolderReadEvent += (s, e) => m_events.Add("folder " + e.FolderName + " " + e.FolderCount + " " + e.Message);
            backup.OnMailReadEvent += (s, e) => m_events.Add("mail " + e.FolderName + " " + e.EmailCLS.Subject);
            backup.OnProgressEvent += (s, e) => m_events.Add("progress " + e.Percentage);
            return backup;
        }

        private static string[] Files(string folder)
        {
            // File names only, sorted, so the comparisons don't depend on the order the file
            // system lists them in.
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void BackupEmail_SavesTheRangesMailsAsEmlPerFolder_AndReportsEachFolder()
        {
            // A second "Invoice 1" makes the engine save the duplicate subject as "Invoice
            // 1_1.eml". Range(2, 51) yields Receipt 2 to Receipt 52, so Receipts ends up with 52
            // mails.
            TestImap.Seed(Gmail, GmailPassword, "INBOX", "Invoice 1");
            string[] receipts = Enumerable.Range(2, 51).Select(i => "Receipt " + i).ToArray();
            TestImap.Seed(Gmail, GmailPassword, "Receipts", receipts);
            // RANGE with the third argument false. The test expects the old invoice left out,
            // leaving three INBOX files and 52 receipt files.
            Assert.True(Backup(GmailPassword).Start(m_from, m_to, false, "run1", 100, "RANGE"));

            string run = Path.Combine(m_destination, "Profile", Gmail, "run1");
            Assert.Equal(new[] { "Invoice 1.eml", "Invoice 1_1.eml", "Invoice 2.eml" }, Files(Path.Combine(run, "INBOX")));
            Assert.Equal(new[] { "Receipt 1" }.Concat(receipts).Select(r => r + ".eml").OrderBy(f => f), Files(Path.Combine(run, "Receipts")));
            Assert.Contains("Subject: Invoice 1", File.ReadAllText(Path.Combine(run, "INBOX", "Invoice 1.eml")));
            // Keeps the login, the mailbox line and only the folder lines ending in "Completed".
            // FolderCount is 2 for both folders, which is the number of folders, not the number of
            // mails in each.
            Assert.Equal(new[] { "login " + Gmail, "mailbox", "folder INBOX 2 Completed", "folder Receipts 2 Completed" },
                m_events.Where(e => !e.StartsWith("folder") || e.EndsWith("Completed")).Where(e => !e.StartsWith("progress") && !e.StartsWith("mail ")));
            // Mails are reported per folder in seed order, so the second "Invoice 1" comes after
            // "Invoice 2".
            Assert.Equal(new[] { "mail INBOX Invoice 1", "mail INBOX Invoice 2", "mail INBOX Invoice 1", "mail Receipts Receipt 1" }.Concat(receipts.Select(r => "mail Receipts " + r)),
                m_events.Where(e => e.StartsWith("mail ")));
            // Only the last progress value is pinned; after two folders it is 400.
            Assert.Equal("progress 400", m_events.Last());
        }

        [Fact]
        public void BackupEmail_HandsEveryMailToTheListener_WhenTheWholeMailIsAsked()
        {
            // With the third argument true, the old invoice is reported as well, after the two
            // current invoices, even though the range is the same.
            Assert.True(Backup(GmailPassword).Start(m_from, m_to, true, "run1", 100, "FULL"));

            Assert.Equal(new[] { "mail INBOX Invoice 1", "mail INBOX Invoice 2", "mail INBOX Old invoice", "mail Receipts Receipt 1" },
                m_events.Where(e => e.StartsWith("mail ")));
        }

        [Fact]
        public void BothEngines_RaiseTheLoginFailure_ForAWrongPassword()
        {
            // Start returns false when the login fails.
            Assert.False(Backup("wrong").Start(m_from, m_to, false, "run1", 100, "RANGE"));

            // This engine takes the destination twice, and its Start takes an output type instead
            // of a run name and a mode.
            BackupEmailProgress progress = new BackupEmailProgress(Gmail, "wrong", m_destination, m_destination);
            progress.OnLoginFailureEvent += (s, e) => m_events.Add("login failed " + e.UserName);
            Assert.False(progress.Start(m_from, m_to, true, OUTPUT_MAILSTORE_TYPE.EML));

            // Each engine raises the failure exactly once, and neither creates the Profile folder.
            Assert.Equal(new[] { "login failed " + Gmail, "login failed " + Gmail }, m_events);
            Assert.False(Directory.Exists(Path.Combine(m_destination, "Profile")));
        }

        [Fact]
        public void BackupEmailProgress_WritesTheRangesMailsAsEmlPerFolder_ThroughTheFileWriter()
        {
            BackupEmailProgress progress = new BackupEmailProgress(Gmail, GmailPassword, m_destination, m_destination);
            FileWriterManager writer = new FileWriterManager();
            // The files this test checks are the ones the FileWriterManager writes from each
            // OnWriteEmail event.
            progress.OnWriteEmail += (s, e) => writer.WriteEmailEntry(e);
            progress.OnLoginSuccessEvent += (s, e) => m_events.Add("login " + e.UserName);
            progress.OnFolderReadEvent += (s, e) => m_events.Add("folder " + e.FolderName + " " + e.FolderCount);
            progress.OnMailReadEvent += (s, e) => m_events.Add("mail " + e.FolderName + " " + Path.GetFileName(e.FolderPath));
            progress.OnProgressEvent += (s, e) => m_events.Add("progress " + e.Percentage);

            Assert.True(progress.Start(m_from, m_to, true, OUTPUT_MAILSTORE_TYPE.EML));

            // Spaces in subjects become underscores here. The old invoice stays out even though
            // the third argument is true.
            Assert.Equal(new[] { "Invoice_1.eml", "Invoice_2.eml" }, Files(Path.Combine(m_destination, "INBOX")));
            Assert.Equal(new[] { "Receipt_1.eml" }, Files(Path.Combine(m_destination, "Receipts")));
            // Per folder, the sequence is its mail events, then progress 0 and a second value (50
            // after INBOX, 100 after Receipts), then the folder event. A final progress 200 closes
            // the run.
            Assert.Equal(new[] { "login " + Gmail, "mail INBOX Invoice_1.eml", "mail INBOX Invoice_2.eml", "progress 0", "progress 50", "folder INBOX 2",
                "mail Receipts Receipt_1.eml", "progress 0", "progress 100", "folder Receipts 2", "progress 200" }, m_events);
        }
    
        [Fact]
        public void BackupEmailProgress_InTheDemo_SavesNoMoreThan25MailsOfAFolder()
        {
            // Bulk gets 27 mails against a limit of 25 per folder. The test expects 25 mail events
            // and 25 files for Bulk, while Receipts, under the limit, keeps its single file.
            TestImap.Seed(Gmail, GmailPassword, "Bulk", Enumerable.Range(1, 27).Select(i => "Bulk " + i).ToArray());
            BackupEmailProgress progress = new BackupEmailProgress(Gmail, GmailPassword, m_destination, m_destination);
            FileWriterManager writer = new FileWriterManager();
            progress.OnWriteEmail += (s, e) => writer.WriteEmailEntry(e);
            progress.OnMailReadEvent += (s, e) => m_events.Add("mail " + e.FolderName);

            Assert.True(progress.Start(m_from, m_to, true, OUTPUT_MAILSTORE_TYPE.EML));

            Assert.Equal(25, m_events.Count(e => e == "mail Bulk"));
            Assert.Equal(25, Directory.GetFiles(Path.Combine(m_destination, "Bulk")).Length);
            Assert.Single(Directory.GetFiles(Path.Combine(m_destination, "Receipts")));
        }
    }
}
