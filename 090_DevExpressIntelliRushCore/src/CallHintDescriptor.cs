/*
 * Holds the rich-text pieces of one call hint tooltip as sequences of WPF Inline runs: an optional
 * header, the signature, a description and exception entries. HasToolTipHeader, HasDescription and
 * HasExceptions treat a null sequence and an empty sequence alike, as absent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.IntelliRush.Core.XmlDocumentation;

namespace DevExpress.IntelliRush.Core {
  public class CallHintDescriptor {
    public IEnumerable<Inline> ToolTipHeaderItems { get; set; }
    public virtual bool HasToolTipHeader { get { return ToolTipHeaderItems != null && ToolTipHeaderItems.Any(); } }
    public virtual bool HasDescription { get { return DescriptionPart != null && DescriptionPart.Any(); } }

    public IEnumerable<Inline> SignaturePart { get; set; }

    public IEnumerable<Inline> DescriptionPart { get; set; }

    public bool HasExceptions {
      get { return Exceptions != null && Exceptions.Any(); }
    }

    public IEnumerable<Inline> ExceptionsHeader { get; set; }

    /// <summary>
    /// Each inner sequence is one exception entry shown under ExceptionsHeader.
    /// </summary>
    public IEnumerable<IEnumerable<Inline>> Exceptions { get; set; }
  }
}
