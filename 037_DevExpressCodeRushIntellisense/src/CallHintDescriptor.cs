using System.Collections.Generic;
using System.Windows.Documents;

namespace DevExpress.CodeRush.Intellisense {
    /// <summary>
    /// The call hint's content for one method: its header, signature, description and exceptions as inlines.
    /// </summary>
    public class CallHintDescriptor {
        public IEnumerable<Inline> ToolTipHeaderItems { get; set; }
        public IEnumerable<Inline> SignaturePart { get; set; }
        public IEnumerable<Inline> DescriptionPart { get; set; }
        public IEnumerable<Inline> ExceptionsHeader { get; set; }
        public IEnumerable<IEnumerable<Inline>> Exceptions { get; set; }
    }
}
