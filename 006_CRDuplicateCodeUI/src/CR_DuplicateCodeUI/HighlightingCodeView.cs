using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.UserControls;
using HScrollBar = DevExpress.ZenmeRix.Controls.XtraEditors.HScrollBar;
using VScrollBar = DevExpress.ZenmeRix.Controls.XtraEditors.VScrollBar;

namespace CR_DuplicateCodeUI {
	/// <summary>
	/// The code of one duplicate, with the variables that differ between the duplicates framed.
	/// A highlighting's ranges are lines counted from the view's first line (zero-based) and
	/// columns of the file. Clicking a framed variable makes it the active highlighting (filled,
	/// and with NeedDrawLinks its occurrences joined by lines) and raises
	/// ActiveHighlightingChanged; clicking elsewhere raises it with null.
	/// </summary>
	public class HighlightingCodeView : CodeView {
		const float DefaultFontSize = 9f;
		static readonly Color FrameColor = Color.FromArgb(160, 120, 40);
		static readonly Color ActiveFillColor = Color.FromArgb(90, 255, 200, 60);
		readonly List<HighlightingInfo> _Highlightings = new List<HighlightingInfo>();
		HighlightingInfo _ActiveHighlighting;

		public HighlightingCodeView() {
			NeedDrawLinks = true;
		}

		/// <summary>
		/// The editor's font while the core is up, else the default fixed-width font.
		/// </summary>
		public static void SetFont(HighlightingCodeView view) {
			if (view == null)
				return;
			if (DevExpress.CodeRush.Core.CodeRush.Initialized && DevExpress.CodeRush.Core.CodeRush.VSSettings != null)
				view.Font = DevExpress.CodeRush.Core.CodeRush.VSSettings.Font;
			else
				view.Font = new Font(FontFamily.GenericMonospace, DefaultFontSize);
		}

		public void AddHighlighting(HighlightingInfo highlighting) {
			if (highlighting == null || _Highlightings.Contains(highlighting))
				return;
			_Highlightings.Add(highlighting);
			Invalidate();
		}
		/// <summary>
		/// Shows the highlighting as active, without raising ActiveHighlightingChanged; null shows
		/// none.
		/// </summary>
		public void SetActiveHighlighting(HighlightingInfo highlighting) {
			if (highlighting != null && !_Highlightings.Contains(highlighting))
				_Highlightings.Add(highlighting);
			_ActiveHighlighting = highlighting;
			Invalidate();
		}

		int FirstLineColumnShift {
			get {
				SourcePoint topLeft = TopLeftSourcePoint;
				return topLeft.Offset > 1 ? topLeft.Offset - 1 : 0;
			}
		}
		/// <summary>
		/// The range's part on the line, in pixels of the text: its left and right edge.
		/// </summary>
		bool GetLineSpan(Graphics graphics, SourceRange range, int lineIndex, out float left, out float right) {
			left = right = 0;
			if (lineIndex < range.Start.Line || lineIndex > range.End.Line || lineIndex < 0 || lineIndex >= LineCount)
				return false;
			string line = Lines[lineIndex] ?? string.Empty;
			int shift = lineIndex == 0 ? FirstLineColumnShift : 0;
			int startColumn = lineIndex == range.Start.Line ? range.Start.Offset - shift : 1;
			int endColumn = lineIndex == range.End.Line ? range.End.Offset - shift : line.Length + 1;
			startColumn = Math.Max(1, Math.Min(startColumn, line.Length + 1));
			endColumn = Math.Max(startColumn, Math.Min(endColumn, line.Length + 1));
			left = GetTextWidth(graphics, line.Substring(0, startColumn - 1));
			right = GetTextWidth(graphics, line.Substring(0, endColumn - 1));
			return right > left;
		}
		RectangleF GetLineRect(Graphics graphics, SourceRange range, int lineIndex) {
			float left, right;
			if (!GetLineSpan(graphics, range, lineIndex, out left, out right))
				return RectangleF.Empty;
			Rectangle text = TextRectangle;
			float top = text.Top + (lineIndex - TopLine) * LineHeight;
			return new RectangleF(text.Left + left - LeftPixel, top, right - left, LineHeight - 1);
		}

		protected override void OnPainted(PaintEventArgs e) {
			base.OnPainted(e);
			if (_Highlightings.Count == 0)
				return;
			Graphics graphics = e.Graphics;
			using (Pen framePen = new Pen(FrameColor))
			using (Brush activeBrush = new SolidBrush(ActiveFillColor)) {
				foreach (HighlightingInfo highlighting in _Highlightings) {
					if (!highlighting.CanDrawHighlightingRect)
						continue;
					bool isActive = highlighting == _ActiveHighlighting;
					PointF? previous = null;
					foreach (SourceRange range in highlighting.Ranges)
						for (int line = Math.Max(range.Start.Line, TopLine); line <= range.End.Line && line < TopLine + VisibleLineCount + 1; line++) {
							RectangleF rect = GetLineRect(graphics, range, line);
							if (rect.IsEmpty)
								continue;
							if (isActive)
								graphics.FillRectangle(activeBrush, rect);
							graphics.DrawRectangle(framePen, rect.X, rect.Y, rect.Width, rect.Height);
							PointF center = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
							if (isActive && NeedDrawLinks && previous.HasValue)
								graphics.DrawLine(framePen, previous.Value, center);
							previous = center;
						}
				}
			}
		}

		/// <summary>
		/// The highlighting with an occurrence under the point, or null.
		/// </summary>
		HighlightingInfo GetHighlightingAt(Point point) {
			Rectangle text = TextRectangle;
			if (!text.Contains(point))
				return null;
			int lineIndex = TopLine + (point.Y - text.Top) / LineHeight;
			HighlightingInfo result = null;
			WithGraphics(delegate(Graphics graphics) {
				foreach (HighlightingInfo highlighting in _Highlightings)
					foreach (SourceRange range in highlighting.Ranges)
						if (result == null && GetLineRect(graphics, range, lineIndex).Contains(point))
							result = highlighting;
			});
			return result;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;
			HighlightingInfo highlighting = GetHighlightingAt(e.Location);
			SetActiveHighlighting(highlighting);
			OnActiveHighlightingChanged(highlighting);
		}
		protected virtual void OnActiveHighlightingChanged(HighlightingInfo highlighting) {
			ActiveHighlightingChangedEventHandler handler = ActiveHighlightingChanged;
			if (handler != null)
				handler(this, new ActiveHighlightingChangedEventArgs(highlighting));
		}

		public event ActiveHighlightingChangedEventHandler ActiveHighlightingChanged;

		/// <summary>
		/// Whether the occurrences of the active highlighting are joined by lines.
		/// </summary>
		public bool NeedDrawLinks { get; set; }
		public VScrollBar VBar { get { return vScrollBar; } }
		public HScrollBar HBar { get { return hScrollBar; } }
		/// <summary>
		/// The area the lines are painted in (inside the border), as placed in the view.
		/// </summary>
		public Rectangle PrimaryViewControl { get { return TextRectangle; } }
	}
}
