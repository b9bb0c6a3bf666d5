/*
 * Flags an implicit or explicit conversion operator whose parameter count is not exactly one;
 * other operators are never examined here, so a unary plus with two parameters passes.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class OverloadedUnaryOperatorTakesOneParameterSearcher : BaseOperatorsCodeIssueSearcher {
		protected override bool MethodHasIssue(IMethodElement method) {
			return (method.IsImplicitCast || method.IsExplicitCast) && method.Parameters.Count != 1;
		}
		protected override string IssueMessage {
			get { return "Overloaded unary operator takes one parameter"; }
		}
	}
}
