/*
 * Collects anonymous methods in the scope that the content service marks for "Delegate can be
 * replaced with lambda expression". It adds a hint at the first name range of each one that is not
 * suppressed. A null scope returns an empty collection and produces no hints.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class DelegateCanBeReplacedWithLambdaSearcher : BaseCodeIssueSearcher {
		private IElementCollection GetIssueElements(IElement scope) {
			IElementCollection issueElements = new IElementCollection();
			if(scope == null)
				return issueElements;
			foreach(IElement anon in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.AnonymousMethod))) {
				IAnonymousMethodExpression anonym = anon as IAnonymousMethodExpression;
				if(anonym == null)
					continue;
				if(ParserServices.ContentService.IsAvailable("Delegate can be replaced with lambda expression", anonym, false))
					issueElements.Add(anonym);
			}
			return issueElements;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IElement issueElement in GetIssueElements(ea.Scope)) {
				if(!ea.IsSuppressed(issueElement))
					ea.AddHint(issueElement.FirstNameRange, "Delegate can be replaced with lambda expression");
			}
		}
	}
}
