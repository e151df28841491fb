using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace GMailBackup.Tests
{
    /// <summary>
    /// The built program, started from a copy of its folder on the X display the test command
    /// starts, and driven with xdotool as a user would.
    /// </summary>
    internal sealed class TestApp : IDisposable
    {
        private static readonly string s_built = Path.GetFullPath(Path.Combine("..", "..", "..", "..", "GMailBackup", "bin", "Debug", "net48"));
        private readonly Process m_process;

        public string Folder { get; private set; }
        public string BrowserLog { get; private set; }

        private TestApp(string folder, string args)
        {
            Folder = folder;
            BrowserLog = Path.Combine(folder, "browser.log");
            ProcessStartInfo start = new ProcessStartInfo("mono", "GMailBackup.exe " + args) { WorkingDirectory = folder, UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["BROWSER_STANDIN_LOG"] = BrowserLog;
            start.EnvironmentVariables["PATH"] = Path.GetFullPath(Path.Combine(s_built, "..", "..", "..", "..", "stubs", "Browser")) + ":" + Environment.GetEnvironmentVariable("PATH");
            m_process = Process.Start(start);
        }

        /// <summary>A fresh copy of the program whose config holds the edition given.</summary>
        public static string Install(string backupType)
        {
            string folder = Path.Combine(Path.GetTempPath(), "GMailBackup-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(s_built))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            Setting(folder, "BackupType", backupType);
            return folder;
        }

        /// <summary>Sets an app setting in the config of the copy in that folder.</summary>
        public static void Setting(string folder, string key, string value)
        {
            string config = Path.Combine(folder, "GMailBackup.exe.config");
            File.WriteAllText(config, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(config), "key=\"" + key + "\" value=\"[^\"]*\"", "key=\"" + key + "\" value=\"" + value + "\""));
        }

        public static TestApp Start(string folder, string args)
        {
            return new TestApp(folder, args);
        }

        public bool Exited(int milliseconds)
        {
            return m_process.WaitForExit(milliseconds);
        }

        /// <summary>The id of the first window whose title matches, or null when none shows in time.</summary>
        public string Window(string titlePattern, int seconds = 40)
        {
            for (int i = 0; i < seconds * 2; i++)
            {
                string id = Xdotool("search --name \"" + titlePattern + "\"").Split('\n').FirstOrDefault(l => l.Trim().Length > 0);
                if (id != null)
                    return id.Trim();
                Thread.Sleep(500);
            }
            return null;
        }

        public void Key(string window, string keys)
        {
            Xdotool("key --window " + window + " " + keys);
        }

        /// <summary>Presses the keys on the window until the browser got one more address; the addresses so far.</summary>
        public string PressUntilBrowsed(string window, string keys)
        {
            int before = Browsed().Length;
            for (int i = 0; i < 20 && Browsed().Length == before; i++)
            {
                Key(window, keys);
                Thread.Sleep(1000);
            }
            return Browsed();
        }

        /// <summary>Clicks at a point of the window (its top left is 0,0).</summary>
        public void Click(string window, int x, int y)
        {
            Xdotool("mousemove --window " + window + " " + x + " " + y);
            Thread.Sleep(300);
            Xdotool("click 1");
        }

        /// <summary>Clicks a text box or grid cell of the window twice, types the text and leaves with Tab.</summary>
        public void Fill(string window, int x, int y, string text)
        {
            Click(window, x, y);
            Thread.Sleep(600);
            Click(window, x, y);
            Thread.Sleep(600);
            Xdotool("type --delay 30 \"" + text + "\"");
            Thread.Sleep(300);
            Xdotool("key Tab");
            Thread.Sleep(500);
        }

        /// <summary>Clicks the button of that text (each button is a window of its own) until the program ends.</summary>
        public bool ClickUntilExited(string buttonText, int seconds = 20)
        {
            for (int i = 0; i < seconds; i++)
            {
                string button = Window("^" + buttonText + "$", 1);
                if (button != null)
                    Click(button, 10, 10);
                if (Exited(1000))
                    return true;
            }
            return false;
        }

        public string Browsed()
        {
            return File.Exists(BrowserLog) ? File.ReadAllText(BrowserLog) : string.Empty;
        }

        private static string Xdotool(string args)
        {
            using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            if (!m_process.HasExited)
                m_process.Kill();
            m_process.WaitForExit();
        }
    }
}
