/*
 * Flags an assignment made outside the global context whose left side is a bare name that
 * ScriptScopeModel cannot match to any local declaration. The base searcher visits the elements
 * that pass Filter and calls HasIssueForElement on each one. When it returns true, issueRange
 * holds the range of the assigned name.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    public class AssignmentToGlobalVariableSearcher : BaseJavaScriptElementIterationSearcher {
        private IElementFilter _Filter;

        public override bool HasIssueForElement(IElement element, out SourceRange issueRange) {
            issueRange = SourceRange.Empty;
            IAssignmentStatement statement = element as IAssignmentStatement;
            if(statement == null || ScriptScopeModel.InGlobalContext(statement)) {
                return false;
            }
            IElementReferenceExpression leftSide = statement.LeftSide as IElementReferenceExpression;
            // A qualified reference assigns to a member rather than to a plain name, so only
            // unqualified names can be implicit globals here.
            if(leftSide == null || leftSide is IQualifiedElementReferenceExpression) {
                return false;
            }
            issueRange = leftSide.FirstNameRange;
            IElement localDeclaration = null;
            // The issue holds only when no nearest local declaration is found for the name.
            return ScriptScopeModel.Instance.GetNearestLocalDeclaration(leftSide, out localDeclaration) == null;
        }

        public override IElementFilter Filter {
            get {
                if(_Filter == null){
                    _Filter = new ElementTypeFilter(typeof(IAssignmentStatement));
                }
                return _Filter;
            }
        }

		public override string IssueMessage {
			get { return "Assignment to Global Variable"; }
		}

		public override CodeIssueType IssueType {
			get { return CodeIssueType.CodeSmell; }
		}
	}
}
