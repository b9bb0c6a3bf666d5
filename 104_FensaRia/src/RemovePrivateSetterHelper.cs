/*
 * Decides whether a property's private setter can be removed. The element must be a private
 * accessor method whose parent is a property that has no attributes and implements no interface
 * member. IsValidSetter then requires the body to be exactly one assignment of the setter's value
 * parameter to a field, so the setter does nothing beyond storing the value.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace FensaRia {
	public class RemovePrivateSetterHelper : ContentAvailabilityHelperBase {
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IMethodElement setter = element as IMethodElement;
			if (setter == null)
				return false;
			IPropertyElement parentProperty = setter.Parent as IPropertyElement;
			if (parentProperty == null)
				return false;
            if (setter.Visibility != MemberVisibility.Private) // second condition - it is the private setter
                return false;
            if (HasAttributes(parentProperty))
                return false;
			if (!IsValidSetter(setter))
                return false;
            if (SourceModelUtils.IsInterfaceImplementedMember(parentProperty))
                return false;

			return true;
		}
		private bool IsValidExpression(IExpression expression) {
			if (expression == null)
				return false;

			if (expression.Name == "value")
				return true;

			// Case-insensitive, so a VB "Value" also matches when it resolves to the setter parameter.
			IElementReferenceExpression reference = expression as IElementReferenceExpression;
			// Reached when the name differs from value only by case; the reference must then
			// resolve to a parameter.
			return reference != null && expression.Name.ToLower() == "value" && reference.GetDeclaration() is IParameterElement;
		}
		private bool IsValidLeftSide(IElementReferenceExpression leftSide) {
			if (leftSide == null)
				return false;

			IFieldElement field = leftSide.GetDeclaration() as IFieldElement;
			if (field == null)
				return false;

			// The declaration must be a field itself, so assigning value to another property or to
			// a local fails.
			return field.IsField;
		}
		private bool IsValidSetter(IMethodElement setter) {
			if (setter == null)
				return false;

			// Any body other than a single statement, empty or longer, disqualifies the setter.
			if (setter.CodeChildren.Count != 1)
				return false;

			IAssignmentStatement assignmentStatement = setter.CodeChildren[0] as IAssignmentStatement;
			if (assignmentStatement == null)
				return false;

			if (!IsValidExpression(assignmentStatement.Expression))
				return false;

			if (!IsValidLeftSide(assignmentStatement.LeftSide as IElementReferenceExpression))
				return false;

			return true;
		}
	}
}
