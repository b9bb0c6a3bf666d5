/*
 * Pairs a source position with a parsed language element and reads that element's parent and
 * enclosing parenting statement on demand, so neither is cached.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions
{
    public class CodeInsertionPoint
    {
        private SourcePoint _Point;
        private LanguageElement _Element;

        /// <summary>
        /// Defaults the point to where the element's range starts; the element must be non-null
        /// because its Range is read before the other constructor runs.
        /// </summary>
        public CodeInsertionPoint(LanguageElement element) : this(element.Range.Start, element)
        {
        }
        
        public CodeInsertionPoint(SourcePoint point, LanguageElement element)
        {
            _Point = point;
            _Element = element;
        }
        
        public SourcePoint Point
        {
            get { return _Point; }
        }
        
        public LanguageElement Element
        {
            get { return _Element; }
        }
        
        public ParentingStatement ParentParentingStatement
        {
            get 
            {  
                // The as cast yields null when the enclosing statement is not a
                // ParentingStatement, so callers must check for null.
                return Element.GetParentParentingStatement() as ParentingStatement; 
            }
        }

        public LanguageElement Parent
        {
            get { return Element.Parent; }
        }
    }
}
