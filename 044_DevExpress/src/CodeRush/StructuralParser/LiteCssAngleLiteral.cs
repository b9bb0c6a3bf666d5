/*
 * A CSS angle literal keeps all data of the measured-number literal it derives from and changes
 * only its element type and cloned type.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	class LiteCssAngleLiteral : LiteCssMeasuredNumber, ICssAngleLiteral
	{
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCssAngleLiteral literal = new LiteCssAngleLiteral();
			literal.CloneDataFrom(this, options);
			return literal;
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.CssAngleLiteral;
			}
		}
	}
}
