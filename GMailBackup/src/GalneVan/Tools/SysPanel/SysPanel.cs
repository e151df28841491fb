/*
 * A Windows Forms panel holding a double-buffering switch, a border color choice and a curled-edge
 * flag; only the double-buffer setter changes how the control paints.
 */
namespace GalneVan.Tools.SysPanel
{
	public class SysPanel : System.Windows.Forms.Panel
	{
		public enum MyEnum
		{
			Default,
			Black,
			Red,
			Blue,
			Green
		}

		private bool isDoubleBuffer;

		public bool f_blnCurvedge;

		private SysPanel.MyEnum borderColor;

		public bool DoubleBuffer
		{
			get
			{
				return isDoubleBuffer;
			}
			set
			{
				isDoubleBuffer = value;
				// Both styles are switched together, so painting goes through an off-screen
				// buffer; false turns both off.
				this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, isDoubleBuffer);
			}
		}

		public SysPanel.MyEnum PanelBorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				borderColor = value;
			}
		}

		[System.ComponentModel.Browsable(true)]
		public bool IsCurledEdge
		{
			get
			{
				return f_blnCurvedge;
			}
			set
			{
				f_blnCurvedge = value;
			}
		}
	}
}
