/*
 * Decides which characters count as part of a linked identifier's text and finds the span made of
 * them. DefaultLinkClient accepts underscores plus anything that is not a control, punctuation,
 * separator, symbol or whitespace character. GetValidTextBounds scans backward from the end to
 * find the last run of accepted characters. DefaultTextLinkClient rejects only carriage returns
 * and tabs, and DefaultTypeLinkClient repeats the base test. Because the scanning methods call the
 * virtual IsValidInsert, overriding it changes their results too.
 */
using System; 

namespace DevExpress.CodeRush.Core
{
    public class DefaultLinkClient : ILinkClient
    {
        /// <summary>
        /// Index of the last accepted character, or -1 when the text is null, empty or has none.
        /// </summary>
        int GetLastValidCharIndex(string text)
        {
            if (string.IsNullOrEmpty(text))
                return -1;
            for (int i = text.Length - 1; i >= 0; i--)
            {
                char ch = text[i];
                if (IsValidInsert(ch, text, i))
                    return i;
            }
            return -1;
        }        
        public virtual bool IsValidInsert(char ch, string typeName, int position)
        {
            if (ch == '_')
                return true;
            return !char.IsControl(ch) && !char.IsPunctuation(ch)
                && !char.IsSeparator(ch) && !char.IsSymbol(ch)
                && !char.IsWhiteSpace(ch);
        }
        /// <summary>
        /// Index of the first rejected character, or -1 when every character passes or the name is
        /// null or empty.
        /// </summary>
        public virtual int GetFirstInvaldCharIndex(string typeName)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return -1;
            for (int i = 0; i < typeName.Length; i++)
            {
                if (!IsValidInsert(typeName[i], typeName, i))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Start and end are inclusive. Example: for "foo bar;" the last valid index is 6 ('r') and
        /// the space at 3 stops the backward scan, giving start 4 and end 6, i.e. "bar". Null text
        /// yields start 0 and end -1.
        /// </summary>
        public virtual void GetValidTextBounds(string text, out int start, out int end)
        {
            start = 0;
            end = text == null ? -1 : text.Length - 1;
            if (string.IsNullOrEmpty(text))
                return;
            end = GetLastValidCharIndex(text);
            if (end < 0)
            {
                // No accepted character: an empty range placed just past the text, with end one
                // less than start.
                start = text.Length;
                end = start - 1;
                return;
            }
            if (end == 0)
                return;
            // If no rejected character is met on the way back, start stays 0 and the run reaches
            // the beginning.
            for (int i = end - 1; i >= 0; i--)
            {
                char ch = text[i];
                if (!IsValidInsert(ch, text, i))
                {
                    start = i + 1;
                    break;
                }
            }
        }
    }
    public class DefaultTextLinkClient : DefaultLinkClient, ITextLinkClient
    {
        public override bool IsValidInsert(char ch, string typeName, int position)
        {
            return ch != '\r' && ch != '\t';
        }
    }
    public class DefaultTypeLinkClient : DefaultLinkClient, ITypeLinkClient
    {
        public override bool IsValidInsert(char ch, string typeName, int position)
        {
            if (ch == '_')
                return true;
            return !char.IsControl(ch) && !char.IsPunctuation(ch)
                && !char.IsSeparator(ch) && !char.IsSymbol(ch)
                && !char.IsWhiteSpace(ch);
        }
    }
}
