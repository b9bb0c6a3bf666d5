/*
 * Finds throw statements that rethrow a catch block's own exception variable and are that catch's
 * only code, then adds a hint at each one that is not suppressed. GetIssueElements walks the scope
 * for throw statements and filters them through IsSimplyReThrow. CheckCodeIssues places each hint
 * on the statement's first name range.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
	public class CatchBlockSimplyReThrowSearcher : BaseCodeIssueSearcher {
		/// <summary>
		/// The thrown expression must be a bare identifier, so a bare "throw;", "throw ex.Inner" or
		/// "throw new X()" returns false. The throw's direct parent must be the catch itself, not a
		/// nested block.
		/// </summary>
		private bool IsSimplyReThrow(IThrowStatement throwStatement) {
			if(throwStatement.Expression == null || throwStatement.Expression.ElementType != LanguageElementType.IdentifierReferenceExpression)
				return false;
			ICatchStatement catchStatement = throwStatement.Parent as ICatchStatement;
			if(catchStatement == null)
				return false;
			// The throw counts as one code child, so a count above one means the catch does other
			// work as well.
			if(catchStatement.CodeChildren.Count > 1)
				return false;
			if(catchStatement.ExceptionVariable == null)
				return false;
			// Match is by name only, e.g. "catch (Exception e) { throw e; }" qualifies.
			return throwStatement.Expression.Name == catchStatement.ExceptionVariable.Name;
		}
		private IElementCollection GetIssueElements(IElement scope) {
			IElementCollection issueElements = new IElementCollection();
			if(scope == null)
				return issueElements;
			foreach(IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.ThrowStatement))) {
				IThrowStatement throwStatement = child as IThrowStatement;
				if(throwStatement == null)
					continue;
				if(IsSimplyReThrow(throwStatement))
					issueElements.Add(throwStatement);
			}
			return issueElements;
		}
		private SourceRange GetIssueRange(IElement element) {
			return element.FirstNameRange;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IThrowStatement issueElement in GetIssueElements(ea.Scope)) {
				SourceRange issueRange = GetIssueRange(issueElement);
				if(!ea.IsSuppressed(issueElement))
					ea.AddHint(issueRange, "Catch blocks that simply re-throw the same exception");
			}
		}
	}
}
