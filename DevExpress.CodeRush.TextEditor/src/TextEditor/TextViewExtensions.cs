using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TextEditor {
	public static partial class TextViewExtensions {
		/// <summary>
		/// The text of the lines the view shows, from the start of its top line to the end of its
		/// bottom line; an empty span when the view has no buffer.
		/// </summary>
		public static TextSpan GetVisibleSpan(this ITextView textView) {
			ITextBuffer buffer = textView?.TextBuffer;
			if (buffer == null || buffer.LineCount == 0)
				return new TextSpan();
			int lastLine = buffer.LineCount - 1;
			int topLine = System.Math.Max(0, System.Math.Min(textView.TopLine, lastLine));
			int bottomLine = System.Math.Max(topLine, System.Math.Min(textView.BottomLine, lastLine));
			return TextSpan.FromBounds(buffer.GetLineStartPosition(topLine), buffer.GetLineEndPosition(bottomLine));
		}
	}
}
