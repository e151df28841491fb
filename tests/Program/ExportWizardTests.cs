using System.IO;
using System.Linq;
using Xunit;

namespace GMailBackup.Tests.ProgramTests
{
    /// <summary>
    /// The export from the program's start: Export, the option, the admin's login form (an empty
    /// one refused first), the users from the CSV, the options screen and the progress screen,
    /// clicked and typed into as a user would (the places are those of the forms' layout).
    /// </summary>
    public class ExportWizardTests
    {
        private const string Verse1 = "verse1@verse.test", Verse1Password = "Verse1Pass";
        private const string Verse2 = "verse2@verse.test", Verse2Password = "Verse2Pass";
        private const string Gmail1 = "gmail1@gmail.test", Gmail1Password = "Gmail1Pass";

        private readonly string m_folder;
        private readonly string m_destination;

        public ExportWizardTests()
        {
            TestGoogleDomain.Create();
            TestImap.Clear(Verse1, Verse1Password);
            TestImap.Clear(Verse2, Verse2Password);
            m_folder = TestApp.Install("MultiUser");
            TestApp.Setting(m_folder, "GoogleDataFolder", TestGoogleDomain.Root);
            File.WriteAllBytes(Path.Combine(m_folder, "key.p12"), TestGoogleDomain.P12Key());
            m_destination = Path.Combine(m_folder, "export");
            Directory.CreateDirectory(m_destination);
        }

        /// <summary>Export, the option, the login form with the users CSV, and the user list's Next.</summary>
        private string ChooseUsers(TestApp app, string option, string csv)
        {
            File.WriteAllText(Path.Combine(m_folder, "users.csv"), csv);
            string window = app.Window("Demo Version");
            string next = null;
            for (int i = 0; i < 10 && next == null; i++)
            {
                app.Click(window, 36, 145);
                next = app.Window("^Next$", 2);
            }
            app.Click(app.Window("^" + option + "$"), 5, 8);
            app.Click(next, 10, 10);
            string login = app.Window("^Login$");
            string form = app.Window("^PrinoVex Google Apps to IBM Verse$");
            // An empty form is refused with an alert, and stays open.
            app.Click(login, 10, 10);
            app.Click(app.Window("^OK$"), 10, 10);
            app.Fill(form, 276, 23, TestGoogleDomain.Alice);
            app.Fill(form, 276, 49, "gapps-project");
            app.Fill(form, 276, 75, TestGoogleDomain.ServiceAccount);
            app.Fill(form, 276, 101, Path.Combine(m_folder, "key.p12"));
            app.Fill(form, 276, 156, Path.Combine(m_folder, "users.csv"));
            app.Click(login, 10, 10);
            return window;
        }

        /// <summary>The options screen: each listed user's IBM Verse login, the destination, Start; true when the run ends.</summary>
        private bool Migrate(TestApp app, string window, params string[] logins)
        {
            app.Click(app.Window("^Next$"), 10, 10);
            app.Window("^Start$");
            for (int i = 0; i < logins.Length; i += 2)
            {
                app.Fill(window, 193, 267 + i * 11, logins[i]);
                app.Fill(window, 293, 267 + i * 11, logins[i + 1]);
            }
            app.Fill(window, 755, 184, m_destination);
            app.Click(app.Window("^Start$"), 10, 10);
            return app.Window("^Exporting completed successfully.$", 120) != null;
        }

