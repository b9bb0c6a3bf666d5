/*
 * Finds references to a type parameter of a generic declaration, outside JavaScript. A candidate
 * must match by name, be an unqualified expression, and have a first resolved declaration that
 * matches the target. Two type parameters match only when their generic owners pass the owner
 * check and the base comparison also agrees. The owners pass when they are the same object, or
 * when they match through the base comparison and have the same number and names of type
 * parameters.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
	public class TypeParameterSearcher : SearcherBase {
		public TypeParameterSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// A candidate with a Source expression, that is a qualified access, is rejected; only a
		/// bare name passes.
		/// </summary>
		private bool IsSuitableForTypeParameterReference(IElement element) {
			if (!(element is IExpression))
				return false;
			if (!(element is IWithSource))
				return false;
			IWithSource withSource = (IWithSource)element;
			if (withSource.Source != null)
				return false;
			return true;
		}
		private bool CheckTypeParameterParents(IElement first, IElement second) {
			ITypeParameter firstParameter = first as ITypeParameter;
			ITypeParameter secondParameter = second as ITypeParameter;
			if (firstParameter == null || secondParameter == null)
				return false;
			IGenericElement firstGeneric = firstParameter.Parent as IGenericElement;
			IGenericElement secondGeneric = secondParameter.Parent as IGenericElement;
			if (firstGeneric == null || secondGeneric == null)
				return false;
			if (firstGeneric == secondGeneric)
				return true;
			return base.DeclarationsMatch(firstGeneric, secondGeneric) && CheckTypeParameters(firstGeneric, secondGeneric);
		}
		/// <summary>
		/// Compares the lists position by position and by name only, so owners with &lt;T, U&gt;
		/// and &lt;T, V&gt; fail at index 1; constraints are not looked at.
		/// </summary>
		private bool CheckTypeParameters(IGenericElement first, IGenericElement second) {
			if (first == null || second == null)
				return false;
			ITypeParameterCollection firstCollection = first.TypeParameters;
			ITypeParameterCollection secondCollection = second.TypeParameters;
			if (firstCollection == null || secondCollection == null)
				return false;
			if (firstCollection.Count != secondCollection.Count)
				return false;
			int count = firstCollection.Count;
			for (int i = 0; i < count; i++) {
				ITypeParameter firstParam = firstCollection[i];
				ITypeParameter secondParam = secondCollection[i];
				if (!NamesMatch(firstParam, secondParam))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Identical objects match at once; otherwise the owner check must pass before the base
		/// comparison, so same-named parameters of unrelated generics never match.
		/// </summary>
		protected override bool DeclarationsMatch(IElement first, IElement second, bool checkOverriden) {
			if (first == second)
				return true;
			if (!CheckTypeParameterParents(first, second))
				return false;
			return base.DeclarationsMatch(first, second, checkOverriden);
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			if (declaration == null || element == null)
				return false;
			if (!NamesMatch(element, declaration))
				return false;
			if (!IsSuitableForTypeParameterReference(element))
				return false;
			IExpression exp = (IExpression)element;
			IElement first = Resolver.FindFirstDeclaration(exp);
			return DeclarationsMatch(declaration, first);
		}
		public override bool Supports(IElement declaration) {
			if (LiteModelUtils.InJavaScript(declaration))
				return false;
			return declaration is ITypeParameter;
		}
	}
}
