using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;

namespace CR_XmlDocCommentPainter
{
    /// <summary>
    /// Row for documentation elements other than the summary, params and returns; only the name
    /// font and name brush differ from the base row.
    /// </summary>
    public class DocCommentOtherRow : DocCommentRow
    {
        public DocCommentOtherRow(Setting setting, int imageIndex, string name, XmlElement xmlElement) : base(setting, imageIndex, name, xmlElement)
        {
        }

        public DocCommentOtherRow(Setting setting, int imageIndex, string name, XmlElementType xmlElementType, string fullText) : base(setting, imageIndex, name, xmlElementType, fullText)
        {
        }

        ///<summary>
        /// Gets the font of the name column, to be used so we can calculate it in the GetNameDimensions.
        ///</summary>
        protected override Font GetNameFont()
        {
            // Null when no settings are present, so the caller has to handle a null font.
            if (Setting == null)
                return null;
            return Setting.OtherNameFont;
        }

        protected override Brush GetNameTextBrush()
        {
            if (Setting == null)
                return null;
            return Setting.OtherNameTextBrush;
        }
    }
}
