/*
 * Flags any operator declaration marked abstract, leaving operator selection and reporting to the
 * base operator searcher.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class OperatorCannotBeAbstractSearcher : BaseOperatorsCodeIssueSearcher {
		protected override bool MethodHasIssue(IMethodElement method) {
			return method.IsAbstract;
		}
		protected override string IssueMessage {
			get { return "Operator cannot be abstract"; }
		}
	}
}
