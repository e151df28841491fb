using System.Windows.Forms;
using GMailBackup.Common;

namespace GMailBackup.Controlls
{
    /// <summary>
    /// The download options page of a domain export, with the admin's data it was opened with.
    /// </summary>
    public class DownloadOptions : UserControl
    {
        public AdminData m_Admindata;
        public bool m_IsOAthSelect;

        public DownloadOptions()
        {
            Controls.Add(new Label { Text = "Download options", Dock = DockStyle.Top });
        }
    }
}
