/*
 * Remarks rows keep the name styling of the other-row base and change only the detail text. Its
 * font, brush and color all come from the remarks entries of Setting. The color is converted from
 * a System.Drawing color into the platform color type that the surface painter uses.
 */
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;

namespace CR_XmlDocCommentPainter
{
    public class DocCommentRemarksRow : DocCommentOtherRow
    {
        public DocCommentRemarksRow(Setting setting, int imageIndex, string name, XmlElement xmlElement) 
            : base(setting, imageIndex, name, xmlElement)
        {
        }

        public DocCommentRemarksRow(Setting setting, int imageIndex, string name, XmlElementType xmlElementType, string fullText)
            : base(setting, imageIndex, name, xmlElementType, fullText)
        {
        }

        protected override Font GetDetailFont()
        {
            return Setting.RemarksFont;
        }

        protected override Brush GetDetailTextBrush()
        {
            return Setting.RemarksTextBrush;
        }

        /// <summary>
        /// With no Setting the color falls back to transparent, so the surface painter still gets a
        /// value to draw with.
        /// </summary>
        protected override Color GetDetailTextColor()
        {
            if(Setting == null)
                return Colors.Transparent;
            
            return (Color)PlatformEngine.Convert<System.Drawing.Color>(Setting.RemarksTextColor);
        }
    }
}
