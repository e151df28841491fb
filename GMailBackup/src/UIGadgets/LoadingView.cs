using System.Drawing;
using System.Windows.Forms;

namespace UIGadgets.LoadingControl
{
    /// <summary>
    /// A small window that tells the user to wait.
    /// </summary>
    public class LoadingView : Form
    {
        public LoadingView()
        {
            Text = "Loading";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(240, 60);
            Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
