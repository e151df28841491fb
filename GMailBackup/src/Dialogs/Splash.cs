/*
 * Builds a borderless splash window, centred on screen and kept off the taskbar. A single label
 * fills it and shows ConfigurationManager.PRODUCTNAME in bold over the google_apps_to_ibm_verse
 * picture from Resources.
 */
using System.Drawing;
using System.Windows.Forms;
using GMailBackup.Common;

namespace GMailBackup
{
    /// <summary>
    /// The window shown while the program starts: the product's name on its picture.
    /// </summary>
    public class Splash : Form
    {
        public Splash()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 200);
            BackColor = Color.White;
            ShowInTaskbar = false;
            Controls.Add(new Label
            {
                Text = ConfigurationManager.PRODUCTNAME,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold),
                Image = Properties.Resources.google_apps_to_ibm_verse
            });
        }
    }
}
