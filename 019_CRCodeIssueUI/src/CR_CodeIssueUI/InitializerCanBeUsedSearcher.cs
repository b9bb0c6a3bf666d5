/*
 * Reports variable declarations and assignments that the content service marks for "Initializer
 * can be used". GetIssueElements filters on six element types but keeps only children that are
 * declarations or assignments. GetIssueRange then puts the hint on the declaration's name or on
 * the assignment's left side.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;


namespace CR_CodeIssueUI {
	public class InitializerCanBeUsedSearcher : BaseCodeIssueSearcher {
		private IElementCollection GetIssueElements(IElement scope) {
			IElementCollection issueElements = new IElementCollection();
			if(scope == null)
				return issueElements;
			LanguageElementType[] types = new LanguageElementType[] { LanguageElementType.Field, LanguageElementType.Variable, LanguageElementType.InitializedVariable, LanguageElementType.IndexerAssignmentStatement, LanguageElementType.Assignment, LanguageElementType.Expression };
			foreach(IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(types))) {
				// The declaration cast is tried first, so an element that is both a declaration
				// and an assignment is treated as a declaration.
				IElement element = child as IVariableDeclarationStatement;
				if(element == null)
					element = child as IAssignmentStatement;
				if(element == null)
					continue;
				if(ParserServices.ContentService.IsAvailable("Initializer can be used", element, false))
					issueElements.Add(element);
			}
			return issueElements;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IElement issueElement in GetIssueElements(ea.Scope)) {
				SourceRange issueRange = GetIssueRange(issueElement);
				if(!ea.IsSuppressed(issueElement))
					ea.AddHint(issueRange, "Initializer can be used");
			}
		}
		/// <summary>
		/// Any other element gets SourceRange.Empty, although GetIssueElements only yields the two
		/// handled kinds.
		/// </summary>
		private SourceRange GetIssueRange(IElement element) {
			if(element is IVariableDeclarationStatement)
				return element.FirstNameRange;
			IAssignmentStatement assigment = element as IAssignmentStatement;
			if(assigment != null)
				return assigment.LeftSide.FirstNameRange;
			return SourceRange.Empty;
		}
	}
}
