/*
 * Runs CloudMailReader against a seeded IMAP account. Scan creates an empty destination folder and
 * builds the reader through its factory with host, port, credentials and the demo flag. It
 * collects mailbox, folder and mail events, and downloads every mail with a single worker thread.
 * Once Scan has returned, the tests read the collected lists, the EML files on disk and the
 * reader's last error code.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using TORTEZA.WebMailReader;
using Xunit;

namespace GMailBackup.Tests.WebMailReaderTests
{
    /// <summary>
    /// CloudMailReader over dovecot's "Gmail" user, created and driven as the data source does.
    /// </summary>
    public class CloudMailReaderTests
    {
        private const string User = "gmail1@gmail.test";
        private const string Password = "Gmail1Pass";
        private const string Key = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";

        private readonly List<Mailbox> m_mailboxes = new List<Mailbox>();
        private readonly List<Folder> m_folders = new List<Folder>();
        private readonly List<Mail> m_mails = new List<Mail>();

        private ICloudReader Scan(string password, bool demo)
        {
            string destination = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Each scan gets its own empty folder, created before the reader writes EML files into
            // it.
            Directory.CreateDirectory(destination);
            ICloudReader reader = new CloudReaderFactory().CreateInstance(new CreateCloudParams
            {
                HostName = ConfigurationManager.AppSettings["imap.gmail.com"],
                PortNumber = 993,
                UserName = User,
                Password = password,
                m_strDestinationPath = destination,
                m_IsDemoVersion = demo
            }, Key);
            reader.eGetMailbox += m => m_mailboxes.Add((Mailbox)m);
            reader.eGetFolder += f => m_folders.Add((Folder)f);
            // Mails arrive on the reader's worker threads.
            reader.eGetMail += m => { lock (m_mails) m_mails.Add((Mail)m); };
            reader.Scan(new DownloadParams
            {
                m_objScanType = ScanType.NORMAL_SCAN,
                m_objMode = Mode.DOWNLOAD,
                m_iNumOfThreadsInPool = 1,
                m_ObjScanObjectList = new CheckItemType { bChkAll = true, bCkhMail = true },
                IsDownloadAll_MAIL = true
            });
            return reader;
        }

        /// <summary>
        /// GetLastErrorCode returns the code and puts its text in an out parameter that these tests
        /// do not need.
        /// </summary>
        private static int LastErrorCode(ICloudReader reader)
        {
            string message;
            return reader.GetLastErrorCode(out message);
        }

        [Fact]
        public void Scan_RaisesTheMailboxEachFolderAndEachMail_AndEndsCompleted()
        {
            // Clearing and seeding before each scan makes the expected folders and subjects exact.
            TestImap.Clear(User, Password);
            TestImap.Seed(User, Password, "INBOX", "Welcome");
            TestImap.Seed(User, Password, "Travel", "Flight booked", "Hotel booked");

            ICloudReader reader = Scan(Password, false);

            Assert.Equal(User, Assert.Single(m_mailboxes).m_strMailboxName);
            Assert.Equal(new[] { "INBOX", "Travel" }, m_folders.Select(f => f.m_strFolderName).OrderBy(n => n));
            Assert.Equal(new[] { "Flight booked", "Hotel booked", "Welcome" }, m_mails.Select(m => m.Subject).OrderBy(s => s));
            Mail hotel = m_mails.Single(m => m.Subject == "Hotel booked");
            // The EML keeps a CRLF line ending after the Subject header.
            Assert.Contains("Subject: Hotel booked\r\n", File.ReadAllText(hotel.m_strEMLFilePath));
            Assert.Contains("Travel", hotel.m_strFolderPath);
            Assert.Equal((int)ErrorCode_Messages.DownloadCompleted, LastErrorCode(reader));
        }

        [Fact]
        public void Scan_KeepsAMailsEightBitBodyAsItWasSent()
        {
            TestImap.Clear(User, Password);
            TestImap.Seed(User, Password, "INBOX", "Café menu");

            Scan(Password, false);

            // The subject and body hold a non-ASCII character; reading the file as UTF-8 finds it
            // only if its bytes were kept unchanged.
            Assert.Contains("Body of Café menu", File.ReadAllText(Assert.Single(m_mails).m_strEMLFilePath, System.Text.Encoding.UTF8));
        }

        [Fact]
        public void Scan_WithAWrongPassword_EndsWithBadCredentials()
        {
            // No seeding is needed because a failed login downloads nothing.
            ICloudReader reader = Scan("wrong", false);

            Assert.Empty(m_mails);
            Assert.Equal((int)ErrorCode_Messages.AuthenticationFailed, LastErrorCode(reader));
        }

        [Fact]
        public void Scan_InTheDemo_StopsAtOneHundredMails()
        {
            TestImap.Clear(User, Password);
            // Seeding 104 mails, more than the limit, shows that the demo stops at 100 rather than
            // simply running out of mail.
            TestImap.Seed(User, Password, "INBOX", Enumerable.Range(1, 104).Select(i => "Mail " + i).ToArray());

            Scan(Password, true);

            Assert.Equal(100, m_mails.Count);
        }
    }
}
