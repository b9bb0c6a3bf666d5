/*
 * Static helpers over the CodeRush structural parser. They wrap type-hierarchy and member-modifier
 * queries, search a member's related members across a type hierarchy, and adjust a navigation
 * start element when the caret sits in XAML. GetOverrides and GetBaseMembers each build their own
 * SourceTreeResolver and open it with BeginResolve. A try/finally makes EndResolve run on every
 * exit, including the early returns. Both pass the resolver to a CascadeMemberSearcher and keep
 * only the candidates whose declaring type relates to the start member's type in one direction.
 * Null or unresolvable input yields an empty array rather than null.
 */
using System.Collections.Generic;
using CR_Navigation;
using DevExpress.CodeRush.StructuralParser;
using SourcePoint = DevExpress.CodeRush.StructuralParser.SourcePoint;

namespace CR_Navigation.NavExt {
	class ElementHelper {
		static public ITypeElement[] GetBaseTypes(ITypeElement typeElement) {
			return typeElement.GetBaseTypes();
		}

		static public ITypeElement[] GetDescendants(ITypeElement typeElement) {
			return typeElement.GetDescendants();
		}

		static public bool IsAbstractOrVirtual(IMemberElement memberElement) {
			return memberElement.IsAbstract || memberElement.IsVirtual;
		}

		static public bool IsAbstractAncestor(IMemberElement memberElement, string name) {
			return memberElement.IsAbstract && memberElement.Name == name;
		}

		static public bool IsVirtualAncestor(IMemberElement memberElement, string name) {
			return memberElement.IsVirtual && memberElement.Name == name;
		}

		static public bool IsAbstractOrVirtualOrOverride(IMemberElement memberElement) {
			return memberElement.IsAbstract || memberElement.IsVirtual || memberElement.IsOverride;
		}

		static public bool IsOverride(IMemberElement memberElement) {
			return memberElement.IsOverride;
		}

		/// <summary>
		/// Asks the global SourceTreeResolver whether the member's declaration is overridden, as
		/// seen from startElement.
		/// </summary>
		static public bool IsOverride(IMemberElement memberElement, IElement startElement) {
			return ParserServices.SourceTreeResolver.IsDeclarationOverriden(startElement, memberElement);
		}

		static public IMemberElement[] GetOverrides(IMemberElement member) {
			var resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
			resolver.BeginResolve();
			try {
				if (member == null)
					return new IMemberElement[0];
				var parentType = member.ParentType;
				// A sealed type cannot have derived types, so no overrides can exist.
				if (parentType == null || parentType.IsSealed)
					return new IMemberElement[0];
				IMemberElement[] members = new CascadeMemberSearcher(resolver).FindMembers(member, SearchTarget.All);
				if (members == null || members.Length == 0)
					return new IMemberElement[0];
				List<IMemberElement> overridenMembers = new List<IMemberElement>();
				foreach (IMemberElement currentMember in members) {
					// A candidate is kept when its declaring type Is the start type but the start
					// type is not Is the candidate's type. Types related both ways are dropped, as
					// are candidates with no declaring type.
					if (currentMember.ParentType == null || !currentMember.ParentType.Is(resolver as ISourceTreeResolver, parentType) || parentType.Is(currentMember.ParentType))
						continue;
					overridenMembers.Add(currentMember);
				}
				return overridenMembers.ToArray();
			} finally {
				resolver.EndResolve();
			}
		}

		static public IMemberElement[] GetBaseMembers(IMemberElement member) {
			var resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
			resolver.BeginResolve();
			try {
				if (member == null)
					return new IMemberElement[0];
				var parentType = member.ParentType;
				if (parentType == null)
					return new IMemberElement[0];
				IMemberElement[] members = new CascadeMemberSearcher(resolver).FindMembers(member, SearchTarget.All);
				if (members == null || members.Length == 0)
					return new IMemberElement[0];
				List<IMemberElement> overridenMembers = new List<IMemberElement>();
				foreach (IMemberElement currentMember in members) {
					ITypeElement elementType = currentMember.ParentType;
					var isInterface = elementType is IInterfaceElement;
					// Only non-abstract, non-virtual candidates are kept. They must come from a
					// non-interface type that the start type Is, and that type must not itself be
					// Is the start type.
					if (IsAbstractOrVirtual(currentMember) || elementType == null || isInterface || elementType.Is(resolver as ISourceTreeResolver, parentType) || !parentType.Is(resolver as ISourceTreeResolver, elementType))
						continue;
					overridenMembers.Add(currentMember);
				}
				return overridenMembers.ToArray();

			} finally {
				resolver.EndResolve();
			}
		}


		/// <summary>
		/// If the caret is inside a XAML element, the lightweight child at the caret replaces
		/// start. Otherwise start is returned unchanged, and null stays null.
		/// </summary>
		static public IElement CorrectNavigationElementIfNeed(IElement start, SourcePoint caret) {
			if (start == null)
				return start;

			IElement xamlClass = DevExpress.CodeRush.StructuralParser.XamlResolvingHelper.FindXamlElement(start, caret);
			if (xamlClass == null)
				return start;

			IElement xamlElement = SourceModelUtils.GetLiteChildAt(xamlClass, caret);
			if (xamlElement != null)
				return xamlElement;

			return start;
		}
	}
}
