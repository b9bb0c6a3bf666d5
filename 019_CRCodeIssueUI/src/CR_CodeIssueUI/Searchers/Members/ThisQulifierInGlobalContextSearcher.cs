/*
 * Reports a 'this' reference whose enclosing statement or variable lies in the global context,
 * where the qualifier adds nothing. It is classed as dead code rather than a code smell. Filter
 * limits the visited elements to this references.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    public class ThisQulifierInGlobalContextSearcher : BaseJavaScriptElementIterationSearcher {
        private IElementFilter _Filter;

        public override bool HasIssueForElement(IElement element, out SourceRange issueRange) {
            issueRange = SourceRange.Empty;
            IThisReferenceExpression thisExpr = element as IThisReferenceExpression;
            if(thisExpr == null) {
                return false;
            }
            issueRange = thisExpr.FirstNameRange;
            // The global-context test is made on the enclosing statement or variable, not on the
            // expression itself.
            var parent = element.GetParentStatementOrVariable();
            // A 'this' with no enclosing statement or variable is not reported.
            return parent != null && ScriptScopeModel.InGlobalContext(parent);
        }

        public override IElementFilter Filter {
            get {
                if(_Filter == null){
                    _Filter = new ElementTypeFilter(typeof(IThisReferenceExpression));
                }
                return _Filter;
            }
        }

		public override string IssueMessage {
			get { return "Redundant use of 'this' qualifier in the global context"; }
		}

		public override CodeIssueType IssueType {
			get { return CodeIssueType.DeadCode; }
		}
	}
}
