/*
 * Shows one string in a tooltip window derived from BillboardWindow, using the hint tooltip font.
 * Setting Information measures the text and resizes the window to fit. OnPaint fills the info
 * background, frames it in a blend of the window-frame and info colors, and draws the text at the
 * left and top margins.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace DevExpress.CodeRush.Core
{
	public class FrmTooltipWindow : DevExpress.CodeRush.Core.BillboardWindow
	{
		String _Information;
		public FrmTooltipWindow()
		{
			Font = new Font(CodeRush.Hints.Settings.ToolTipFontName, (float)CodeRush.Hints.Settings.ToolTipFontSize, CodeRush.Hints.Settings.ToolTipFontStyle);
		}
		int INT_TopMargin = 2;
		int INT_BottomMargin = 3;
		int INT_LeftMargin = 2;
		int INT_RightMargin = 4;
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle bounds = ClientRectangle;
			e.Graphics.FillRectangle(SystemBrushes.Info, bounds);
			bounds.Width--;
			bounds.Height--;
			using (Pen framePen = new Pen(CodeRush.Color.Blend(SystemColors.WindowFrame, SystemColors.Info)))
				e.Graphics.DrawRectangle(framePen, bounds);
			e.Graphics.DrawString(_Information, Font, SystemBrushes.WindowText, INT_LeftMargin, INT_TopMargin);
		}
		public String Information
		{
			get { return _Information; }
			set
			{
				// An unchanged value returns early; null is stored but leaves the old size in
				// place. Reading Handle creates the window handle if needed. For example,
				// 100.7x15.2 gives a 110x20 window.
				if (_Information == value) return;
				_Information = value;
				if (_Information != null)
				{
					using (Graphics gr = Graphics.FromHwnd(Handle))
					{
						SizeF size = CodeRush.Graphics.MeasureString(gr, _Information, Font);
						this.Size = new Size((int)size.Width + INT_LeftMargin + INT_RightMargin + 4, (int)size.Height + INT_TopMargin + INT_BottomMargin);
					}
				}
			}
		}
	}
}
