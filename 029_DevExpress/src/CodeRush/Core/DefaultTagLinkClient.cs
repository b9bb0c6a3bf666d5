/*
 * Widens the base link client's accepted characters so that tag names can also contain ':', '_',
 * '.' and '-'. GetValidTextBounds uses that test to find the longest accepted prefix of a string.
 */
namespace DevExpress.CodeRush.Core
{
    public class DefaultTagLinkClient : DefaultLinkClient, ITagLinkClient
    {
        public override bool IsValidInsert(char ch, string typeName, int position)
        {
            switch (ch)
            {
                case ':':
                case '_':
                case '.':
                case '-':
                    return true;
            }
            // Every other character is judged by the base client's rules.
            return base.IsValidInsert(ch, typeName, position);
        }

        /// <summary>
        /// Sets end to the index of the last character of the longest accepted prefix. start is
        /// always 0, and end stays -1 when the text is empty or its first character is rejected.
        /// For example, "_." gives end 1. The whole text is passed as the typeName argument.
        /// </summary>
        public override void GetValidTextBounds(string text, out int start, out int end)
        {
            start = 0;
            end = -1;
            if (string.IsNullOrEmpty(text))
                return;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (!IsValidInsert(ch, text, i))
                    break;
                end = i;
            }
        }
    }
}
