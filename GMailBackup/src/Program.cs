/*
 * Starts the application from two command-line arguments, a user name and a password, and opens
 * the main window only when the backup type is multi-user. Main first gets the backup type from
 * the BackupType app setting through ChangedAppConfigAccordingToBackUpType, which may rewrite that
 * setting in encoded form, and stores the type in ObjectHolder. For the multi-user type it then
 * sets the product name and takes a named mutex on that name, so only one instance runs. The order
 * matters: the product name must be set before the mutex is created, because the mutex is named
 * after it. A separate routine writes a fixed test CSV file.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using GMailBackup.Common;
using GMailBackUp;
using PrinoVex.Gadgets;
using ConfigurationManager = GMailBackup.Common.ConfigurationManager;

namespace GMailBackup
{
    static class Program
    {
        /// <summary>
        /// Date of Creation    : 10 Dec 2014
        /// Description         : This method will get called at application startup. 
        /// </summary>        
        [STAThread]
        #region Program
        static void Main(string[] args)
        {
            // With any other number of arguments, Main returns at once without showing a window or
            // an alert.
            if (args.Length == 2)
            {
                //========== Getting username and password in encryptted form from arguments==========================
                string strUserName = args[0];
                string strPassword = args[1];
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                //=========== Checking wether Backup type is Single user or Multi-user version =======================
                BACKUP_TYPE strBackUpType = BACKUP_TYPE.NONE;
                // The bool result is not read. On failure the out value stays NONE, and the branch
                // below treats that like any other type that is not multi-user.
                ChangedAppConfigAccordingToBackUpType(out strBackUpType);
                ObjectHolder.m_objBackUpTypeHolder = strBackUpType;
                bool ret = false;
                Mutex mutex = null;
                // Only MULTI_USER goes on. SINGLE_USER and NONE both take the else branch, show
                // the alert and return.
                if (strBackUpType == BACKUP_TYPE.MULTI_USER) //For Multi-User Version
                {
                    // This must run before the mutex is created, because the mutex name is read
                    // from ConfigurationManager.PRODUCTNAME.
                    ChangeTheAppConfigAsMultiUser();
                    // With initiallyOwned set to true, ret is true only if this process created
                    // the named mutex. A second launch under the same product name gets false and
                    // exits after the alert.
                    mutex = new Mutex(true, ConfigurationManager.PRODUCTNAME, out ret);
                    if (!ret)
                    {
                        Util.ShowAlert(ConfigurationManager.PRODUCTNAME, "Another instance of this application is already running.");
                        return;
                    }
                }
                else
                {
                    Util.ShowAlert(ConfigurationManager.PRODUCTNAME, "Unable to read the config file.");
                    return;
                }

                try
                {
                    // Run blocks until the main window closes. Any exception that escapes the
                    // message loop is swallowed, so the process simply ends.
                    System.Windows.Forms.Application.Run(new FrmMain(strUserName, strPassword));
                }
                catch (Exception ex)
                {
                }
                // Keeps the mutex reachable until Run returns, so the garbage collector cannot
                // finalize it and free the name while the window is open.
                GC.KeepAlive(mutex);
            }
        }
        #endregion
        #region ChangeAppConfigAsSigleUser
        /// <summary>
        /// Date of Creation    :  17 Dec 2014
        /// Description         :  This method is used to change the app.config file of the application to SingleUser mode
        /// </summary>
        private static void ChangeAppConfigAsSigleUser()
        {
            try
            {
                // Any exception from the assignment or the read is swallowed, and PRODUCTNAME then
                // keeps its previous value.
                ConfigurationSettings.AppSettings["ProductName"] = "PrinoVex Gmail Backup ";
                ConfigurationManager.PRODUCTNAME = ConfigurationSettings.AppSettings["ProductName"];
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
        #region ChangeTheAppConfigAsMultiUser
        /// <summary>
        /// Date of Creation    :  17 Dec 2014
        /// Description         :  This method is used to change the app.config file of the application to MultuUser mode
        /// </summary>
        private static void ChangeTheAppConfigAsMultiUser()
        {
            try
            {
                // Works the same way as the single-user method. The value set here becomes the
                // mutex name and the alert title used in Main.
                ConfigurationSettings.AppSettings["ProductName"] = "PrinoVex Google Apps to IBM Verse";
                ConfigurationManager.PRODUCTNAME = ConfigurationSettings.AppSettings["ProductName"];
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
        #region ChangedAppConfigAccordingToBackUpType
        /// <summary>
        /// Date of Creation    : 17 Dec 2014
        /// Description         : This method is used to decrypt the Backup type from the Application Config file
        /// </summary>
        /// <param name="p_strBackUpType"></param>
        private static bool ChangedAppConfigAccordingToBackUpType(out BACKUP_TYPE p_strBackUpType)
        {
            bool retVal = false;
            string strEncryptedBackUpType = string.Empty;
            string strChangedEncryptedBackUpType = string.Empty;
            p_strBackUpType = BACKUP_TYPE.NONE;
            try
            {
                // A null result from Decrypt is taken to mean the stored value is still plain
                // text. For example, a plain "MultiUser" is encoded with the key, saved to the exe
                // config, and then used for the second decrypt below.
                strEncryptedBackUpType = Util.Decrypt(ConfigurationSettings.AppSettings["BackupType"], true);
                if (strEncryptedBackUpType == null)
                {
                    strEncryptedBackUpType = ConfigurationSettings.AppSettings["BackupType"];
                    // An empty or missing value cannot be encoded, so the method alerts and
                    // returns false with the type still NONE.
                    if (!String.IsNullOrEmpty(strEncryptedBackUpType))
                    {
                        strChangedEncryptedBackUpType = Util.EncodePasswordWithKey(strEncryptedBackUpType, true);
                        System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                        config.AppSettings.Settings["BackupType"].Value = strChangedEncryptedBackUpType;
                        // Modified mode saves only the settings that changed. RefreshSection makes
                        // later AppSettings reads load the section from disk again.
                        config.Save(ConfigurationSaveMode.Modified);
                        System.Configuration.ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);

                    }
                    else
                    {
                        Util.ShowAlert(ConfigurationManager.PRODUCTNAME, "Unable to read the config file");
                        return false;
                    }
                }
                // Decrypts again after a possible rewrite so both paths go through the same check;
                // after a rewrite that is the value just saved, which Mono's refresh does not
                // bring back into AppSettings.
                strEncryptedBackUpType = Util.Decrypt(String.IsNullOrEmpty(strChangedEncryptedBackUpType) ? ConfigurationSettings.AppSettings["BackupType"] : strChangedEncryptedBackUpType, true);
                if (!String.IsNullOrEmpty(strEncryptedBackUpType))
                {
                    // The comparison ignores case, so "multiuser" also selects MULTI_USER. Any
                    // other non-empty text, such as "SingleUser" or "abc", becomes SINGLE_USER.
                    if (strEncryptedBackUpType.Equals("MultiUser", StringComparison.CurrentCultureIgnoreCase))
                    {
                        p_strBackUpType = BACKUP_TYPE.MULTI_USER;

                    }
                    else
                    {
                        p_strBackUpType = BACKUP_TYPE.SINGLE_USER;
                    }
                }
                else
                {
                    Util.ShowAlert(ConfigurationManager.PRODUCTNAME, "Unable to read the config file");
                    return false;
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                // p_strBackUpType is set to NONE before the try and is only assigned after the
                // final decrypt, so an exception anywhere leaves it NONE.
                retVal = false;
            }
            return retVal;

        }
        #endregion

        #region CreateCSVFile
        private static void CreateCSVFile()
        {
            try
            {

                // The using block disposes the writer even if a write throws, and the catch below
                // then swallows the exception.
                using (CsvFileWriter writer = new CsvFileWriter(@"C:\Users\jdoe.DORDETOR\Desktop\Test.csv"))
                {
                    // Iteration 0 builds a UserName/PassWord row. Iterations 1 to 49999 each pass
                    // a row of "Column0" and "Column1" to WriteRow, so 49999 rows are written in
                    // all.
                    for (int i = 0; i < 50000; i++)
                    {
                        CsvRow row;
                        if (i == 0)
                        {
                            row = new CsvRow();
                            for (int x = 0; x < 2; x++)
                            {
                                if (x == 0)
                                {
                                    row.Add(String.Format("UserName"));
                                }
                                else
                                {
                                    row.Add(String.Format("PassWord"));
                                }
                            }

                        }
                        else
                        {
                            row = new CsvRow();
                            for (int x = 0; x < 2; x++)
                            {
                                row.Add(String.Format("Column{0}", x));
                            }
                            writer.WriteRow(row);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }
        #endregion
    }
}
