using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>The point just past the last character of the text's line (both 1-based).</summary>
        public SourcePoint GetLineEndPoint(string text, int line)
        {
            return new SourcePoint(line, GetLineText(text, line).Length + 1);
        }
    }
}
