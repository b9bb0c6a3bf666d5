/*
 * Shows a pending text change in a code view, holding the changed range, the text it covers and
 * the text meant to replace it. SetParameters captures these values and refreshes the bounds, and
 * Draw recomputes the bounds and then sends the old text down one of two paths, chosen by whether
 * the change has already been applied. The helpers turn source positions into screen points: a
 * polygon outlining a multi-line range, and a small framed bitmap placed below the range. The
 * colors are static, so LoadDefaultOptions or LoadOptions sets them for every instance at once.
 */
namespace DevExpress.CodeRush.PlugInCore {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections.Specialized;
	using System.Drawing.Drawing2D;

	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.StructuralParser;

	public class TextChangeSelectorSign {
		/// <summary>
		/// The vertical gap in pixels between the bottom of the range and the bitmap drawn below
		/// it.
		/// </summary>
		const int INT_PicureInterval = 5;
		const int INT_DefaultFrameLineWidth = 1;
		const int INT_FillOpacity = 80;

		/// <summary>
		/// These hold the default Color value until LoadDefaultOptions or LoadOptions runs.
		/// </summary>
		static Color _ReplacementFrameColor;
		static Color _ReplacementFonColor;
		static Color _CrossLineColor;
		static Color _ArrowColor;
		static int _CrossLineWidth = 1;
		static int _ArrowLength = 30;

		string _OldText;
		string _NewText;
		SourceRange _ReplacementRange;
		/// <summary>
		/// True while the change has not been applied yet, since SetParameters stores the negation
		/// of TextWasChanged.
		/// </summary>
		bool _DrawReplacement;
		/// <summary>
		/// Owned by this instance; GetMethodReplacementBitmap disposes the old bitmap before
		/// replacing it.
		/// </summary>
		Bitmap _MethodReplacementBitmap;
		Rectangle _Bounds;

