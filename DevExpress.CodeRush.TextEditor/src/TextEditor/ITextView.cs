using System;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeRush.Platform.Collections;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>
	/// An editor view of a document. Lines and characters are zero-based; "visual element" points are
	/// relative to the view's text area, "host" points to the control that hosts it, and the
	/// line transformations of a feature (its tag) add space above or below a line.
	/// </summary>
	public interface ITextView {
		event EventHandler LayoutChanged;
		ITextDocument TextDocument { get; }
		ITextBuffer TextBuffer { get; }
		ITextCaret Caret { get; }
		ITextSelection Selection { get; }
		ITextViewOptions Options { get; }
		IPropertyCollection Properties { get; }
		bool IsClosed { get; }
		bool IsFocused { get; }
		bool IsActive { get; }
		int TopLine { get; }
		int BottomLine { get; }
		double ViewportTop { get; }
		double ViewportLeft { get; }
		double Width { get; }
		double Height { get; }
		int TabSize { get; }
		double LineHeight { get; }
		void DoLayout(int? anchorLine);
		void MakeVisiblePosition(int position);
		void ExpandCollapsedRegions(int position);
		Point GetVisualElementPoint(int line, int virtualCharacter);
		Point GetVisualElementPoint(int position);
		Point GetVisualElementPoint(Point hostPoint);
		Point GetTextViewHostPoint(Point visualElementPoint);
		Point GetTextViewHostPoint(int line, int virtualCharacter);
		Point GetTextViewHostPoint(int position);
		Point ToScreenPoint(Point clientPoint);
		int? GetVirtualCharacterFromLineAndVisualElementXCoordinate(int line, double xCoordinate);
		Rect? GetCharacterBounds(int line, int virtualCharacter);
		Rect? GetCharacterBounds(int position);
		double? GetTextBottom(int line);
		int? LengthOfLine(int line);
		double GetLineHeightOrDefault(int line);
		double? GetLineTransformationBottomSpace(int line);
		double? GetLineTransformationTopSpace(int line);
		double? GetLineTransformationVerticalScale(int line);
		void GetLineTransformation(int line, out double? topSpace, out double? bottomSpace, out double? verticalScale);
		double GetLineTransformationBottomSpace(int line, object featureTag);
		double GetLineTransformationTopSpace(int line, object featureTag);
		double GetLineTransformationVerticalScale(int line, object featureTag);
		void GetLineTransformation(int line, object featureTag, out double topSpace, out double bottomSpace, out double verticalScale);
		void SetLineTransformation(int line, object featureTag, double topSpace, double bottomSpace, double verticalScale);
		void ClearLineTransformations(object featureTag);
		bool TryGetPointFromLineAndOffset(int line, int virtualOffset, out Point point);
		bool TryGetRectangleFromSpan(TextSpan span, out Rect rect);
		bool TryGetRectangleFromSourceRange(int startLine, int startOffset, int endLine, int endOffset, out Rect rect);
		double GetDpiX();
		double GetDpiY();
		ImageSource GetTextViewImage();
		ImageSource GetTextViewImage(int startLine, int startOffset, int endLine, int endOffset);
		ImageSource GetTextViewImage(Rect rectangle);
	}
}
