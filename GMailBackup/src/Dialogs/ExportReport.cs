using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace GMailBackup
{
    /// <summary>
    /// The files the export had to give other names: the original and the changed path.
    /// </summary>
    public class ExportReport : Form
    {
        public ExportReport(DataTable p_dtReport)
        {
            Text = "Export Report";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 320);
            Controls.Add(new DataGridView { Dock = DockStyle.Fill, DataSource = p_dtReport, ReadOnly = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill });
            Button btnClose = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(btnClose);
            AcceptButton = btnClose;
        }
    }
}
