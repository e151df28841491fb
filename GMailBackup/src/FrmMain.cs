/*
 * Runs the main window of a mail and account export tool. The constructor checks the license,
 * shows a splash, registers two DLLs with regsvr32 and only then builds the controls. After that,
 * handlers swap user controls in and out of panelforUserControl: option choice, login dialog, user
 * list, export options, then progress. The option text stored in m_OptionSelected decides which
 * login dialog runs and where the user list comes from: the server, a CSV file, a single account
 * or an OAuth service account. Dialog and child-control events fill this form's fields, and those
 * fields become a ClsGMailDownLoadOptions object handed to the progress control. Nearly every
 * handler toggles toolbar and menu Enabled states, and the completion and failure callbacks turn
 * Export back on.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DataSourceCommon;
using GMailBackup.Common;
using GMailBackup.Controlls;
using log4net;
using log4net.Config;
using Logger;
using GalneVan.Tools;

namespace GMailBackup {
    using System.Reflection;
    using PrinoVex.Gadgets;

    ///<summary>
    /// Entry Point For Application
    ///</summary>
    public partial class FrmMain : Form {

        #region Private / Public Variables

        /// <summary>
        /// Represent Current Class Referance
        /// </summary>
        public const string CLASS_NAME = "FrmMain";

        /// <summary>
        /// Genric Exception Logger
        /// </summary>
        private ExceptionLogger m_objExceptionLogger;

        /// <summary>
        /// To Hold Varios Mode To Download Emails
        /// </summary>
        private string m_strSelectedDownLoadMode;

        /// <summary>
        /// Holds Users To Backup
        /// </summary>
        private ListDictionary m_objMultiUserListDictionary;

        /// <summary>
        /// It Holds Value That Which Should Download
        /// </summary>
        public bool Emails;
        /// <summary>
        /// Contacts, Calendar, Documents and Revisions, like Emails, are public flags that nothing
        /// in this class assigns. They are value types, so LoadMultiUserProgressDetails copies
        /// whatever they hold at call time into the download options. Changing them afterwards does
        /// not reach an export already started.
        /// </summary>
        public bool Contacts;
        public bool Calendar;
        public bool Documents;
        public bool Revisions;

        /// <summary>
        /// To Store For Move Email Only
        /// </summary>
        public bool bMove;

        /// <summary>
        /// To Store For Move Email Only
        /// </summary>
        public bool bCheckFilter;

        /// <summary>
        /// It Holds EML File Format Selected By User
        /// </summary>
        public DataSourceCommon.OUTPUT_MAILSTORE_TYPE EMLFormat;

        /// <summary>
        /// Destination Folder
        /// </summary>
        public string DestinationFolder;

        /// <summary>
        /// Reference For Welcome Page
        /// </summary>
        private WelCome m_objWelcomeCntrl;

        /// <summary>
        /// Stores Multiuser CSV File Path
        /// </summary>
        private string m_strCSVFilePath;

        /// <summary>
        /// Stores Admin User ID
        /// </summary>

        public string m_strAdminUserID;

        /// <summary>
        /// Stores Start DateTime Of Email Download
        /// </summary>
        public DateTime m_dtDownLoadStartDateTime;

        /// <summary>
        /// Stores End DateTime Of Email Download
        /// </summary>
        public DateTime m_dtDownLoadEndDatetime;

        /// <summary>
        /// If True then after downloading email it should get deleted
        /// </summary>
        public bool m_bDeleteAfterDownLoad;

        /// <summary>
        /// If True then should include all the mails
        /// </summary>
        public bool m_bIncludeFolders;

        /// <summary>
        /// Stores Single User Name
        /// </summary>
        public string m_strUserNameForSingleUser;

        /// <summary>
        /// Stores Single User Password
        /// </summary>
        public string m_strUserPasswordSingleUser;

        /// <summary>
        /// It holds the SingleUser,multiUser or Office365 type
        /// </summary>
        public BACKUP_TYPE m_objBackUpType;

        /// <summary>
        /// Holds All The Throttle Values
        /// </summary>
        private DataTable m_DTthrottleValue;

        /// <summary>
        /// Holds the mode whether PST is selected or not
        /// </summary>
        public bool m_isPSt;
        #endregion

        /// <summary>
        /// Hold Prefrences form Object
        /// </summary>
        private ThrottleValue f_objThrottleValue;

        /// <summary>
        /// Proivdes UI For CReating Multi User Profile
        /// </summary>
        private CreateMultiUserProfie m_objMultiUserProfile;

        /// <summary>
        /// The consumer key and secret, domain, user ID and password are written together by
        /// m_objAdminCredentials_OnGetOauthDetails. The constructor sets each to empty first, so
        /// they can be passed to the profile and progress controls even if that dialog never
        /// reported them.
        /// </summary>
        private string m_ConsumerKey;

        private string m_ConsumerSecretKey;

        /// <summary>
        /// The four-argument admin-login handler also overwrites m_Domain and m_UserID. The OAuth
        /// path of LoadMultiUserCntrlProfile joins them as m_UserID + "@" + m_Domain, so a user u
        /// and a domain d give u@d.
        /// </summary>
        private string m_Domain;

        private string m_UserID;

        private string m_Password;

        /// <summary>
        /// Holds User List To Migrate
        /// </summary>
        private ArrayList m_oauthUserList;

        /// <summary>
        /// Both LoadMultiUserProgressDetails overloads pass this list unchanged as the last
        /// argument of ClsGMailDownLoadOptions. No method in this class assigns it, so it holds
        /// whatever outside code put there, or null.
        /// </summary>
        public ArrayList m_IncludeFoldrList;

        /// <summary>
        /// For Oauth Controlls
        /// </summary>
        private OathUserProfile m_OauthUserObj;

        /// <summary>
        /// Holds Multi Option Object
        /// </summary>
        private MultipleOptions m_MultiOptObj;

        /// <summary>
        /// Holds Option Selected
        /// </summary>
        public string m_OptionSelected;

        /// <summary>
        /// Holds Oauth Value
        /// </summary>
        private bool m_bOAuthStatus;

        /// <summary>
        /// Holds Admin Creds For O365 Service Account
        /// </summary>

        private string m_ProjectName;

        /// <summary>
        /// m_ProjectName, m_ServiceEmailID, m_p12Key and m_p12KeyFileBytes are filled only by the
        /// seven-argument admin-login handler. The OAuth branch of LoadMultiUserCntrlProfile copies
        /// them into a new AdminData.
        /// </summary>
        private string m_ServiceEmailID;

        private string m_p12Key;

        private string m_p12KeyFileBytes;

        /// <summary>
        /// Holds Time Intervals For Export
        /// </summary>
        private DateTime m_FromDate;

        /// <summary>
        /// Holds Time Intervals For Export
        /// </summary>
        private DateTime m_ToDate;

        /// <summary>
        /// Used to store whethe ruser is added or not
        /// when the double click the adds user button
        /// </summary>
        private bool m_bAdd;

        /// <summary>
        /// Used to hold admin data
        /// </summary>
        private AdminData m_ADminData;

        /// <summary>
        /// Used To Check Demo Version
        /// </summary>
        public bool m_bIsDemoVersion;

        public bool f_isMultiUSer;

        #region Form Section
        /// <summary>
        /// Composited and layered window style to reduce flicker
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                // Starting from the base parameters keeps the class, style and caption that Form
                // already chose; only extended-style bits are added.
                CreateParams cp = base.CreateParams;
                // OR-ing keeps any extended bits the base set. WinForms reads this property when
                // it creates the window handle, so the added bits take effect only at handle
                // creation, not if changed later.
                cp.ExStyle |= 0x02000000;
                cp.ExStyle |= 0x00080000;
                return cp;
            }
        }

        /// <summary>
        ///Entry Point Of Application
        /// </summary>
        public FrmMain(string p_LicType, string p_actCode) {
            // String fields start empty rather than null. m_OptionSelected in particular is tested
            // with .Equals in many branches, and calling Equals on a null reference would throw
            // before any dialog has set a value.
            m_strSelectedDownLoadMode = string.Empty;
            this.DestinationFolder = string.Empty;
            this.m_strCSVFilePath = string.Empty;
            this.m_strAdminUserID = string.Empty;
            // Both export dates start at MinValue. The parameterless LoadMultiUserProgressDetails
            // sets the end date to MaxValue after each run, so the two fields do not always hold
            // the same sentinel.
            this.m_dtDownLoadStartDateTime = DateTime.MinValue;
            this.m_dtDownLoadEndDatetime = DateTime.MinValue;
            this.m_strUserNameForSingleUser = string.Empty;
            this.m_strUserPasswordSingleUser = string.Empty;
            m_ConsumerKey = string.Empty;
            m_ConsumerSecretKey = string.Empty;
            m_Domain = string.Empty;
            m_UserID = string.Empty;
            m_Password = string.Empty;
            m_OptionSelected = string.Empty;
            // OAuth status starts true, so LoadOffice365OptionsUsrCntrl treats an "Import By
            // OAuth" choice as OAuth until the admin credentials dialog reports false through
            // AdminCredentials_OnGetOAuthStatus.
            m_bOAuthStatus = true;

            m_FromDate = DateTime.MinValue;
            m_ToDate = DateTime.MinValue;
            ClassResourceManager cls = new ClassResourceManager();
            // The shortcut table is stored on Constants before any window exists, so ProcessCmdKey
            // can look up keys from the first key press. Because it is reached through the type
            // name, the table is shared with any other code that reads Constants.
            Constants.DictShortcutKeys = cls.m_dictShortcutKeys;
            // The license type is upper-cased before comparison, so "demo", "Demo" and "DEMO" all
            // match; a null p_LicType throws here. In demo mode, codes "100" and "101" both
            // launch. In full mode, "101" first shows an activation alert and "100" launches
            // directly.
            if (p_LicType.ToUpper() == "DEMO") {
                m_bIsDemoVersion = true;
                if (p_actCode == "100" || p_actCode == "101") {
                    DisplaySplashScreen();
                    // LaunchApplication is the only place InitializeComponent is called, so the
                    // controls exist only on the paths that reach this call.
                    LaunchApplication();
                }
                else
                    Close();
            }
            else if (p_LicType.ToUpper() == "FULL") {
                m_bIsDemoVersion = false;
                if (p_actCode == "101") {
                    SysUtil.ShowAlert(ConfigurationManager.PRODUCTNAME, "License activated successfully.");
                    DisplaySplashScreen();
                    LaunchApplication();
                }
                else if (p_actCode == "100") {
                    DisplaySplashScreen();
                    LaunchApplication();
                }
                else
                    Close();
            }
            else {
                SysUtil.ShowAlert("", ConfigurationManager.PRODUCTNAME, "Error occurs while license validation.", Choice.OK, IconType.Error);
                Close();
            }
        }

        /// <summary>
        /// Holds Multi Option On Option Do Changes
        /// </summary>
        /// <param name="p_OptionSelected"></param>
        private void m_MultiOptObj_OnOptionSelected(string p_OptionSelected) {
            // The option dialog is hidden and disposed from inside its own event. The chosen text
            // is then stored before LoadMultiUserCntrlProfile runs, because that method and every
            // branch after it decide their path by m_OptionSelected.
            this.m_MultiOptObj.Hide();
            this.m_MultiOptObj.Dispose();
            this.m_OptionSelected = p_OptionSelected;
            LoadMultiUserCntrlProfile();
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Displays Splash Screen
        /// </summary>
        private void DisplaySplashScreen() {
            doSplash();
        }

        /// <summary>
        /// Initialize All The Variables
        /// </summary>
        private void LaunchApplication() {
            // The logger and the throttle form are created before anything else here, because
            // later handlers log through the logger and every Preferences click reuses this one
            // throttle form.
            m_objExceptionLogger = new ExceptionLogger(CLASS_NAME);
            f_objThrottleValue = new ThrottleValue();
            // log4net reads its settings from the application configuration file. This must happen
            // before code that logs through log4net.
            XmlConfigurator.Configure();

            // Subscribing once here means every table the throttle form raises, across any number
            // of Preferences openings, is stored in m_DTthrottleValue.
            f_objThrottleValue.OnThrottleInfo += new ThrottleValue.dThrottleInfo(f_objThrottleValue_OnThrottleInfo);

            try {
                // Each DLL is registered in its own try, so trouble with the first still lets the
                // second be attempted. Registar_Dlls catches its own errors, so a failed
                // registration leaves no trace here.
                Registar_Dlls(Path.Combine(Application.StartupPath, "ChilkatDotNet2.dll"));
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "LaunchApplication", ex);
            }
            try {
                Registar_Dlls(Path.Combine(Application.StartupPath, "ChilkatMail_v7_9.dll"));
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "LaunchApplication", ex);
            }

            if (!m_bIsDemoVersion) {
                // The title combines product name, external version and edition. It is set before
                // InitializeComponent, which assigns the form's Name but not its Text, so the
                // title survives the control setup.
                Text = ConfigurationManager.PRODUCTNAME + " v" + ConfigurationManager.PRODUCTVERSION_EXTERNAL + " - Full Version";
            }
            else {
                Text = ConfigurationManager.PRODUCTNAME + " v" + ConfigurationManager.PRODUCTVERSION_EXTERNAL + " - Demo Version";
            }
            // Builds every control and wires their events. SetImages must run after this, because
            // it writes to picHeader and panelforUserControl, which are null before.
            InitializeComponent();

            DoubleBuffered = true;
            SetImages();
        }

        /// <summary>
        /// Holds All The Throttle Value
        /// </summary>
        /// <param name="p_dtTrottleVal"></param>
        private void f_objThrottleValue_OnThrottleInfo(DataTable p_dtTrottleVal) {
            try {
                if (p_dtTrottleVal != null) {
                    // A null table is ignored, so the last non-null throttle table stays in use.
                    // The stored table is then handed to each new ClsGMailDownLoadOptions.
                    this.m_DTthrottleValue = p_dtTrottleVal;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "f_objThrottleValue_OnThrottleInfo", ex);
            }
        }
        /// <summary>
        /// Displays Corresponding Logo On Screen
        /// </summary>
        private void SetImages() {
            try {
                // The backup type in ObjectHolder chooses the header image and the content-panel
                // background. The layout assignments are the same in both branches and replace the
                // TabIndex 12 set during InitializeComponent with 8 and the width with 1016; Dock
                // Fill then lets the panel size the picture.
                if (ObjectHolder.m_objBackUpTypeHolder == BACKUP_TYPE.MULTI_USER) {
                    this.picHeader.BackColor = Color.Transparent;
                    this.picHeader.BackgroundImageLayout = ImageLayout.Stretch;
                    this.picHeader.Dock = DockStyle.Fill;
                    this.picHeader.ErrorImage = null;
                    this.picHeader.Image = Properties.Resources.header_googleapp_ibm_verse;
                    this.panelforUserControl.BackgroundImage = Properties.Resources.google_apps_to_ibm_verse;
                    this.picHeader.InitialImage = null;
                    picHeader.Location = new Point(2, 34);
                    picHeader.Margin = new Padding(0);
                    picHeader.Name = "picHeader";
                    picHeader.Size = new Size(1016, 87);
                    picHeader.TabIndex = 8;
                    picHeader.TabStop = false;
                }
                else {
                    this.picHeader.BackColor = Color.Transparent;
                    this.picHeader.BackgroundImageLayout = ImageLayout.Stretch;
                    this.picHeader.Dock = DockStyle.Fill;
                    this.picHeader.ErrorImage = null;
                    this.picHeader.Image = Properties.Resources.Header_Image_For_SingleUser_BackUP;
                    this.panelforUserControl.BackgroundImage = Properties.Resources.google_apps_backup_new;
                    this.picHeader.InitialImage = null;
                    picHeader.Location = new Point(2, 34);
                    picHeader.Margin = new Padding(0);
                    picHeader.Name = "picHeader";
                    picHeader.Size = new Size(1016, 87);
                    picHeader.TabIndex = 8;
                    picHeader.TabStop = false;
                    picHeader.TabStop = false;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "SetImages", ex);
            }
        }

        /// <summary>
        /// Invokes When User Invalid
        /// </summary>
        public void LoginFailedHandler() {

        }

        /// <summary>
        /// Register the DLL
        /// </summary>
        /// <param name="filePath">Path of DLL</param>
        public static void Registar_Dlls(String filePath) {
            String regTlbPath = String.Empty;
            try {
                // Builds the regsvr32 arguments as the silent switch plus the quoted path. For
                // example, C:\App Dir\x.dll becomes /s "C:\App Dir\x.dll", so a space in the
                // folder name does not split the path into two arguments.
                regTlbPath = "/s " + "\"" + filePath + "\"";

                Process process = new Process();
                process.StartInfo.FileName = "regsvr32.exe";
                process.StartInfo.Arguments = regTlbPath;
                // UseShellExecute must be false for RedirectStandardOutput to be allowed, and
                // CreateNoWindow keeps a console from flashing. WaitForExit blocks the caller,
                // which here is the constructor, until registration ends.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                process.WaitForExit();
                process.Close();
            }
            catch (Exception) {
            }
            finally {
                regTlbPath = null;
            }
        }

        /// <summary>
        /// Show the initial splash screen.
        /// Close it and return.
        /// </summary>
        private void doSplash() {
            try {
                // This runs on the UI thread before any message loop exists, so Update is what
                // makes the splash paint now; without it the window could stay blank during the
                // sleep.
                var objSplash = new Splash();
                objSplash.Show();
                objSplash.Opacity = 1.0;
                objSplash.Update();
                // Blocks the calling thread for 3000 ms. Since this happens inside the
                // constructor, the main window cannot appear sooner than three seconds after
                // start.
                System.Threading.Thread.Sleep(3000);
                objSplash.Close();
                objSplash.Dispose();                
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "doSplash", ex);
                throw;
            }
        }

        /// <summary>
        /// THis Is Used To Check Conditions On Form Load
        /// In Full Version: Hide Buy Button and Purchase Separetor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmMain_Load(object sender, EventArgs e) {
            // m_bIsDemoVersion was set in the constructor, so by Load it is final. Full versions
            // hide the Buy button and the separator beside it; demo versions keep them visible.
            if (!m_bIsDemoVersion) {
                toolStripButtonBuy.Visible = false;
                toolStripSeparator7.Visible = false;
            }
        }

        /// <summary>
        /// Invokes While User Click On Profile For Load Multi User Profile Control
        /// </summary>
        public void LoadControllProfile() {
            try {
                // Empties the content panel. Refresh repaints it at once, so the background image
                // shows in place of the removed control.
                panelforUserControl.Controls.Clear();

                panelforUserControl.Refresh();
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadControllProfile", ex);
            }
        }

        /// <summary>
        /// Invokes when user clicks on Home page button
        /// </summary>
        private void ViewHomePage() {
            initWelcomeCntrl();
        }

        private void CheckKeysData(string keyCode) {
            try {
                switch (keyCode) {
                    case "262210":
                        break;
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Override Processcmdkey and setting behaviour of application when user presses shortcutkeys
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            string strResult = null;
            try {
                strResult = null;
                // The key is looked up as its full Keys value, modifiers included. Keys combines
                // the key code with modifier flags, so Ctrl+E and plain E are separate entries in
                // the table.
                if (Constants.DictShortcutKeys.ContainsKey((int)keyData)) {
                    Constants.DictShortcutKeys.TryGetValue((int)keyData, out strResult);
                }
                // An unmapped key leaves strResult null and skips the switch.
                if (!string.IsNullOrEmpty(strResult)) {
                    switch (strResult) {
                        // CloseApp is recognised but does nothing here, so that combination goes
                        // on to the base handling untouched.
                        case "CloseApp":
                            break;
                        case "SelectExport":
                            // PerformClick sends each shortcut through the same Click handler as
                            // the toolbar button or menu item, so a key press and a click behave
                            // alike.
                            toolStripBtn_Backup.PerformClick();
                            break;
                        case "Support":
                            toolStripBtn_Support.PerformClick();
                            break;
                        case "AboutUs":
                            aboutUsToolStripMenuItem1.PerformClick();
                            break;
                        case "Buy":
                            toolStripButtonBuy.PerformClick();
                            break;
                        case "Help":
                            helpContentsToolStripMenuItem.PerformClick();
                            break;
                    }
                }
            }
            catch (Exception) {
            }

            // The base call always runs, even after a shortcut action or a swallowed exception,
            // and its result is returned, so a mapped key still gets normal processing such as
            // menu mnemonics.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Need to implement when network type changed
        /// </summary>
        public void networkChanged() {
        }

        /// <summary>
        /// Use to diable controls in Backup/Export mode
        /// </summary>
        public void DisableMenuItems() {
            // Export mode disables the navigation entries. toolStripBtn_Backup is not touched
            // here, whereas EnableMenuItems below does turn it on again.
            toolStripButton_Home.Enabled = false;
            toolStripBtn_CreateProfile.Enabled = false;
            toolStripBtn_History.Enabled = false;
            profileToolStripMenuItem1.Enabled = false;
            backupToolStripMenuItem.Enabled = false;
            historyToolStripMenuItem.Enabled = false;
        }

        /// <summary>
        /// Use to enable controls in default mode
        /// </summary>
        public void EnableMenuItems() {
            toolStripButton_Home.Enabled = true;
            toolStripBtn_CreateProfile.Enabled = true;
            toolStripBtn_Backup.Enabled = true;
            toolStripBtn_History.Enabled = true;
            profileToolStripMenuItem1.Enabled = true;
            backupToolStripMenuItem.Enabled = true;
            historyToolStripMenuItem.Enabled = true;
        }
        #endregion

        #region Multi User Section
        /// <summary>
        /// Loads Back Up Progress For Multiple Users
        /// </summary>
        /// <param name="p_UserListDataTable"></param>
        public void LoadMultiUserProgressDetails(DataTable p_UserListDataTable, bool p_ISOffice365UserImpersonation,
            string p_Office365AdminUserID, string p_Office365AdminPassword) {
            string strFileSizeLimit = ConfigurationManager.FILE_SIZE_LIMIT;
            string strTempFolderPath = string.Empty;
            MutiUserBackUpControlProgress MultiUserProgress = null;
            try {
                // Export entries are switched off before anything else. In this overload they come
                // back on only through m_objMultiUserBackUp_OnAllUsersCompleted.
                toolStripBtn_Backup.Enabled = false;
                backupToolStripMenuItem.Enabled = false;
                // The temp folder is created if missing. Directory.CreateDirectory also creates
                // any missing parent folders and does nothing if the folder already exists.
                strTempFolderPath = Constants.Temp_FOLDER_PATH;
                if (!Directory.Exists(strTempFolderPath)) {
                    Directory.CreateDirectory(strTempFolderPath);
                }
                // This overload always passes "1" as the size limit, whatever FILE_SIZE_LIMIT
                // held.
                strFileSizeLimit = Convert.ToString(1);
                // Arguments go in the order Emails, Contacts, Documents, Calendar, Revisions,
                // which is not the order the fields are declared in. m_DTthrottleValue is still
                // null if the throttle form never raised a table.
                var objDtngDwnldOptns = new ClsGMailDownLoadOptions(this.Emails,
                                                                                     this.Contacts,
                                                                                     this.Documents,
                                                                                     this.Calendar,
                                                                                     this.Revisions,
                                                                                     this.EMLFormat,
                                                                                     this.DestinationFolder,
                                                                                     this.m_dtDownLoadStartDateTime,
                                                                                     this.m_dtDownLoadEndDatetime,
                                                                                     this.m_bDeleteAfterDownLoad,
                                                                                     strFileSizeLimit, strTempFolderPath,
                                                                                     m_DTthrottleValue,
                                                                                     this.m_bIncludeFolders,
                                                                                     m_IncludeFoldrList);

                // The match against the radio-button text is exact and case-sensitive. Only
                // "Import By OAuth" marks the options as OAuth credentials.
                if (m_OptionSelected == "Import By OAuth") {
                    objDtngDwnldOptns.IsOauthCredential = true;
                }

                if (m_OptionSelected.Equals("Import By OAuth")) {
                    // Drops OAuth users that no longer appear in the grid table. The loop walks a
                    // copy, because removing from an ArrayList while enumerating it throws
                    // InvalidOperationException. For example, the list a, b, c with grid rows a
                    // and c leaves a and c.
                    foreach (string UserName in new ArrayList(m_oauthUserList)) {
                        bool bUserExists = false;
                        foreach (DataRow gridrow in p_UserListDataTable.Rows) {
                            // String == compares ordinally, so "User1" and "user1" count as
                            // different accounts and a case mismatch removes the user.
                            if (gridrow["UserName"].ToString() == UserName) {
                                bUserExists = true;
                            }
                        }
                        if (!bUserExists) {
                            // ArrayList.Remove drops only the first equal entry. The copy visits
                            // each duplicate separately, though, so every copy of a missing name
                            // is removed.
                            m_oauthUserList.Remove(UserName);
                        }
                    }

                    MultiUserProgress = new MutiUserBackUpControlProgress(objDtngDwnldOptns, m_oauthUserList, m_ConsumerKey,
                                                                          m_ConsumerSecretKey, this.m_Domain, this.m_UserID,
                                                                          this.m_Password, m_bIsDemoVersion);
                }
                else {
                    // Same pruning for the dictionary path, keyed by user name; copying the keys
                    // is what allows Remove inside the loop. If m_objMultiUserListDictionary is
                    // null this throws, and the catch below only logs.
                    foreach (string UserName in new ArrayList(m_objMultiUserListDictionary.Keys)) {
                        bool bUserExists = false;
                        foreach (DataRow gridrow in p_UserListDataTable.Rows) {
                            if (gridrow["UserName"].ToString() == UserName) {
                                bUserExists = true;
                            }
                        }
                        if (!bUserExists) {
                            m_objMultiUserListDictionary.Remove(UserName);
                        }
                    }

                    MultiUserProgress = new MutiUserBackUpControlProgress(objDtngDwnldOptns, this.m_objMultiUserListDictionary, m_bIsDemoVersion);
                }
                // The panel is cleared first, so the progress control becomes its only child and
                // fills it.
                panelforUserControl.Controls.Clear();

                // The completion handler is attached before StartMultiUserBackUpBackUp, the call
                // that begins the export, so the completion event has a listener from the start.
                MultiUserProgress.OnAllUsersCompleted +=
                    new MutiUserBackUpControlProgress.dAllUsersCompleted(m_objMultiUserBackUp_OnAllUsersCompleted);
                MultiUserProgress.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Add(MultiUserProgress);
                // Admin data, the grid table and the impersonation credentials are assigned after
                // construction and before the start call. Any new setting has to go in before that
                // call too.
                MultiUserProgress.m_AdminData = this.m_ADminData;
                MultiUserProgress.m_UserListDataTable = p_UserListDataTable;
                MultiUserProgress.m_ISOffice365UserImpersonation = p_ISOffice365UserImpersonation;
                MultiUserProgress.m_Office365AdminUserID = p_Office365AdminUserID;
                MultiUserProgress.m_Office365AdminPassword = p_Office365AdminPassword;
                MultiUserProgress.StartMultiUserBackUpBackUp();
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadMultiUserProgressDetails", ex);
            }
        }

        public void LoadMultiUserProgressDetails() {
            // Unlike the other overload, this one keeps the configured size limit. It uses "1"
            // only when the setting is null or empty, and it does not prune the user lists against
            // a grid.
            string strFileSizeLimit = ConfigurationManager.FILE_SIZE_LIMIT;
            string strTempFolderPath = string.Empty;
            MutiUserBackUpControlProgress MultiUserProgress = null;
            try {
                toolStripBtn_Backup.Enabled = false;
                backupToolStripMenuItem.Enabled = false;

                if (string.IsNullOrEmpty(strFileSizeLimit)) {
                    strFileSizeLimit = Convert.ToString(1);
                }

                strTempFolderPath = Constants.Temp_FOLDER_PATH;

                if (!Directory.Exists(strTempFolderPath)) {
                    Directory.CreateDirectory(strTempFolderPath);
                }
                int throttlevalue = ObjectHolder.ThrottlePercent;

                var objDtngDwnldOptns = new ClsGMailDownLoadOptions(this.Emails,
                    this.Contacts,
                    this.Documents,
                    this.Calendar,
                    this.Revisions,
                    this.EMLFormat,
                    this.DestinationFolder,
                    this.m_dtDownLoadStartDateTime, this.m_dtDownLoadEndDatetime,
                    this.m_bDeleteAfterDownLoad,
                    strFileSizeLimit,
                    strTempFolderPath,
                    m_DTthrottleValue,
                    this.m_bIncludeFolders,
                    m_IncludeFoldrList);

                if (m_OptionSelected == "Import By OAuth") {
                    objDtngDwnldOptns.IsOauthCredential = true;
                }

                if (m_OptionSelected.Equals("Import By OAuth")) {
                    MultiUserProgress = new MutiUserBackUpControlProgress(objDtngDwnldOptns, m_oauthUserList, m_ConsumerKey,
                                                                          m_ConsumerSecretKey, this.m_Domain, this.m_UserID,
                                                                          this.m_Password, m_bIsDemoVersion);
                }
                else {
                    MultiUserProgress = new MutiUserBackUpControlProgress(objDtngDwnldOptns, this.m_objMultiUserListDictionary, m_bIsDemoVersion);
                }
                panelforUserControl.Controls.Clear();

                MultiUserProgress.OnAllUsersCompleted +=
                    new MutiUserBackUpControlProgress.dAllUsersCompleted(m_objMultiUserBackUp_OnAllUsersCompleted);
                MultiUserProgress.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Add(MultiUserProgress);
                MultiUserProgress.m_AdminData = this.m_ADminData;
                MultiUserProgress.StartMultiUserBackUpBackUp();
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadMultiUserProgressDetails", ex);
                // After a failure, the completion handler runs with zero and a null table. It
                // turns Export and Preferences back on, and the null table means no report dialog
                // is shown.
                m_objMultiUserBackUp_OnAllUsersCompleted(0, null);
            }
            finally {
                // Runs after success or failure alike. The start date returns to MinValue and the
                // end date becomes MaxValue, so a later run has an open range unless something
                // sets the fields again.
                this.m_dtDownLoadStartDateTime = DateTime.MinValue;
                this.m_dtDownLoadEndDatetime = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Its signature matches m_objMultiUserBackUp_OnAllUsersCompleted, so Invoke can run that
        /// handler on the UI thread.
        /// </summary>
        public delegate void OnUpdateBackUpButton(int p_intTotalUsersInProcess, DataTable p_DataTableObj);

        /// <summary>
        /// Its signature matches m_objMultiUserProfile_OnNoEntriesFound, for the same Invoke use in
        /// that handler.
        /// </summary>
        public delegate void OnUpdateBackup(bool p_entriesFound, bool p_suggestAnotherToo);

        /// <summary>
        /// Runs when the export finishes, possibly on a worker thread. It enables the Export
        /// entries again, deletes the TORTEZATemp folder beside the assembly and shows the report of
        /// skipped users.
        /// </summary>
        public void m_objMultiUserBackUp_OnAllUsersCompleted(int p_intThreadCount, DataTable p_DataTableObj) {
            try {
                // When raised off the UI thread, the call is repeated on it with the same
                // arguments. Invoke blocks the raising thread until that UI pass ends, and this
                // pass then returns without touching any control.
                if (InvokeRequired == true) {
                    Invoke(new OnUpdateBackUpButton(m_objMultiUserBackUp_OnAllUsersCompleted),
                        new object[] { p_intThreadCount, p_DataTableObj });
                    return;
                }

                SysUtil.ShowAlert(Constants.PRODUCTNAME, "Exporting completed successfully.", Choice.OK, IconType.Warning);
                toolStripBtn_Backup.Enabled = true;
                preferencesToolStripMenuItem.Enabled = true;
                backupToolStripMenuItem.Enabled = true;
                try {
                    // The temp path is built next to the executing assembly. Its deletion has its
                    // own try, so a locked file is only logged and the skipped-user report below
                    // still appears.
                    string m_strBackupTempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\TORTEZATemp";
                    if (Directory.Exists(m_strBackupTempPath)) {
                        Directory.Delete(m_strBackupTempPath, true);
                    }
                }
                catch (Exception ex) {
                    m_objExceptionLogger.LogError(CLASS_NAME, "m_objMultiUserBackUp_OnAllUsersCompleted", ex);
                }

                if (p_DataTableObj != null && p_DataTableObj.Rows.Count > 0)// Show Report if any user is skipped.
                {
                    var objExpRpt = new ExportReport(p_DataTableObj);
                    objExpRpt.ShowDialog();
                }
            }
            catch (Exception ex) {
                // Whatever failed, Export, its menu item and Preferences are turned back on, so
                // the toolbar does not stay disabled after an error.
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objMultiUserBackUp_OnAllUsersCompleted", ex);

                toolStripBtn_Backup.Enabled = true;
                preferencesToolStripMenuItem.Enabled = true;
                backupToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Invokes When User Navigate To View/Create Profile
        /// Load Multi User Profile Control(By Default)
        /// </summary>
        public void LoadMultiUserControllProfile() {
            try {
                // Multi-user mode opens the admin credentials dialog. The handlers registered just
                // before it fill the option text, CSV path, OAuth details and single-user
                // credentials while the modal dialog is open.
                if (ObjectHolder.m_objBackUpTypeHolder == BACKUP_TYPE.MULTI_USER) {
                    var objAdminCreds = new AdminCredentials(m_OptionSelected);
                    RegisterEventsForAdminCredentials(ref objAdminCreds);
                    objAdminCreds.ShowDialog();
                    // Cancel puts the toolbar into its idle state, in which only Export stays
                    // usable.
                    if (DialogResult.Cancel == objAdminCreds.DialogResult) {
                        this.toolStripBtn_CreateProfile.Enabled = false;
                        this.toolStripBtn_Backup.Enabled = true;
                        this.toolStripBtn_History.Enabled = false;
                        this.profileToolStripMenuItem1.Enabled = false;
                        this.backupToolStripMenuItem.Enabled = true;
                        this.historyToolStripMenuItem.Enabled = false;
                        this.toolStripButton_Home.Enabled = false;
                        return;
                    }
                    string FindDomain = string.Empty;
                    string FindUserName = string.Empty;
                    string FindPassword = string.Empty;
                    // The admin domain, user and password come from encrypted app settings only
                    // for the OAuth and server options. For any other option all three stay empty,
                    // and the user argument below is just "@".
                    if (m_OptionSelected.Equals("Import By OAuth") || m_OptionSelected.Equals("Import from Server")) {
                        // AppSettings returns null for a missing key, and that null is what
                        // Util.Decrypt then receives.
                        FindDomain = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["DomainName"], true);
                        FindUserName = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminUserName"], true);
                        FindPassword = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminPass"], true);
                    }
                    if (m_OptionSelected.Equals("Import By OAuth")) {
                        // The admin user is passed as user@domain; for example, user u with domain
                        // d gives u@d.
                        m_OauthUserObj = new OathUserProfile(FindDomain, FindUserName + "@" + FindDomain, FindPassword, m_ConsumerKey,
                                                             m_ConsumerSecretKey);
                        m_OauthUserObj.ClearGridRows();
                        m_OauthUserObj.OnUpdateList += new OathUserProfile.UpdateList(UpdateOathList);
                        m_OauthUserObj.OnEntriesFound += new OathUserProfile.EntriesFound(m_OauthUserObj_OnEntriesFound);
                        // The list and entries-found handlers are attached before GetFromOath, so
                        // the events that call may raise have listeners.
                        m_OauthUserObj.GetFromOath();
                    }
                    else {
                        m_objMultiUserProfile = new CreateMultiUserProfie(FindDomain, FindUserName + "@" + FindDomain, FindPassword,
                                                                          false, m_ConsumerKey, m_ConsumerSecretKey);
                        m_objMultiUserProfile.ClearGridRows();
                        m_objMultiUserProfile.OnUpdateDictionary += new CreateMultiUserProfie.UdateDictionary(m_objMultiUserProfile_OnUpdateDictionary);
                        m_objMultiUserProfile.OnEntriesFound += new CreateMultiUserProfie.EntriesFound(m_objMultiUserProfile_OnNoEntriesFound);

                        // Single-user backup loads only when both name and password are non-empty.
                        // CSV import is matched ignoring case, and any other text, including
                        // "Import from Server", fetches all users from the server.
                        if (m_OptionSelected.Equals("Single User Backup", StringComparison.InvariantCultureIgnoreCase)) {
                            if (!string.IsNullOrEmpty(m_strUserNameForSingleUser) && !string.IsNullOrEmpty(m_strUserPasswordSingleUser)) {
                                m_objMultiUserProfile.GetSingleUser(m_strUserNameForSingleUser, m_strUserPasswordSingleUser);
                            }
                        }
                        else if (m_OptionSelected.Equals("Import By OAuth")) {
                            m_objMultiUserProfile.GetFromOath();
                        }
                        else if (!m_OptionSelected.Equals("Import From CSV", StringComparison.InvariantCultureIgnoreCase)) {
                            m_objMultiUserProfile.GetAllUsersFromServer();
                        }
                        else {
                            m_objMultiUserProfile.GetAllUserFromCSVFile(m_strCSVFilePath);
                        }
                    }

                }
                else {
                    // Single-user mode has its own credentials dialog; its events set the option
                    // text, the CSV path and the account name and password.
                    var objSingleUserCrds = new SinleUserCredentials();

                    RegisterEventsForSingleUserCredentials(ref objSingleUserCrds);

                    objSingleUserCrds.ShowDialog();

                    if (DialogResult.Cancel == objSingleUserCrds.DialogResult) {
                        this.toolStripBtn_CreateProfile.Enabled = false;
                        this.toolStripBtn_Backup.Enabled = true;
                        this.toolStripBtn_History.Enabled = false;
                        this.profileToolStripMenuItem1.Enabled = false;
                        this.backupToolStripMenuItem.Enabled = true;
                        this.historyToolStripMenuItem.Enabled = false;
                        this.toolStripButton_Home.Enabled = false;
                        return;
                    }
                    string FindDomain = string.Empty;
                    string FindUserName = string.Empty;
                    string FindPassword = string.Empty;
                    if (m_OptionSelected.Equals("Import By OAuth") || m_OptionSelected.Equals("Import from Server")) {
                        FindDomain = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["DomainName"], true);
                        FindUserName = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminUserName"], true);
                        FindPassword = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminPass"], true);
                    }
                    // This uses the four-argument constructor, without the OAuth consumer keys
                    // that the multi-user branch passes.
                    m_objMultiUserProfile = new CreateMultiUserProfie(FindDomain, FindUserName + "@" + FindDomain,
                                                                  FindPassword, true);
                    m_objMultiUserProfile.ClearGridRows();
                    m_objMultiUserProfile.OnUpdateDictionary += new CreateMultiUserProfie.UdateDictionary(m_objMultiUserProfile_OnUpdateDictionary);
                    m_objMultiUserProfile.OnEntriesFound += new CreateMultiUserProfie.EntriesFound(m_objMultiUserProfile_OnNoEntriesFound);
                    // CSV import takes priority over single-account credentials, and the text is
                    // matched case-sensitively here. If neither applies, nothing is fetched and
                    // the panel keeps its current content.
                    if (m_OptionSelected.Equals("Import From CSV")) {
                        m_objMultiUserProfile.GetAllUserFromCSVFile(m_strCSVFilePath);
                    }
                    else if (!string.IsNullOrEmpty(m_strUserNameForSingleUser) && !string.IsNullOrEmpty(m_strUserPasswordSingleUser)) {
                        m_objMultiUserProfile.GetSingleUser(m_strUserNameForSingleUser, m_strUserPasswordSingleUser);
                    }
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadMultiUserControllProfile", ex);
            }
        }
        /// <summary>
        /// Loads the user selection for the chosen import option
        /// </summary>
        public void LoadMultiUserCntrlProfile() {
            try {
                if (ObjectHolder.m_objBackUpTypeHolder == BACKUP_TYPE.MULTI_USER) {
                    AdminCredentials objAdminCreds;
                    AdminLoginForm objLoginForm;
                    // "Single User Backup" reuses the admin credentials dialog. Every other option
                    // goes through AdminLoginForm, which also reports a date filter and
                    // service-account data.
                    if (this.m_OptionSelected == "Single User Backup") {
                        objAdminCreds = new AdminCredentials(this.m_OptionSelected);
                        this.RegisterEventsForAdminCredentials(ref objAdminCreds);
                        objAdminCreds.ShowDialog();
                        // m_bAdd is read from the dialog's validity flag after the dialog closes,
                        // replacing any value the login callbacks wrote while it was open.
                        if (objAdminCreds.m_IsValidUser)
                            this.m_bAdd = true;
                        else
                            this.m_bAdd = false;
                    }
                    else {
                        objLoginForm = new AdminLoginForm();
                        // Removing before adding guarantees a single subscription per handler; on
                        // this new form the removal changes nothing.
                        objLoginForm.eveGetDateFilter -= new AdminLoginForm.GetDateFilter(f_AdminLoginForm_eveGetDateFilter);
                        objLoginForm.eveGetDateFilter += new AdminLoginForm.GetDateFilter(f_AdminLoginForm_eveGetDateFilter);
                        objLoginForm.eveGetAdminData -= new AdminLoginForm.GetAdminData(f_AdminLoginForm_eveGetAdminData);
                        // Of the two f_AdminLoginForm_eveGetAdminData overloads, C# binds the one
                        // whose parameter list matches the GetAdminData delegate.
                        objLoginForm.eveGetAdminData += new AdminLoginForm.GetAdminData(f_AdminLoginForm_eveGetAdminData);
                        objLoginForm.ShowDialog();
                        if (objLoginForm.m_IsValidUser)
                            this.m_bAdd = true;
                        else
                            this.m_bAdd = false;
                    }

                    // A failed or cancelled login puts the toolbar into the idle state, with only
                    // Export usable, and stops here.
                    if (!this.m_bAdd) {
                        this.toolStripBtn_CreateProfile.Enabled = false;
                        this.toolStripBtn_Backup.Enabled = true;
                        this.toolStripBtn_History.Enabled = false;
                        this.profileToolStripMenuItem1.Enabled = false;
                        this.backupToolStripMenuItem.Enabled = true;
                        this.historyToolStripMenuItem.Enabled = false;
                        this.toolStripButton_Home.Enabled = false;
                        return;
                    }

                    string FindDomain = string.Empty;
                    string FindUserName = string.Empty;
                    string FindPassword = string.Empty;

                    if (this.m_OptionSelected.Equals("Import By OAuth") || this.m_OptionSelected.Equals("Import from Server")) {
                        FindDomain = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["DomainName"], true);
                        FindUserName = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminUserName"], true);
                        FindPassword = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminPass"], true);
                    }

                    // OAuth import packs the CSV path, service-account fields and dates into
                    // AdminData. A date still at MinValue is left unset; a set date is written
                    // with DateTime.ToString in the current culture.
                    if (this.m_OptionSelected.Equals("Import By OAuth")) {
                        AdminData objAdminData = new AdminData();
                        objAdminData.csvFilepath = this.m_strCSVFilePath;

                        if (this.m_FromDate != DateTime.MinValue)
                            objAdminData.from = this.m_FromDate.ToString();
                        objAdminData.p12FileBytes = this.m_p12KeyFileBytes;
                        objAdminData.p12key = this.m_p12Key;
                        objAdminData.ProjectName = this.m_ProjectName;
                        objAdminData.serviceEmailID = this.m_ServiceEmailID;
                        if (this.m_ToDate != DateTime.MinValue)
                            objAdminData.to = this.m_ToDate.ToString();

                        // Here the domain and admin user come from the login callbacks through
                        // m_Domain and m_UserID; only the password comes from the decrypted
                        // settings.
                        this.m_OauthUserObj = new OathUserProfile(objAdminData, this.m_Domain, this.m_UserID + "@" + this.m_Domain, FindPassword, m_ConsumerKey,
                                                             m_ConsumerSecretKey);
                        // The admin ID is assigned before GetFromOath, so it is in place when the
                        // list is fetched.
                        this.m_OauthUserObj.m_strAdminID = this.m_strAdminUserID;
                        this.m_OauthUserObj.ClearGridRows();
                        this.m_OauthUserObj.OnUpdateList += new OathUserProfile.UpdateList(UpdateOathList);
                        this.m_OauthUserObj.OnEntriesFound += new OathUserProfile.EntriesFound(m_OauthUserObj_OnEntriesFound);
                        // eveExeCuteMethod lets the profile control trigger toolbar actions
                        // through m_objMultiUserProfile_eveExeCuteMethod.
                        this.m_OauthUserObj.eveExeCuteMethod += new OathUserProfile.ExecuteMethod(m_objMultiUserProfile_eveExeCuteMethod);
                        this.m_OauthUserObj.GetFromOath();
                    }
                    else {
                        m_objMultiUserProfile = new CreateMultiUserProfie(FindDomain, FindUserName + "@" + FindDomain, FindPassword,
                                                                          false, m_ConsumerKey, m_ConsumerSecretKey);
                        m_objMultiUserProfile.ClearGridRows();
                        m_objMultiUserProfile.OnUpdateDictionary += new CreateMultiUserProfie.UdateDictionary(m_objMultiUserProfile_OnUpdateDictionary);
                        m_objMultiUserProfile.OnEntriesFound += new CreateMultiUserProfie.EntriesFound(m_objMultiUserProfile_OnNoEntriesFound);
                        this.m_objMultiUserProfile.eveExeCuteMethod += new CreateMultiUserProfie.ExecuteMethod(m_objMultiUserProfile_eveExeCuteMethod);
                        // Unlike LoadMultiUserControllProfile, single-user here needs only a
                        // non-empty name; an empty password is passed on as is.
                        if (this.m_OptionSelected.Equals("Single User Backup", StringComparison.InvariantCultureIgnoreCase)) {
                            if (!string.IsNullOrEmpty(m_strUserNameForSingleUser))
                                m_objMultiUserProfile.GetSingleUser(m_strUserNameForSingleUser, m_strUserPasswordSingleUser);
                        }
                        else if (this.m_OptionSelected.Equals("Import By OAuth")) {
                            m_objMultiUserProfile.GetFromOath();
                        }
                        else if (!this.m_OptionSelected.Equals("Import From CSV", StringComparison.InvariantCultureIgnoreCase)) {
                            m_objMultiUserProfile.GetAllUsersFromServer();
                        }
                        else {
                            m_objMultiUserProfile.GetAllUserFromCSVFile(m_strCSVFilePath);
                        }
                    }

                }
                else {
                    // This single-user branch follows the same steps as the one in
                    // LoadMultiUserControllProfile.
                    var objSingleUserCrds = new SinleUserCredentials();

                    RegisterEventsForSingleUserCredentials(ref objSingleUserCrds);

                    objSingleUserCrds.ShowDialog();

                    if (DialogResult.Cancel == objSingleUserCrds.DialogResult) {
                        this.toolStripBtn_CreateProfile.Enabled = false;
                        this.toolStripBtn_Backup.Enabled = true;
                        this.toolStripBtn_History.Enabled = false;
                        this.profileToolStripMenuItem1.Enabled = false;
                        this.backupToolStripMenuItem.Enabled = true;
                        this.historyToolStripMenuItem.Enabled = false;
                        this.toolStripButton_Home.Enabled = false;
                        return;
                    }
                    string FindDomain = string.Empty;
                    string FindUserName = string.Empty;
                    string FindPassword = string.Empty;
                    if (m_OptionSelected.Equals("Import By OAuth") || m_OptionSelected.Equals("Import from Server")) {
                        FindDomain = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["DomainName"], true);
                        FindUserName = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminUserName"], true);
                        FindPassword = Util.Decrypt(System.Configuration.ConfigurationManager.AppSettings["AdminPass"], true);
                    }
                    m_objMultiUserProfile = new CreateMultiUserProfie(FindDomain, FindUserName + "@" + FindDomain,
                                                                  FindPassword, true);
                    m_objMultiUserProfile.ClearGridRows();
                    m_objMultiUserProfile.OnUpdateDictionary += new CreateMultiUserProfie.UdateDictionary(m_objMultiUserProfile_OnUpdateDictionary);
                    m_objMultiUserProfile.OnEntriesFound += new CreateMultiUserProfie.EntriesFound(m_objMultiUserProfile_OnNoEntriesFound);
                    if (m_OptionSelected.Equals("Import From CSV")) {
                        m_objMultiUserProfile.GetAllUserFromCSVFile(m_strCSVFilePath);
                    }
                    else if (!string.IsNullOrEmpty(m_strUserNameForSingleUser) && !string.IsNullOrEmpty(m_strUserPasswordSingleUser)) {
                        m_objMultiUserProfile.GetSingleUser(m_strUserNameForSingleUser, m_strUserPasswordSingleUser);
                    }
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadMultiUserControllProfile", ex);
            }
        }

        /// <summary>
        /// Uses the same action names as ProcessCmdKey, so keys handled inside child controls
        /// (profile lists and export options) fire the same toolbar and menu clicks. CloseApp again
        /// does nothing.
        /// </summary>
        private void m_objMultiUserProfile_eveExeCuteMethod(string p_KeyData) {
            try {
                switch (p_KeyData) {
                    case "CloseApp":
                        break;
                    case "SelectExport":
                        toolStripBtn_Backup.PerformClick();
                        break;
                    case "Support":
                        toolStripBtn_Support.PerformClick();
                        break;
                    case "AboutUs":
                        aboutUsToolStripMenuItem1.PerformClick();
                        break;
                    case "Buy":
                        toolStripButtonBuy.PerformClick();
                        break;
                    case "Help":
                        helpContentsToolStripMenuItem.PerformClick();
                        break;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objMultiUserProfile_eveExeCuteMethod() :: ", ex);
            }
        }

        /// <summary>
        /// Serves the data
        /// </summary>
        /// <param name="p_strAdminUserName"></param>
        /// <param name="p_strDomainName"></param>
        /// <param name="p_strCSVPath"></param>
        /// <param name="p_bAdd"></param>
        private void f_AdminLoginForm_eveGetAdminData(string p_strAdminUserName, string p_strDomainName, string p_strCSVPath, bool p_bAdd) {
            // Four-argument admin-login callback. Besides the CSV path and add flag it supplies
            // m_Domain and m_UserID, which the OAuth path joins into the admin address.
            this.m_strCSVFilePath = p_strCSVPath;
            this.m_bAdd = p_bAdd;
            this.m_Domain = p_strDomainName;
            this.m_UserID = p_strAdminUserName;
        }

        /// <summary>
        /// Serves dates
        /// </summary>
        /// <param name="p_From"></param>
        /// <param name="p_TO"></param>
        private void f_AdminLoginForm_eveGetDateFilter(DateTime p_From, DateTime p_TO) {
            // The dates are stored exactly as given; LoadMultiUserCntrlProfile treats MinValue as
            // "not set".
            this.m_FromDate = p_From;
            this.m_ToDate = p_TO;
        }

        /// <summary>
        /// Seven-argument admin-login callback. It stores the admin ID and the service-account
        /// fields used to build AdminData, and ignores any exception.
        /// </summary>
        private void f_AdminLoginForm_eveGetAdminData(string p_AdminUserID, string p_ProjName, string p_SerEmail, string p_p12Key, string f_p12FileBytes, string p_CSVfilePath, bool p_Add) {
            try {
                this.m_strAdminUserID = p_AdminUserID;
                this.m_ProjectName = p_ProjName;
                this.m_ServiceEmailID = p_SerEmail;
                this.m_p12Key = p_p12Key;
                this.m_p12KeyFileBytes = f_p12FileBytes;
                this.m_strCSVFilePath = p_CSVfilePath;
                this.m_bAdd = p_Add;
            }
            catch (Exception) {
            }
        }

        private void m_OauthUserObj_OnEntriesFound(bool p_EntriesFound, bool p_isSuggestOtherTool) {
            // True means the OAuth list has users: the list control is docked and becomes the
            // panel's only child. False always logs. After that, multi-user mode returns quietly
            // when another tool is suggested, single-user mode shows a suggestion alert, and
            // otherwise the alert reports wrong credentials.
            if (p_EntriesFound) {
                m_OauthUserObj.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Clear();
                panelforUserControl.Controls.Add(m_OauthUserObj);
            }
            else {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_OauthUserObj_OnEntriesFound", "No entries found");
                // Show No Entries
                if (p_isSuggestOtherTool) {
                    if (ObjectHolder.m_objBackUpTypeHolder == BACKUP_TYPE.MULTI_USER) {
                        return;
                    }
                    else {
                        SysUtil.ShowAlert("", Constants.PRODUCTNAME, "To migrate GApps users use PrinoVex Google Apps Backup",
                                          "PrinoVex Google Apps Backup",
                                          "http://www.vendor.example/google-apps-email-backup.html", Choice.OK,
                                          IconType.Error);
                    }
                }
                else {
                    SysUtil.ShowAlert(Constants.PRODUCTNAME, "Incorrect credentials.", Choice.OK, IconType.Warning);
                }
            }

        }
        /// <summary>
        /// Invokes If No Entries Found While Kiling Admin SDK Service
        /// </summary>
        private void m_objMultiUserProfile_OnNoEntriesFound(bool p_entriesFound, bool p_suggestAnotherTool) {
            // True docks the profile control into the emptied panel. False with a tool suggestion
            // shows an alert worded for the current backup type; false without one is the
            // wrong-credentials case.
            if (p_entriesFound) {
                m_objMultiUserProfile.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Clear();
                panelforUserControl.Controls.Add(m_objMultiUserProfile);
            }
            else {
                if (p_suggestAnotherTool) {
                    if (ObjectHolder.m_objBackUpTypeHolder == BACKUP_TYPE.MULTI_USER) {
                        SysUtil.ShowAlert("", Constants.PRODUCTNAME, "Some user accounts are invalid or personal gmail account.To migrate personal gmail account you can use our product PrinoVex Gmail Backup.", "PrinoVex Gmail Backup", "http://www.vendor.example/gmail-backup.html", Choice.OK, IconType.Error);
                    }
                    else {
                        SysUtil.ShowAlert("", Constants.PRODUCTNAME, "To migrate GApps users use PrinoVex Google Apps Backup", "PrinoVex Google Apps Backup", "http://www.vendor.example/google-apps-email-backup.html", Choice.OK, IconType.Error);
                    }
                }
                else {
                    // Only this branch is sent to the UI thread. Export stays disabled while the
                    // modal alert is open and is turned back on once the alert returns OK.
                    if (InvokeRequired == true) {
                        Invoke(new OnUpdateBackup(m_objMultiUserProfile_OnNoEntriesFound), new object[] { p_entriesFound, p_suggestAnotherTool });
                        return;
                    }
                    toolStripBtn_Backup.Enabled = false;
                    backupToolStripMenuItem.Enabled = false;
                   DialogResult dlgStatus= SysUtil.ShowAlert(Constants.PRODUCTNAME, "Incorrect credentials.", Choice.OK, IconType.Warning);
                   if (dlgStatus.Equals(DialogResult.OK))
                   {
                       toolStripBtn_Backup.Enabled = true;
                       backupToolStripMenuItem.Enabled = true;
                   }
                }
            }
        }

        private void m_objSingleUserCredentials_OnCSVFound(string p_csvpath) {

        }

        /// <summary>
        /// Register Events For Single User Credentials
        /// </summary>
        /// <param name="p_objSingleUserCredentials"></param>
        private void RegisterEventsForSingleUserCredentials(ref SinleUserCredentials p_objSingleUserCredentials) {
            try {

                // The credentials dialog is a new object on each call, so these three handlers
                // never end up attached twice to the same dialog.
                p_objSingleUserCredentials.OnGetUserNameAndPassWord += new SinleUserCredentials.GetUserNameAndPassWord(p_objSingleUserCredentials_OnGetUserNameAndPassWord);
                p_objSingleUserCredentials.OnCSVFound += new SinleUserCredentials.CSVFound(p_objSingleUserCredentials_OnCSVFound);
                p_objSingleUserCredentials.OnGetImportRadioButton += new SinleUserCredentials.GetUserImportRadioButtonFileName(p_objSingleUserCredentials_OnGetImportRadioButton);
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "RegisterEventsForSingleUserCredentials", ex);
            }
        }

        void p_objSingleUserCredentials_OnGetImportRadioButton(RadioButton p_RadionButtonImportUser) {
            try {
                // m_OptionSelected is copied from the radio button's Text. Every string test on it
                // must therefore match those labels exactly where the test is case-sensitive.
                this.m_OptionSelected = p_RadionButtonImportUser.Text;
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetImportRadioButton", ex);
            }
        }

        /// <summary>
        /// For Single User Credentials
        /// </summary>
        /// <param name="p_csvpath"></param>
        void p_objSingleUserCredentials_OnCSVFound(string p_csvpath) {
            try {
                this.m_strCSVFilePath = p_csvpath;
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "p_objSingleUserCredentials_OnCSVFound", ex);
            }
        }

        /// <summary>
        /// To Store Single USer Credentials
        /// </summary>
        /// <param name="p_strUserName"></param>
        /// <param name="p_strUserPassword"></param>
        void p_objSingleUserCredentials_OnGetUserNameAndPassWord(string p_strUserName, string p_strUserPassword) {
            try {
                // Empty values do not overwrite stored ones. For example, a blank password after
                // an earlier entry keeps the earlier password.
                if (!string.IsNullOrEmpty(p_strUserName)) {
                    this.m_strUserNameForSingleUser = p_strUserName;
                }
                if (!string.IsNullOrEmpty(p_strUserPassword)) {
                    this.m_strUserPasswordSingleUser = p_strUserPassword;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetUserNameAndPassWord", ex);
            }
        }

        /// <summary>
        /// Registers Admin Credentials Form Events
        /// </summary>
        ///<param name="m_objAdminCredentials"></param>
        private void RegisterEventsForAdminCredentials(ref AdminCredentials m_objAdminCredentials) {
            try {
                // Five handlers gather the CSV path, option text, credentials, OAuth keys and
                // OAuth status from the dialog while it is open.
                m_objAdminCredentials.OnGetCSVPath += new AdminCredentials.GetCSVFileName(m_objAdminCredentials_OnGetCSVPath);
                m_objAdminCredentials.OnGetImportRadioButton += new AdminCredentials.GetUserImportRadioButtonFileName(m_objAdminCredentials_OnGetImportRadioButton);
                m_objAdminCredentials.OnGetUserNameAndPassWord += new AdminCredentials.GetUserNameAndPassWord(m_objAdminCredentials_OnGetUserNameAndPassWord);
                m_objAdminCredentials.OnGetOauthDetails += new AdminCredentials.GetOauthDetails(m_objAdminCredentials_OnGetOauthDetails);
                m_objAdminCredentials.OnGetOAuthStatus += new AdminCredentials.GetOAuthStatus(AdminCredentials_OnGetOAuthStatus);
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "RegisterEventsForAdminCredentials", ex);
            }
        }

        private void AdminCredentials_OnGetOAuthStatus(bool p_IsOAuth) {
            try {
                m_bOAuthStatus = p_IsOAuth;
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "AdminCredentials_OnGetOAuthStatus", ex);
            }
        }

        /// <summary>
        /// Stores The Values Of Consumer Key And Consumer Secret Key
        /// </summary>
        /// <param name="p_ConsumerKey"></param>
        /// <param name="p_ConsumerSecret"></param>
        /// <param name="p_domain"></param>
        /// <param name="p_UserID"></param>
        /// <param name="p_Password"></param>
        void m_objAdminCredentials_OnGetOauthDetails(string p_ConsumerKey, string p_ConsumerSecret, string p_domain, string p_UserID, string p_Password) {
            // All five values are overwritten each time, empty ones included, unlike the
            // credential handlers, which skip empty input.
            m_ConsumerKey = p_ConsumerKey;
            m_ConsumerSecretKey = p_ConsumerSecret;
            m_Domain = p_domain;
            m_UserID = p_UserID;
            m_Password = p_Password;
        }

        /// <summary>
        /// To Store Single Admin Credentials
        /// </summary>
        /// <param name="p_strUserName"></param>
        /// <param name="p_strUserPassword"></param>
        void m_objAdminCredentials_OnGetUserNameAndPassWord(string p_strUserName, string p_strUserPassword) {
            try {
                if (!string.IsNullOrEmpty(p_strUserName)) {
                    this.m_strUserNameForSingleUser = p_strUserName;
                }
                if (!string.IsNullOrEmpty(p_strUserPassword)) {
                    this.m_strUserPasswordSingleUser = p_strUserPassword;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetUserNameAndPassWord", ex);
            }

        }
        /// <summary>
        /// On Get Import Radio Button
        /// </summary>
        /// <param name="p_ImportRadioButton"></param>
        void m_objAdminCredentials_OnGetImportRadioButton(RadioButton p_ImportRadioButton) {
            try {
                this.m_OptionSelected = p_ImportRadioButton.Text;

            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetImportRadioButton", ex);
            }
        }

        /// <summary>
        /// Store CSV Path
        /// </summary>
        /// <param name="p_strCSVFilePath"></param>
        void m_objAdminCredentials_OnGetCSVPath(string p_strCSVFilePath) {
            try {
                this.m_strCSVFilePath = p_strCSVFilePath;
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objAdminCredentials_OnGetCSVPath", ex);
            }
        }

        /// <summary>
        /// Invokes When User Click On History Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem2_Click(object sender, EventArgs e) {
            // History view state: the History entries are off, and Profile, Export and Home are
            // on.
            this.toolStripBtn_CreateProfile.Enabled = true;
            this.toolStripBtn_Backup.Enabled = true;
            this.toolStripBtn_History.Enabled = false;
            this.profileToolStripMenuItem1.Enabled = true;
            this.backupToolStripMenuItem.Enabled = true;
            this.historyToolStripMenuItem.Enabled = false;
            this.toolStripButton_Home.Enabled = true;
            this.toolStripBtn_History.Enabled = false;
        }

        private void createToolStripMenuItem_Click(object sender, EventArgs e) {
            // Creating a profile only empties the content panel through LoadControllProfile.
            LoadControllProfile();
        }

        private void viewToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void toolStripBtn_CreateProfile_Click(object sender, EventArgs e) {
            // Profile view state: the Profile button is off, and every other navigation entry is
            // on.
            this.toolStripBtn_Backup.Enabled = true;
            this.toolStripBtn_History.Enabled = true;
            this.profileToolStripMenuItem1.Enabled = true;
            this.backupToolStripMenuItem.Enabled = true;
            this.historyToolStripMenuItem.Enabled = true;
            this.toolStripButton_Home.Enabled = true;
            this.toolStripBtn_CreateProfile.Enabled = false;
        }

        private void FrmMain_FormClosingEx(object sender, FormClosingEventArgs e) {
            var AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var tempFile = AppPath + "\\TempFolder";
            var tempTORTEZATemp = AppPath + "\\TORTEZATemp";
            var tempCDSPldata = AppPath + "\\CDTPLDAT";
            if (
                SysUtil.ShowAlert(ConfigurationManager.PRODUCTNAME,
                                  "Are you sure you want to close this application?", Choice.YesNo, IconType.Warning) ==
                DialogResult.No) {
                e.Cancel = true;
                return;
            }
            try {

                string app_id = Assembly.GetExecutingAssembly().GetName().ToString();


                var currentProcess = Process.GetCurrentProcess();
                app_id = Process.GetCurrentProcess().ProcessName;
                Application.ExitThread();
                if (Directory.Exists(tempFile)) {
                    Directory.Delete(tempFile, true);
                }
                if (Directory.Exists(tempTORTEZATemp)) {
                    Directory.Delete(tempTORTEZATemp, true);
                }
                if (Directory.Exists(tempCDSPldata)) {
                    Directory.Delete(tempCDSPldata, true);
                }
                currentProcess.Kill();
                currentProcess.WaitForExit();
                SysUtil.FindAndKillProcess(app_id);
                Dispose();
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "FrmMain_FormClosing", ex);
            }
        }


        /// <summary>
        /// Anything but Yes in the confirmation sets e.Cancel, which keeps the window open. Yes
        /// ends the message loop, deletes the TempFolder, TORTEZATemp, Temp and CDTPLDAT folders
        /// beside the assembly, and then ends the process.
        /// </summary>
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e) {
            var AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var tempFile = AppPath + "\\TempFolder";
            var tempTORTEZATemp = AppPath + "\\TORTEZATemp";
            var tempCDSPldata = AppPath + "\\CDTPLDAT";
            var Temp = AppPath + "\\Temp";
            if (
                SysUtil.ShowAlert(ConfigurationManager.PRODUCTNAME,
                                  "Are you sure you want to close this application?", Choice.YesNo, IconType.Information) ==
                DialogResult.Yes) {
                try {

                    string app_id = Assembly.GetExecutingAssembly().GetName().ToString();

                    var currentProcess = Process.GetCurrentProcess();
                    app_id = Process.GetCurrentProcess().ProcessName;
                    Application.ExitThread();
                    // Each folder is deleted recursively. If one cannot be removed, the catch logs
                    // it, the folders after it are kept and the kill is skipped, so the form
                    // closes through ordinary shutdown.
                    if (Directory.Exists(tempFile)) {
                        Directory.Delete(tempFile, true);
                    }
                    if (Directory.Exists(tempTORTEZATemp)) {
                        Directory.Delete(tempTORTEZATemp, true);
                    }
                    if (Directory.Exists(Temp)) {
                        Directory.Delete(Temp, true);
                    }
                    if (Directory.Exists(tempCDSPldata)) {
                        Directory.Delete(tempCDSPldata, true);
                    }
                    // Kill ends the whole process, including any export threads still running at
                    // that moment.
                    currentProcess.Kill();
                    currentProcess.WaitForExit();
                    app_id = Assembly.GetExecutingAssembly().GetName().Name;
                    SysUtil.FindAndKillProcess(app_id);
                    Dispose();
                }
                catch (Exception ex) {
                    m_objExceptionLogger.LogError(CLASS_NAME, "FrmMain_FormClosing", ex);
                }
            }
            else {
                e.Cancel = true;
            }
        }

        ///<summary>
        ///Invokes When User Click On Menu Item Drop Down->Exit
        ///</summary>
        private void exitToolStripMenuItem1_Click(object sender, EventArgs e) {
            // After confirmation, the menu Exit ends the message loop and kills the process
            // directly, without the temp-folder cleanup that the closing handler does.
            if (
                SysUtil.ShowAlert(ConfigurationManager.PRODUCTNAME,
                                  "Are you sure you want to close this application?", Choice.YesNo, IconType.Information) ==
                DialogResult.No)
                return;
            DateTime dExitTime = DateTime.Now;
            string app_id = Assembly.GetExecutingAssembly().GetName().ToString();

            var currentProcess = Process.GetCurrentProcess();
            app_id = Process.GetCurrentProcess().ProcessName;
            Application.ExitThread();
            currentProcess.Kill();
            currentProcess.WaitForExit();

            app_id = Assembly.GetExecutingAssembly().GetName().Name;
            SysUtil.FindAndKillProcess(app_id);
        }
        ///<summary>
        ///Invokes When User Click On Tool Strip Menu Item->Exit
        ///</summary>
        private void toolStripBtn_Exit_Click(object sender, EventArgs e) {
            // The toolbar Exit follows the same steps as the menu Exit.
            if (
               SysUtil.ShowAlert(ConfigurationManager.PRODUCTNAME,
                                 "Are you sure you want to close this application?", Choice.YesNo, IconType.Information) ==
               DialogResult.No)
                return;
            DateTime dExitTime = DateTime.Now;
            string app_id = Assembly.GetExecutingAssembly().GetName().ToString();

            Process currentProcess = Process.GetCurrentProcess();
            app_id = Process.GetCurrentProcess().ProcessName;
            Application.ExitThread();
            currentProcess.Kill();
            currentProcess.WaitForExit();
            app_id = Assembly.GetExecutingAssembly().GetName().Name;
            SysUtil.FindAndKillProcess(app_id);
        }

        /// <summary>
        /// Occurs When User Click On Welcome Controll Panel
        /// Start Button-Or--Singel User Guide Button
        /// </summary>
        ///<param name="e"></param>
        ///<param name="sender"></param>
        private void welCome1_SendProductLinkEvent(object sender, LinkEventArgs e) {
            try {
                // Starting from the welcome page enables navigation and disables Export. The mode
                // then comes from this program's own ConfigurationManager, not
                // System.Configuration's, which is written out in full where app settings are
                // read. An empty setting means multi-user.
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = false;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode)) {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                // These tests are case-sensitive. A setting of "multi user backup" reaches the
                // idle else branch here, yet starts the flow from the toolbar Export button, which
                // ignores case.
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp")) {
                    LoadControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp")) {
                    LoadMultiUserControllProfile();
                }
                else {
                    this.toolStripBtn_CreateProfile.Enabled = false;
                    this.toolStripBtn_Backup.Enabled = true;
                    this.toolStripBtn_History.Enabled = false;
                    this.profileToolStripMenuItem1.Enabled = false;
                    this.backupToolStripMenuItem.Enabled = true;
                    this.historyToolStripMenuItem.Enabled = false;
                    this.toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "toolStripBtn_Backup_Click", ex);
            }
        }

        /// <summary>
        /// Loads Documentation or User Manual When User Click On Help Link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void helpLink_clicked(object sender, LinkEventArgs e) {
            try {
                // Uses Help.pdf or Help.chm from the startup folder, depending on HELPEXTENSION.
                // Any other value leaves the bare folder path, and that path is passed to
                // Process.Start unchanged.
                string FilePath = Application.StartupPath.ToString();
                if (ConfigurationManager.HELPEXTENSION == "pdf") {
                    FilePath += "\\Help.pdf";
                }
                else if (ConfigurationManager.HELPEXTENSION == "chm") {
                    FilePath += "\\Help.chm";
                }
                Process.Start(FilePath);
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "helpLink_clicked", ex);
            }
        }

        private void aboutUsToolStripMenuItem1_Click(object sender, EventArgs e) {
            string strMethodName = "aboutUsToolStripMenuItem1_Click";
            try {
                // Shows the about box with the product name, the internal version and a product
                // page address.
                SysUtil.ShowAboutUs("PrinoVex", ConfigurationManager.PRODUCTNAME, ConfigurationManager.PRODUCTVERSION_INTERNAL, @"http://www.vendor.example/google-apps-to-ibm-verse/");
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, strMethodName, ex);
            }
        }

        private void supportToolStripMenuItem_Click(object sender, EventArgs e) {
            // Starts the browser executable by name, with the support page as its argument.
            Process.Start("IExplore.exe", "http://www.support.vendor.example/");
        }

        private void toolStripBtn_Support_Click(object sender, EventArgs e) {
            Process.Start("IExplore.exe", "http://www.support.vendor.example/");
        }
        /// <summary>
        /// Invokes When Client Side Any Error Occurs And Log The Error
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="ex"></param>
        public void logException(string methodName, Exception ex) {

        }

        ///<summary>
        ///Invokes When Application Getting Start For Backup Multi/Single User
        ///</summary>
        private void toolStripBtn_Backup_Click(object sender, EventArgs e) {
            try {
                // Toolbar Export matches the configured mode ignoring case. Single user goes
                // straight to LoadMultiUserControllProfile. Multi user opens MultipleOptions,
                // whose OnOptionSelected leads to LoadMultiUserCntrlProfile. An unknown mode puts
                // the toolbar into the idle state.
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode)) {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp", StringComparison.CurrentCultureIgnoreCase)) {
                    LoadMultiUserControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp", StringComparison.CurrentCultureIgnoreCase)) {
                    m_MultiOptObj = new MultipleOptions();
                    m_MultiOptObj.Text = Constants.PRODUCTNAME;
                    // Removing first keeps one subscription even if the object were reused; on
                    // this new object the removal changes nothing.
                    m_MultiOptObj.OnOptionSelected -= new MultipleOptions.OptionSelected(m_MultiOptObj_OnOptionSelected);
                    m_MultiOptObj.OnOptionSelected += new MultipleOptions.OptionSelected(m_MultiOptObj_OnOptionSelected);
                    m_MultiOptObj.ShowDialog();
                }
                else {
                    this.toolStripBtn_CreateProfile.Enabled = false;
                    this.toolStripBtn_Backup.Enabled = true;
                    this.toolStripBtn_History.Enabled = false;
                    this.profileToolStripMenuItem1.Enabled = false;
                    this.backupToolStripMenuItem.Enabled = true;
                    this.historyToolStripMenuItem.Enabled = false;
                    this.toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "toolStripBtn_Backup_Click", ex);
            }
        }

        /// <summary>
        /// Invokes By Default------Same As Toolstrip Menu Item Drop
        /// Down->Backup
        /// </summary>
        public void AfterBackUpClick() {
            try {
                // Follows the same flow as the welcome start link, except that Export stays
                // enabled.
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode)) {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp")) {
                    LoadControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp")) {
                    LoadMultiUserControllProfile();
                }
                else {
                    this.toolStripBtn_CreateProfile.Enabled = false;
                    this.toolStripBtn_Backup.Enabled = true;
                    this.toolStripBtn_History.Enabled = false;
                    this.profileToolStripMenuItem1.Enabled = false;
                    this.backupToolStripMenuItem.Enabled = true;
                    this.historyToolStripMenuItem.Enabled = false;
                    this.toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "AfterBackUpClick", ex);
            }
        }

        /// <summary>
        /// Store Users Info To Backup
        /// </summary>
        ///<param name="p_objListDictionary"></param>
        private void m_objMultiUserProfile_OnUpdateDictionary(ListDictionary p_objListDictionary) {
            try {
                // The profile control hands over the chosen users. They must be stored before
                // LoadOffice365OptionsUsrCntrl runs, and LoadMultiUserProgressDetails reads the
                // same field later.
                m_objMultiUserListDictionary = p_objListDictionary;
                LoadOffice365OptionsUsrCntrl();
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objMultiUserProfile_OnUpdateDictionary", ex);
            }
        }

        /// <summary>
        /// For Oauth User Lis
        /// </summary>
        /// <param name="p_UsrList"></param>
        private void UpdateOathList(ArrayList p_UsrList, AdminData p_AdminData) {
            try {
                // The OAuth counterpart of the dictionary handler: it stores the user list and
                // admin data for the export-options and progress controls, then shows the options.
                m_oauthUserList = p_UsrList;
                m_ADminData = p_AdminData;
                LoadOffice365OptionsUsrCntrl();
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "UpdateOathList", ex);
            }
        }

        /// <summary>
        /// Loads Download Options User Control
        /// </summary>
        private void LoadDownLoadOptionsUserControl() {
            try {
                panelforUserControl.Controls.Clear();

                DownloadOptions downLoadOptions = new DownloadOptions();
                downLoadOptions.m_Admindata = m_ADminData; //This Will Be Sent Because DLEegation To Our Admin IS Required
                downLoadOptions.Dock = DockStyle.Fill;
                if (m_OptionSelected.Equals("Import By OAuth") && m_bOAuthStatus) {
                    downLoadOptions.m_IsOAthSelect = true;
                }
                else {
                    downLoadOptions.m_IsOAthSelect = false;
                }
                panelforUserControl.Controls.Add(downLoadOptions);
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "LoadDownLoadOptionsUserControl", ex);
            }
        }

        private void LoadOffice365OptionsUsrCntrl() {
            string MethodName = "LoadOffice365OptionsUsrCntrl";
            ExportAsOffice365Options oo365Option = null;
            try {
                panelforUserControl.Controls.Clear();
                // The OAuth list is used only when the option is OAuth and the credentials dialog
                // has not reported the status as false; otherwise the dictionary from the profile
                // control is used. Both branches set m_IsOAthSelect to false.
                if (m_OptionSelected.Equals("Import By OAuth") && m_bOAuthStatus) {
                    oo365Option = new ExportAsOffice365Options(m_oauthUserList);
                    oo365Option.m_IsOAthSelect = false;
                }
                else {
                    oo365Option = new ExportAsOffice365Options(m_objMultiUserListDictionary);
                    oo365Option.m_IsOAthSelect = false;
                }
                // The options control gets the shortcut relay and the admin data before it is
                // docked into the emptied panel.
                oo365Option.eveExeCuteMethod += new ExportAsOffice365Options.ExecuteMethod(m_objMultiUserProfile_eveExeCuteMethod);
                oo365Option.m_Admindata = m_ADminData;
                oo365Option.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Add(oo365Option);
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, MethodName, ex);
            }
        }


        /// <summary>
        /// Lets Us To select Backup Type
        /// </summary>
        private void GetBackUpType() {
            try {
                var objBackUpTypeOption = new BackUpTypeOption();
                objBackUpTypeOption.OnAdvaceTypeRecoverClick +=
                    new BackUpTypeOption.OnAdvanceTypeOptionBtnClick(m_objBackUpType_OnAdvaceTypeRecoverClick);
                objBackUpTypeOption.ShowDialog();
                if (DialogResult.Cancel == objBackUpTypeOption.DialogResult) {
                    m_strSelectedDownLoadMode = "";
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetBackUpType", ex);
            }
        }

        /// <summary>
        /// Invokes On Click On Back Up Type Option Button
        /// </summary>
        /// <param name="rb"></param>
        void m_objBackUpType_OnAdvaceTypeRecoverClick(RadioButton rb) {
            try {
                switch (rb.Text.ToString()) {
                    case "Single User BackUp":
                        this.m_strSelectedDownLoadMode = rb.Text.ToString();
                        break;
                    case "Multi User BackUp":
                        this.m_strSelectedDownLoadMode = rb.Text.ToString();
                        break;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objBackUpType_OnAdvaceTypeRecoverClick", ex);
            }
        }

        /// <summary>
        /// Back Ground Worker Event To Show Start And End Dialog Box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {

        }

        /// <summary>
        /// Invokes When User Click On History
        /// </summary>
        ///<param name="sender"></param>
        ///<param name="e"></param>
        private void toolStripBtn_History_Click(object sender, EventArgs e) {
            try {
                // Sets the same states as toolStripMenuItem2_Click, with the errors logged.
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = false;
                profileToolStripMenuItem1.Enabled = true;
                backupToolStripMenuItem.Enabled = true;
                historyToolStripMenuItem.Enabled = false;
                toolStripButton_Home.Enabled = true;
                toolStripBtn_History.Enabled = false;
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "toolStripBtn_History_Click", ex);
            }

        }

        /// <summary>
        /// Invokes When User Click On Home
        /// </summary>
        private void initWelcomeCntrl() {
            try {
                // Each visit builds a new welcome control, with its link texts and both link
                // handlers, after clearing the panel. All navigation entries except Home are
                // enabled here.
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                backupToolStripMenuItem.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                panelforUserControl.Controls.Clear();
                m_objWelcomeCntrl = new WelCome();
                m_objWelcomeCntrl.FirstLink = "Start Backup";
                m_objWelcomeCntrl.FirstLinkText = "Starts the backup process";
                m_objWelcomeCntrl.SecondLinkText = "Read about Prinovex Gmail backup tool and its usage";
                m_objWelcomeCntrl.SendProductLinkEvent += new WelCome.SendEventHandler(this.welCome1_SendProductLinkEvent);
                m_objWelcomeCntrl.SendHelpLinkEvent += new WelCome.SendEventHandler(this.helpLink_clicked);
                m_objWelcomeCntrl.Dock = DockStyle.Fill;
                panelforUserControl.Controls.Add(m_objWelcomeCntrl);
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "initWelcomeCntrl", ex);
            }
        }

        private void toolStripButton_Home_Click(object sender, EventArgs e) {
            initWelcomeCntrl();
            // Home is switched off after the welcome page loads, because that page is already
            // showing.
            this.toolStripButton_Home.Enabled = false;
        }

        private void backupToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                {
                    // The menu Export mirrors the toolbar button, but it matches the mode
                    // case-sensitively, does not set the dialog's Text and leaves the Export
                    // button's state alone.
                    toolStripBtn_CreateProfile.Enabled = true;
                    toolStripBtn_History.Enabled = true;
                    profileToolStripMenuItem1.Enabled = true;
                    historyToolStripMenuItem.Enabled = true;
                    toolStripButton_Home.Enabled = true;
                    this.m_strSelectedDownLoadMode = ConfigurationManager.RUN_OLDER_CODE;
                    if (string.IsNullOrEmpty(this.m_strSelectedDownLoadMode)) {
                        this.m_strSelectedDownLoadMode = "Multi User BackUp";
                    }
                    if (this.m_strSelectedDownLoadMode.Equals("Single User BackUp")) {
                        LoadMultiUserControllProfile();
                    }
                    else if (this.m_strSelectedDownLoadMode.Equals("Multi User BackUp")) {
                        m_MultiOptObj = new MultipleOptions();
                        m_MultiOptObj.OnOptionSelected += new MultipleOptions.OptionSelected(m_MultiOptObj_OnOptionSelected);
                        m_MultiOptObj.ShowDialog();
                    }
                    else {
                        this.toolStripBtn_CreateProfile.Enabled = false;
                        this.toolStripBtn_Backup.Enabled = true;
                        this.toolStripBtn_History.Enabled = false;
                        this.profileToolStripMenuItem1.Enabled = false;
                        this.backupToolStripMenuItem.Enabled = true;
                        this.historyToolStripMenuItem.Enabled = false;
                        this.toolStripButton_Home.Enabled = false;
                    }
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "backupToolStripMenuItem_Click", ex);
            }
        }
        private void toolStripButton1_Click(object sender, EventArgs e) {
            // Full versions return at once. Demo versions open the buy link that matches the
            // backup type held in ObjectHolder.
            if (m_bIsDemoVersion == false)
                return;
            BACKUP_TYPE objBackUpType = ObjectHolder.m_objBackUpTypeHolder;
            if (objBackUpType == BACKUP_TYPE.MULTI_USER) {
                Process.Start("IExplore.exe", ConfigurationManager.BUYLINK);
            }
            else {
                Process.Start("IExplore.exe", ConfigurationManager.BUYLINK_FOR_SINGLEUSER);
            }
        }

        private void helpContentsToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // Opens the online documentation in the browser; a failure to start the browser is
                // logged.
                Process.Start("IExplore.exe", "http://www.docs.vendor.example/google-apps-to-ibm-verse/");
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "helpContentsToolStripMenuItem_Click", ex);
            }
        }

        private void btnStart_Click(object sender, EventArgs e) {
            try {
                // Follows the same flow as the welcome start link, except that Export stays
                // enabled.
                toolStripBtn_CreateProfile.Enabled = true;
                toolStripBtn_Backup.Enabled = true;
                toolStripBtn_History.Enabled = true;
                profileToolStripMenuItem1.Enabled = true;
                historyToolStripMenuItem.Enabled = true;
                toolStripButton_Home.Enabled = true;
                m_strSelectedDownLoadMode = ConfigurationManager.RUN_OLDER_CODE;
                if (string.IsNullOrEmpty(m_strSelectedDownLoadMode)) {
                    m_strSelectedDownLoadMode = "Multi User BackUp";
                }
                if (m_strSelectedDownLoadMode.Equals("Single User BackUp")) {
                    LoadControllProfile();
                }
                else if (m_strSelectedDownLoadMode.Equals("Multi User BackUp")) {
                    LoadMultiUserControllProfile();
                }
                else {
                    this.toolStripBtn_CreateProfile.Enabled = false;
                    this.toolStripBtn_Backup.Enabled = true;
                    this.toolStripBtn_History.Enabled = false;
                    this.profileToolStripMenuItem1.Enabled = false;
                    this.backupToolStripMenuItem.Enabled = true;
                    this.historyToolStripMenuItem.Enabled = false;
                    this.toolStripButton_Home.Enabled = false;
                }
            }
            catch (Exception ex) {
                m_objExceptionLogger.LogError(CLASS_NAME, "btnStart_Click", ex);
            }
        }

        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e) {
            // Reuses the one throttle form created in LaunchApplication. A form shown with
            // ShowDialog is hidden, not disposed, when it closes, so it can be shown again, and
            // its OnThrottleInfo event stores the chosen table.
            f_objThrottleValue.ShowDialog();
        }

        private void profileToolStripMenuItem1_Click(object sender, EventArgs e) {

        }

        private void picHeader_Click(object sender, EventArgs e) {

        }
    }
    #endregion

}
