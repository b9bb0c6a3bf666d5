using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// An adornment's span in its buffer, carried through edits as its tracking mode says; it makes
	/// the frame of the span in each view.
	/// </summary>
	public interface IAdornmentTextSpanBinding {
		TextSpan TextSpan { get; }
		TextSpan PreviousTextSpan { get; }
		LinePositionSpan TextLineSpan { get; }
		int StartLine { get; }
		int EndLine { get; }
		IElementFrame CreateElementFrame(ITextView textView);
		IElementFrame CreateElementFrame(ITextView textView, IAlignedWithLine alignedWithLine);
		bool IsInView(ITextViewCached viewCached);
		bool IsInSpan(TextSpan span, TextVersion version);
		void CleanUp();
	}
}
