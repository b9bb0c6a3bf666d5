using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class PartialMethodMustBeDeclaratedInPartialTypeSearcher : BasePartialMethodsCodeIssueSearcher {
		protected override bool MethodHasIssue(IMethodElement method) {
			ITypeElement type = method.ParentType;
			// A method with no parent type is never flagged.
			return type != null && !type.IsPartial;
		}
		protected override string IssueMessage {
			get { return "Partial method must be declared within a partial class or partial struct"; }
		}
	}
}
