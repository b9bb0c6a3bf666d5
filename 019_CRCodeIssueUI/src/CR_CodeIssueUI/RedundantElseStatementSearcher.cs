/*
 * Flags else branches that contain no code and marks each unsuppressed one as dead code over its
 * first name range. Emptiness is decided by HasCode from the base searcher, not by the content
 * service.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantElseStatementSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IElseStatement))).GetEnumerator();
			while (enumerator.MoveNext()) {
				IElseStatement elseStatement = enumerator.Current as IElseStatement;
				// The only criterion is that HasCode(elseStatement, false) returns false. An else
				// branch with any code is not collected.
				if (elseStatement != null && !HasCode(elseStatement, false))
					list.Add(elseStatement);
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach (IElement element in GetIssueElements(ea.Scope)) {
				if (ea.IsSuppressed(element))
					continue;
				ea.AddDeadCode(element.FirstNameRange, "Redundant else statement");
			}
		}
	}
}
