/*
 * Qualifies references to nested types when a member is cloned into another type, so that each
 * reference still resolves there. ProcessInnerTypes finds the types nested inside the member's
 * enclosing type, pairs the original member's type references with the clone's by position, and
 * resolves each original reference. Any reference that resolves to a nested type gets its cloned
 * counterpart prefixed with the names of the enclosing types. All helpers share one lazily created
 * resolver, which is discarded when ProcessInnerTypes ends.
 */
using System;
using System.Linq;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject {
    public sealed class ObjectHelper {
        /// <summary>
        /// Cached resolver shared by every helper; ProcessInnerTypes clears it in its finally
        /// block, so each call starts with a new one.
        /// </summary>
        private static ISourceTreeResolver _Resolver;
        private ObjectHelper() {

        }
        /// <summary>
        /// Builds the qualifier by walking up from nestedType and chaining each parent's name onto
        /// the reference's BaseType until type is reached. For example, with type Outer and
        /// nestedType Outer.A.B, a reference B becomes A.B and then Outer.A.B. Nothing changes when
        /// nestedType is type itself.
        /// </summary>
        private static void AddQualifierToReference(TypeReferenceExpression reference, TypeDeclaration type, TypeDeclaration nestedType) {
            TypeReferenceExpression lastReference = reference;
            bool isCurrentParent = SourceModelUtils.DeclarationsMatch(
                Resolver, type, nestedType);

            if(isCurrentParent)
                return;

            LanguageElement currentParent = nestedType;
            while(currentParent.Parent != null) {
                currentParent = currentParent.Parent;
                TypeReferenceType originalType = lastReference.TypeReferenceType; // preserve original TypeReference type
                lastReference.BaseType = new TypeReferenceExpression(currentParent.Name);
                lastReference.TypeReferenceType = originalType;
                isCurrentParent = SourceModelUtils.DeclarationsMatch(Resolver,currentParent, type);
                if(isCurrentParent)
                    break;
                lastReference = lastReference.BaseType;
            }
        }
        /// <summary>
        /// Follows BaseType through element-type wrappers down to the innermost reference, which is
        /// the one that names the type.
        /// </summary>
        private static TypeReferenceExpression StripFromModifiers(TypeReferenceExpression type) {
            TypeReferenceExpression result = type;
            while(result.HasElementType && result.BaseType != null) {
                result = result.BaseType;
            }
            return result;
        }
        /// <summary>
        /// Compares by declaration match through the resolver, not by reference identity, and
        /// returns the first match or null.
        /// </summary>
        private static LanguageElement FindElement(LanguageElementCollection elements, LanguageElement element) {
            for(int i = 0; i < elements.Count; i++) {
                if(SourceModelUtils.DeclarationsMatch(Resolver,elements[i],element))
                    return elements[i];
            }
            return null;
        }
        private static bool ContainsElement(LanguageElementCollection elements, LanguageElement element) {
            return FindElement(elements, element) != null;
        }
        private static void RemoveElement(LanguageElementCollection elements, LanguageElement element) {
            LanguageElement toRemove = FindElement(elements, element);
            if(toRemove == null)
                return;
            elements.Remove(toRemove);
        }
        private static LanguageElementCollection GetTypeReferenceExpressions(CodeElement element, bool stripFromModifiers) {
            LanguageElementCollection result = new LanguageElementCollection();
            foreach(TypeReferenceExpression item in new ElementEnumerable(element,LanguageElementType.TypeReferenceExpression, true)) {
                if(stripFromModifiers)
                    result.Add(StripFromModifiers(item));
                else
                    result.Add(item);
            }
            return result;
        }
        /// <summary>
        /// Returns null when the reference is null, when it doesn't resolve to a type element, or
        /// when the converted element isn't a TypeDeclaration.
        /// </summary>
        private static TypeDeclaration GetType(TypeReferenceExpression typeRef) {
            if(typeRef == null)
                return null;
            IElement element = Resolver.ResolveType(typeRef) as ITypeElement;
            if(element == null)
                return null;
            return LanguageElementRestorer.ConvertToLanguageElement(element) as TypeDeclaration;
        }
        /// <summary>
        /// Removes the parent from the list, if it is there, so that only types nested inside it
        /// remain.
        /// </summary>
        private static LanguageElementCollection GetNestedTypes(TypeDeclaration type) {
            if(type == null)
                return null;
            LanguageElementCollection types = SourceModelUtils.GetTypes(type, true);
            if(types == null || types.Count == 0)
                return types;
            RemoveElement(types, type);
            return types;
        }
        /// <summary>
        /// Returns true when no rewriting is needed or when it finished. Returns false when a
        /// reference points to a nested type but the current language keeps members in serial
        /// order.
        /// </summary>
        public static bool ProcessInnerTypes(AccessSpecifiedElement element, AccessSpecifiedElement clone) {
            try {
                TypeDeclaration parent = element.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
                LanguageElementCollection types = GetNestedTypes(parent);
                if(parent == null || types == null || types.Count == 0)
                    return true;
                LanguageElementCollection typeRefs = GetTypeReferenceExpressions(element, true);
                LanguageElementCollection typesRefsClone = GetTypeReferenceExpressions(clone, true);
                // Original and clone references are matched by index, so both trees must list them
                // in the same order. Clone references beyond the original's count are ignored.
                for(int i = 0; i < typeRefs.Count; i++) {
                    if(i < typesRefsClone.Count) {
                        TypeReferenceExpression expr = typeRefs[i] as TypeReferenceExpression;
                        TypeReferenceExpression clonedExpr = typesRefsClone[i] as TypeReferenceExpression;
                        TypeDeclaration exprType = GetType(expr);
                        if(exprType != null && ContainsElement(types, exprType)) {
                            if(CodeRush.Language.HasSerialMembersOrder())
                                return false;
                            // Only the clone is rewritten, while the original is used just to
                            // resolve which type the reference points to.
                            AddQualifierToReference(clonedExpr, parent, exprType);
                        }
                    }
                }
                return true;
            }
            finally {
                _Resolver = null;
            }
        }
        static ISourceTreeResolver Resolver {
            get {
                if(_Resolver == null)
                    _Resolver = new SourceTreeResolver();
                return _Resolver;
            }
        }
    }
}
