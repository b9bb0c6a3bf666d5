using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject {
	internal partial class IntroduceParameterObjectInstruction {
		/// <summary>
		/// The call that a reference to the method stands in (written from its caller, w100): the reference itself where it is
		/// a call, an object creation or a constructor initializer, else the statement or expression that holds it.
		/// </summary>
		private static LanguageElement GetMethodCallFromReference(IElement reference) {
			LanguageElement element = reference == null ? null : reference.ToLanguageElement();
			if (element == null)
				return null;
			if (element is MethodCall || element is MethodCallExpression || element is ObjectCreationExpression || element is ConstructorInitializer)
				return element;
			return element.GetParent(LanguageElementType.IStatement, LanguageElementType.Expression,
				LanguageElementType.UnaryExpression, LanguageElementType.BinaryExpression);
		}
	}
}
