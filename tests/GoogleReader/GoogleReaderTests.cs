/*
 * Creates a GoogleReader through its factory with a random destination and the demo flag. It scans
 * the given users with the service-account settings and every item type checked, collecting each
 * mailbox, folder, mail, contact table, calendar, document and completion the reader raises. The
 * tests then check those lists and Scan's result. The constructor rebuilds the Google domain
 * first, so every test sees the same users and data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Apis.Calendar.v3.Data;
using PrinoVex.GoogleReader;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace GMailBackup.Tests.GoogleReaderTests
{
    /// <summary>
    /// GoogleReader over the Google stand-ins' test domain, created and scanned with the
    /// parameters the data source passes.
    /// </summary>
    public class GoogleReaderTests
    {
        private readonly List<Mailbox> m_mailboxes = new List<Mailbox>();
        private readonly List<Folder> m_folders = new List<Folder>();
        private readonly List<Mail> m_mails = new List<Mail>();
        private readonly List<DataTable> m_contacts = new List<DataTable>();
        private readonly List<Events> m_calendars = new List<Events>();
        private readonly List<string[]> m_documents = new List<string[]>();
        private readonly List<ClsMailboxCompletion> m_completed = new List<ClsMailboxCompletion>();

        public GoogleReaderTests()
        {
            TestGoogleDomain.Create();
        }

        /// <summary>
        /// Scan's boolean result, kept here because Scan returns the reader instead.
        /// </summary>
        private bool m_scanned;

        private ICloudReader Scan(bool demo, string from, string to, params string[] users)
        {
            ICloudReader reader = new GoogleReaderFactory().CreateInstance(new CreateCloudParams
            {
                m_strDestinationPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()),
                m_IsDemoVersion = demo
            }, "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}");
            reader.eGetMailbox += m => m_mailboxes.Add((Mailbox)m);
            reader.eGetFolder += f => m_folders.Add((Folder)f);
            // Mails and documents are added under a lock because those events may be raised from
            // several threads.
            reader.eGetMail += m => { lock (m_mails) m_mails.Add((Mail)m); };
            // Copy keeps a snapshot of the table as it was when the event fired, so later changes
            // the reader makes to that table can't alter what the test recorded.
            reader.eveContactEntry += (file, user, table) => m_contacts.Add(table.Copy());
            reader.eveCalendarEntry += (calendar, name, user) => m_calendars.Add((Events)calendar);
            // Stores the path, user and name together with the file's text as read while the event
            // fires.
            reader.eveDocumentdownload += (path, user, name) => { lock (m_documents) m_documents.Add(new[] { path, user, name, File.ReadAllText(path) }); };
            reader.eventMailboxCompletion += m_completed.Add;
            // Dates are passed as strings. With null for both, the first test expects every mail.
            // demolimit is set only in demo: 100 mails, and 25 contacts and documents.
            m_scanned = reader.Scan(new DownloadParams
            {
                m_objMode = Mode.EXTRACT,
                m_objScanType = ScanType.PRE,
                UserList = new ArrayList(users),
                FromFilterDate = from,
                ToFilterDate = to,
                POCParamObject = new POCParam
                {
                    GoogleDeveloperAppName = "gapps-project",
                    ServiceAccountEmail = TestGoogleDomain.ServiceAccount,
                    ServiceAccountP12Pass = TestGoogleDomain.P12Password,
                    ServiceAccountP12Key = TestGoogleDomain.P12Key()
                },
                demolimit = demo ? new ItemDownloadlimit { Maildemolimit = 100, Contactdemolimit = 25, Docdemolimit = 25 } : null,
                m_ObjScanObjectList = new CheckItemType { bChkAll = true, bCkhMail = true, bCkhContact = true, bChkDoc = true, bCkhCalendar = true }
            });
            return reader;
        }

        [Fact]
        public void Scan_ReadsEachUsersMailboxLabelsMailsContactsCalendarsAndDocuments()
        {
            ICloudReader reader = Scan(false, null, null, TestGoogleDomain.Alice, TestGoogleDomain.Bob);

            Assert.Equal(new[] { TestGoogleDomain.Alice, TestGoogleDomain.Bob }, m_mailboxes.Select(m => m.m_strMailboxName));
            Folder beta = m_folders.Single(f => f.m_strFolderName == "Beta");
            // Projects is picked by mailbox as well as by name, so a folder of the same name in
            // another mailbox can't match.
            Folder projects = m_folders.Single(f => f.m_strFolderName == "Projects" && f.m_strMailboxName == TestGoogleDomain.Alice);
            // Beta's parent ID must be Projects' folder ID and its path must run through
            // \Projects\Beta\, so a nested label becomes a nested folder.
            Assert.Equal(projects.m_objFolderID.m_strFolderID, beta.m_parentFolderID);
            Assert.Contains(@"\Projects\Beta\", beta.m_folderPath);
            Assert.Equal(new[] { "Beta plan", "Hello Bob", "Kick-off notes", "Welcome aboard" }, m_mails.Select(m => m.Subject).OrderBy(s => s));
            // Each mail's EML file on disk must carry the mail's Subject header.
            Assert.All(m_mails, m => Assert.Contains("Subject: " + m.Subject, File.ReadAllText(m.m_strEMLFilePath)));

            // The first two contact tables raised must hold the two expected names, in that order.
            Assert.Equal(new[] { "Carol Client", "Dan Dealer" }, m_contacts.Take(2).SelectMany(t => t.Rows.Cast<DataRow>()).Select(r => r["Name"].ToString()));
            Event review = m_calendars.First().Items.Single();
            Assert.Equal("Quarterly review", review.Summary);
            // The event's DateTime must be 10:00, the clock time given for it.
            Assert.Equal(new System.DateTime(2026, 4, 2, 10, 0, 0), review.Start.DateTime);
            string[] document = m_documents.First();
            // Skip(1) drops the path, which lies under the random destination; the user, name and
            // text must match.
            Assert.Equal(new[] { TestGoogleDomain.Alice, "q1.txt", "Q1 figures" }, document.Skip(1));
            // One completion per mailbox, each with error code 2.
            Assert.Equal(new[] { 2, 2 }, m_completed.Select(c => c.ErrorCode));
            Assert.True(m_scanned);
        }

        [Fact]
        public void AStopAfterTheScanEnded_ReturnsAndItsStateIsSavedAndLoaded()
        {
            ICloudReader reader = Scan(false, null, null, TestGoogleDomain.Alice);
            string state = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // StopProcess is called after the scan has ended and must still return. On a
            // background thread, a hang would fail the 10-second Join instead of blocking the
            // test, and wouldn't keep the process alive.
            Thread stop = new Thread(() => reader.StopProcess(new ClsStopProcessParams { UserName = TestGoogleDomain.Alice })) { IsBackground = true };
            stop.Start();
            Assert.True(stop.Join(10000));
            // The state must save to a random temp file and load back from it.
            Assert.True(reader.Serialize(state));
            Assert.True(reader.DeSerialize(state));
        }

        [Fact]
        public void Scan_WithADateFilter_LeavesOutTheMailsOutsideIt_OnAMachineWhoseDatesUseDots_AndInALabelWithASpace()
        {
            // A mail in a label whose name has a space, dated inside the filter range.
            TestGoogleDomain.AddMail(TestGoogleDomain.Alice, "Team Notes", "a-team-1", "Team plan", "2026-03-15");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The German culture writes dates with dots. Setting the default thread culture as
            // well covers threads the reader starts itself.
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Both dates use the dd.MM.yyyy form of that culture.
                Scan(false, "01.03.2026", "31.03.2026", TestGoogleDomain.Alice);
            }
            finally
            {
                // Restoring in finally keeps a failing scan from leaving later tests in the German
                // culture; setting the default to null returns new threads to the system culture.
                CultureInfo.DefaultThreadCurrentCulture = null;
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // Kick-off notes falls outside the range and Bob isn't scanned, so three mails remain,
            // including the one under "Team Notes".
            Assert.Equal(new[] { "Beta plan", "Team plan", "Welcome aboard" }, m_mails.Select(m => m.Subject).OrderBy(s => s));
        }

        [Fact]
        public void Scan_InTheDemo_TakesTwentyFiveContactsCalendarsAndDocuments()
        {
            Scan(true, null, null, TestGoogleDomain.Bob);

            // The demo caps each kind at 25. Calendars have no field of their own in demolimit,
            // yet the test expects them to stop at 25 too.
            Assert.Equal(25, m_contacts.Count);
            Assert.Equal(25, m_calendars.Count);
            Assert.Equal(25, m_documents.Count);
        }
    }
}
