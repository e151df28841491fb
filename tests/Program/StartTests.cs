/*
 * Installs a copy of the program with a given edition in its config and starts it with a licence
 * argument. It then looks for windows whose titles match a regular expression, asserting which
 * window appears and whether the process ends.
 */
using System.IO;
using System.Text.RegularExpressions;
using PrinoVex.Gadgets;
using Xunit;

namespace GMailBackup.Tests.ProgramTests
{
    /// <summary>
    /// The program's start, as a user starts it: the edition check, the licence check and the main
    /// window.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// A title pattern in which ".*" lets any version number match.
        /// </summary>
        private const string MainWindow = "Google Apps to IBM Verse v.* - Demo Version";

        private static string Edition(string folder)
        {
            // Returns the raw BackupType value from the installed config, or an empty string when
            // the key is missing.
            return Regex.Match(File.ReadAllText(Path.Combine(folder, "GMailBackup.exe.config")), "key=\"BackupType\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public void TheDemo_OpensTheMainWindow_AndEncryptsTheEditionIntoTheConfigForTheNextStart()
        {
            string folder = TestApp.Install("MultiUser");
            using (TestApp app = TestApp.Start(folder, "DEMO 100"))
                Assert.NotNull(app.Window(MainWindow));

            // After the first start the edition is no longer stored as plain text but decrypts
            // back to it. The second start proves the encrypted value is accepted.
            Assert.NotEqual("MultiUser", Edition(folder));
            Assert.Equal("MultiUser", Util.Decrypt(Edition(folder), true));
            using (TestApp app = TestApp.Start(folder, "DEMO 100"))
                Assert.NotNull(app.Window(MainWindow));
        }

        [Fact]
        public void AnotherEdition_IsRefusedWithAnAlert()
        {
            using (TestApp app = TestApp.Start(TestApp.Install("SingleUser"), "DEMO 100"))
            {
                string alert = app.Window("^PrinoVex Google Apps to IBM Verse$");
                Assert.NotNull(alert);
                Assert.Null(app.Window(MainWindow, 3));
                Assert.True(app.ClickUntilExited("OK"));
            }
        }

        [Fact]
        public void AWrongLicenceCode_EndsWithoutAWindow()
        {
            using (TestApp app = TestApp.Start(TestApp.Install("MultiUser"), "DEMO 999"))
            {
                Assert.True(app.Exited(30000));
                Assert.Null(app.Window(MainWindow, 1));
            }
        }
    }
}
