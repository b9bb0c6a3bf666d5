using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class PartialMethodMustBeDeclaratedInPartialTypeSearcher : BasePartialMethodsCodeIssueSearcher {
		protected override bool MethodHasIssue(IMethodElement method) {
			ITypeElement type = method.ParentType;
			// A method with no parent type is never flagged, nor one of Visual Basic, which allows a partial method in any class.
			return type != null && !type.IsPartial && !ParserServices.IsInVisualBasic(method);
		}
		protected override string IssueMessage {
			get { return "Partial method must be declared within a partial class or partial struct"; }
		}
	}
}
