using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// The adornments of one document: each is bound to a span of the text and shown in a layer of
	/// every view of the document. Between BeginUpdate and EndUpdate the views get the changes at once.
	/// </summary>
	public interface IDocumentAdornmentHost {
		ITextDocument Document { get; }
		void BeginUpdate();
		void EndUpdate();
		TextSpanDocumentAdornment AddTextSpanAdornment(IDocumentAdornmentModel model, string layer, int startLine, int startCharacter, int endLine, int endCharacter, TextSpanTrackingMode trackingMode);
		TextSpanDocumentAdornment AddTextSpanAdornment(IDocumentAdornmentModel model, string layer, int start, int end, TextSpanTrackingMode trackingMode);
		TextSpanDocumentAdornment AddBackgroundAdornment(IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive);
		TextSpanDocumentAdornment AddEditorAdornment(IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive);
		TextSpanDocumentAdornment AddEditorAdornment(IDocumentAdornmentModel model, int startLine, int startCharacter, int endLine, int endCharacter, TextSpanTrackingMode trackingMode);
		TextSpanDocumentAdornment AddForegroundAdornment(IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive);
		TextSpanDocumentAdornment AddOutliningAdornment(IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive);
		IReadOnlyList<DocumentAdornment> GetAllAdornments();
		void RemoveFeatureAdornments(string feature);
		void RemoveFeatureAdornmentsFromSpans(string feature, IEnumerable<TextSpan> spans);
	}
}
