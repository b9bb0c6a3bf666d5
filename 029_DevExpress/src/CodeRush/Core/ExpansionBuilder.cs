using System.Text;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Builds the text of one expansion piece by piece (code and text commands such as
    /// TextCommands.Caret), then expands it into a document through CodeRush.TextExpansions.
    /// </summary>
    public class ExpansionBuilder
    {
        readonly StringBuilder _Text = new StringBuilder();

        public void AddText(string text)
        {
            _Text.Append(text);
        }

        /// <summary>
        /// Expands the text built so far at point, and returns the range the expanded text took.
        /// </summary>
        public SourceRange Expand(TextDocument document, SourcePoint point)
        {
            return CodeRush.TextExpansions.Insert(document, point, _Text.ToString());
        }

        public string Text
        {
            get { return _Text.ToString(); }
        }
    }
}
