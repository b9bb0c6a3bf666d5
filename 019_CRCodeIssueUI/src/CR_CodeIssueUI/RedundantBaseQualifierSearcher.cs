/*
 * Reports base-reference expressions that the content service judges to be redundant base
 * qualifiers. Each unsuppressed one is marked as dead code over its first name range. A null scope
 * produces nothing.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantBaseQualifierSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IBaseReferenceExpression))).GetEnumerator();
			while (enumerator.MoveNext()) {
				// No cast is done because only the content service decides, and it takes the
				// element as enumerated.
				if (ParserServices.ContentService.IsAvailable("Redundant base qualifier", enumerator.Current, false))
					list.Add(enumerator.Current);
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach (IElement element in GetIssueElements(ea.Scope)) {
				if (ea.IsSuppressed(element))
					continue;
				ea.AddDeadCode(element.FirstNameRange, "Redundant base qualifier");
			}
		}
	}
}
