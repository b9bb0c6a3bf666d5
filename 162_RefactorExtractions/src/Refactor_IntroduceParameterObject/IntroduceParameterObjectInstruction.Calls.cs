using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject {
	internal partial class IntroduceParameterObjectInstruction {
		/// <summary>
		/// The call that a reference to the method stands in: the reference itself where it is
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
		/// <summary>
		/// A call of the method is a reference to rewrite too: the cascade's reference search hands the whole call,
		/// whose name range stands for it, which GetMethodCallFromReference takes as it is.
		/// </summary>
		protected override bool IsValidMethodReference(IElement element) {
			return base.IsValidMethodReference(element) || element is IMethodCallExpression || element is IMethodCallStatement;
		}
		/// <summary>
		/// The target scope and an element's scope are one type (or file) when they are the same element, or two copies of it:
		/// the target scope is restored from the cascade's declarations and a call's scope from its reference, each
		/// its own copy of the parsed type, so comparing the elements alone would qualify a call beside the method (C.FArgs).
		/// </summary>
		static bool IsSameScope(LanguageElement targetScope, LanguageElement scope) {
			if (ReferenceEquals(targetScope, scope))
				return true;
			if (targetScope == null || scope == null || targetScope.ElementType != scope.ElementType)
				return false;
			ITypeElement targetType = targetScope as ITypeElement;
			ITypeElement type = scope as ITypeElement;
			if (targetType != null && type != null)
				return targetType.FullName == type.FullName;
			return targetScope is SourceFile && targetScope.Name == scope.Name;
		}
	}
}
