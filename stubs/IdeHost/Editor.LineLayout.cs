// Stand-in for the IDE's text editor (the IDE can't run here), continued: where a view draws its lines. The view has
// no window; it lays its text out in the editor's font (the text editor category's default, Consolas 10 pt, or the
// system's fixed-pitch font where that one is missing), from its first line and column (it shows the whole text).
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;

namespace IdeHost
{
	public partial class TextViewStandIn
	{
		static Size _Cell;

		/// <summary>The height of a line and the width of a column in the editor's font, measured once.</summary>
		static Size Cell
		{
			get
			{
				if (_Cell.IsEmpty)
					using (Font font = new Font("Consolas", 10f))
					{
						Font face = font.Name == "Consolas" ? font : new Font(FontFamily.GenericMonospace, 10f);
						Size two = TextRenderer.MeasureText("MM", face, Size.Empty, TextFormatFlags.NoPadding);
						Size one = TextRenderer.MeasureText("M", face, Size.Empty, TextFormatFlags.NoPadding);
						_Cell = new Size(Math.Max(1, two.Width - one.Width), face.Height);
						if (face != font)
							face.Dispose();
					}
				return _Cell;
			}
		}

		public int GetLineHeight(out int piLineHeight) { piLineHeight = Cell.Height; return 0; }

		/// <summary>The point of the view where the 0-based line and column start.</summary>
		public int GetPointOfLineColumn(int iLine, int iCol, POINT[] ppt)
		{
			ppt[0].x = iCol * Cell.Width;
			ppt[0].y = iLine * Cell.Height;
			return 0;
		}
	}
}
