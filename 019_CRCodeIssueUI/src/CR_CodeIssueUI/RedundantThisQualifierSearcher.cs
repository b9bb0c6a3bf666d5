/*
 * Reports this-reference expressions that the content service, given the resolved scope, considers
 * redundant, marking each unsuppressed one as dead code. The message names the qualifier by
 * language: "Me" for Basic and "this" for every other language ID.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantThisQualifierSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(ScopeResolveResult resolveResult, IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IThisReferenceExpression))).GetEnumerator();
			while (enumerator.MoveNext()) {
				// The same resolve result, computed once in CheckCodeIssues, is used for every
				// candidate.
				if (ParserServices.ContentService.IsAvailable("Redundant this qualifier", resolveResult, enumerator.Current, false))
					list.Add(enumerator.Current);
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			ScopeResolveResult resolveResult = ea.ResolveScope();
			IElementCollection elements = GetIssueElements(resolveResult, ea.Scope);
			// The message is chosen once before the loop, because every element comes from the
			// same scope. The == comparison is exact and case-sensitive.
			string description = ParserServices.LanguageService.GetLanguageID(ea.Scope) == "Basic" ? 
				"Redundant Me qualifier" : "Redundant this qualifier";
			foreach (IElement element in elements) {
				if (ea.IsSuppressed(element))
					continue;
				ea.AddDeadCode(element.FirstNameRange, description);
			}
		}
	}
}
