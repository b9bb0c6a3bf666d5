/*
 * Reports a local variable declaration whose name ScriptScopeModel says hides a local declared in
 * an outer scope. It marks the first declared name, and Filter limits the visited elements to
 * variable declaration statements.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    public class OverridenLocalDeclarationSearcher : BaseJavaScriptElementIterationSearcher {
        private IElementFilter _Filter;

        public override bool HasIssueForElement(IElement element, out SourceRange issueRange) {
            issueRange = SourceRange.Empty;
            IVariableDeclarationStatement decl = element as IVariableDeclarationStatement;
            // Only local declarations are checked, so a global declaration never counts as hiding
            // one.
            if(decl == null || !decl.IsLocal) {
                return false;
            }
            issueRange = decl.FirstNameRange;
            // The scope walk is left to the model; this searcher only picks the element and its
            // range.
            return ScriptScopeModel.Instance.HidesOuterLocalDeclaration(decl);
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
			get { return "Hides declaration from the outer scope"; }
		}

		public override CodeIssueType IssueType {
			get { return CodeIssueType.CodeSmell; }
		}
	}
}
