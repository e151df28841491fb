/*
 * Lets the user pick a single-user or a multi-user backup and reports the pick through
 * OnAdvaceTypeRecoverClick when OK is clicked. Multi-user starts checked. OK and Cancel both close
 * the form through their DialogResult, OK only after its click handler has run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GMailBackup.Common;

namespace GMailBackup
{
    /// <summary>
    /// The choice between a single-user and a multi-user backup.
    /// </summary>
    public class BackUpTypeOption : Form
    {
        public delegate void OnAdvanceTypeOptionBtnClick(RadioButton p_objRadioButton);
        public event OnAdvanceTypeOptionBtnClick OnAdvaceTypeRecoverClick;
        private readonly RadioButton rdoSingle = new RadioButton { Text = "Single User BackUp", Width = 220 };
        private readonly RadioButton rdoMulti = new RadioButton { Text = "Multi User BackUp", Width = 220, Checked = true };

        public BackUpTypeOption()
        {
            Text = Constants.PRODUCTNAME;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(280, 140);
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOk.Click += new System.EventHandler(this.btnOk_Click);
            FlowLayoutPanel pnlOptions = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            pnlOptions.Controls.AddRange(new Control[] { rdoSingle, rdoMulti, btnOk, btnCancel });
            Controls.Add(pnlOptions);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Passes the checked radio button itself rather than its text. The two buttons share
            // one panel, so exactly one of them is checked.
            if (OnAdvaceTypeRecoverClick != null)
                OnAdvaceTypeRecoverClick(rdoSingle.Checked ? rdoSingle : rdoMulti);
        }
    }
}
