using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace GalneVan.Tools
{
    /// <summary>The buttons an alert offers.</summary>
    public enum Choice
    {
        OK,
        Ok = OK,
        YesNo
    }

    public enum IconType
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// The program's alerts, About box and process helpers.
    /// </summary>
    public static class SysUtil
    {
        #region Alerts
        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage)
        {
            return ShowAlert(p_strTitle, p_strMessage, Choice.OK, IconType.Information);
        }

        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage, Choice p_objChoice, IconType p_objIcon)
        {
            return MessageBox.Show(p_strMessage, p_strTitle,
                p_objChoice == Choice.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK,
                p_objIcon == IconType.Error ? MessageBoxIcon.Error : p_objIcon == IconType.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }

        /// <summary>An alert whose message follows a heading (left out when empty).</summary>
        public static DialogResult ShowAlert(string p_strHeading, string p_strTitle, string p_strMessage, Choice p_objChoice, IconType p_objIcon)
        {
            return ShowAlert(p_strTitle, string.IsNullOrEmpty(p_strHeading) ? p_strMessage : p_strHeading + Environment.NewLine + p_strMessage, p_objChoice, p_objIcon);
        }

        /// <summary>An alert that also names a page (its text and address) for the user to open.</summary>
        public static DialogResult ShowAlert(string p_strHeading, string p_strTitle, string p_strMessage, string p_strLinkText, string p_strLinkUrl, Choice p_objChoice, IconType p_objIcon)
        {
            string strLink = string.IsNullOrEmpty(p_strLinkUrl) ? string.Empty : Environment.NewLine + Environment.NewLine + p_strLinkText + ": " + p_strLinkUrl;
            return ShowAlert(p_strHeading, p_strTitle, p_strMessage + strLink, p_objChoice, p_objIcon);
        }

        /// <summary>The About box: the company, the product and its version, and its page.</summary>
        public static void ShowAboutUs(string p_strCompany, string p_strProduct, string p_strVersion, string p_strUrl)
        {
            MessageBox.Show(p_strProduct + Environment.NewLine + "Version " + p_strVersion + Environment.NewLine + "© " + p_strCompany + Environment.NewLine + p_strUrl,
                "About " + p_strProduct, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion

        #region Processes
        /// <summary>Ends every other process of the given name.</summary>
        public static void FindAndKillProcess(string p_strProcessName)
        {
            foreach (Process objProcess in Process.GetProcessesByName(p_strProcessName))
            {
                if (objProcess.Id != Process.GetCurrentProcess().Id)
                    objProcess.Kill();
            }
        }
        #endregion
    }
}
