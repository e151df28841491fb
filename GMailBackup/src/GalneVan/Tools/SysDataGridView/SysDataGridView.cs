using System.Data;
using System.Windows.Forms;

namespace GalneVan.Tools.SysDataGridView
{
    /// <summary>
    /// The grid of the program's screens. In virtual mode it shows the rows of the table handed to
    /// SetVirtualDataSource, and keeps the values typed into them.
    /// </summary>
    public class SysDataGridView : DataGridView
    {
        private DataTable m_objVirtualSource;

        /// <summary>Rows a page shows; 0 shows them all.</summary>
        public int PagingSize { get; set; }

        public void SetVirtualDataSource(DataTable p_objTable)
        {
            m_objVirtualSource = p_objTable;
            Rows.Clear();
            if (p_objTable.Rows.Count > 0)
                RowCount = p_objTable.Rows.Count;
            Invalidate();
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            if (m_objVirtualSource != null && e.RowIndex < m_objVirtualSource.Rows.Count && e.ColumnIndex < m_objVirtualSource.Columns.Count)
                e.Value = m_objVirtualSource.Rows[e.RowIndex][e.ColumnIndex];
            base.OnCellValueNeeded(e);
        }

        protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
        {
            if (m_objVirtualSource != null && e.RowIndex < m_objVirtualSource.Rows.Count && e.ColumnIndex < m_objVirtualSource.Columns.Count)
                m_objVirtualSource.Rows[e.RowIndex][e.ColumnIndex] = e.Value;
            base.OnCellValuePushed(e);
        }
    }
}
