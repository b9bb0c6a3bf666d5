/*
 * Immutable snapshot of what a completion request needs: how it was triggered, the span its
 * completion replaces, the identifier text before and after the selection, and the naming type
 * context.
 */
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;
using Microsoft.VisualStudio.Text;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public class NamingSuggestionsManagerContext {
		public NamingSuggestionsManagerContext(TriggerType triggerType, ITrackingSpan applicableTo, string prefix, string postfix, NamingSuggestionsTypeContext typeContext) {
			TriggerType = triggerType;
			ApplicableTo = applicableTo;
			Prefix = prefix;
			Postfix = postfix;
			TypeContext = typeContext;
		}
		public string Prefix { get; }
		public string Postfix { get; }
		public TriggerType TriggerType { get; }
		public NamingSuggestionsTypeContext TypeContext { get; }
		public ITrackingSpan ApplicableTo { get; }
	}
}
