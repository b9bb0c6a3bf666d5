/*
 * Decides whether a base qualifier is redundant. It is rejected for constructor initializers, for
 * references that do not resolve, for members declared in a referenced assembly, and for indexers.
 * Otherwise it counts as redundant only when the enclosing type's FindMember finds no member with
 * the signature of the qualified reference.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	public class RemoveRedundantBaseQualifierHelper : ContentAvailabilityHelperBase {
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IBaseReferenceExpression baseReference = element as IBaseReferenceExpression;
			if (baseReference == null)
				return false;
			ITypeElement type = baseReference.ParentType;
			if (type == null)
				return false;
			IElement parent = baseReference.Parent;
			// A constructor initializer's base is the constructor it calls, no qualifier.
			if (parent == null || parent is IConstructorInitializerElement)
				return false;
			IElement parentDeclaration = parent.GetDeclaration();
			if (parentDeclaration == null)
				return false;
			// Members from referenced assemblies are never offered.
			if (parentDeclaration.InReferencedAssembly)
				return false;
			IPropertyElement indexer = parentDeclaration as IPropertyElement;
			if (indexer != null && indexer.IsIndexed)
				return false; 
			string parentSignature = LiteModelUtils.GetSignaturePart(parent);
			// Example: base.Foo() inside a class that declares its own Foo() finds that member, so
			// the qualifier is kept.
			return type.FindMember(parentSignature, false) == null;
		}
	}
}