		public TextChangeSelectorSign() {
			_OldText = "";
			_NewText = "";
			_DrawReplacement = true;
			_ReplacementRange = SourceRange.Empty;
		}
		/// <summary>
		/// Orders points by row, then by column: (5,3) against (2,3) has equal Y, and 5 &gt; 2
		/// gives 1.
		/// </summary>
		int ComparePoints(Point p1, Point p2) {
			if(p1.Y < p2.Y)
				return -1;
			else if(p1.Y > p2.Y)
				return 1;
			if(p1.X < p2.X)
				return -1;
			else if(p1.X > p2.X)
				return 1;
			return 0;
		}
		/// <summary>
		/// Returns the 1-based column of the first non-blank character, e.g. "    foo" gives 4 + 1
		/// = 5, or 0 for a null view or a line below 1.
		/// </summary>
		int GetLineStartOffset(TextView view, int line) {
			if(view == null || line < 1)
				return 0;
			string txt = view.TextDocument.GetText(line, 1, line, view.LengthOfLine(line));
			return CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(txt) + 1;
		}
		/// <summary>
		/// Returns the column just past the last character, so a line of length 10 gives 11.
		/// </summary>
		int GetLineEndOffset(TextView view, int line) {
			if(view == null || line < 1)
				return 0;
			return view.LengthOfLine(line) + 1;
		}
		/// <summary>
		/// Clips the range to one line: inner lines span from the first non-blank character to the
		/// end of the line, and the first and last lines use the range's own offsets. A line
		/// outside the range leaves both points Empty.
		/// </summary>
		void GetLineBorders(TextView view, SourceRange range, int line, out SourcePoint startPoint, out SourcePoint endPoint) {
			startPoint = SourcePoint.Empty;
			endPoint = SourcePoint.Empty;
			if(view == null || range == SourceRange.Empty)
				return;
			if(line < 1 || line < range.Start.Line || line > range.End.Line)
				return;
			int offset1 = GetLineStartOffset(view, line);
			int offset2 = GetLineEndOffset(view, line);
			if(line == range.Start.Line)
				offset1 = range.Start.Offset;
			if(line == range.End.Line)
				offset2 = range.End.Offset;
			startPoint = new SourcePoint(line, offset1);
			endPoint = new SourcePoint(line, offset2);
		}
		GraphicsPath GetPathFromRange(TextView view, SourceRange range) {
			if(view == null || range == SourceRange.Empty)
				return null;
			int line1 = range.Start.Line;
			int line2 = range.End.Line;
			Point p11 = view.GetPoint(range.Start);
			Point p12 = view.GetPoint(new SourcePoint(line1, GetLineEndOffset(view, line1)));
			Point p13 = p11;
			Point p14 = p12;
			Point p21 = Point.Empty;
			Point p22 = Point.Empty;
			Point p23 = Point.Empty;
			Point p24 = Point.Empty;
			if(range.Height == 1) {
				p13.Offset(0, view.LineHeight);
				p14.Offset(0, view.LineHeight);
			}
			else {
				p12 = view.GetPoint(new SourcePoint(line1, GetLineEndOffset(view, line1)));
				p14.Offset(0, (range.Height - 1) * view.LineHeight);
				p22 = view.GetPoint(range.End);
				p22.Offset(0, view.LineHeight);
				p23 = view.GetPoint(new SourcePoint(line2, GetLineStartOffset(view, line2)));
				p23.Offset(0, view.LineHeight);
				p21 = p22;
				p21.Offset(0, -view.LineHeight);
				p24 = p23;
				p24.Offset(0, (1 - range.Height) * view.LineHeight);
				p13 = p11;
				p13.Offset(0, view.LineHeight);
			}
			Point[] points;
			if(range.Height == 1) {
				points = new Point[4];
				points[0] = p11;
				points[1] = p12;
				points[2] = p14;
				points[3] = p13;
			}
			else {
				points = new Point[8];
				points[0] = p11;
				points[1] = p12;
				points[2] = p14;
				points[3] = p21;
				points[4] = p22;
				points[5] = p23;
				points[6] = p24;
				points[7] = p13;
			}
			// In GDI+ path types, 0 starts the figure, 1 adds a line and 0x81 adds a line that
			// closes the figure.
			byte[] types = new byte[points.Length];
			for(int i = 0; i < points.Length; i++) {
				if(i == 0)
					types[i] = 0;
				else if(i == points.Length - 1)
					types[i] = 0x81;
				else
					types[i] = 1;
			}
			GraphicsPath path = new GraphicsPath(points, types);
			return path;
		}
		/// <summary>
		/// Places the bitmap below the whole range: with Height 2 and LineHeight 16 the top sits 32
		/// + 5 = 37 pixels below the range start. It returns Empty until a bitmap exists.
		/// </summary>
		Rectangle GetReplacementTextBounds(TextView view, SourceRange range) {
			if(view == null || range == SourceRange.Empty || _MethodReplacementBitmap == null)
				return Rectangle.Empty;
			int height = _ReplacementRange.Height * view.LineHeight;
			Point pt = view.GetPoint(range.Start);
			pt.Offset(0, height + TextChangeSelectorSign.INT_PicureInterval);
			Size size = new Size(_MethodReplacementBitmap.Width, _MethodReplacementBitmap.Height);
			Rectangle result = new Rectangle(pt, size);
			return result;
		}
		public void CalculateBounds(TextView view) {
			_Bounds = CodeRush.Graphics.GetRectangleFromMaxRange(view, _ReplacementRange);
		}
		/// <summary>
		/// Subtracting 1 keeps the one-pixel frame inside pixels 0..9. A null view leaves the field
		/// null.
		/// </summary>
		void GetMethodReplacementBitmap(TextView view) {
			if(_MethodReplacementBitmap != null)
				_MethodReplacementBitmap.Dispose();
			_MethodReplacementBitmap = null;
			if(view == null)
				return;
			_MethodReplacementBitmap = new Bitmap(10, 10);
			using(Graphics g = Graphics.FromImage(_MethodReplacementBitmap)) {
				using(Pen pen = new Pen(_ReplacementFrameColor)) {
					Rectangle rect = new Rectangle(0, 0, _MethodReplacementBitmap.Width - 1,
						_MethodReplacementBitmap.Height - 1);
					g.DrawRectangle(pen, rect);
				}
			}
		}
		/// <summary>
		/// Both points move down by half a line so that they sit on the vertical middle of the
		/// text.
		/// </summary>
		void DrawCrossLine(TextView view, SourcePoint startPoint,
			SourcePoint endPoint) {
			if(view == null || startPoint == SourcePoint.Empty ||
				endPoint == SourcePoint.Empty || startPoint == endPoint)
				return;
			Pen pen = new Pen(_CrossLineColor, _CrossLineWidth);
			Point startScreenPoint = view.GetPoint(startPoint);
			Point endScreenPoint = view.GetPoint(endPoint);
			startScreenPoint.Offset(0, view.LineHeight / 2);
			endScreenPoint.Offset(0, view.LineHeight / 2);
		}
		void DrawStrikeThrough(TextView view, SourcePoint startPoint, SourcePoint endPoint) {
		}
		void DrawOldTextForReplace(TextView view) {
			if(_ReplacementRange.IsEmpty)
				return;
			DrawStrikeThrough(view, _ReplacementRange.Start, _ReplacementRange.End);
		}
		void DrawOldTextForDisplay(TextView view) {
			if(view == null)
				return;
			if(_ReplacementRange == SourceRange.Empty)
				return;
		}
		/// <summary>
		/// Uses the replace path before the change is applied and the display path after.
		/// </summary>
		void DrawOldText(TextView view) {
			if(_DrawReplacement)
				DrawOldTextForReplace(view);
			else
				DrawOldTextForDisplay(view);
		}
		void DrawReplacementText(TextView view) {
			if(_ReplacementRange == SourceRange.Empty || !_DrawReplacement)
				return;
			Rectangle r = GetReplacementTextBounds(view, _ReplacementRange);
		}
		/// <summary>
		/// Height counts the lines of the old text. With 2 lines, LineHeight 16 and a 10-pixel
		/// bitmap, pt sits 16 below the start and ptx sits 32 + 5 + 5 = 42 below it. The bitmap
		/// must exist, because its height is read here.
		/// </summary>
		void DrawArrow(TextView view) {
			if(_ReplacementRange == SourceRange.Empty || !_DrawReplacement)
				return;
			StringCollection sc = CodeRush.StrUtil.CollectionFromString(_OldText);
			int height = sc.Count;
			Point pt = view.GetPoint(_ReplacementRange.Start);
			Point ptx = view.GetPoint(_ReplacementRange.Start);
			pt.Offset(-1, (height * view.LineHeight) / 2);
			ptx.Offset(-2, height * view.LineHeight + _MethodReplacementBitmap.Height / 2 +
				TextChangeSelectorSign.INT_PicureInterval);
		}
		/// <summary>
		/// These match the fallback values that LoadOptions uses.
		/// </summary>
		public static void LoadDefaultOptions() {
			_ReplacementFrameColor = Color.DodgerBlue;
			_ReplacementFonColor = Color.AliceBlue;
			_ArrowColor = Color.Blue;
			_CrossLineColor = Color.Red;
		}
		/// <summary>
		/// The using block disposes the storage passed in. A null storage leaves the colors
		/// unchanged.
		/// </summary>
		public static void LoadOptions(DecoupledStorage storage) {
			if(storage == null)
				return;
			using(storage) {
				_ReplacementFrameColor = storage.ReadColor("Colors", "CallFrameColor", Color.DodgerBlue);
				_ReplacementFonColor = storage.ReadColor("Colors", "CallBackgroundColor", Color.AliceBlue);
				_ArrowColor = storage.ReadColor("Colors", "CallArrowColor", Color.Blue);
				_CrossLineColor = storage.ReadColor("Colors", "CallCrossLineColor", Color.Red);
			}
		}
		/// <summary>
		/// The old text is read from the document over the range, so it reflects the document at
		/// the time of this call. Null arguments keep the previous state.
		/// </summary>
		public void SetParameters(TextView view, TextChangeArgs changeArgs) {
			if(view == null || changeArgs == null)
				return;
			_ReplacementRange = changeArgs.Range;
			_OldText = changeArgs.Document.GetText(_ReplacementRange);
			_NewText = changeArgs.NewText;
			_DrawReplacement = !changeArgs.TextWasChanged;
			CalculateBounds(view);
		}
		public void Draw(TextView view) {
			if(view == null)
				return;
			// The bounds are recomputed on every draw because they come from the view's current
			// geometry.
			CalculateBounds(view);
			DrawOldText(view);
		}
		public System.Drawing.Rectangle Bounds {
			get { return _Bounds; }
		}
		/// <summary>
		/// Stays at 30, since no shown member changes it.
		/// </summary>
		public static int ArrowLength {
			get { return _ArrowLength; }
		}
	}
}
