namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>
        /// The text without the quotes around it (a string literal's value as written): the first and
        /// the last character go where they are both quotes; else the text as it is.
        /// </summary>
        public string RemoveQuotes(string text)
        {
            if (text == null || text.Length < 2)
                return text;
            char first = text[0];
            if ((first == '"' || first == '\'') && text[text.Length - 1] == first)
                return text.Substring(1, text.Length - 2);
            return text;
        }
    }
}
