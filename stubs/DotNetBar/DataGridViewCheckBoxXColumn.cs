// Stand-in for DevComponents.DotNetBar's DataGridViewCheckBoxXColumn (commercial, not served): a
// check box column with the members the program sets; its cells hold the bound bool values.
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    public class DataGridViewCheckBoxXColumn : DataGridViewCheckBoxColumn
    {
        public bool Checked { get; set; }
        public CheckState CheckState { get; set; }
        public object CheckValue { get; set; }
    }
}
