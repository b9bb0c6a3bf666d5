using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Adornments;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using PlatformImage = DevExpress.ZenmeRix.Platform.Drawing.Image;
using PlatformPoint = DevExpress.ZenmeRix.Platform.Drawing.Point;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// One editor view of a document, over the IDE's IVsTextView: its caret, selection, visible
	/// lines, and the conversions between lines/columns and points on the view. Lines and columns
	/// are 1-based; the IDE's view is 0-based. Points are client coordinates unless a member says
	/// screen. The painting side (caret display, repaint, images, text measuring) belongs to the
	/// editor platform and is written by the platform's subclass.
	/// </summary>
	public abstract partial class TextView : DisposableObject, IDXCoreTextView {
		readonly IVsTextView _VsTextView;
		TextDocument _TextDocument;
		TextViewCaret _Caret;
		TextViewSelection _Selection;
		TextViewLines _Lines;
		TextViewIntellisense _Intellisense;
		AdornmentsHost _AdornmentsHost;
		VSSmartTagMonitor _VSSmartTagMonitor;
		TileVisual _ActiveTileVisual;
		CodeIssue _ActiveIssue;
		readonly List<KeyValuePair<IElementFrame, TextViewAdornment>> _ReservedSpaces = new List<KeyValuePair<IElementFrame, TextViewAdornment>>();
		bool _IsDisposed;
		bool _IsDisposing;
		int _ViewChangeCount;
		int _LineHeight;
		int _ColumnWidth;
		bool _MeasurementsValid;

		// The view's coordinates, read from its scroll bars (0-based display units).
		protected bool CachedCoordinatesValid;
		protected int CachedVisibleLineCount;
		protected int CachedVisibleColumnCount;
		protected int CachedDisplayTopLine;
		protected int CachedDisplayLeftColumn;
		// The first and last buffer lines in view (1-based).
		protected bool CachedTopAndBottomLinesValid;
		protected int CachedTopLine;
		protected int CachedBottomLine;

		protected TextView(IVsTextView view) {
			if (view == null)
				throw new ArgumentNullException("view");
			_VsTextView = view;
			_Caret = new TextViewCaret(this);
			_Selection = new TextViewSelection(this);
		}
		/// <summary>The line queries of this view; the IDE's view answers for collapsed regions.</summary>
		protected virtual TextViewLines CreateTextViewLines() {
			return new Vs8TextViewLines(this);
		}

		protected override void Dispose(bool disposing) {
			if (_IsDisposed)
				return;
			_IsDisposing = true;
			try {
				if (disposing) {
					if (_AdornmentsHost != null)
						_AdornmentsHost.Close();
					_AdornmentsHost = null;
					_ReservedSpaces.Clear();
					DisposeObject(_Lines);
					DisposeObject(_Selection);
					DisposeObject(_Caret);
				}
				_TextDocument = null;
			}
			finally {
				_IsDisposing = false;
				_IsDisposed = true;
			}
			base.Dispose(disposing);
		}
		static void DisposeObject(object value) {
			IDisposable disposable = value as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}

		#region Measurements and coordinates
		/// <summary>
		/// Reads the line height and the width of a column from the IDE's view.
		/// </summary>
		protected virtual void CalcMeasurements() {
			int lineHeight;
			if (Succeeded(_VsTextView.GetLineHeight(out lineHeight)) && lineHeight > 0)
				_LineHeight = lineHeight;
			// A column's width is the step between the first two columns of a visible line that has
			// them; an empty line has no second column, so the next line is tried.
			int top = CachedCoordinatesValid ? CachedDisplayTopLine : 0;
			int count = CachedCoordinatesValid ? Math.Max(CachedVisibleLineCount, 1) : 1;
			Point first, second;
			for (int line = top; line < top + count; line++) {
				if (GetViewPoint(line, 0, out first) && GetViewPoint(line, 1, out second) && second.X > first.X) {
					_ColumnWidth = second.X - first.X;
					break;
				}
			}
			_MeasurementsValid = true;
		}
		/// <summary>
		/// Reads the visible line and column counts and the first visible display line and column from
		/// the view's scroll bars.
		/// </summary>
		protected virtual void CalcCoordinates() {
			int min, max, visible, first;
			if (GetVerticalScrollInfo(out min, out max, out visible, out first)) {
				CachedVisibleLineCount = visible;
				CachedDisplayTopLine = first;
			}
			if (GetHorizontalScrollInfo(out min, out max, out visible, out first)) {
				CachedVisibleColumnCount = visible;
				CachedDisplayLeftColumn = first;
			}
			CachedCoordinatesValid = true;
		}
		/// <summary>The vertical scroll bar in display lines: its range, the lines visible and the first visible line (0-based).</summary>
		public bool GetVerticalScrollInfo(out int minValue, out int maxValue, out int visibleLineCount, out int topLine) {
			return Succeeded(_VsTextView.GetScrollInfo((int)ScrollBarConstants.SB_VERT, out minValue, out maxValue, out visibleLineCount, out topLine));
		}
		/// <summary>The horizontal scroll bar in columns: its range, the columns visible and the first visible column (0-based).</summary>
		public bool GetHorizontalScrollInfo(out int minValue, out int maxValue, out int visibleColumnCount, out int leftColumn) {
			return Succeeded(_VsTextView.GetScrollInfo((int)ScrollBarConstants.SB_HORZ, out minValue, out maxValue, out visibleColumnCount, out leftColumn));
		}
		/// <summary>The first visible display line (0-based); setting it scrolls the view.</summary>
		public int VerticalScrollPosition {
			get { return DisplayTopLine; }
			set {
				_VsTextView.SetScrollPosition((int)ScrollBarConstants.SB_VERT, Math.Max(value, 0));
				InvalidateSizeData();
			}
		}
		/// <summary>How far, in pixels, the view is scrolled to the right.</summary>
		public int HorizontalScrollPosition {
			get {
				if (!CachedCoordinatesValid)
					CalcCoordinates();
				return CachedDisplayLeftColumn * ColumnWidth;
			}
		}
		/// <summary>
		/// Without collapsed regions display lines are buffer lines: the top line follows the first
		/// visible display line, the bottom line is the last one the view has room for, and neither
		/// passes the end of the buffer. Subclasses map through the view's text layers.
		/// </summary>
		protected virtual void CalcTopAndBottomLines() {
			if (!CachedCoordinatesValid)
				CalcCoordinates();
			int lineCount = GetBufferLineCount();
			CachedTopLine = CachedDisplayTopLine + 1;
			CachedBottomLine = CachedDisplayTopLine + Math.Max(CachedVisibleLineCount, 1);
			if (lineCount > 0) {
				CachedTopLine = Math.Min(CachedTopLine, lineCount);
				CachedBottomLine = Math.Min(CachedBottomLine, lineCount);
			}
			CachedTopAndBottomLinesValid = true;
		}
		public virtual void InvalidateTopAndBottomLines() {
			CachedTopAndBottomLinesValid = false;
		}
		public virtual void InvalidateSizeData() {
			CachedCoordinatesValid = false;
			CachedTopAndBottomLinesValid = false;
		}
		protected virtual void InvalidateAllData() {
			_MeasurementsValid = false;
			InvalidateSizeData();
		}
		/// <summary>
		/// The editor font changed: every measurement is read again, then the services are told this
		/// view is up to date.
		/// </summary>
		public void FontChanged() {
			InvalidateAllData();
			CalcMeasurements();
			if (CodeRush.TextViews != null)
				CodeRush.TextViews.EditorFontUpdated();
		}
		/// <summary>
		/// The view scrolled by the given number of pixels: its coordinates are read again, and the
		/// scroll is announced.
		/// </summary>
		internal virtual void OnScrolled(ScrollBarConstants bar, int pixels) {
			if (bar == ScrollBarConstants.SB_VERT)
				LastVertPixelsScrolled = pixels;
			InvalidateSizeData();
			EventNexus.OnEditorScrolled(new EditorScrolledEventArgs(this, bar, pixels));
		}
		void EnsureMeasurements() {
			if (!_MeasurementsValid)
				CalcMeasurements();
		}
		/// <summary>The line height and column width are read (CalcMeasurements) and still hold.</summary>
		protected bool MeasurementsValid {
			get { return _MeasurementsValid; }
		}
		/// <summary>
		/// The pixels of the view's last vertical scroll; the platform's view clears it once it has
		/// painted what the scroll uncovered.
		/// </summary>
		public int LastVertPixelsScrolled { get; set; }
		void EnsureTopAndBottomLines() {
			if (!CachedTopAndBottomLinesValid)
				CalcTopAndBottomLines();
		}
		int GetBufferLineCount() {
			IVsTextLines buffer = Buffer;
			int count;
			if (buffer == null || !Succeeded(buffer.GetLineCount(out count)))
				return 0;
			return count;
		}
		static bool Succeeded(int hr) {
			return hr >= 0;
		}
		#endregion

		#region Lines and columns <-> points
		/// <summary>The point of a 0-based line and column, as the IDE's view gives it.</summary>
		bool GetViewPoint(int line, int column, out Point point) {
			POINT[] points = new POINT[1];
			if (!Succeeded(_VsTextView.GetPointOfLineColumn(line, column, points))) {
				point = Point.Empty;
				return false;
			}
			point = new Point(points[0].x, points[0].y);
			return true;
		}
		public bool GetPointFromLineAndColumn(int line, int column, out Point point) {
			// The view answers Point.Empty for a line and column it can't place.
			point = GetPointOfLineColumn(line, column, false, false);
			return !point.IsEmpty;
		}
		/// <summary>
		/// The point of a 1-based line and (virtual) offset, as the host element sees it; with the
		/// DPI correction it is in the 96 DPI units the drawing layer works in.
		/// </summary>
		protected virtual Point GetPointOfLineColumn(int line, int virtualOffset, bool logErrors, bool useDpiCorrection) {
			Point point;
			if (!GetViewPoint(line - 1, virtualOffset - 1, out point)) {
				if (logErrors)
					DevExpress.CodeRush.Diagnostics.TextViews.Log.SendError("Could not get the point of line {0}, offset {1}.", line, virtualOffset);
				return Point.Empty;
			}
			return useDpiCorrection ? ApplyDpiCorrection(point) : point;
		}
		public Point GetPointOfLineColumn(int line, int virtualOffset) {
			return GetPointOfLineColumn(line, virtualOffset, true, false);
		}
		Point ApplyDpiCorrection(Point point) {
			double scaleX = GetDpiX() / 96d, scaleY = GetDpiY() / 96d;
			if (scaleX <= 0 || scaleY <= 0)
				return point;
			return new Point((int)Math.Round(point.X / scaleX), (int)Math.Round(point.Y / scaleY));
		}
		public Point GetPointFromLineAndColumn(int line, int column) {
			Point point;
			GetPointFromLineAndColumn(line, column, out point);
			return point;
		}
		/// <summary>
		/// The point of a document point: the top left of its row and column, moved by the given
		/// fractions of a column and a row.
		/// </summary>
		public virtual bool GetPoint(DocPoint point, out Point result) {
			Point basePoint;
			if (point == null || !GetPointFromLineAndColumn(point.Row, point.Column, out basePoint)) {
				result = Point.Empty;
				return false;
			}
			result = new Point(basePoint.X + (int)(point.PercentageOfColumnWidth * ColumnWidth), basePoint.Y + (int)(point.PercentageOfRowHeight * LineHeight));
			return true;
		}
		public bool GetPoint(int line, int offset, out Point point) {
			return GetPoint(new DocPoint(line, offset), out point);
		}
		public Point GetPoint(int line, int offset) {
			Point point;
			GetPoint(line, offset, out point);
			return point;
		}
		public Point GetPoint(SourcePoint point) {
			return GetPoint(point.Line, point.Offset);
		}
		public bool GetPoint(SourcePoint point, out Point result) {
			return GetPoint(point.Line, point.Offset, out result);
		}
		/// <summary>The point just past the end of the range's longest line, on that line.</summary>
		public Point GetPointAtEndOfLongestLine(SourceRange range, out int line) {
			int length;
			line = GetLongestLine(range, true, false, out length);
			TextDocument document = TextDocument;
			int offset = document == null ? length + 1 : document.GetLineLength(line) + 1;
			return GetPoint(line, offset);
		}
		/// <summary>The right end of the range's longest line and the bottom of its last line.</summary>
		public Point GetBottomRightPoint(SourceRange range) {
			int line;
			Point right = GetPointAtEndOfLongestLine(range, out line);
			Point bottom = GetPoint(range.Bottom.Line, 1);
			return new Point(right.X, bottom.Y + LineHeight);
		}
		/// <summary>The text under a client rectangle, from its top left to its bottom right corner.</summary>
		public SourceRange GetRangeFromRectangle(RectangleF rectangle) {
			int startLine, startColumn, endLine, endColumn;
			GetLineAndColumn(Point.Truncate(rectangle.Location), out startLine, out startColumn);
			GetLineAndColumn(Point.Ceiling(new PointF(rectangle.Right, rectangle.Bottom)), out endLine, out endColumn);
			return new SourceRange(startLine, startColumn, endLine, endColumn);
		}
		public SourcePoint GetSourcePointUnderMouse() {
			int line, column;
			GetLineAndColumnUnderMouse(out line, out column);
			return new SourcePoint(line, column);
		}
		/// <summary>The point moved out of virtual space: a column past the end of its line goes to the line's end.</summary>
		public SourcePoint GetNonVirtualCoordinates(int line, int column) {
			int length = LengthOfLine(line);
			return new SourcePoint(line, Math.Min(Math.Max(column, 1), length + 1));
		}
		/// <summary>
		/// With the DPI correction the point is scaled from device pixels to the 96 DPI units the
		/// drawing layer works in.
		/// </summary>
		public Point GetPoint(int line, int offset, bool useDpiCorrection) {
			return GetPointOfLineColumn(line, offset, true, useDpiCorrection);
		}
		/// <summary>The resolution of the screen the view is on.</summary>
		protected virtual double GetDpiX() {
			return ScreenDpi(true);
		}
		protected virtual double GetDpiY() {
			return ScreenDpi(false);
		}
		static double ScreenDpi(bool horizontal) {
			try {
				using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
					return horizontal ? graphics.DpiX : graphics.DpiY;
			}
			catch (Exception) {
				// No screen to ask: the drawing layer's own units.
				return 96d;
			}
		}
		public double DpiX { get { return GetDpiX(); } }
		public double DpiY { get { return GetDpiY(); } }
		/// <summary>The point of the line and column, moved up into view when it is not visible.</summary>
		public Point GetNearestVisiblePoint(int line, int offset) {
			SourcePoint nearest = GetNearestVisibleSourcePoint(line, offset);
			return GetPoint(nearest.Line, nearest.Offset);
		}
		/// <summary>
		/// The nearest point of the document that the view shows: a line above or below the view is
		/// moved to the top or bottom line, and a line in a collapsed region to that region's start.
		/// </summary>
		public SourcePoint GetNearestVisibleSourcePoint(int line, int column) {
			EnsureTopAndBottomLines();
			if (line < CachedTopLine) {
				line = CachedTopLine;
				column = 1;
			}
			else if (line > CachedBottomLine) {
				line = CachedBottomLine;
				column = 1;
			}
			while (line > CachedTopLine && Lines.InCollapsedRegion(line) && !Lines.StartsRegion(line)) {
				line--;
				column = 1;
			}
			return new SourcePoint(line, column);
		}
		public Point GetScreenPoint(int line, int column) {
			return ToScreenPoint(GetPoint(line, column));
		}
		public Point GetScreenPoint(SourcePoint point) {
			return GetScreenPoint(point.Line, point.Offset);
		}
		/// <summary>The screen point of a point in the view's client coordinates.</summary>
		public Point GetScreenPoint(Point clientPoint) {
			return ToScreenPoint(clientPoint);
		}
		public bool GetScreenPoint(int line, int column, out Point point) {
			if (!GetPoint(line, column, out point))
				return false;
			point = ToScreenPoint(point);
			return true;
		}
		/// <summary>
		/// The line and column under a client point: the row counts down from the top line, the
		/// column across from the text's left edge, tabs taken into account.
		/// </summary>
		public virtual void GetLineAndColumn(Point clientPoint, out int line, out int column) {
			EnsureTopAndBottomLines();
			line = CachedTopLine + Math.Max(clientPoint.Y, 0) / Math.Max(LineHeight, 1);
			column = GetColumnFromLineAndXCoordinate(line, clientPoint.X);
		}
		/// <summary>
		/// The buffer line (1-based) shown on a row of the view, counted from its first visible row
		/// (0): the view's top text layer maps display lines past collapsed regions.
		/// </summary>
		public int LineOffsetToLineNumber(int lineOffset) {
			if (!CachedCoordinatesValid)
				CalcCoordinates();
			int displayLine = CachedDisplayTopLine + Math.Max(lineOffset, 0);
			var topLayer = DevExpress.ZenmeRix.Interop.TextViewUtils.GetTopLayer(_VsTextView);
			int line, index;
			if (topLayer.IsSome && Succeeded(topLayer.Value.LocalLineIndexToBase(displayLine, 0, out line, out index)))
				return line + 1;
			return displayLine + 1;
		}
		public virtual int GetColumnFromLineAndXCoordinate(int line, double xCoordinate) {
			if (!CachedCoordinatesValid)
				CalcCoordinates();
			int tabColumn = (int)((xCoordinate - GutterWidth) / Math.Max(ColumnWidth, 1)) + CachedDisplayLeftColumn + 1;
			TextDocument document = TextDocument;
			if (document == null || line < 1 || line > document.LineCount)
				return Math.Max(tabColumn, 1);
			return document.TabColumnToOffset(line, Math.Max(tabColumn, 1));
		}
		public virtual void GetLineAndColumnUnderMouse(out int line, out int column) {
			GetLineAndColumn(ToClientPoint(Control.MousePosition), out line, out column);
		}
		public virtual Point ToScreenPoint(Point clientPoint) {
			Control control = Control.FromHandle(_VsTextView.GetWindowHandle());
			if (control != null)
				return control.PointToScreen(clientPoint);
			POINT point = new POINT { x = clientPoint.X, y = clientPoint.Y };
			NativeWindowPoints.ClientToScreen(_VsTextView.GetWindowHandle(), ref point);
			return new Point(point.x, point.y);
		}
		public virtual Point ToClientPoint(Point screenPoint) {
			Control control = Control.FromHandle(_VsTextView.GetWindowHandle());
			if (control != null)
				return control.PointToClient(screenPoint);
			POINT point = new POINT { x = screenPoint.X, y = screenPoint.Y };
			NativeWindowPoints.ScreenToClient(_VsTextView.GetWindowHandle(), ref point);
			return new Point(point.x, point.y);
		}
		public Rectangle ToClientRect(Rectangle screenRect) {
			return new Rectangle(ToClientPoint(screenRect.Location), screenRect.Size);
		}
		public virtual Rectangle ToScreenRect(Rectangle clientRect) {
			return new Rectangle(ToScreenPoint(clientRect.Location), clientRect.Size);
		}
		/// <summary>
		/// The rectangle the range's text covers: from its start to one line below its end; a range
		/// over several lines runs from the text's left edge to the view's right edge.
		/// </summary>
		public virtual Rect GetRectangleFromSourceRange(SourceRange sourceRange) {
			return GetRectangleFromSourceRange(sourceRange, false);
		}
		public virtual Rect GetRectangleFromSourceRange(SourceRange sourceRange, bool useDpiCorrection) {
			if (sourceRange.IsEmpty)
				return Rect.Empty;
			SourcePoint top = sourceRange.Top;
			SourcePoint bottom = sourceRange.Bottom;
			Point start = GetPoint(top.Line, top.Offset, useDpiCorrection);
			Point end = GetPoint(bottom.Line, bottom.Offset, useDpiCorrection);
			int lineHeight = LineHeight;
			if (useDpiCorrection && GetDpiY() > 0)
				lineHeight = (int)Math.Round(lineHeight * 96d / GetDpiY());
			double left = start.X, right = end.X;
			if (top.Line != bottom.Line) {
				left = GutterWidth;
				right = Width;
			}
			return new Rect(left, start.Y, Math.Max(right - left, 0), end.Y + lineHeight - start.Y);
		}
		#endregion

		#region Visible lines
		public int TopLine {
			get {
				EnsureTopAndBottomLines();
				return CachedTopLine;
			}
		}
		public int BottomLine {
			get {
				EnsureTopAndBottomLines();
				return CachedBottomLine;
			}
		}
		public void GetTopAndBottomLines(out int topLine, out int bottomLine) {
			EnsureTopAndBottomLines();
			topLine = CachedTopLine;
			bottomLine = CachedBottomLine;
		}
		/// <summary>The first display line the view shows (0-based; collapsed regions count as one).</summary>
		public int DisplayTopLine {
			get {
				if (!CachedCoordinatesValid)
					CalcCoordinates();
				return CachedDisplayTopLine;
			}
		}
		public int VisibleLineCount {
			get {
				if (!CachedCoordinatesValid)
					CalcCoordinates();
				return CachedVisibleLineCount;
			}
		}
		public int VisibleColumnCount {
			get {
				if (!CachedCoordinatesValid)
					CalcCoordinates();
				return CachedVisibleColumnCount;
			}
		}
		/// <summary>The first and last tab columns the view shows (1-based).</summary>
		public virtual void GetDisplayLeftAndRightColumns(out int left, out int right) {
			if (!CachedCoordinatesValid)
				CalcCoordinates();
			left = CachedDisplayLeftColumn + 1;
			right = CachedDisplayLeftColumn + Math.Max(CachedVisibleColumnCount, 1);
		}
		/// <summary>The offset on the line of the first column the view shows.</summary>
		public virtual int GetDisplayLeftColumn(int line) {
			if (!CachedCoordinatesValid)
				CalcCoordinates();
			TextDocument document = TextDocument;
			if (document == null)
				return CachedDisplayLeftColumn + 1;
			return document.TabColumnToOffset(line, CachedDisplayLeftColumn + 1);
		}
		/// <summary>
		/// False for a point in a collapsed region; subclasses ask the view's text layers.
		/// </summary>
		protected virtual bool CheckLineOffsetIsVisible(int line, int offset) {
			return !Lines.InCollapsedRegion(new SourcePoint(line, offset), false, false);
		}
		/// <summary>True when the line is in view, not collapsed, and the offset is within the visible columns.</summary>
		public bool LineOffsetIsVisible(int line, int offset) {
			EnsureTopAndBottomLines();
			if (line < CachedTopLine || line > CachedBottomLine)
				return false;
			if (!CheckLineOffsetIsVisible(line, offset))
				return false;
			int left, right;
			GetDisplayLeftAndRightColumns(out left, out right);
			TextDocument document = TextDocument;
			int column = document == null ? offset : document.OffsetToTabColumn(line, offset);
			return column >= left && column <= right + 1;
		}
		public bool LineOffsetIsVisible(SourcePoint point) {
			return LineOffsetIsVisible(point.Line, point.Offset);
		}
		public int LengthOfLine(int line) {
			IVsTextLines buffer = Buffer;
			int length;
			if (buffer == null || !Succeeded(buffer.GetLengthOfLine(line - 1, out length)))
				return 0;
			return length;
		}
		/// <summary>
		/// The line of the range whose text reaches furthest right (tabs expanded), and its width in
		/// columns. Lines inside collapsed regions are skipped when only visible lines count, and
		/// trailing white space is left out unless asked for.
		/// </summary>
		public int GetLongestLine(SourceRange range, bool visibleOnly, bool includeTrailingWhiteSpace, out int length) {
			length = 0;
			int result = range.Top.Line;
			TextDocument document = TextDocument;
			if (document == null || range.IsEmpty)
				return result;
			int last = Math.Min(range.Bottom.Line, document.LineCount);
			for (int line = Math.Max(range.Top.Line, 1); line <= last; line++) {
				if (visibleOnly && Lines.InCollapsedRegion(line) && !Lines.StartsRegion(line))
					continue;
				string text = document.GetLine(line) ?? string.Empty;
				if (!includeTrailingWhiteSpace)
					text = text.TrimEnd();
				int width = document.OffsetToTabColumn(text, text.Length + 1) - 1;
				if (width > length) {
					length = width;
					result = line;
				}
			}
			return result;
		}
		public int GetLongestLine(SourceRange range, bool visibleOnly) {
			int length;
			return GetLongestLine(range, visibleOnly, false, out length);
		}
		/// <summary>
		/// The word at the point, as the IDE's language service delimits words. With matchCurrent
		/// only a word that holds the point counts; without it the word just before the point is
		/// taken when none holds it.
		/// </summary>
		public GetWordResult GetWordAt(int line, int offset, bool matchCurrent, out Word word) {
			return GetExtentAt(line, offset, (uint)WORDEXTFLAGS.WORDEXT_FINDWORD, matchCurrent, out word);
		}
		public GetWordResult GetWordAt(SourcePoint point, out Word word) {
			return GetWordAt(point.Line, point.Offset, true, out word);
		}
		/// <summary>The token (word, operator or punctuation) at the point; see GetWordAt.</summary>
		public GetWordResult GetTokenAt(int line, int offset, bool matchCurrent, out Word word) {
			return GetExtentAt(line, offset, (uint)WORDEXTFLAGS.WORDEXT_FINDTOKEN, matchCurrent, out word);
		}
		public GetWordResult GetTokenAt(SourcePoint point, out Word word) {
			return GetTokenAt(point.Line, point.Offset, true, out word);
		}
		GetWordResult GetExtentAt(int line, int offset, uint kind, bool matchCurrent, out Word word) {
			word = Word.Empty;
			TextSpan[] span = new TextSpan[1];
			uint flags = kind | (uint)(matchCurrent ? WORDEXTFLAGS.WORDEXT_CURRENT : WORDEXTFLAGS.WORDEXT_PREVIOUS);
			if (!Succeeded(_VsTextView.GetWordExtent(line - 1, offset - 1, flags, span)))
				return GetWordResult.Failure;
			SourceRange range = new SourceRange(span[0].iStartLine + 1, span[0].iStartIndex + 1, span[0].iEndLine + 1, span[0].iEndIndex + 1);
			if (range.IsPoint)
				return GetWordResult.Failure;
			TextDocument document = TextDocument;
			string text = document == null ? string.Empty : document.GetText(range);
			word = new Word(text, range);
			return GetWordResult.Success;
		}
		public int GetBottomLine() {
			return BottomLine;
		}
		public bool IsOffscreen(int line) {
			EnsureTopAndBottomLines();
			return line < CachedTopLine || line > CachedBottomLine;
		}
		public void SetTopLine(int line) {
			_VsTextView.SetTopLine(Math.Max(line - 1, 0));
			InvalidateSizeData();
		}
		public void CenterLine(int line) {
			CenterLines(line, 1);
		}
		public void CenterLines(int line, int count) {
			_VsTextView.CenterLines(Math.Max(line - 1, 0), Math.Max(count, 1));
			InvalidateSizeData();
		}
		public void MakeVisible(int startLine, int startOffset, int endLine, int endOffset) {
			TextSpan span = new TextSpan();
			span.iStartLine = startLine - 1;
			span.iStartIndex = startOffset - 1;
			span.iEndLine = endLine - 1;
			span.iEndIndex = endOffset - 1;
			_VsTextView.EnsureSpanVisible(span);
			InvalidateSizeData();
		}
		public void MakeVisible(int line, int offset) {
			MakeVisible(line, offset, line, offset);
		}
		public void MakeVisible(SourcePoint point) {
			MakeVisible(point.Line, point.Offset);
		}
		public void EnsureLineOffsetIsVisible(int line, int offset) {
			MakeVisible(line, offset);
		}
		public void EnsureSpanIsVisible(SourceRange range) {
			MakeVisible(range);
		}
		public void MakeVisible(SourceRange range) {
			MakeVisible(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
		}
		public void EnsureSpanIsVisible(SourcePoint start, SourcePoint end) {
			MakeVisible(start.Line, start.Offset, end.Line, end.Offset);
		}
		/// <summary>Scrolls only when the range is not already in view, then centers its start.</summary>
		public void ShowText(SourceRange range) {
			if (range.IsEmpty)
				return;
			if (LineOffsetIsVisible(range.Start) && LineOffsetIsVisible(range.End))
				return;
			CenterLine(range.Start.Line);
			MakeVisible(range);
		}
		public void ShowText(int line) {
			EnsureTopAndBottomLines();
			if (line >= CachedTopLine && line <= CachedBottomLine)
				return;
			CenterLine(line);
		}
		public void Select(SourceRange range, bool ensureVisible) {
			Selection.Set(range, ensureVisible);
		}
		public void Select(SourceRange range) {
			Selection.Set(range);
		}
		public void Select(int anchorLine, int anchorColumn, int activeLine, int activeColumn) {
			Selection.Set(anchorLine, anchorColumn, activeLine, activeColumn);
		}
		SourceRange IDXCoreTextView.GetSelectionRange() {
			return Selection.Range;
		}
		public ViewPosition GetPosition() {
			return new ViewPosition(this);
		}
		#endregion

		#region View changes
		/// <summary>
		/// Opens a group of changes to the view: the view is locked while the first is open, and
		/// unlocked (and redrawn) when the last is closed.
		/// </summary>
		public void BeginViewChange(string description) {
			if (_ViewChangeCount++ == 0)
				LockView();
		}
		public void EndViewChange() {
			if (_ViewChangeCount == 0)
				return;
			if (--_ViewChangeCount == 0) {
				InvalidateSizeData();
				UnlockView(true);
			}
		}
		public bool ViewChangeOpen { get { return _ViewChangeCount > 0; } }
		/// <summary>Lets the view catch up with the changes made so far while the group stays open.</summary>
		public void FlushViewChanges() {
			if (!ViewChangeOpen)
				return;
			UnlockView(false);
			InvalidateSizeData();
			LockView();
		}
		public abstract void LockView();
		public virtual void UnlockView() {
			UnlockView(true);
		}
		public abstract void UnlockView(bool invalidate);
		public abstract void Invalidate();
		public abstract void ShowCaret();
		public abstract void HideCaret();
		public virtual void SetFocus() {
			_VsTextView.SendExplicitFocus();
		}
		public virtual void Activate() {
			SetFocus();
		}
		#endregion

		#region Painting
		public abstract PlatformImage GetTextViewImage();
		public abstract PlatformImage GetTextViewImage(Rect rectangle);
		public abstract SizeF MeasureString(string text, Font font, bool useDisplayFormat);
		public SizeF MeasureString(string text, Font font) {
			return MeasureString(text, font, false);
		}
		public abstract DevExpress.ZenmeRix.Platform.Drawing.Size MeasureString(string text, string fontName, double fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle fontStyle, bool useDisplayFormat);
		public abstract ElementFrameGeometry CalculateGeometry(SourceRange range, PlatformPoint startFraction, PlatformPoint endFraction);
		/// <summary>
		/// How far text below a collapsed region is drawn from where its line would be. The IDE's view
		/// already places lines after collapsing, so its points need no shift.
		/// </summary>
		public virtual void GetCollapsedRegionOffsets(out double xOffset, out double yOffset) {
			xOffset = 0;
			yOffset = 0;
		}
		/// <summary>
		/// Where the text area starts inside the element that hosts the view (its margins and
		/// gutter). The IDE's view gives points relative to its own window, which is the host.
		/// </summary>
		public virtual void GetTextViewHostOffset(out double xOffset, out double yOffset) {
			xOffset = 0;
			yOffset = 0;
		}
		public PlatformPoint GetTextViewHostOffset() {
			double x, y;
			GetTextViewHostOffset(out x, out y);
			return new PlatformPoint(x, y);
		}
		public virtual Point GetHostElementPoint(Point visualPoint) {
			double x, y;
			GetTextViewHostOffset(out x, out y);
			return new Point(visualPoint.X + (int)x, visualPoint.Y + (int)y);
		}
		public virtual Rectangle GetHostElementRect(Rectangle visualRect) {
			return new Rectangle(GetHostElementPoint(visualRect.Location), visualRect.Size);
		}
		public virtual Point GetVisualElementPoint(Point hostPoint) {
			double x, y;
			GetTextViewHostOffset(out x, out y);
			return new Point(hostPoint.X - (int)x, hostPoint.Y - (int)y);
		}
		public virtual Point GetVisualElementPoint(SourcePoint point) {
			if (point.IsEmpty)
				return Point.Empty;
			return GetVisualElementPoint(GetPointOfLineColumn(point.Line, point.Offset));
		}
		/// <summary>The view's layout changed (scroll, zoom, reformat): its coordinates are read again.</summary>
		public virtual void OnLayoutChanged() {
			InvalidateSizeData();
		}
		/// <summary>
		/// Keeps the anchor line where it is on screen after lines above it changed height. This view
		/// lays out no lines on a screen of its own, so nothing moves.
		/// </summary>
		public virtual void ApplyLineTransformationsIfPossible(int anchorLine) {
		}
		/// <summary>The height of a line of text, before any line transformation.</summary>
		public virtual double TextLineHeight {
			get { return LineHeight; }
		}
		/// <summary>Converts the editor's font size in points to the view's units.</summary>
		public virtual double FontScalingFactor {
			get { return GetDpiY() / 72d; }
		}
		/// <summary>
		/// The spacing and scale of a line, as last set; a line never set is drawn at its own height.
		/// </summary>
		public virtual LineTransformation GetLineTransformation(int line) {
			LineTransformation transformation;
			if (_LineTransformations.TryGetValue(line, out transformation))
				return transformation;
			return new LineTransformation(1.0D);
		}
		/// <summary>
		/// Sets the spacing and scale of a line (an empty one gives the line back its own height);
		/// with <paramref name="applyNow"/> the view lays its lines out again at once.
		/// </summary>
		public virtual void SetLineTransformation(int line, LineTransformation transformation, bool applyNow) {
			if (transformation.IsEmpty)
				_LineTransformations.Remove(line);
			else
				_LineTransformations[line] = transformation;
			if (applyNow)
				ApplyLineTransformationsIfPossible(line);
		}
		readonly System.Collections.Generic.Dictionary<int, LineTransformation> _LineTransformations = new System.Collections.Generic.Dictionary<int, LineTransformation>();
		#endregion

		#region Adornments
		public AdornmentsHost GetAdornmentsHost() {
			return _AdornmentsHost;
		}
		public void SetAdornmentsHost(AdornmentsHost host) {
			_AdornmentsHost = host;
		}
		public void AddAdornment(TextViewAdornment adornment) {
			if (_AdornmentsHost != null)
				_AdornmentsHost.AddAdornment(adornment);
		}
		/// <summary>Adds a tile (a visual the mouse can use) to the view's adornments.</summary>
		public void AddTile(TileVisual tile) {
			AddAdornment(tile);
		}
		public void AddAdornment(string holderName, TextViewAdornment adornment) {
			if (_AdornmentsHost != null)
				_AdornmentsHost.AddAdornment(holderName, adornment);
		}
		public void RemoveAdornment(TextViewAdornment adornment) {
			if (_AdornmentsHost != null)
				_AdornmentsHost.RemoveAdornment(adornment);
			RemoveReservedSpace(adornment);
		}
		public void RemoveAdornments(IEnumerable<TextViewAdornment> adornments) {
			if (adornments == null)
				return;
			List<TextViewAdornment> list = new List<TextViewAdornment>(adornments);
			if (_AdornmentsHost != null)
				_AdornmentsHost.RemoveAdornments(list);
			foreach (TextViewAdornment adornment in list)
				RemoveReservedSpace(adornment);
		}
		public void BeginAdornmentsHostUpdate() {
			if (_AdornmentsHost != null)
				_AdornmentsHost.BeginUpdate();
		}
		public void EndAdornmentsHostUpdate() {
			if (_AdornmentsHost != null)
				_AdornmentsHost.EndUpdate();
		}
		/// <summary>
		/// Keeps the area of the adornment's frame free: other tiles placed over it are moved aside
		/// (see GetIntersectedBounds).
		/// </summary>
		public void ReserveSpace(IElementFrame binding, TextViewAdornment adornment) {
			if (binding == null)
				return;
			RemoveReservedSpace(adornment);
			_ReservedSpaces.Add(new KeyValuePair<IElementFrame, TextViewAdornment>(binding, adornment));
		}
		void RemoveReservedSpace(TextViewAdornment adornment) {
			if (adornment != null)
				_ReservedSpaces.RemoveAll(pair => pair.Value == adornment);
		}
		/// <summary>
		/// The part of the given bounds that overlaps a reserved area, or Rect.Empty when the bounds
		/// are free. An area's own bounds don't count as overlapping themselves.
		/// </summary>
		public Rect GetIntersectedBounds(Rect bounds) {
			foreach (KeyValuePair<IElementFrame, TextViewAdornment> pair in _ReservedSpaces) {
				ElementFrameGeometry geometry = pair.Key.CalculateGeometry();
				if (geometry == null)
					continue;
				Rect reserved = geometry.Bounds;
				if (reserved == bounds)
					continue;
				Rect intersection = reserved.Intersect(bounds);
				if (!intersection.IsEmpty)
					return intersection;
			}
			return Rect.Empty;
		}
		/// <summary>Decorators paint only on a live view of a document that has an adornments host.</summary>
		public virtual bool CanBeDecorated {
			get { return !_IsDisposed && !_IsDisposing && _AdornmentsHost != null && TextDocument != null; }
		}
		/// <summary>The view's layout matches its text: no view change is open and the line map is settled.</summary>
		public virtual bool IsLayoutInSync {
			get { return !ViewChangeOpen && !Lines.LineMapChanging; }
		}
		public TileVisual ActiveTileVisual { get { return _ActiveTileVisual; } }
		/// <summary>The code issue under the mouse, or null.</summary>
		public CodeIssue ActiveIssue { get { return _ActiveIssue; } }
		protected void SetActiveIssue(CodeIssue issue) {
			_ActiveIssue = issue;
		}
		/// <summary>Makes the issue under the client point the active one.</summary>
		protected void SetActiveIssue(int x, int y) {
			int line, column;
			GetLineAndColumn(new Point(x, y), out line, out column);
			CodeIssue found = null;
			SourcePoint point = new SourcePoint(line, column);
			if (CodeRush.Issues != null) {
				foreach (CodeIssue issue in CodeRush.Issues.GetIssuesInView(this)) {
					if (issue.Range.Contains(point)) {
						found = issue;
						break;
					}
				}
			}
			SetActiveIssue(found);
		}
		/// <summary>
		/// The tile visual of the view's adornments under a client point, with the point relative to
		/// the tile's top-left corner; null (and 0, 0) when no tile is there.
		/// </summary>
		public TileVisual GetTileVisualAt(int x, int y, out double offsetX, out double offsetY) {
			offsetX = 0;
			offsetY = 0;
			if (_AdornmentsHost == null)
				return null;
			foreach (IAdornmentsHolder holder in _AdornmentsHost.GetHolders()) {
				foreach (TextViewAdornment adornment in holder.GetAllAdornments()) {
					TileVisual tile = adornment as TileVisual;
					ElementFrameGeometry geometry = tile == null ? null : tile.CalculateGeometry();
					if (geometry == null || !geometry.Bounds.Contains(x, y))
						continue;
					offsetX = x - geometry.Bounds.Left;
					offsetY = y - geometry.Bounds.Top;
					return tile;
				}
			}
			return null;
		}
		public TileVisual GetTileVisualAt(int x, int y) {
			double offsetX, offsetY;
			return GetTileVisualAt(x, y, out offsetX, out offsetY);
		}
		protected void SetActiveTileVisual(TileVisual tileVisual) {
			_ActiveTileVisual = tileVisual;
		}
		public VSSmartTagMonitor VSSmartTagMonitor { get { return _VSSmartTagMonitor; } }
		public void SetVSSmartTagMonitor(VSSmartTagMonitor monitor) {
			_VSSmartTagMonitor = monitor;
		}
		#endregion

		#region Properties
		/// <summary>The active view of the IDE, or null.</summary>
		public static TextView Active {
			get { return CodeRush.TextViews == null ? null : CodeRush.TextViews.Active; }
		}
		public IVsTextView VsTextView { get { return _VsTextView; } }
		public IVsTextLines Buffer {
			get {
				IVsTextLines buffer;
				if (!Succeeded(_VsTextView.GetBuffer(out buffer)))
					return null;
				return buffer;
			}
		}
		/// <summary>The document the view shows, found by its buffer.</summary>
		public TextDocument TextDocument {
			get {
				if (_TextDocument == null || _TextDocument.IsDisposed) {
					IVsTextLines buffer = Buffer;
					_TextDocument = buffer == null || CodeRush.Documents == null ? null : CodeRush.Documents.FindTextDocument(buffer);
				}
				return _TextDocument;
			}
		}
		public LanguageElement FileNode {
			get {
				TextDocument document = TextDocument;
				return document == null ? null : document.FileNode;
			}
		}
		/// <summary>The code window that holds the view, reached through the view's window frame.</summary>
		public IVsCodeWindow VsCodeWindow {
			get {
				IVsWindowFrame frame = GetWindowFrame();
				object docView;
				if (frame == null || !Succeeded(frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out docView)))
					return null;
				return docView as IVsCodeWindow;
			}
		}
		/// <summary>The IDE window frame that holds the view, found through the view's site.</summary>
		IVsWindowFrame GetWindowFrame() {
			IObjectWithSite withSite = _VsTextView as IObjectWithSite;
			if (withSite == null)
				return null;
			Guid serviceProviderId = typeof(IOleServiceProvider).GUID;
			IntPtr site;
			withSite.GetSite(ref serviceProviderId, out site);
			if (site == IntPtr.Zero)
				return null;
			try {
				IOleServiceProvider provider = Marshal.GetObjectForIUnknown(site) as IOleServiceProvider;
				if (provider == null)
					return null;
				Guid frameService = typeof(SVsWindowFrame).GUID;
				Guid frameInterface = typeof(IVsWindowFrame).GUID;
				IntPtr framePointer;
				if (!Succeeded(provider.QueryService(ref frameService, ref frameInterface, out framePointer)) || framePointer == IntPtr.Zero)
					return null;
				IVsWindowFrame frame = Marshal.GetObjectForIUnknown(framePointer) as IVsWindowFrame;
				Marshal.Release(framePointer);
				return frame;
			}
			finally {
				Marshal.Release(site);
			}
		}
		IVsTextView GetCodeWindowView(bool primary) {
			IVsCodeWindow window = VsCodeWindow;
			if (window == null)
				return null;
			IVsTextView view;
			int hr = primary ? window.GetPrimaryView(out view) : window.GetSecondaryView(out view);
			return Succeeded(hr) ? view : null;
		}
		/// <summary>The upper pane of a split code window, or its only pane.</summary>
		public bool IsPrimaryView {
			// a view in no code window (an editor that makes none) is its only pane
			get { IVsTextView primary = GetCodeWindowView(true); return primary == null ? VsCodeWindow == null : primary == _VsTextView; }
		}
		public bool IsSecondaryView {
			get { return GetCodeWindowView(false) == _VsTextView; }
		}
		/// <summary>True when the code window is split in two panes.</summary>
		public bool IsSplit {
			get { return GetCodeWindowView(false) != null; }
		}
		/// <summary>The other pane of a split code window, or null.</summary>
		public TextView GetOtherView() {
			IVsTextView other = GetCodeWindowView(!IsPrimaryView);
			if (other == null || other == _VsTextView || CodeRush.TextViews == null)
				return null;
			return CodeRush.TextViews.FindTextView(other);
		}
		/// <summary>Brings the IDE window that holds the view to the front.</summary>
		public void ShowWindowFrame() {
			IVsWindowFrame frame = GetWindowFrame();
			if (frame != null)
				frame.Show();
		}
		public IVsLayeredTextView VsLayeredTextView {
			get { return _VsTextView as IVsLayeredTextView; }
		}
		public TextViewIntellisense Intellisense {
			get {
				if (_Intellisense == null)
					_Intellisense = new TextViewIntellisense(this);
				return _Intellisense;
			}
		}
		public bool IsActive {
			get { return Active == this; }
		}
		public virtual bool IsFocused {
			get { return IsActive; }
		}
		public TextViewCaret Caret { get { return _Caret; } }
		public TextViewSelection Selection { get { return _Selection; } }
		public TextViewLines Lines {
			get {
				if (_Lines == null)
					_Lines = CreateTextViewLines();
				return _Lines;
			}
		}
		public int LineHeight {
			get {
				EnsureMeasurements();
				return _LineHeight;
			}
		}
		public virtual int ColumnWidth {
			get {
				EnsureMeasurements();
				return _ColumnWidth > 0 ? _ColumnWidth : SpaceWidth;
			}
		}
		public virtual int SpaceWidth {
			get {
				EnsureMeasurements();
				return _ColumnWidth;
			}
		}
		public virtual int TabSize {
			get {
				TextDocument document = TextDocument;
				return document == null ? 4 : document.TabSize;
			}
		}
		/// <summary>The width of the margins left of the text: the x of the first column.</summary>
		public virtual int GutterWidth {
			get {
				if (!CachedCoordinatesValid)
					CalcCoordinates();
				Point point;
				if (!GetViewPoint(CachedDisplayTopLine, CachedDisplayLeftColumn, out point))
					return 0;
				return Math.Max(point.X, 0);
			}
		}
		public virtual int Width {
			get { return GutterWidth + VisibleColumnCount * ColumnWidth; }
		}
		public virtual int Height {
			get { return VisibleLineCount * LineHeight; }
		}
		public virtual Rectangle Bounds {
			get { return new Rectangle(0, 0, Width, Height); }
		}
		public virtual Rectangle ScreenBounds {
			get { return ToScreenRect(Bounds); }
		}
		public bool IsDisposed { get { return _IsDisposed; } }
		public bool IsDisposing { get { return _IsDisposing; } }
		#endregion

		/// <summary>The window API's point conversions, for views that are no Windows Forms control.</summary>
		static class NativeWindowPoints {
			[DllImport("user32.dll")]
			public static extern bool ClientToScreen(IntPtr hWnd, ref POINT point);
			[DllImport("user32.dll")]
			public static extern bool ScreenToClient(IntPtr hWnd, ref POINT point);
		}
	}
}
