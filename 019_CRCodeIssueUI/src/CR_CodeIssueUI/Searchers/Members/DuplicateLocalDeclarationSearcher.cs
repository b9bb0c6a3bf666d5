/*
 * Reports a local variable declaration that ScriptScopeModel.HasDuplicateLocalDeclaration treats
 * as a duplicate, and marks the first declared name. Filter limits the visited elements to
 * variable declaration statements.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    public class DuplicateLocalDeclarationSearcher : BaseJavaScriptElementIterationSearcher {
        private IElementFilter _Filter;

        public override bool HasIssueForElement(IElement element, out SourceRange issueRange) {
            issueRange = SourceRange.Empty;
            IVariableDeclarationStatement decl = element as IVariableDeclarationStatement;
            // Non-local declarations are skipped, so a repeated global declaration never raises
            // this issue.
            if(decl == null || !decl.IsLocal) {
                return false;
            }
            // The range is set before the check, so it is filled whether or not an issue is
            // reported.
            issueRange = decl.FirstNameRange;
            return ScriptScopeModel.Instance.HasDuplicateLocalDeclaration(decl);
        }

        public override IElementFilter Filter {
            get {
                if(_Filter == null){
                    _Filter = new ElementTypeFilter(typeof(IVariableDeclarationStatement));
                }
                return _Filter;
            }
        }

		public override string IssueMessage {
			get { return "Duplicate local declaration"; }
		}

		public override CodeIssueType IssueType {
			get { return CodeIssueType.CodeSmell; }
		}
	}
}
