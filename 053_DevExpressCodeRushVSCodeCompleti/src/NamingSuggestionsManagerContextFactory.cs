/*
 * Builds the context for a naming suggestions session from the active document, selection, caret
 * and identifier token, and reports whether the session's trigger type is allowed. CreateContext
 * returns null when any of these inputs is missing, so callers skip the session. Both the
 * completion source and the command processor call it, the processor on each refresh.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	[Export(typeof(INamingSuggestionsManagerContextFactory))]
	public class NamingSuggestionsManagerContextFactory : INamingSuggestionsManagerContextFactory {
		[Import]
		internal INamingSuggestionsService Service { get; set; }
		[Import]
		internal IActiveContextServices ActiveContext { get; set; }
		/// <summary>
		/// Reads the trigger type stored by NamingSuggestionsCommandProcessor.TryTriggerSession.
		/// Sessions started any other way count as Visual Studio IntelliSense.
		/// </summary>
		TriggerType GetTriggerType(ICompletionSession session, TriggerType defaultTriggerType = TriggerType.VisualStudioIntellisense) {
			if(session == null || session.Properties == null)
				return defaultTriggerType;
			TriggerType triggerType;
			if(session.Properties.TryGetProperty("CRRTriggerType", out triggerType))
				return triggerType;
			return defaultTriggerType;
		}
		/// <summary>
		/// The token must exist, touch the caret and contain the whole selection.
		/// </summary>
		bool IsValidToken(SyntaxToken token, TextSpan selection, int position) {
			if(token == default(SyntaxToken))
				return false;
			if(!token.Span.IntersectsWith(position))
				return false;
			if(token.SpanStart > selection.Start)
				return false;
			if(selection.End > token.Span.End)
				return false;
			return true;
		}
		public NamingSuggestionsManagerContext CreateContext(ICompletionSession session) {
			if(session == null)
				return null;
			var selectionSpan = ActiveContext.GetSelectionSpan();
			TextSpan span = selectionSpan;
			// A selection equal to the default span, which is empty at position 0, yields no
			// context.
			if(span == default(TextSpan))
				return null;
			var document = ActiveContext.GetActiveDocument();
			if(document == null)
				return null;
			var sourceText = document.GetTextSync();
			if(sourceText == null)
				return null;
			var textView = ActiveContext.GetActiveTextView();
			if(textView == null || textView.Caret == null)
				return null;
			int caretPosition = textView.Caret.CaretPosition;
			var token = Service.GetValidIdentifierToken();
			int start = selectionSpan.Start;
			int length = 0;
			string prefix = string.Empty;
			string postfix = string.Empty;
			// Example: token userName spanning 10 to 18, with an empty selection and the caret at
			// 14, gives prefix user, postfix Name and an applicable span starting at 10 with
			// length 4. Without such a token, the span is empty at the selection start and both
			// strings are empty.
			if(IsValidToken(token, selectionSpan, caretPosition)) {
				start = token.SpanStart;
				length = System.Math.Max(selectionSpan.End - start, 0);
				var prefixSpan = TextSpan.FromBounds(token.SpanStart, selectionSpan.Start);
				var postfixSpan = TextSpan.FromBounds(selectionSpan.End, token.Span.End);
				prefix = sourceText.GetSubText(prefixSpan).ToString();
				postfix = sourceText.GetSubText(postfixSpan).ToString();
			}
			var buffer = session.TextView?.TextBuffer?.CurrentSnapshot;
			if(buffer == null)
				return null;
			// Edge-inclusive tracking lets the span grow as characters are typed at either end.
			var transformedPoint = buffer.CreateTrackingSpan(start, length, SpanTrackingMode.EdgeInclusive);
			if(transformedPoint == null)
				return null;
			var typeContext = Service.GetTypeContext();
			if(typeContext == null)
				return null;
			return new NamingSuggestionsManagerContext(GetTriggerType(session), transformedPoint, prefix, postfix, typeContext);
		}
		public bool ShouldBeAvailable(ICompletionSession session) {
			return Service.ShouldBeAvailable(GetTriggerType(session));
		}
	}
}
