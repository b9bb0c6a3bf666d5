using System.Collections;

namespace DevExpress.CodeRush.Core
{
    /// <summary>The markers of a SmartTextBuffer, read as TextReferences (method to property sets each one's Text).</summary>
    public class TextReferenceCollection : ArrayList
    {
        public new TextReference this[int index]
        {
            get { return (TextReference)base[index]; }
            set { base[index] = value; }
        }
    }
}
