/*
 * An anonymous constructor expression takes all its data and behavior from the anonymous method
 * expression it derives from and differs only in its element type and in the type Clone creates.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	class LiteAnonymousConstructorExpression : LiteAnonymousMethodExpression, IAnonymousConstructorExpression
	{
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAnonymousConstructorExpression literal = new LiteAnonymousConstructorExpression();
			literal.CloneDataFrom(this, options);
			return literal;
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.AnonymousConstructorExpression;
			}
		}
	}
}
