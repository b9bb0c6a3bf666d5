using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A span that moves with the edits of its buffer.</summary>
	public interface ITrackingSpan {
		TextSpan Span { get; }
		LinePositionSpan LineSpan { get; }
		ITextBuffer TextBuffer { get; }
	}
}
