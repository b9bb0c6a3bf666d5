/*
 * Reports a continue or return that is a direct child or code child of a finally block.
 * FinallyHasIssue scans both collections, and the first match stores its name range in
 * _IssueRange. GetIssueRange returns that stored range, so it is only correct when it follows
 * FinallyHasIssue for the same finally. CleanUp resets the range to empty.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class ControlCannotLeaveTheBodyOfAFinallyClauseSearcher : BaseFinallyStatementCodeIssueSearcher {
		/// <summary>
		/// Holds the range of the most recent match and is shared between the check and the range
		/// lookup.
		/// </summary>
		TextRange _IssueRange;

		/// <summary>
		/// Types are tried in the given order, Continue before Return. Only direct children are
		/// examined, so a return inside an if within the finally is not found.
		/// </summary>
		private bool ContainsElementOfType(IElement element, params LanguageElementType[] types) {
			IElementCollection childrenCollection = element.Children;
			IElementCollection codeChildrenCollection = element.CodeChildren;
			foreach(LanguageElementType type in types)
				if(ContainsElementOfType(childrenCollection, type) || ContainsElementOfType(codeChildrenCollection, type))
					return true;
			return false;
		}
		private bool ContainsElementOfType(IElementCollection coll, LanguageElementType type) {
			foreach(IElement element in coll)
				if(element.ElementType == type) {
					// Records the match as a side effect before reporting success.
					_IssueRange = element.FirstNameRange;
					return true;
				}
			return false;
		}
		protected override bool FinallyHasIssue(IFinallyStatement finallySt) {
			return ContainsElementOfType(finallySt, new LanguageElementType[] { LanguageElementType.Continue, LanguageElementType.Return });
		}
		protected override TextRange GetIssueRange(IElement element) {
			return _IssueRange;
		}
		protected override string IssueMessage {
			get { return "Control cannot leave the body of a finally clause"; }
		}
		protected override void CleanUp() {
			_IssueRange = TextRange.Empty;
		}
	}
}
