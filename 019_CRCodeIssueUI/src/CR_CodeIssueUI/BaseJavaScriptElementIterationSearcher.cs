/*
 * Restricts the shared element loop, through CheckLocation, to elements that
 * LiteModelUtils.InJavaScript places in JavaScript.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseJavaScriptElementIterationSearcher : BaseElementIterationSearcher
    {
        public override bool CheckLocation(IElement element)
        {
            return element != null && LiteModelUtils.InJavaScript(element);
        }
    }
}
