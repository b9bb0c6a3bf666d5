/*
 * Reports a member access on 'this' that sits inside an inner function, when ScriptScopeModel
 * finds a context declaration in an outer scope. Such a 'this' may not refer to the outer object.
 * Filter limits the visited elements to this references, and the whole qualified access is what
 * gets marked.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    public class ShadyThisUsageSearcher : BaseJavaScriptElementIterationSearcher {
        private IElementFilter _Filter;

        public override bool HasIssueForElement(IElement element, out SourceRange issueRange) {
            issueRange = SourceRange.Empty;
            IThisReferenceExpression thisExpr = element as IThisReferenceExpression;
            if(thisExpr == null) {
                return false;
            }
            // A bare 'this' that is not the qualifier of a member access is ignored.
            var el = thisExpr.Parent as IQualifiedElementReferenceExpression;
            if (el == null || !ScriptScopeModel.Instance.InInnerFunction(el))
            {
                return false;
            }
            issueRange = el.FirstNameRange;
            // The access is reported only if an outer scope has a context declaration that the
            // inner function's 'this' could be mistaken for.
            return ScriptScopeModel.Instance.GetNearestContextDeclarationInOuterScope(el) != null;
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
			get { return "Suspicious use of 'this' qualifier"; }
		}

		public override CodeIssueType IssueType {
			get { return CodeIssueType.CodeSmell; }
		}
	}
}
