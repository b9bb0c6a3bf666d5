using DevExpress.CodeRush.Foundation.CodeCompletion;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A completion list over an editor's buffer: the typed span it applies to (052's CRCompletionSet).</summary>
	public interface ITextCompletionSet {
		ITrackingSpan ApplicableTo { get; }
	}

	public static class CompletionSetExtensions {
		extension(ICompletionSet completionSet) {
			/// <summary>The span of the buffer the list applies to (the typed part of the entry), or null where the list knows none.</summary>
			public ITrackingSpan ApplicableTo => (completionSet as ITextCompletionSet)?.ApplicableTo;
		}
	}
}
