/*
 * Highlights a source range in a text view, either as a short animation through the Start
 * overloads or as a static adornment through Select. The Start overloads reduce lines, a language
 * element or its children to a pair of SourcePoints. When the range spans more than one line they
 * set selection bars on the shared BlockHighlighterDrawing, then call the base StartCore, which
 * builds a BlockHighlighterDocAdornment through CreateAnimatedAdornment. Select builds its own
 * drawing and adornment and attaches it directly with no timer, until DisposeSelectionAdornment
 * removes it. Both paths use the inherited _Adornment and _TextView, so while a Select adornment
 * is attached IsActive is true and Start calls return without animating.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.MinimalParser;
using DevExpress.CodeRush.PlugInCore.Adornments;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using EnvDTE;
using EditPoint = EnvDTE.EditPoint;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Colors = DevExpress.ZenmeRix.Platform.Drawing.Colors;
using LanguageElementType = DevExpress.CodeRush.StructuralParser.LanguageElementType;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.CodeRush.PlugInCore {
	public class BlockHighlighter : AnimationFrame {
		/// <summary>
		/// Set by the private Start just before StartCore and read by CreateAnimatedAdornment.
		/// </summary>
		SourcePoint _Start;
		SourcePoint _End;
		/// <summary>
		/// Holds the bar, outline, fill and IsSelection settings for animated highlights; it is
		/// created on first access through the BlockHighlighterDrawing property.
		/// </summary>
		BlockHighlighterDrawing _BlockHighlighterDrawing;
		public BlockHighlighter(IContainer container) : base(container) { }
		public BlockHighlighter() : base() { }
		protected override ITextViewDocumentAdornment CreateAnimatedAdornment() {
			return new BlockHighlighterDocAdornment(_Start, _End, _BlockHighlighterDrawing, Color);
		}
		void SetSelectionBars(TextView view, SourcePoint startPoint, SourcePoint endPoint) {
			// A range on one line gets no selection bars, and any bars left from an earlier start
			// are cleared.
			if (IsSimpleRect(startPoint, endPoint)) {
				BlockHighlighterDrawing.SelectionBars.ResetSelectionBars();
				return;
			}
			// The start bar covers the identifier extending right from the start point, and the
			// end bar covers the identifier extending left from the end point.
			Rect startIdentifierRect = GetActiveIdentifierRect(view, startPoint, IdentifierSearchDirection.Right);
			Rect endIdentifierRect = GetActiveIdentifierRect(view, endPoint, IdentifierSearchDirection.Left);
			BlockHighlighterDrawing.SelectionBars.SetSelectionStartBar(startIdentifierRect);
			BlockHighlighterDrawing.SelectionBars.SetSelectionEndBar(endIdentifierRect);
		}
		/// <summary>
		/// Element types that Start(view, element, true) highlights as a whole rather than by the
		/// span of their children.
		/// </summary>
		bool IsHighLevel(LanguageElement element) {
			return
				element.ElementType == LanguageElementType.Namespace ||
				element.ElementType == LanguageElementType.Class ||
				element.ElementType == LanguageElementType.Interface ||
				element.ElementType == LanguageElementType.Method ||
				element.ElementType == LanguageElementType.Enum ||
				element.ElementType == LanguageElementType.Property ||
				element.ElementType == LanguageElementType.Struct ||
				element.ElementType == (LanguageElementType)MinimalLanguageElementType.ArrowProcedure ||
				element.ElementType == (LanguageElementType)MinimalLanguageElementType.Block ||
				element.ElementType == (LanguageElementType)MinimalLanguageElementType.HTMLAttribute ||
				element.ElementType == (LanguageElementType)MinimalLanguageElementType.HTMLTag ||
				element.ElementType == (LanguageElementType)MinimalLanguageElementType.XAMLAttribute ||
				element.ElementType == (LanguageElementType)MinimalLanguageElementType.XAMLTag ||
				element.ElementType == LanguageElementType.Union;
		}
		public void Select(TextView view, LanguageElement element, Color color, double fillOpacity, double borderOpacity) {
			if (element == null) return;
			Select(view, element.Range, color, fillOpacity, borderOpacity);
		}
		public void Select(TextView view, SourceRange range, Color color, double fillOpacity, double borderOpacity) {
			if (view == null) return;
			// Removes any earlier selection adornment first; this does nothing if none is
			// attached.
			DisposeSelectionAdornment();
			// The view is stored so DisposeSelectionAdornment or Stop can later remove the
			// adornment from it.
			_TextView = view;
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			BlockHighlighterDrawing animatedAdornmentDrawing = new BlockHighlighterDrawing(fillOpacity, borderOpacity);
			// Only IsSelection is copied from the shared drawing; the opacities come from the
			// arguments.
			animatedAdornmentDrawing.IsSelection = IsSelection;
			BlockHighlighterDocAdornment docAdornment = new BlockHighlighterDocAdornment(start, end, animatedAdornmentDrawing, color);
			// No timer is started and no frame count is set; the adornment stays until
			// DisposeSelectionAdornment or Stop removes it.
			_Adornment = docAdornment.CreateTextViewAdornment(view);
			view.AddAdornment("CR_Editor", _Adornment);
		}
		public void DisposeSelectionAdornment() {
			// Nothing is removed unless both the view and the adornment are held.
			if (_TextView == null || _Adornment == null) return;
			_TextView.RemoveAdornment(_Adornment);
			_TextView = null;
			_Adornment = null;
		}
		public void Start(TextView view, int startLine) {
			Start(view, startLine, startLine);
		}

		public override void Start(TextView view, int startLine, int endLine) {
			// -1 for either line is treated as no line, and the call is ignored.
			if (view == null || startLine == -1 || endLine == -1) return;
			SourceRange range = MakeRange(view, startLine, endLine);
			Start(view, range.Start, range.End);
		}
		public void Start(TextView view, LanguageElement element, bool highlightNodes) {
			if (view == null || element == null) return;
			// For example, with highlightNodes set, a block statement with children is highlighted
			// from its first child's start to its last child's end, while a class or method is
			// highlighted whole.
			if (!highlightNodes || element.NodeCount == 0 || IsHighLevel(element))
				Start(view, element.Range.Start, element.Range.End);
			else
				Start(view, element.FirstChild.Range.Start, element.LastChild.Range.End);
		}
		void Start(TextView textView, SourcePoint startPoint, SourcePoint endPoint) {
			_Start = startPoint;
			_End = endPoint;
			SetSelectionBars(textView, startPoint, endPoint);
			StartCore(textView);
		}
		Point GetStartPoint(TextView view, int leftX, int startLine) {
			// Takes the Y of the line's first column and pairs it with the supplied leftX.
			System.Drawing.Point startPoint = view.GetPoint(new SourcePoint(startLine, 1));
			return new Point(leftX, startPoint.Y);
		}
		int GetLeftX(SourceRange range, TextView view) {
			if (view == null || range == SourceRange.Empty) return -1;
			int leftX = GetLineOffset(view, range.Start.Line);
			// Finds the smallest pixel X of a first non-whitespace character across the range;
			// blank lines return -1 and the lineOffset > 0 test skips them.
			for (int i = range.Start.Line + 1; i <= range.End.Line; i++) {
				int lineOffset = GetLineOffset(view, i);
				if (lineOffset > 0 && lineOffset < leftX)
					leftX = lineOffset;
			}
			return leftX;
		}
		int GetLineOffset(TextView view, int line) {
			if (view == null) return -1;
			string lineText = view.TextDocument.GetLine(line);
			if (string.IsNullOrEmpty(lineText)) return -1;
			// Adding 1 turns a count into a 1-based column, so "    x" (4 spaces) gives column 5.
			int leadingWhitespaceOffset = Core.CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(lineText) + 1;
			return view.GetPoint(line, leadingWhitespaceOffset).X;
		}
		int GetRightOffset(SourceRange range, TextView view) {
			if (view == null) return -1;
			int longestLineIndex = view.GetLongestLine(range, true);
			// Length + 1 is the column just past the last character, giving the right edge of the
			// longest line.
			int lineLength = view.TextDocument.GetLineLength(longestLineIndex) + 1;
			return view.GetPoint(longestLineIndex, lineLength).X;
		}
		Point GetRightPoint(TextView view, SourceRange blockRange, int endLine) {
			System.Drawing.Point rightPoint = view.GetPoint(endLine, 1);
			int rightX = GetRightOffset(blockRange, view);
			return new Point(rightX, rightPoint.Y);
		}
		SourceRange MakeRange(TextView view, int startLine, int endLine) {
			if (view == null || endLine < 1 || startLine > view.Lines.Count)
				return SourceRange.Empty;
			if (startLine < 1) startLine = 1;
			if (endLine > view.Lines.Count) endLine = view.Lines.Count;
			string startLineText = view.TextDocument.GetLine(startLine);
			string endLineText = view.TextDocument.GetLine((endLine));
			// The range starts at the first non-whitespace character and ends just past the end
			// line's text. For example, a start line "  if (x)" gives offset 3, and an end line "
			// }" (length 3) gives offset 4.
			int startOffset = Core.CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(startLineText) + 1;
			int endOffset = endLineText.Length + 1;
			if (endOffset < 1) endOffset = 1;
			return new SourceRange(startLine, startOffset, endLine, endOffset);
		}
		int GetLineOffset(TextView view, int line, out bool validOffset) {
			validOffset = false;
			if (view == null) return -1;
			string lineText = view.TextDocument.GetLine(line);
			if (lineText == null || lineText.Length <= 0 || lineText.Trim() == string.Empty) {
				validOffset = false;
			} else
				validOffset = true;
			// Unlike the two-argument overload, this returns a 1-based column rather than a pixel
			// X; validOffset is false for null, empty or whitespace-only lines.
			int leadingWhitespaceOffset = Core.CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(lineText);
			int leadingOffset = leadingWhitespaceOffset + 1;
			return leadingOffset;
		}
		bool IsSimpleRect(SourcePoint startPoint, SourcePoint endPoint) { return startPoint.Line == endPoint.Line; }
		SourceRange GetActiveIdentifierRange(TextView view, SourcePoint point, IdentifierSearchDirection searchDirection) {
			if (view == null || point == SourcePoint.Empty) return SourceRange.Empty;
			try {
				EditPoint originalPoint = view.TextDocument.CreateEditPoint(point);
				EditPoint beforePoint = view.TextDocument.CreateEditPoint(point);
				EditPoint afterPoint = view.TextDocument.CreateEditPoint(point);

				// Copies of the point move one word left and one word right to find the candidate
				// word edges.
				beforePoint.WordLeft(1);
				afterPoint.WordRight(1);

				string beforeText = view.TextDocument.GetText(beforePoint.Line, beforePoint.LineCharOffset, originalPoint.Line, originalPoint.LineCharOffset);
				string afterText = view.TextDocument.GetText(originalPoint.Line, originalPoint.LineCharOffset, afterPoint.Line, afterPoint.LineCharOffset);

				SourcePoint beforePosition = new SourcePoint(beforePoint.Line, beforePoint.LineCharOffset);
				SourcePoint afterPosition = new SourcePoint(afterPoint.Line, afterPoint.LineCharOffset);

				// For a right search, or when the word to the left is on another line or
				// whitespace sits right before the point, the range does not extend left and
				// starts at the point.
				if (searchDirection == IdentifierSearchDirection.Right ||
					beforePosition.Line != originalPoint.Line ||
					EndsWithWhiteSpace(beforeText))
					beforePosition = new SourcePoint(originalPoint.Line, originalPoint.LineCharOffset);

				// The mirror rule for the right edge: a left search, a word on another line, or
				// whitespace right after the point keeps the end at the point.
				if (searchDirection == IdentifierSearchDirection.Left ||
					afterPosition.Line != originalPoint.Line ||
					StartsWithWhiteSpace(afterText))
					afterPosition = new SourcePoint(originalPoint.Line, originalPoint.LineCharOffset);

				// If the adjusted start falls after the end, a zero-width range at the point is
				// used instead.
				if (beforePosition <= afterPosition)
					return new SourceRange(beforePosition.Line, beforePosition.Offset, afterPosition.Line, afterPosition.Offset);
				else
					return new SourceRange(originalPoint.Line, originalPoint.LineCharOffset, originalPoint.Line, originalPoint.LineCharOffset);
			}
			catch { return SourceRange.Empty; }
		}
		#region Properties
		/// <summary>
		/// A fixed 7 frames regardless of Duration; at 210 ms per tick the animation runs about
		/// 1.47 s.
		/// </summary>
		protected override int FramesCount => 7;
		bool StartsWithWhiteSpace(string text) {
			// Empty text counts as whitespace, so at a line edge the range is not extended.
			if (text.Length == 0) return true;
			if (text.StartsWith(" ") ||
				text.StartsWith("\t") ||
				Core.CodeRush.StrUtil.StartsWithLineTerminator(text))
				return true;
			return false;
		}
		bool EndsWithWhiteSpace(string text) {
			if (text.Length == 0) return true;
			if (text.EndsWith(" ") ||
				text.EndsWith("\t") ||
				Core.CodeRush.StrUtil.EndsWithLineTerminator(text))
				return true;
			return false;
		}
		Rect GetActiveIdentifierRect(TextView view, SourcePoint point, IdentifierSearchDirection searchDirection) {
			if (view == null || point == SourcePoint.Empty) return Rect.Empty;
			SourceRange range = GetActiveIdentifierRange(view, point, searchDirection);
			if (range == SourceRange.Empty) return Rect.Empty;
			// Converts the identifier's source range into the pixel rectangle used for a selection
			// bar.
			return view.GetRectangleFromSourceRange(range);
		}
		[Description("Determines the thickness of the selection bars. Thick bars are two pixels wide. Thin bars are one pixel wide.")]
		[DefaultValue(SelectionBarStyle.Thick)]
		public SelectionBarStyle SelectionBarStyle {
			// These properties act on the shared drawing, so they shape animated highlights;
			// Select adornments take only IsSelection from it.
			get { return BlockHighlighterDrawing.SelectionBars.SelectionBarStyle; }
			set { BlockHighlighterDrawing.SelectionBars.SetSelectionBarThickness(value); }
		}
		BlockHighlighterDrawing BlockHighlighterDrawing {
			get {
				// A single instance is shared by SetSelectionBars, CreateAnimatedAdornment and the
				// properties, so settings made before Start carry over to later starts.
				if (_BlockHighlighterDrawing == null) {
					_BlockHighlighterDrawing = new BlockHighlighterDrawing();
				}
				return _BlockHighlighterDrawing;
			}
		}
		/// <summary>
		/// Slow 210 ms ticks for the 7-frame highlight.
		/// </summary>
		protected internal override int Interval => 210;
		[Description("If true, the source range will have selection bars drawn at the upper left and bottom right corners of the selection.")]
		[DefaultValue(true)]
		public bool DrawSelectionBars {
			get { return BlockHighlighterDrawing.DrawSelectionBars; }
			set { BlockHighlighterDrawing.DrawSelectionBars = value; }
		}
		[Description("If true, the highlighted source range will also be outlined in a color that is 30% the transparency of LineColor.")]
		[DefaultValue(true)]
		public bool OutlineRange {
			get { return BlockHighlighterDrawing.OutlineRange; }
			set { BlockHighlighterDrawing.OutlineRange = value; }
		}
		[Description("If true, the highlighted source range will also be \"filled\" with a 15% transparent overlay in LineColor.")]
		[DefaultValue(true)]
		public bool FillRange {
			get { return BlockHighlighterDrawing.FillRange; }
			set { BlockHighlighterDrawing.FillRange = value; }
		}
		[Description("If true, the highlighted source range will be painted as editor selection.")]
		[DefaultValue(false)]
		public bool IsSelection {
			get { return BlockHighlighterDrawing.IsSelection; }
			set { BlockHighlighterDrawing.IsSelection = value; }
		}
		#endregion
	}
}
