using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace GMailBackup.Common
{
    /// <summary>
    /// Values the screens share: the shortcut keys, the temp folder, the product name and the
    /// OAuth client of the Directory sign-in.
    /// </summary>
    public static class Constants
    {
        public static Dictionary<int, string> DictShortcutKeys = new Dictionary<int, string>();
        public static string Temp_FOLDER_PATH = Path.Combine(Application.StartupPath, "TempFolder");
        public static string PRODUCTNAME = ConfigurationManager.PRODUCTNAME;
        public static string ClientID = System.Configuration.ConfigurationManager.AppSettings["ClientID"] ?? string.Empty;
        public static string ClientSecret = System.Configuration.ConfigurationManager.AppSettings["ClientSecret"] ?? string.Empty;
    }

    public enum BACKUP_TYPE
    {
        NONE,
        SINGLE_USER,
        MULTI_USER
    }

    /// <summary>
    /// State the screens hand on to each other.
    /// </summary>
    public static class ObjectHolder
    {
        public static BACKUP_TYPE m_objBackUpTypeHolder = BACKUP_TYPE.NONE;
        public static int ThrottlePercent;
        public static string[] IncludeFolderNames;
    }

    /// <summary>
    /// The admin's Google settings from the login form: the users CSV, the date filter and the
    /// service account with its p12 key.
    /// </summary>
    public class AdminData
    {
        public string csvFilepath;
        public string from;
        public string to;
        public string p12FileBytes;
        public string p12key;
        public string ProjectName;
        public string serviceEmailID;
    }

    /// <summary>
    /// The user a row's pause or resume is for, and the key of that user's data source.
    /// </summary>
    public class ThreadData
    {
        public string ReaderKey { get; set; }
        public string CurrentUserName { get; set; }
    }

    /// <summary>
    /// The shortcut keys the menus show, by key code: the action each one runs.
    /// </summary>
    public class ClassResourceManager
    {
        public Dictionary<int, string> m_dictShortcutKeys = new Dictionary<int, string>
        {
            { (int)(Keys.Control | Keys.E), "SelectExport" },
            { (int)(Keys.Alt | Keys.S), "Support" },
            { (int)(Keys.Alt | Keys.A), "AboutUs" },
            { (int)(Keys.Alt | Keys.B), "Buy" },
            { (int)(Keys.Control | Keys.H), "Help" },
            { (int)(Keys.Control | Keys.N), "Next" },
            { (int)(Keys.Alt | Keys.F4), "CloseApp" }
        };
    }
}
