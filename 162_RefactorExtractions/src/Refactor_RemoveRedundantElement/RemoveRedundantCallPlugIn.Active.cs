using DevExpress.CodeRush.StructuralParser;

namespace Refactor_RemoveRedundantElement
{
    public partial class RemoveRedundantCallPlugIn
    {
        /// <summary>
        /// The element the handlers work on: the constructor initializer or the method call that
        /// holds the element at the caret (the element itself, or its nearest such parent within
        /// the statement or member); null when there is none.
        /// </summary>
        private static LanguageElement GetActiveElement(LanguageElement element)
        {
            for (LanguageElement current = element; current != null; current = current.Parent)
            {
                if (current.ElementType == LanguageElementType.ConstructorInitializer
                    || current.ElementType == LanguageElementType.MethodCallExpression)
                    return current;
                if (current is Statement || current is Member)
                    return null;
            }
            return null;
        }
    }
}
