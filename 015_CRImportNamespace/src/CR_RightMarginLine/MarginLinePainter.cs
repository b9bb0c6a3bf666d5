using System;
using System.Drawing;

namespace CR_RightMarginLine {
	/// <summary>
	/// Draws the margin line as the settings say, in the given colour.
	/// </summary>
	public class MarginLinePainter : IDisposable {
		readonly Pen _Pen;
		public MarginLinePainter(MarginLineSettings settings, Color color) {
			int alpha = Math.Max(0, Math.Min(255, settings.Opacity));
			_Pen = new Pen(Color.FromArgb(alpha, color), Math.Max(1, settings.LineWidth)) { DashStyle = settings.DashStyle };
		}
		public void Paint(Graphics graphics, Point from, Point to) {
			graphics.DrawLine(_Pen, from, to);
		}
		public void Dispose() {
			_Pen.Dispose();
		}
	}
}
