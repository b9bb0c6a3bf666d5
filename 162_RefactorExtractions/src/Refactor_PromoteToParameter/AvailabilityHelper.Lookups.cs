using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_PromoteToParameter {
	// The helper's own lookups.
	public partial class AvailabilityHelper {
		/// <summary>
		/// Whether the reference is passed to a parameter declared ref or out (a Visual Basic ByRef
		/// argument carries no keyword at the call), so the call may write it.
		/// </summary>
		static bool IsByRefArgument(LanguageElement reference) {
			Expression argument = reference as Expression;
			IHasArguments call = reference == null ? null : reference.Parent as IHasArguments;
			if (argument == null || call == null || call.Arguments == null)
				return false;
			int index = call.Arguments.IndexOf(argument);
			IMethodElement method = reference.Parent.GetDeclaration() as IMethodElement;
			if (index < 0 || method == null || method.Parameters == null || index >= method.Parameters.Count)
				return false;
			IParameterElement parameter = method.Parameters[index] as IParameterElement;
			return parameter != null && (parameter.Direction == ArgumentDirection.Ref || parameter.Direction == ArgumentDirection.Out);
		}
		/// <summary>
		/// The member that the promoted expression reads and the type that declares it: the field of
		/// a field reference, else the first member of a type that a local's initializer refers to
		/// (one not visible everywhere first); null where it reads none (a literal).
		/// </summary>
		static ITypeElement GetParentTypeOfExprDeclaration(LanguageElement active, Method method, PromoteToParameterType promoteType, out IMemberElement member) {
			member = null;
			if (promoteType == PromoteToParameterType.FieldReference)
				member = Utils.GetDeclaration(active, promoteType) as IMemberElement;
			else if (promoteType == PromoteToParameterType.LocalDeclaration) {
				Expression expression = GetActiveElementExpression(active, promoteType);
				if (expression != null)
					foreach (LanguageElement element in new ElementEnumerable(expression, true)) {
						if (!(element is IElementReferenceExpression))
							continue;
						IMemberElement declaration = element.GetDeclaration() as IMemberElement;
						if (declaration == null || declaration.ParentType == null || declaration is IParameterElement
							|| (declaration is IBaseVariable && ((IBaseVariable)declaration).IsLocal))
							continue;
						if (member == null || declaration.Visibility == MemberVisibility.Private || declaration.Visibility == MemberVisibility.Protected)
							member = declaration;
						if (member.Visibility == MemberVisibility.Private || member.Visibility == MemberVisibility.Protected)
							break;
					}
			}
			return member == null ? null : member.ParentType;
		}
	}
}
