using Xunit;

namespace GMailBackup.Tests.ProgramTests
{
    /// <summary>The main window's Support, Help, Buy and Exit, used through their keys and buttons.</summary>
    public class MainWindowTests
    {
        [Fact]
        public void SupportHelpAndBuy_OpenTheirPagesInTheBrowser_AndExitEndsTheProgramOnYes()
        {
            using (TestApp app = TestApp.Start(TestApp.Install("MultiUser"), "DEMO 100"))
            {
                string window = app.Window("Demo Version");
                // Ctrl+H goes first: after an Alt key, Mono's message loop fails on it.
                Assert.EndsWith("http://www.docs.vendor.example/google-apps-to-ibm-verse/\n", app.PressUntilBrowsed(window, "ctrl+h"));
                Assert.EndsWith("http://www.vendor.example/google-apps-to-ibm-verse/\n", app.PressUntilBrowsed(window, "alt+b"));
                Assert.EndsWith("http://www.support.vendor.example/\n", app.PressUntilBrowsed(window, "alt+s"));

                // The toolbar's Exit button.
                string confirmation = null;
                for (int i = 0; i < 10 && confirmation == null; i++)
                {
                    app.Click(window, 247, 149);
                    confirmation = app.Window("^PrinoVex Google Apps to IBM Verse$", 2);
                }
                Assert.NotNull(confirmation);
                Assert.False(app.Exited(1000));
                Assert.True(app.ClickUntilExited("Yes"));
            }
        }
    }
}
