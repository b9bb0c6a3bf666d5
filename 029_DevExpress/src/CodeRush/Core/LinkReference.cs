/*
 * A text reference over a buffer range that also remembers the linked identifier list it belongs
 * to. Clone and CopyProperties carry the list along. When the source of CopyProperties is a plain
 * TextReference, this reference keeps its current list.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System; 

namespace DevExpress.CodeRush.Core
{
    public class LinkReference : TextReference
    {
        private ILinkedIdentifierList _List;
        public LinkReference(SmartTextBuffer buffer, SourceRange range, ILinkedIdentifierList list) : base(buffer, range)
        {
            _List = list;
        }
        public override TextReference Clone()
        {
            return new LinkReference(Buffer, Range, _List);
        }
        public override void CopyProperties(TextReference reference)
        {
            base.CopyProperties(reference);
            if (reference is LinkReference)
                _List = ((LinkReference)reference).List;
        }
        /// <summary>
        /// After this, List returns null.
        /// </summary>
        public void ClearFields()
        {
            _List = null;
        }
        public ILinkedIdentifierList List
        {
            get
            {
                return _List;
            }
        }
    }
}
