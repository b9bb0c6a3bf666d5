using System.Text.RegularExpressions;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>
        /// Turns code with text commands into the text it expands to, for a preview: a command with
        /// arguments (a link or field) leaves its first argument, any other command (caret,
        /// anchors, field starts and ends) leaves nothing.
        /// </summary>
        public void RemoveTagsForPreview(ref string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            string start = Regex.Escape(CodeRush.Constants.TextCommandBegin.ToString());
            string end = Regex.Escape(CodeRush.Constants.TextCommandEnd.ToString());
            Regex command = new Regex(start + @"\w+(\((?<args>[^)]*)\))?" + end);
            text = command.Replace(text, match => match.Groups["args"].Success ? match.Groups["args"].Value.Split(',')[0].Trim() : string.Empty);
        }
    }
}
