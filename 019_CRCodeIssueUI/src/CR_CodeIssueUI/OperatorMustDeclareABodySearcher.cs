/*
 * Flags an operator that has no braced body, except extern operators, which are declared without
 * one.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class OperatorMustDeclareABodySearcher : BaseOperatorsCodeIssueSearcher {
		protected override bool MethodHasIssue(IMethodElement method) {
			if(method.IsExtern)
				return false;
			return !method.HasDelimitedBlock;
		}
		protected override string IssueMessage {
			get { return "Operator must declare a body"; }
		}
	}
}
