/*
 * Pairs a code range in a SmartTextBuffer with the LanguageElement it belongs to; the element is
 * set once in the constructor and exposed read-only through Element.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;

namespace Refactor_Extractions
{
    public class FlowBreak : CodeRange
    {
        private LanguageElement _Element;
        public FlowBreak(DevExpress.CodeRush.Core.SmartTextBuffer buffer, SourceRange range, LanguageElement element)
            : base(buffer, range)
        {
            _Element = element;
        }

        public LanguageElement Element
        {
            get { return _Element; }
        }
    }
}
