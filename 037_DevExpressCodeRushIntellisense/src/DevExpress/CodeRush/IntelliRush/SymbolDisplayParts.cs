using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.IntelliRush
{
    /// <summary>
    /// Display parts that stand for the same text wherever they are put (XmlDocVisitor adds the space between words).
    /// </summary>
    public static class SymbolDisplayParts
    {
        public static readonly SymbolDisplayPart Space = new SymbolDisplayPart(SymbolDisplayPartKind.Space, null, " ");
    }
}
