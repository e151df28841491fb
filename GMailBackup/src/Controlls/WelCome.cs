/*
 * Builds a welcome page of two links with a label between them, and turns their clicks into two
 * events for the host: the first link raises SendProductLinkEvent and the second raises
 * SendHelpLinkEvent. The host sets all three texts through properties; the help link reads Help
 * until it is changed.
 */
using System;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>The link a welcome page's event is about.</summary>
    public class LinkEventArgs : EventArgs
    {
    }
}

namespace GMailBackup.Controlls
{
    /// <summary>
    /// The welcome page: a link that starts the product and one to its help.
    /// </summary>
    public class WelCome : UserControl
    {
        /// <summary>
        /// Both events use this signature, with the page as sender and an empty LinkEventArgs.
        /// </summary>
        public delegate void SendEventHandler(object sender, LinkEventArgs e);
        public event SendEventHandler SendProductLinkEvent;
        public event SendEventHandler SendHelpLinkEvent;

        private readonly LinkLabel lnkFirst = new LinkLabel { AutoSize = true };
        private readonly Label lblFirst = new Label { AutoSize = true };
        private readonly LinkLabel lnkSecond = new LinkLabel { AutoSize = true, Text = "Help" };

        public WelCome()
        {
            FlowLayoutPanel pnlLinks = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(20) };
            pnlLinks.Controls.AddRange(new Control[] { lnkFirst, lblFirst, lnkSecond });
            Controls.Add(pnlLinks);
            lnkFirst.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkFirst_LinkClicked);
            lnkSecond.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkSecond_LinkClicked);
        }

        /// <summary>
        /// When no handler is attached, a click does nothing.
        /// </summary>
        private void lnkFirst_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (SendProductLinkEvent != null)
                SendProductLinkEvent(this, new LinkEventArgs());
        }

        private void lnkSecond_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (SendHelpLinkEvent != null)
                SendHelpLinkEvent(this, new LinkEventArgs());
        }

        /// <summary>
        /// FirstLink and SecondLinkText set the two link texts; FirstLinkText sets the plain label
        /// shown between them.
        /// </summary>
        public string FirstLink { get { return lnkFirst.Text; } set { lnkFirst.Text = value; } }
        public string FirstLinkText { get { return lblFirst.Text; } set { lblFirst.Text = value; } }
        public string SecondLinkText { get { return lnkSecond.Text; } set { lnkSecond.Text = value; } }
    }
}
