using System.IO;
using System.Linq;
using Xunit;

namespace GMailBackup.Tests.ProgramTests
{
    /// <summary>
    /// The export from the program's start: Export, "Import By OAuth", the admin's login form (an
    /// empty one refused first), the
    /// domain's users from the CSV, the options screen and the progress screen, clicked and typed
    /// into as a user would (the places are those of the forms' layout).
    /// </summary>
    public class ExportWizardTests
    {
        private const string Verse1 = "verse1@verse.test", Verse1Password = "Verse1Pass";
        private const string Verse2 = "verse2@verse.test", Verse2Password = "Verse2Pass";

        [Fact]
        public void ExportByOAuth_ListsTheCsvsDomainUsers_AndMigratesEachToItsImapLogin()
        {
            TestGoogleDomain.Create();
            TestImap.Clear(Verse1, Verse1Password);
            TestImap.Clear(Verse2, Verse2Password);
            string folder = TestApp.Install("MultiUser");
            TestApp.Setting(folder, "GoogleDataFolder", TestGoogleDomain.Root);
            // The admin's earlier browser sign-in, with which the users are looked up.
            TestGoogleDomain.WriteToken(Path.Combine(folder, "GoogleApiAuth", "DomainUser", TestGoogleDomain.Alice), TestGoogleDomain.Alice);
            string p12 = Path.Combine(folder, "key.p12"), csv = Path.Combine(folder, "users.csv"), destination = Path.Combine(folder, "export");
            File.WriteAllBytes(p12, TestGoogleDomain.P12Key());
            File.WriteAllText(csv, TestGoogleDomain.Alice + "\n" + TestGoogleDomain.Bob + "\nnobody@gapps.test\n");
            Directory.CreateDirectory(destination);

            using (TestApp app = TestApp.Start(folder, "DEMO 100"))
            {
                string window = app.Window("Demo Version");
                string next = null;
                for (int i = 0; i < 10 && next == null; i++)
                {
                    app.Click(window, 36, 145);
                    next = app.Window("^Next$", 2);
                }
                // "Import By OAuth" is the option chosen first.
                app.Click(next, 10, 10);
                string login = app.Window("^Login$");
                string form = app.Window("^PrinoVex Google Apps to IBM Verse$");
                // An empty form is refused with an alert, and stays open.
                app.Click(login, 10, 10);
                app.Click(app.Window("^OK$"), 10, 10);
                app.Fill(form, 276, 23, TestGoogleDomain.Alice);
                app.Fill(form, 276, 49, "gapps-project");
                app.Fill(form, 276, 75, TestGoogleDomain.ServiceAccount);
                app.Fill(form, 276, 101, p12);
                app.Fill(form, 276, 156, csv);
                app.Click(login, 10, 10);

                // The unknown user of the CSV is warned about; the other two are listed.
                app.Click(app.Window("^OK$"), 10, 10);
                app.Click(app.Window("^Next$"), 10, 10);
                app.Window("^Start$");
                app.Fill(window, 193, 267, Verse1);
                app.Fill(window, 293, 267, Verse1Password);
                app.Fill(window, 193, 289, Verse2);
                app.Fill(window, 293, 289, Verse2Password);
                app.Fill(window, 755, 184, destination);
                app.Click(app.Window("^Start$"), 10, 10);

                Assert.NotNull(app.Window("^Exporting completed successfully.$", 120));
            }
            Assert.Equal(new[] { "Welcome aboard" }, TestImap.Subjects(Verse1, Verse1Password, TestGoogleDomain.Alice + @"\INBOX"));
            Assert.Equal(new[] { "Hello Bob" }, TestImap.Subjects(Verse2, Verse2Password, TestGoogleDomain.Bob + @"\INBOX"));
            Assert.EndsWith("alice@gapps.test,3,0\nbob@gapps.test,1,0\n", File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "Reports"), "ExportReport_*.csv").Single()).Replace("\r", ""));
            Assert.Contains("Carol Client", string.Concat(Directory.GetFiles(Path.Combine(destination, TestGoogleDomain.Alice), "*.vcf", SearchOption.AllDirectories).Select(File.ReadAllText)));
        }
    }
}
