/*
 * Decides whether a constructor adds nothing and can be removed. It must take no parameters and be
 * the only constructor declared directly in its type, and its body may hold only comments or a
 * single constructor initializer that takes no arguments. Instance constructors must be public,
 * while static ones may be public or private. For example a lone "public Foo() : base() { }"
 * qualifies, but adding "Foo(int x)" raises the constructor count to two and the answer becomes
 * false.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantConstructorHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMethodElement method = element as IMethodElement;
            if (method == null)
                return false;
            if (!method.IsConstructor)
                return false;

            if (method.IsStatic && method.Visibility != MemberVisibility.Private && method.Visibility != MemberVisibility.Public)
                return false;

            if (!method.IsStatic && method.Visibility != MemberVisibility.Public)
                return false;

            if ((method.Parameters != null ? method.Parameters.Count : 0) != 0)
                return false;

            // Both the code children and the plain children are scanned, so the initializer may
            // turn up in either list; a list holding anything besides one initializer or comments
            // ends the check.
            IConstructorInitializerElement constructorInitializer = null;

            IElementCollection codeChildren = method.CodeChildren;
            int codeChildrenCount = (codeChildren != null ? codeChildren.Count : 0);

            if (codeChildrenCount != 0)
            {
                if (codeChildrenCount == 1 && codeChildren[0] is IConstructorInitializerElement)
                {
                    constructorInitializer = (codeChildren[0] as IConstructorInitializerElement);
                }
                else if (CodeHelper.HasNonCommentElements(codeChildren))
                {
                    return false;
                }
            }

            IElementCollection children = method.Children;
            int childrenCount = (children != null ? children.Count : 0);

            if (childrenCount != 0)
            {
                if (childrenCount == 1 && children[0] is IConstructorInitializerElement)
                {
                    constructorInitializer = (children[0] as IConstructorInitializerElement);
                }
                else if (CodeHelper.HasNonCommentElements(children))
                {
                    return false;
                }
            }

            // An initializer that passes arguments does real work, so the constructor is kept.
            if (constructorInitializer != null && constructorInitializer.Arguments.Count > 0)
                return false;

            ITypeElement parentType = method.ParentType;
            if (parentType == null)
                return false;

            // Only constructors whose ParentType is this very type are counted, which leaves out
            // any that the enumerator finds in nested types.
            int constructorsCount = 0;
            foreach (IElement child in SourceModelUtils.GetElementEnumerator(parentType, ElementFilters.Constructor))
                if (child.ParentType == parentType)
                    constructorsCount++;

            return (constructorsCount == 1);
        }
    }
}
