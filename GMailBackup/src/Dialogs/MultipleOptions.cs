/*
 * Offers the four sources in s_Options as radio buttons and reports the checked one's text through
 * OnOptionSelected. btnNext_Click stores the text in m_strOption and sets the result that ends the
 * dialog. tmrHandOn then raises the event on its first tick and is disposed. Cancel closes without
 * raising the event.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>
    /// The first step of an export: where the users come from.
    /// </summary>
    public class MultipleOptions : Form
    {
        #region Declaration
        public delegate void OptionSelected(string p_strOption);
        public event OptionSelected OnOptionSelected;
        /// <summary>
        /// The order here is the order on screen, and the first entry starts checked. Handlers
        /// receive these exact strings, so renaming one changes what they are given.
        /// </summary>
        private static readonly string[] s_Options = { "Import By OAuth", "Import from Server", "Import From CSV", "Single User Backup" };
        private readonly FlowLayoutPanel pnlOptions = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12) };
        private Timer tmrHandOn;
        private string m_strOption;
        #endregion

        public MultipleOptions()
        {
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(320, 210);
            foreach (string strOption in s_Options)
                pnlOptions.Controls.Add(new RadioButton { Text = strOption, Width = 280, Checked = strOption == s_Options[0] });

            Button btnNext = new Button { Text = "Next" };
            btnNext.Click += new System.EventHandler(this.btnNext_Click);
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            pnlOptions.Controls.Add(btnNext);
            pnlOptions.Controls.Add(btnCancel);
            Controls.Add(pnlOptions);
            AcceptButton = btnNext;
            CancelButton = btnCancel;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // First always finds a button: the radio buttons share one panel, so checking one
            // clears the others, and one starts checked.
            m_strOption = pnlOptions.Controls.OfType<RadioButton>().First(r => r.Checked).Text;
            // The option is handed on once this dialog's modal loop has ended: under Mono a
            // dialog that the handler opens inside that loop closes at once.
            DialogResult = DialogResult.OK;
            tmrHandOn = new Timer { Interval = 1 };
            tmrHandOn.Tick += new System.EventHandler(this.tmrHandOn_Tick);
            tmrHandOn.Start();
        }

        private void tmrHandOn_Tick(object sender, EventArgs e)
        {
            // Disposing the timer stops it, so the event is raised only once even though the
            // interval is 1 ms.
            tmrHandOn.Dispose();
            if (OnOptionSelected != null)
                OnOptionSelected(m_strOption);
        }
    }
}
