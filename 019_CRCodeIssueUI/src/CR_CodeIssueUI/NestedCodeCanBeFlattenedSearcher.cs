/*
 * Finds if statements in the scope that have at least two code children and that the parser's
 * content service accepts for the nested-code check, then reports each unsuppressed one as a hint.
 * GetIssueElements gathers the candidates. CheckCodeIssues skips any candidate without a condition
 * and asks GetIssueRange for two spans: a short marked range and a wider highlight range.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class NestedCodeCanBeFlattenedSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IIfStatement))).GetEnumerator();
			while (enumerator.MoveNext()) {
				IIfStatement ifStatement = enumerator.Current as IIfStatement;
				// Both tests must pass. The child count of two or more is checked before the
				// content service is asked.
				if (ifStatement != null && ifStatement.CodeChildren.Count >= 2 && ParserServices.ContentService.IsAvailable("Nested code can be flattened", ifStatement, false)) {
					list.Add(ifStatement);
				}
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach (IIfStatement element in GetIssueElements(ea.Scope)) {
				IExpression condition = element.Condition;
				if (condition != null) {
					SourceRange highlightRange;
					// The ranges are computed before the suppression check, so a suppressed
					// statement only discards them.
					SourceRange sourceRange = GetIssueRange(element, condition, out highlightRange);
					if (ea.IsSuppressed(element))
						continue;
					ea.AddHint(sourceRange, highlightRange, "Nested code can be flattened", null);
				}
			}
		}
		SourceRange GetIssueRange(IIfStatement element, IExpression condition, out SourceRange highlightRange) {
			SourcePoint start = element.FirstNameRange.Start;
			SourcePoint end = new SourcePoint(start.Line, start.Offset + 2);
			SourceRange range = new SourceRange(start, end);
			// The highlight starts at the same point and ends one column past the end of the
			// condition's first name range.
			highlightRange = new SourceRange(start, new SourcePoint(condition.FirstNameRange.End.Line, condition.FirstNameRange.End.Offset + 1));
			return range;
		}
	}
}
