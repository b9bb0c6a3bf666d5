using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    internal partial class ReplaceNestedConditional
    {
        /// <summary>
        /// The nearest loop (for, foreach, while, do) the element is in, within its member and not
        /// beyond a lambda or anonymous method; null outside a loop.
        /// </summary>
        IElement GetParentLoop(IElement element)
        {
            for (IElement parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is IForStatement || parent is IForEachStatement || parent is IWhileStatement || parent is IDoStatement)
                    return parent;
                if (parent is IAnonymousMethodExpression || parent.IsMember)
                    return null;
            }
            return null;
        }
    }
}
