/*
 * Loads the product's settings from the appSettings section of the config file into public static
 * strings, each read once when the class is first used.
 */
using System.Configuration;

namespace GMailBackup.Common
{
    /// <summary>
    /// The product's settings, read from the app settings of the program's config file.
    /// </summary>
    public static class ConfigurationManager
    {
        #region Settings
        public static string PRODUCTNAME = Setting("ProductName");
        public static string PRODUCTVERSION_EXTERNAL = Setting("ProductVersionExternal");
        public static string PRODUCTVERSION_INTERNAL = Setting("ProductVersionInternal");
        public static string FILE_SIZE_LIMIT = Setting("FileSizeLimit");
        public static string RUN_OLDER_CODE = Setting("RunOlderCode");
        public static string HELPEXTENSION = Setting("HelpExtension");
        public static string BUYLINK = Setting("BuyLink");
        public static string BUYLINK_FOR_SINGLEUSER = Setting("BuyLinkForSingleUser");
        #endregion

        /// <summary>
        /// Looks up one appSettings key; an absent key gives null, which becomes an empty string,
        /// so no field starts out null.
        /// </summary>
        private static string Setting(string p_strKey)
        {
            return System.Configuration.ConfigurationManager.AppSettings[p_strKey] ?? string.Empty;
        }
    }
}
