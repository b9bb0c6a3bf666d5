/*
 * Keeps the method calls in the scope that the content service marks as redundant String.Format
 * calls. Each unsuppressed one is reported as a hint that runs from the start of the call's source
 * expression to the end of the call's first name range.
 */
using System.Collections.Generic;
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantStringFormatCallSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IMethodCallExpression))).GetEnumerator();
			while (enumerator.MoveNext()) {
				IMethodCallExpression methodCallExpression = enumerator.Current as IMethodCallExpression;
				if (methodCallExpression != null && ParserServices.ContentService.IsAvailable("Redundant String.Format call", methodCallExpression, false)) {
					list.Add(methodCallExpression);
				}
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach (IMethodCallExpression methodCallExpression in GetIssueElements(ea.Scope)) {
				IExpression source = methodCallExpression.Source;
				// When the call source is a method reference, the range starts at that reference's
				// own source. For a call like String.Format(...), that puts the start at the
				// qualifier in front of Format.
				if (source is IMethodReferenceExpression) {
					source = (source as IMethodReferenceExpression).Source;
				}
				// The range is built before the suppression check, so a suppressed call only
				// discards it.
				SourceRange range = new SourceRange(source.FirstNameRange.Start, methodCallExpression.FirstNameRange.End);
				if (ea.IsSuppressed(methodCallExpression))
					continue;
				ea.AddHint(range, "Redundant String.Format call");
			}
		}
	}
}
