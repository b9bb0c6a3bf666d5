namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>The text without the characters from startIndex to endIndex, both included.</summary>
        public string RemoveText(string text, int startIndex, int endIndex)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return text.Remove(startIndex, endIndex - startIndex + 1);
        }

        /// <summary>The text with value inserted at the index.</summary>
        public string PasteText(string text, int index, string value)
        {
            if (string.IsNullOrEmpty(value))
                return text ?? string.Empty;
            return (text ?? string.Empty).Insert(index, value);
        }
    }
}
