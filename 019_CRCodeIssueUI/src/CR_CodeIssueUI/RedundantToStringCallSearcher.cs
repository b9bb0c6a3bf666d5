/*
 * Collects the method calls in the scope that the content service flags as redundant ToString()
 * calls. It reports each unsuppressed one as a hint over the call's first name range. A null scope
 * returns an empty list, so nothing is reported.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantToStringCallSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IMethodCallExpression))).GetEnumerator();
			while (enumerator.MoveNext()) {
				IMethodCallExpression methodCallExpression = enumerator.Current as IMethodCallExpression;
				// The type filter only narrows the candidates to method calls. The content service
				// decides whether a call is actually a redundant ToString().
				if (methodCallExpression != null && ParserServices.ContentService.IsAvailable("Redundant ToString() call", methodCallExpression, false)) {
					list.Add(methodCallExpression);
				}
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach (IMethodCallExpression element in GetIssueElements(ea.Scope)) {
				// The whole hint sits on the call's first name range. The receiver expression is
				// not included, unlike the String.Format searcher.
				SourceRange issueRange = element.FirstNameRange;
				if (ea.IsSuppressed(element))
					continue;
				ea.AddHint(issueRange, "Redundant ToString() call");
			}
		}
	}
}
