/*
 * Reports a member initializer that ScriptScopeModel.HasDuplicatePropertyDeclaration treats as a
 * repeat of a property already declared, and marks its first name. Filter limits the visited
 * elements to member initializer expressions.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    public class DuplicatePropertyDeclarationSearcher : BaseJavaScriptElementIterationSearcher {
        private IElementFilter _Filter;

        public override bool HasIssueForElement(IElement element, out SourceRange issueRange) {
            issueRange = SourceRange.Empty;
            IMemberInitializerExpression m = element as IMemberInitializerExpression;
            if(m == null) {
                return false;
            }
            // Unlike the local-declaration checks, no scope condition applies here; every member
            // initializer is passed to the model.
            issueRange = m.FirstNameRange;
            return ScriptScopeModel.Instance.HasDuplicatePropertyDeclaration(m);
        }

        public override IElementFilter Filter {
            get {
                if(_Filter == null){
                    _Filter = new ElementTypeFilter(typeof(IMemberInitializerExpression));
                }
                return _Filter;
            }
        }

		public override string IssueMessage {
			get { return "Duplicate property declaration"; }
		}

		public override CodeIssueType IssueType {
			get { return CodeIssueType.CodeSmell; }
		}
	}
}
