/*
 * Flags variable declarations in the scope that the parser content service reports as eligible for
 * "Declaration can be a constant". Each declaration that is not suppressed gets a hint on its
 * first name range. A null scope yields an empty collection, so no hints are added.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class DeclarationCanBeMadeConstantSearcher : BaseCodeIssueSearcher {
		private IElementCollection GetIssueElements(CheckCodeIssuesEventArgs ea) {
			IElementCollection issueElements = new IElementCollection();
			IElement scope = ea.Scope;
			if(scope == null)
				return issueElements;
			// The scope is resolved before the availability checks, but unlike the read-only field
			// searcher, its result is not passed to them.
			ea.ResolveScope();
			LanguageElementType[] types = new LanguageElementType[] { LanguageElementType.Variable, LanguageElementType.InitializedVariable };
			foreach(IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(types))) {
				// Filtered elements that do not implement IBaseVariable are skipped.
				IBaseVariable variable = child as IBaseVariable;
				if(variable == null)
					continue;
				if(ParserServices.ContentService.IsAvailable("Declaration can be a constant", variable, false))
					issueElements.Add(variable);
			}
			return issueElements;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IElement issueElement in GetIssueElements(ea)) {
				SourceRange issueRange = issueElement.FirstNameRange;
				if(!ea.IsSuppressed(issueElement))
					ea.AddHint(issueRange, "Declaration can be a constant");
			}
		}
	}
}
