/*
 * Flags a partial method marked virtual, abstract, override, new, sealed or extern, or one whose
 * visibility is not the default.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class PartialMethodCannotHaveModifiersSearcher : BasePartialMethodsCodeIssueSearcher {
		protected override bool MethodHasIssue(IMethodElement method) {
			return method.IsVirtual || method.IsAbstract || method.IsOverride || method.IsNew || method.IsSealed || method.IsExtern || !method.IsDefaultVisibility;
		}
		protected override string IssueMessage {
			get { return "Partial method cannot have access modifiers or the virtual, abstract, override, new, sealed, or extern modifiers"; }
		}
	}
}
