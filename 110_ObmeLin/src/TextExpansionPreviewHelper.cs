using System;
using System.Text;

using DevExpress.CodeRush.Core;

namespace ObmeLin {
    /// <summary>
    /// Turns a template's expansion into the text it inserts, for a preview: the string providers
    /// are expanded, and the text commands are taken out; a field or link leaves the text it holds.
    /// </summary>
    internal static class TextExpansionPreviewHelper {
        static readonly string[] TextHoldingCommands = { "Field", "Link", "TextLink", "TypeLink", "PrimaryLink", "MultiLink", "TagLink" };

        public static void ExpandTextForPreview(ref string text) {
            if (String.IsNullOrEmpty(text))
                return;
            text = CodeRush.Strings.Expand(text);
            StringBuilder result = new StringBuilder();
            int index = 0;
            while (index < text.Length) {
                if (text[index] != CodeRush.Constants.TextCommandBegin) {
                    result.Append(text[index++]);
                    continue;
                }
                int end = FindCommandEnd(text, index);
                // An unclosed command is left as it stands.
                if (end < 0) {
                    result.Append(text, index, text.Length - index);
                    break;
                }
                result.Append(GetInsertedText(text.Substring(index + 1, end - index - 1)));
                index = end + 1;
            }
            text = result.ToString();
        }

        static int FindCommandEnd(string text, int begin) {
            int depth = 0;
            for (int i = begin + 1; i < text.Length; i++) {
                if (text[i] == CodeRush.Constants.TextCommandBegin)
                    depth++;
                else if (text[i] == CodeRush.Constants.TextCommandEnd) {
                    if (depth == 0)
                        return i;
                    depth--;
                }
            }
            return -1;
        }

        /// <summary>The text a command leaves in the preview: a field's or link's own text, else none.</summary>
        static string GetInsertedText(string command) {
            int open = command.IndexOf('(');
            if (open < 0 || !command.EndsWith(")"))
                return String.Empty;
            if (Array.IndexOf(TextHoldingCommands, command.Substring(0, open).Trim()) < 0)
                return String.Empty;
            string text = command.Substring(open + 1, command.Length - open - 2);
            ExpandTextForPreview(ref text);
            return text;
        }
    }
}
