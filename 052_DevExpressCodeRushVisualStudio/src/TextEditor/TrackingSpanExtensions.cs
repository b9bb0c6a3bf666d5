using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.Text;
using ITrackingSpan = DevExpress.CodeRush.TextEditor.ITrackingSpan;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	public static class TrackingSpanExtensions {
		/// <summary>
		/// The span in the current text of the IDE's buffer under the engine's buffer; the default span when the tracking
		/// span's buffer is no IDE buffer.
		/// </summary>
		public static SnapshotSpan GetSnapshotSpan(this ITrackingSpan trackingSpan) {
			Microsoft.VisualStudio.Text.ITextBuffer buffer = trackingSpan?.TextBuffer.ToVisualStudioTextBuffer();
			if (buffer == null)
				return default(SnapshotSpan);
			ITextSnapshot snapshot = buffer.CurrentSnapshot;
			Microsoft.CodeAnalysis.Text.TextSpan span = trackingSpan.Span;
			if (span.End > snapshot.Length)
				return default(SnapshotSpan);
			return new SnapshotSpan(snapshot, span.Start, span.Length);
		}
	}
}
