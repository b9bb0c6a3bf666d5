/*
 * Abstract source of text by line number or line range.
 */
namespace DevExpress.CodeRush.Core
{
    public abstract class LineReaderBase
    {
        public abstract string GetLineText(int line);
        public abstract string GetLines(int start, int end);
    }
}
