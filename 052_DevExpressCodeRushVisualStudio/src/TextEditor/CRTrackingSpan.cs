using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>A span of an editor buffer that follows its edits, read in the buffer's current text.</summary>
	class CRTrackingSpan : ITrackingSpan {
		readonly CRTextBuffer textBuffer;
		readonly Microsoft.VisualStudio.Text.ITrackingSpan trackingSpan;
		public CRTrackingSpan(CRTextBuffer textBuffer, Microsoft.VisualStudio.Text.ITrackingSpan trackingSpan) {
			this.textBuffer = textBuffer;
			this.trackingSpan = trackingSpan;
		}
		public TextSpan Span => textBuffer.GetSpan(trackingSpan);
		public LinePositionSpan LineSpan {
			get {
				TextSpan span = Span;
				return new LinePositionSpan(textBuffer.GetLinePositionFromPosition(span.Start), textBuffer.GetLinePositionFromPosition(span.End));
			}
		}
		public ITextBuffer TextBuffer => textBuffer;
	}
}