        [Fact]
        public void ExportByOAuth_ListsTheCsvsDomainUsers_AndMigratesEachToItsImapLogin()
        {
            // The admin's earlier browser sign-in, with which the users are looked up.
            TestGoogleDomain.WriteToken(Path.Combine(m_folder, "GoogleApiAuth", "DomainUser", TestGoogleDomain.Alice), TestGoogleDomain.Alice);
            using (TestApp app = TestApp.Start(m_folder, "DEMO 100"))
            {
                string window = ChooseUsers(app, "Import By OAuth", TestGoogleDomain.Alice + "\n" + TestGoogleDomain.Bob + "\nnobody@gapps.test\n");
                // The unknown user of the CSV is warned about; the other two are listed.
                app.Click(app.Window("^OK$"), 10, 10);
                Assert.True(Migrate(app, window, Verse1, Verse1Password, Verse2, Verse2Password));
                // The run ends once: no second completion alert (its OK button) follows the first.
                app.Click(app.Window("^OK$"), 10, 10);
                Assert.Null(app.Window("^OK$", 5));
            }
            Assert.Equal(new[] { "Welcome aboard" }, TestImap.Subjects(Verse1, Verse1Password, TestGoogleDomain.Alice + @"\INBOX"));
            Assert.Equal(new[] { "Hello Bob" }, TestImap.Subjects(Verse2, Verse2Password, TestGoogleDomain.Bob + @"\INBOX"));
            Assert.EndsWith("alice@gapps.test,3,0\nbob@gapps.test,1,0\n", File.ReadAllText(Directory.GetFiles(Path.Combine(m_folder, "Reports"), "ExportReport_*.csv").Single()).Replace("\r", ""));
            Assert.Contains("Carol Client", string.Concat(Directory.GetFiles(Path.Combine(m_destination, TestGoogleDomain.Alice), "*.vcf", SearchOption.AllDirectories).Select(File.ReadAllText)));
        }

        [Fact]
        public void ExportFromCsv_MigratesTheUserWhosePasswordWorks_AndStillEndsWithAWrongOne()
        {
            TestImap.Clear(Gmail1, Gmail1Password);
            TestImap.Seed(Gmail1, Gmail1Password, "INBOX", "Invoice 1");
            using (TestApp app = TestApp.Start(m_folder, "DEMO 100"))
            {
                string window = ChooseUsers(app, "Import From CSV", Gmail1 + "," + Gmail1Password + "\n" + TestGoogleDomain.GmailUser + ",wrong\n");
                Assert.True(Migrate(app, window, Verse1, Verse1Password, Verse2, Verse2Password));
            }
            Assert.Equal(new[] { "Invoice 1" }, TestImap.Subjects(Verse1, Verse1Password));
            Assert.Empty(TestImap.Subjects(Verse2, Verse2Password));
        }
        [Fact]
        public void ExportFromCsv_TheRowsActionLink_PausesTheUser_AndResumesItToTheEnd()
        {
            string[] subjects = Enumerable.Range(1, 100).Select(i => "Invoice " + i).ToArray();
            TestImap.Clear(Gmail1, Gmail1Password);
            TestImap.Seed(Gmail1, Gmail1Password, "INBOX", 50000, subjects);
            using (TestApp app = TestApp.Start(m_folder, "DEMO 100"))
            {
                string window = ChooseUsers(app, "Import From CSV", Gmail1 + "," + Gmail1Password + "\n");
                app.Click(app.Window("^Next$"), 10, 10);
                app.Window("^Start$");
                app.Fill(window, 193, 267, Verse1);
                app.Fill(window, 293, 267, Verse1Password);
                app.Fill(window, 755, 184, m_destination);
                app.Click(app.Window("^Start$"), 10, 10);
                // Paused from the row's link once the first mail is in, so the writer is up.
                for (int i = 0; i < 300 && TestImap.Subjects(Verse1, Verse1Password).Count == 0; i++)
                    System.Threading.Thread.Sleep(100);
                app.Click(window, 950, 223);
                System.Threading.Thread.Sleep(3000);
                int paused = TestImap.Subjects(Verse1, Verse1Password).Count;
                System.Threading.Thread.Sleep(3000);
                Assert.InRange(TestImap.Subjects(Verse1, Verse1Password).Count, paused, paused);
                Assert.InRange(paused, 0, 99);
                app.Click(window, 950, 223);
                Assert.NotNull(app.Window("^Exporting completed successfully.$", 120));
            }
            Assert.Equal(subjects.OrderBy(s => s), TestImap.Subjects(Verse1, Verse1Password));
        }
    }
}
