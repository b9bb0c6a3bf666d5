/*
 * Offers removal of a destructor whose body is empty or holds only comments. A method that is not
 * a destructor, has no code-children collection, or is a prototype element gets false.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public class RemoveRedundantDestructorHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMethodElement method = element as IMethodElement;

            if (method == null)
                return false;

            if (!method.IsDestructor)
                return false;

            IElementCollection codeChildren = method.CodeChildren;
            if (codeChildren == null)
                return false;
            if (codeChildren.Count != 0 && CodeHelper.HasNonCommentElements(codeChildren))
                return false;

            if (method is IMethodPrototypeElement)
                return false;

            return true;
        }
    }
}
