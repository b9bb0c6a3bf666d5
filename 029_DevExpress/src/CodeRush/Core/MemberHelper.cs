/*
 * Rewrites type references in a cloned copy of code so they still resolve after the clone moves to
 * another place. Both public methods list the type references of the source and of its clone in
 * enumeration order and pair them by index, so the two trees must have matching structure.
 * ProcessInnerTypes adds outer-type qualifiers to references to nested types.
 * ResolveShortTypesToFullTypesIfNeeded replaces with full references the ones that fail to resolve
 * under the target type. The shared static resolver is created on demand and cleared in each
 * public method's finally block, so each public call starts with a new one.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	[EditorBrowsable(EditorBrowsableState.Never)]
	sealed class MemberHelper {
		MemberHelper() { }
		/// <summary>
		/// Holds the resolver for the length of one public call; read it through Resolver, never
		/// directly, because the public methods set it back to null.
		/// </summary>
		static ISourceTreeResolver _Resolver;
		/// <summary>
		/// Builds the qualifier chain outward from the nested type. For Inner declared in
		/// Outer.Middle, with type Outer, the reference becomes Middle.Inner and then
		/// Outer.Middle.Inner, stopping after the name of type is added. If type is never reached,
		/// the loop runs up to the root element.
		/// </summary>
		static void AddQualifierToReference(TypeReferenceExpression reference, TypeDeclaration type, TypeDeclaration nestedType) {
			TypeReferenceExpression ReferencedType = reference;
			if (SourceModelUtils.DeclarationsMatch(Resolver, type, nestedType))
				return;
			LanguageElement parent = nestedType;
			while (parent.Parent != null) {
				parent = parent.Parent;
				// The TypeReferenceType is saved before BaseType is assigned and put back after
				// it, so the reference keeps its kind.
				TypeReferenceType temp = ReferencedType.TypeReferenceType;
				ReferencedType.BaseType = new TypeReferenceExpression(parent.Name);
				ReferencedType.TypeReferenceType = temp;
				if (SourceModelUtils.DeclarationsMatch(Resolver, parent, type))
					break;
				ReferencedType = ReferencedType.BaseType;
			}
		}
		/// <summary>
		/// Follows BaseType while the reference has an element type, so an array-style reference
		/// such as Foo[] yields the reference to Foo.
		/// </summary>
		static TypeReferenceExpression StripFromModifiers(TypeReferenceExpression type) {
			TypeReferenceExpression result = type;
			while (result.HasElementType && result.BaseType != null)
				result = result.BaseType;
			return result;
		}
		/// <summary>
		/// Matches by declaration through the resolver rather than by object identity, and returns
		/// the first match or null.
		/// </summary>
		static LanguageElement FindElement(LanguageElementCollection elements, LanguageElement element) {
			for (int i = 0; i < elements.Count; i++)
				if (SourceModelUtils.DeclarationsMatch(Resolver, elements[i], element))
					return elements[i];
			return null;
		}
		static bool ContainsElement(LanguageElementCollection elements, LanguageElement element) {
			return FindElement(elements, element) != null;
		}
		static void RemoveElement(LanguageElementCollection elements, LanguageElement element) {
			LanguageElement foundElement = FindElement(elements, element);
			if (foundElement == null)
				return;
			elements.Remove(foundElement);
		}
		static LanguageElementCollection GetTypeReferenceExpressions(LanguageElement element, bool stripFromModifiers) {
			LanguageElementCollection list = new LanguageElementCollection();
			IEnumerable references = new ElementEnumerable(element, LanguageElementType.TypeReferenceExpression, true);
			foreach (TypeReferenceExpression reference in references) {
				if (stripFromModifiers)
					list.Add(StripFromModifiers(reference));
				else
					list.Add(reference);
			}
			return list;
		}
		static TypeDeclaration GetType(TypeReferenceExpression typeRef) {
			if (typeRef == null)
				return null;
			ITypeElement typeElement = Resolver.ResolveType(typeRef) as ITypeElement;
			if (typeElement == null)
				return null;
			return LanguageElementRestorer.ConvertToLanguageElement(typeElement) as TypeDeclaration;
		}
		/// <summary>
		/// Returns null for a null type and an empty list unchanged.
		/// </summary>
		static LanguageElementCollection GetNestedTypes(TypeDeclaration type) {
			if (type == null)
				return null;
			LanguageElementCollection list = SourceModelUtils.GetTypes(type, true);
			if ((list == null) || (list.Count == 0))
				return list;
			// Removes the type itself, so that only its nested types are left.
			RemoveElement(list, type);
			return list;
		}
		/// <summary>
		/// Returns true when there is nothing to qualify or the work is done. It returns false,
		/// with nothing changed, when source is a Member and the current language reports a serial
		/// member order.
		/// </summary>
		public static bool ProcessInnerTypes(LanguageElement source, LanguageElement sourceClone) {
			try {
				TypeDeclaration parentType = source.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
				LanguageElementCollection innerTypes = GetNestedTypes(parentType);
				if ((parentType == null) || (innerTypes == null) || (innerTypes.Count == 0))
					return true;
				if ((source is Member) && (CodeRush.Language.HasSerialMembersOrder()))
					return false;
				LanguageElementCollection sourceReferenceCollection = GetTypeReferenceExpressions(source, true);
				LanguageElementCollection sourceCloneReferenceCollection = GetTypeReferenceExpressions(sourceClone, true);
				// Clone references beyond the source count are ignored, and source references
				// beyond the clone count are skipped.
				for (int i = 0; i < sourceReferenceCollection.Count; i++)
					if (i < sourceCloneReferenceCollection.Count) {
						TypeReferenceExpression sourceReference = sourceReferenceCollection[i] as TypeReferenceExpression;
						TypeReferenceExpression sourceCloneReference = sourceCloneReferenceCollection[i] as TypeReferenceExpression;
						TypeDeclaration type = GetType(sourceReference);
						if ((type != null) && (ContainsElement(innerTypes, type)))
							AddQualifierToReference(sourceCloneReference, parentType, type);
					}
				return true;
			} finally {
				_Resolver = null;
			}
		}
		/// <summary>
		/// For each source reference that resolves, the clone reference is tested by resolving a
		/// copy of it parented to targetType. Only if that copy fails is the clone reference
		/// swapped for a full reference built from the resolved type.
		/// </summary>
		public static void ResolveShortTypesToFullTypesIfNeeded(LanguageElement targetType, LanguageElement source, LanguageElement sourceClone) {
			try {
				LanguageElementCollection sourceReferenceCollection = GetTypeReferenceExpressions(source, false);
				LanguageElementCollection sourceCloneReferenceCollection = GetTypeReferenceExpressions(sourceClone, false);
				for (int i = 0; i < sourceReferenceCollection.Count; i++)
					if (i < sourceCloneReferenceCollection.Count) {
						TypeReferenceExpression sourceReference = sourceReferenceCollection[i] as TypeReferenceExpression;
						TypeReferenceExpression sourceCloneReference = sourceCloneReferenceCollection[i] as TypeReferenceExpression;
						ITypeElement type = Resolver.ResolveType(sourceReference) as ITypeElement;
						if (type == null)
							continue;
						TypeReferenceExpression newType = sourceCloneReference.Clone() as TypeReferenceExpression;
						newType.SetParent(targetType);
						ITypeElement newTypeElement = Resolver.ResolveType(newType) as ITypeElement;
						if (newTypeElement != null)
							continue;
						TypeReferenceExpression newTypeReference = SourceModelUtils.CreateTypeReference(type);
						LanguageElement sourceCloneParent = sourceCloneReference.Parent;
						if (sourceCloneParent != null) {
							// An object creation's ObjectType is set directly, and any other
							// parent is changed through ReplaceDetailNode.
							ObjectCreationExpression objCreationExpressionParent = sourceCloneParent as ObjectCreationExpression;
							if ((objCreationExpressionParent != null) && (objCreationExpressionParent.ObjectType == sourceCloneReference))
								(sourceCloneParent as ObjectCreationExpression).ObjectType = newTypeReference;
							else
								sourceCloneParent.ReplaceDetailNode(sourceCloneReference, newTypeReference);
						}
						TypeReferenceExpressionCollection typeArguments = newTypeReference.TypeArguments;
						int typeArgumentsCount = typeArguments.Count;
						// Each type argument of the new reference that fails to resolve under
						// targetType is replaced at the same index by a full reference to the
						// matching source argument. RemoveAt followed by Insert keeps the count
						// unchanged during the loop.
						if (sourceCloneReference.IsGeneric && (typeArgumentsCount > 0))
							for (int j = 0; j < typeArgumentsCount; j++) {
								TypeReferenceExpression typeArgument = typeArguments[j];
								TypeReferenceExpression newTypeArgument = typeArgument.Clone() as TypeReferenceExpression;
								newTypeArgument.SetParent(targetType);
								ITypeElement newTypeArgumentElement = Resolver.ResolveType(newTypeArgument) as ITypeElement;
								if (newTypeArgumentElement != null)
									continue;
								TypeReferenceExpression SourceTypeArgument = sourceReference.TypeArguments[j];
								ITypeElement TypeArgument = Resolver.ResolveType(SourceTypeArgument) as ITypeElement;
								if (TypeArgument != null) {
									newTypeReference.TypeArguments.RemoveAt(j);
									newTypeReference.TypeArguments.Insert(j, SourceModelUtils.CreateTypeReference(TypeArgument));
								}
							}
					}
			} finally {
				_Resolver = null;
			}
		}
		/// <summary>
		/// Creates a SourceTreeResolver on first use after each reset.
		/// </summary>
		static ISourceTreeResolver Resolver {
			get {
				if (_Resolver == null)
					_Resolver = new SourceTreeResolver();
				return _Resolver;
			}
		}
	}
}
