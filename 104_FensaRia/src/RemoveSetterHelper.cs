/*
 * Offers removal of a property's setter when the property has no attributes and none of the listed
 * modifiers, and no reference to it writes to it. SetterReferencesExist walks every reference the
 * property has and counts a reference as a write when it lies on the left side of an enclosing
 * assignment or is marked as modified.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	public class RemoveSetterHelper : ContentAvailabilityHelperBase {
		/// <summary>A property whose setter nothing calls: no reference assigns or modifies it.</summary>
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IPropertyElement property = element as IPropertyElement;
			return AreValidProperties(property) && !SetterReferencesExist(property);
		}
		private bool AreValidProperties(IPropertyElement property) {
			if (property == null)
				return false;

			if (HasAttributes(property))
				return false;

			// Auto-implemented, abstract, virtual, override and similar properties are never
			// offered.
			return !(property.IsAbstract ||
				property.IsAutoImplemented ||
				property.IsExplicitInterfaceMember ||
				property.IsExtern ||
				property.IsNew ||
				property.IsOverride ||
				property.IsVirtual);
		}
		private bool IsAssignmentReference(IElement reference) {
			if (reference == null)
				return false;

			//
			// See if there's an assignment going on here.
			//
			IAssignmentStatement assignmentStatement = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
			if (assignmentStatement == null)
				return false;

			IExpression leftSide = assignmentStatement.LeftSide;
			if (leftSide == null)
				return false;

			// Tests the reference's start position against the left side's range, so p.Name = 5
			// counts as a write while x = p.Name, where the reference is on the right, does not.
			return leftSide.FirstRange.Contains(reference.FirstRange.Start.Line, reference.FirstRange.Start.Offset);
		}
		private bool IsModifiedReference(IElement reference) {
			if (reference == null)
				return false;

			IElementReferenceExpression referenceExpression = reference as IElementReferenceExpression;
			if (referenceExpression == null)
				return false;

			// Covers writes that are not plain assignments, as reported by IsModified.
			return referenceExpression.IsModified;
		}
		private bool SetterReferencesExist(IPropertyElement property) {
			if (property == null)
				return false;

			IElementCollection references = property.FindAllReferences();
			// A null reference list counts as no writes, so removal stays available.
			if (references == null)
				return false;

			foreach (IElement reference in references)
				if (IsAssignmentReference(reference) || IsModifiedReference(reference))
					return true;
					
			return false;
		}
	}
}
