using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public static partial class UnusedElementSearchHelper {
		/// <summary>
		/// True for a private method, property or event that nothing uses, by the rules of the
		/// "Unused member" issue: one that may be checked, carries no attributes, and is referenced
		/// nowhere in its outermost type but (at most once) within itself.
		/// </summary>
		public static bool IsUnusedPrivateMember(ScopeResolveResult resolveResult, IElement element) {
			if (!(element is IMethodElement || element is IPropertyElement || element is IEventElement))
				return false;
			if (!CanCheckUnusedDeclaration(element))
				return false;
			IHasAttributes hasAttributes = element as IHasAttributes;
			if (hasAttributes != null && hasAttributes.Attributes != null && hasAttributes.Attributes.Count > 0)
				return false;
			// Nested types may use the private members of the types they are in.
			ITypeElement scope = element.ParentType;
			while (scope != null && scope.ParentType != null)
				scope = scope.ParentType;
			if (scope == null)
				return false;
			IElementCollection references = new ReferenceSearcher().FindLiteReferences(scope, element);
			if (references == null || references.Count == 0)
				return true;
			if (references.Count > 1)
				return false;
			// A single reference from within the member itself (it calls itself) leaves it unused.
			SourceRange declarationRange = element.FirstRange;
			SourceRange referenceRange = references[0].FirstNameRange;
			return !declarationRange.IsEmpty && !referenceRange.IsEmpty && declarationRange.Contains(referenceRange) && element.FirstFile == references[0].FirstFile;
		}
	}
}
