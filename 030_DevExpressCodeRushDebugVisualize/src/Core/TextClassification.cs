using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.Core {
	/// <summary>
	/// A classification of the editor's text that a visual info carries: the classification type's name (the
	/// classification engine's, e.g. "CR Debug Visualizer - Dead Code") and the span it covers, tracked through edits.
	/// </summary>
	public class TextClassification {
		public TextClassification(string id, ITrackingSpan span) {
			Id = id;
			Span = span;
		}

		public string Id { get; }
		public ITrackingSpan Span { get; }
	}
}
