/*
 * Resolves the scope once, then enumerates field and variable declarations and keeps those that
 * are IFieldElement. Each kept element must also be one the content service, given the resolve
 * result, marks for "Field can be read-only". Each that is not suppressed gets a hint on its first
 * name range.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class FieldCanBeMadeReadonlySearcher : BaseCodeIssueSearcher {
		private IElementCollection GetIssueElements(CheckCodeIssuesEventArgs ea) {
			IElementCollection issueElements = new IElementCollection();
			IElement scope = ea.Scope;
			if(scope == null)
				return issueElements;
			// A single resolve result is shared by every availability check in the loop.
			ScopeResolveResult resolveResult = ea.ResolveScope();
			LanguageElementType[] types = new LanguageElementType[] { LanguageElementType.Field, LanguageElementType.Variable, LanguageElementType.InitializedVariable };
			foreach(IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(types))) {
				// Variable elements matched by the filter that do not implement IFieldElement are
				// dropped here.
				IFieldElement field = child as IFieldElement;
				if(field == null)
					continue;
				if(ParserServices.ContentService.IsAvailable("Field can be read-only", resolveResult, field, false))
					issueElements.Add(field);
			}
			return issueElements;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IElement issueElement in GetIssueElements(ea)) {
				SourceRange issueRange = issueElement.FirstNameRange;
				if(!ea.IsSuppressed(issueElement))
					ea.AddHint(issueRange, "Field can be read-only");
			}
		}
	}
}
