/*
 * Walks every primitive expression in the scope and keeps those whose value is exactly the
 * two-character string "\r\n". Literals with an indexer expression as parent are skipped. Each
 * remaining literal that is not suppressed gets a hint on its first name range.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	/// <summary>
	/// Reports string literals whose value is a carriage return and line feed.
	/// </summary>
	public class EnvironmentNewLineCanBeUsedSearcher : BaseCodeIssueSearcher {
		private IElementCollection GetIssueElements(IElement scope) {
			IElementCollection issueElements = new IElementCollection();
			if(scope == null)
				return issueElements;
			foreach(IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IPrimitiveExpression)))) {
				IPrimitiveExpression expression = child as IPrimitiveExpression;
				// Non-string values give null and are skipped.
				if(expression == null || expression.Value as string != "\r\n")
					continue;
				// A literal used as an indexer key, e.g. map["\r\n"], is not reported.
				if(expression.GetParent(LanguageElementType.IndexerExpression) == null)
					issueElements.Add(expression);
			}
			return issueElements;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IElement issueElement in GetIssueElements(ea.Scope)) {
				if(!ea.IsSuppressed(issueElement))
					ea.AddHint(issueElement.FirstNameRange, "Environment.NewLine can be used");
			}
		}
	}
}
