namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Cheap checks a searcher or resolver makes before it resolves a reference.</summary>
	public static class DeclarationTester
	{
		/// <summary>An element that names something by an element reference (x, a.x).</summary>
		public static bool IsElementReference(IElement element)
		{
			return element is IElementReferenceExpression;
		}
		/// <summary>Fields are used through element references.</summary>
		public static bool IsSuitableForFieldReference(IElement element)
		{
			return IsElementReference(element);
		}
		/// <summary>A typedef is used in type position as well as by an element reference.</summary>
		public static bool IsSuitableForTypeDefReference(IElement element)
		{
			return IsTypeReference(element) || IsElementReference(element);
		}
		public static bool IsTypeReference(IElement element)
		{
			return element is ITypeReferenceExpression || IsElementReference(element);
		}
		public static bool IsConstructor(IElement element)
		{
			return ElementFilters.IsConstructor(element);
		}
		/// <summary>An element that is itself a declaration, so it stands as its own declaration.</summary>
		public static bool DeclarationIsValid(IElement element)
		{
			return element is IMemberElement || element is INamespaceElement || element is IBaseVariable
				|| element is ILocalDeclaration || element is IParameterElement;
		}
		/// <summary>
		/// A local can be used only after it is declared: the reference must not start before the
		/// local's name. Where either has no position (an implicit variable, an element built in
		/// memory) the order can't be told, and the reference is allowed.
		/// </summary>
		public static bool IsSuitableForLocalReference(ILocalDeclaration declaration, IElement reference)
		{
			if (declaration == null || reference == null)
				return false;
			TextRange declarationRange = declaration.FirstNameRange;
			if (declarationRange.IsEmpty)
				declarationRange = declaration.FirstRange;
			TextRange referenceRange = reference.FirstRange;
			if (declarationRange.IsEmpty || referenceRange.IsEmpty)
				return true;
			return (SourcePoint)referenceRange.Start >= (SourcePoint)declarationRange.Start;
		}
	}
}
