using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject {
	internal partial class IntroduceParameterObjectInstruction {
		/// <summary>
		/// The target scope and an element's scope are one type (or file) when they are the same element, or two copies of it
		/// (w136): the target scope is restored from the cascade's declarations and a call's scope from its reference, each
		/// its own copy of the parsed type, so a call beside the method was qualified (C.FArgs).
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
