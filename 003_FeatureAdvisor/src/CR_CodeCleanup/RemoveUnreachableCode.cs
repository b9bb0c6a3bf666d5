/*
 * Marks statements after the first return in a method, accessor or anonymous method as removed.
 * Execute scans only the element's direct nodes for the first Return. A return with a value is
 * kept and everything after it is removed; a bare return is removed along with everything after
 * it. For nodes [a, return, b], a bare return removes indices 1 and 2, while "return x" removes
 * only index 2.
 */
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    class RemoveUnreachableCode : CodeCleanupRuleBase
    {
        #region Overrides
        public override StructuralParser.SourceTreeEnumerationMode EnumerationMode
        {
            get { return StructuralParser.SourceTreeEnumerationMode.Postorder; }
        }

        public override StructuralParser.LanguageElement Execute(StructuralParser.LanguageElement element)
        {
            StructuralParser.NodeList nodes = element.Nodes;
            int count = nodes.Count;
            if (count == 0) return element;
            // -1 means no return has been found.
            int indexOfElementToBeRemoved = -1;
            for (int i = 0; i < count; i++)
            {
                StructuralParser.LanguageElement node = nodes[i] as StructuralParser.LanguageElement;
                if (node != null && node.ElementType == StructuralParser.LanguageElementType.Return)
                {
                    if ((node as StructuralParser.Return).Expression == null)
                    {
                        indexOfElementToBeRemoved = i;
                        break;
                    }
                    indexOfElementToBeRemoved = i + 1;
                    break;
                }
            }
            // Nothing changes when there is no return, or when a value-returning return is the
            // last node, because the start index then equals count.
            if (indexOfElementToBeRemoved < 0 || indexOfElementToBeRemoved >= count) return element;
            // Walks backwards from the last node down to the start index, leaving support elements
            // in place.
            for (int i = count - 1; i >= indexOfElementToBeRemoved; i--)
            {
                StructuralParser.LanguageElement node = nodes[i] as StructuralParser.LanguageElement;
                if (node != null && !(node is StructuralParser.SupportElement))
                    node.IsRemoved = true;
            }
            return element;
        }

        public override bool Supports(StructuralParser.LanguageElement element)
        {
            return element is StructuralParser.Method || element is StructuralParser.Accessor || element is StructuralParser.AnonymousMethodExpression;
        }

        public override string Name
        {
            get { return "Remove unreachable code"; }
        }
        #endregion
    }
}
