using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>A document's adornments through its host (see AdornmentServices); each does nothing while the document has no host.</summary>
	public static class TextDocumentAdornmentExtensions {
		public static IDocumentAdornmentHost GetAdornmentHost(this ITextDocument document) {
			return AdornmentServices.Instance?.GetAdornmentHost(document);
		}
		public static TextSpanDocumentAdornment AddBackgroundAdornment(this ITextDocument document, IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive) {
			return document.GetAdornmentHost()?.AddBackgroundAdornment(model, start, end, trackingMode);
		}
		public static TextSpanDocumentAdornment AddEditorAdornment(this ITextDocument document, IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive) {
			return document.GetAdornmentHost()?.AddEditorAdornment(model, start, end, trackingMode);
		}
		public static TextSpanDocumentAdornment AddEditorAdornment(this ITextDocument document, IDocumentAdornmentModel model, int startLine, int startCharacter, int endLine, int endCharacter, TextSpanTrackingMode trackingMode) {
			return document.GetAdornmentHost()?.AddEditorAdornment(model, startLine, startCharacter, endLine, endCharacter, trackingMode);
		}
		public static TextSpanDocumentAdornment AddForegroundAdornment(this ITextDocument document, IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive) {
			return document.GetAdornmentHost()?.AddForegroundAdornment(model, start, end, trackingMode);
		}
		public static void RemoveFeatureAdornments(this ITextDocument document, string feature) {
			document.GetAdornmentHost()?.RemoveFeatureAdornments(feature);
		}
		public static void RemoveFeatureAdornmentsFromSpans(this ITextDocument document, string feature, IEnumerable<TextSpan> spans) {
			document.GetAdornmentHost()?.RemoveFeatureAdornmentsFromSpans(feature, spans);
		}
	}
}
