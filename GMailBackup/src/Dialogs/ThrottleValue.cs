using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>
    /// The throttling preferences: time slots with the bandwidth and the share of it a download
    /// may use. OK hands the slots on as a table (From Date, To Date, Internal Bandwidth, Throttle
    /// Value).
    /// </summary>
    public class ThrottleValue : Form
    {
        #region Declaration
        public delegate void dThrottleInfo(DataTable p_dtThrottleValue);
        public event dThrottleInfo OnThrottleInfo;
        private readonly DataTable m_dtThrottleValue = new DataTable();
        private readonly DataGridView m_gridSlots = new DataGridView { Dock = DockStyle.Fill };
        #endregion

        public ThrottleValue()
        {
            Text = "Preferences";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 260);
            m_dtThrottleValue.Columns.Add("From Date", typeof(DateTime));
            m_dtThrottleValue.Columns.Add("To Date", typeof(DateTime));
            m_dtThrottleValue.Columns.Add("Internal Bandwidth", typeof(long));
            m_dtThrottleValue.Columns.Add("Throttle Value", typeof(float));
            m_gridSlots.DataSource = m_dtThrottleValue;

            Button btnOk = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            btnOk.Click += new System.EventHandler(this.btnOk_Click);
            Controls.Add(m_gridSlots);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (OnThrottleInfo != null)
                OnThrottleInfo(m_dtThrottleValue.Copy());
            Close();
        }
    }
}
