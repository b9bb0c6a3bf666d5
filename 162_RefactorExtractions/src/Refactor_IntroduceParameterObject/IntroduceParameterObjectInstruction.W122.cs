using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject {
	internal partial class IntroduceParameterObjectInstruction {
		/// <summary>
		/// A call of the method is a reference to rewrite too (w122): the cascade's reference search hands the whole call,
		/// whose name range stands for it, which GetMethodCallFromReference takes as it is.
		/// </summary>
		protected override bool IsValidMethodReference(IElement element) {
			return base.IsValidMethodReference(element) || element is IMethodCallExpression || element is IMethodCallStatement;
		}
	}
}
