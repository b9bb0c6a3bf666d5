/*
 * Flags a method parsed as a constructor whose name does not match its enclosing type, which is
 * how a method written without a return type appears; Visual Basic constructors named New are
 * exempt.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class MethodMustHaveAReturnTypeSearcher : BaseMethodsCodeIssueSearcher {
		protected override bool MethodIsAppropriate(IMethodElement method) {
			return method.IsConstructor;
		}
		protected override bool MethodHasIssue(IMethodElement method) {
			ITypeElement parentType = method.ParentType;
			if(parentType == null)
				return false;
			if(ParserServices.IsInVisualBasic(method) && method.Name == "New")
				return false;
			return !SourceModelUtils.NamesMatch(parentType.Name, method.Name, IsCaseSensitive(method));
		}
		protected override string IssueMessage {
			get { return "Method must have a return type"; }
		}
	}
}
