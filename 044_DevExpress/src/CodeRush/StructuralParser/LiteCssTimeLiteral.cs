/*
 * Models a CSS time value as a measured number. It uses LiteCssMeasuredNumber's data handling
 * unchanged and only supplies its own clone type and element type.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    internal class LiteCssTimeLiteral : LiteCssMeasuredNumber, ICssTimeLiteral
    {
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteCssTimeLiteral cssTimeLiteral = new LiteCssTimeLiteral();
            cssTimeLiteral.CloneDataFrom((LiteElement)this, options);
            return (LiteElement)cssTimeLiteral;
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.CssTimeLiteral;
            }
        }
    }
}
