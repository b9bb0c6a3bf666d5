using System.Text;
using DevExpress.CodeRush.Text;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Text helpers of the extractions: lines without their trailing blanks, and text-command
    /// tags taken out of a text with or without what they hold.
    /// </summary>
    public sealed partial class StringServices
    {
        /// <summary>A carriage return and line feed, the line break that introduce local puts around the braces it adds.</summary>
        public string CreateCRLFPair()
        {
            return "\r\n";
        }

        /// <summary>
        /// The text with the spaces and tabs at the end of each line removed, and the line breaks at
        /// its end: the code extract method inserts, where its expansion adds the line break it needs.
        /// </summary>
        public string TrimLinesEnd(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            StringBuilder result = new StringBuilder(text.Length);
            int lineStart = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i < text.Length && text[i] != '\r' && text[i] != '\n')
                    continue;
                result.Append(text.Substring(lineStart, i - lineStart).TrimEnd(' ', '\t'));
                if (i < text.Length)
                    result.Append(text[i]);
                lineStart = i + 1;
            }
            return result.ToString().TrimEnd('\r', '\n');
        }

        /// <summary>
        /// As RemoveTextTags(ref value, startTag, endTag); with removeContent, each tag goes with
        /// all it holds, and no text stands in its place.
        /// </summary>
        public TagText[] RemoveTextTags(ref string value, string startTag, string endTag, bool removeContent)
        {
            if (!removeContent)
                return RemoveTextTags(ref value, startTag, endTag);
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(startTag) || string.IsNullOrEmpty(endTag))
                return new TagText[0];
            System.Collections.Generic.List<TagText> tags = new System.Collections.Generic.List<TagText>();
            int start = value.IndexOf(startTag, System.StringComparison.Ordinal);
            while (start >= 0)
            {
                int end = value.IndexOf(endTag, start + startTag.Length, System.StringComparison.Ordinal);
                if (end < 0)
                    break;
                value = value.Substring(0, start) + value.Substring(end + endTag.Length);
                tags.Add(new TagText(start, start, string.Empty, new string[0]));
                start = value.IndexOf(startTag, start, System.StringComparison.Ordinal);
            }
            return tags.ToArray();
        }
    }
}
