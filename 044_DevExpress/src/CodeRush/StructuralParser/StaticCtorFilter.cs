/*
 * Accepts only static constructor elements, and tells callers to skip the children of any element
 * that MemberFilter.IsMember reports as a member.
 */
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
    internal class StaticCtorFilter : ElementFilterBase
    {
        private bool IsStaticCtor(IElement element)
        {
            var method = element as IMethodElement;
            // Matches static constructor elements only; anything else returns false.
            return method != null && method.IsConstructor && ((IMemberElement)method).IsStatic;
        }

        public override bool Apply(IElement element)
        {
            // A null or non-method element casts to null and is rejected, not thrown on.
            return IsStaticCtor(element);
        }

        public override bool SkipChildren(IElement element)
        {
            return MemberFilter.IsMember(element);
        }
    }
}
