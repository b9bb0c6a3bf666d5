/*
 * Decides whether a variable or field declaration can become a constant. IsAvailable rejects
 * declarations marked const, bit field, typedef or volatile, and requires fields to be private and
 * non-static. It then requires a string, Int32 or Boolean literal initializer and checks the
 * declared type. Last come IsValidParent for loop variables and HasReferenceWithInvalidParent for
 * the variable's references.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	public partial class ConvertToConstantHelper : ContentAvailabilityHelperBase {
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IBaseVariable variable = element as IBaseVariable;
			if (variable == null)
				return false;
			if (variable is IImplicitVariable)
				return false;
			IPrimitiveExpression primExpression = null;
			if (!variable.IsLocal) {
				IFieldElement field = variable as IFieldElement;
				if (field == null)
					return false;
				if (field.Visibility != MemberVisibility.Private)
					return false;
				if (field.IsConst)
					return false;
				if (field.IsBitField)
					return false;
				if (field.IsStatic)
					return false;
				if (field.IsTypeDef)
					return false;
				if (field.IsVolatile)
					return false;
				primExpression = field.Expression as IPrimitiveExpression;
			} else {
				// A local qualifies only when the element itself is its declaration statement.
				IVariableDeclarationStatement varStatement = element as IVariableDeclarationStatement;
				if (varStatement == null)
					return false;
				if (varStatement.IsConst)
					return false;
				if (varStatement.IsImplicit)
					return false;
				if (varStatement.IsBitField)
					return false;
				if (varStatement.IsTypeDef)
					return false;
				if (varStatement.IsVolatile)
					return false;
				primExpression = varStatement.Expression as IPrimitiveExpression;
			}
			if (primExpression == null)
				return false;
			if (!primExpression.IsStringLiteral &&
				primExpression.PrimitiveType != PrimitiveType.Int32 &&
				primExpression.PrimitiveType != PrimitiveType.Boolean)
				return false;
			IHasType varDecl = variable as IHasType;
			if (varDecl != null && varDecl.Type != null) {
				if (varDecl.Type.IsDynamic)
					return false;
				if (varDecl.Type.IsNullable)
					return false;
				ITypeElement varType = (varDecl.Type as IExpression).Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
				// A type that resolves to something other than a struct or string rejects the
				// declaration unless the initializer is a null literal; a type that does not
				// resolve passes.
				if (varType != null &&
					!(varType is IStructElement) &&
					!varType.Is("System.String") &&
					!primExpression.IsNullLiteral)
					return false;
			}
			if (!IsValidParent(variable))
				return false;
			if (HasReferenceWithInvalidParent(resolveResult, variable))
				return false;
			return true;
		}
		/// <summary>
		/// Variables declared in a for initializer, or as a foreach loop variable, are not offered.
		/// </summary>
		bool IsValidParent(IBaseVariable variable) {
			if (variable == null)
				return false;
			IForStatement forStatement = variable.Parent as IForStatement;
			if (forStatement != null) {
				if (forStatement.Initializers.Contains(variable))
					return false;
			} else {
				IForEachStatement foreachStatement = variable.Parent as IForEachStatement;
				if (foreachStatement != null && foreachStatement.LoopVariable == variable)
					return false;
			}
			return true;
		}
	}
}
