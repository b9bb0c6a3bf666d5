using DevExpress.CodeRush.StructuralParser;

namespace Refactor_RemoveRedundantElement
{
    public partial class RemoveRedundantQualifierPlugIn
    {
        /// <summary>
        /// The qualifier the element is: a this (Me) or base (MyBase) reference, the one the content engine's
        /// redundant-qualifier checks take; null for any other element.
        /// </summary>
        private Expression GetActiveQualifier(LanguageElement element)
        {
            if (element is ThisReferenceExpression || element is BaseReferenceExpression)
                return (Expression)element;
            return null;
        }
    }
}
