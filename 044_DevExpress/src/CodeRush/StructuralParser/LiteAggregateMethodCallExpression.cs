/*
 * An aggregate expression reuses every part of the method-call expression it derives from and
 * changes only its reported element type and the type its clones have.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteAggregateMethodCallExpression : LiteMethodCallExpression
	{
		public LiteAggregateMethodCallExpression() : base()
		{
		}

		public LiteAggregateMethodCallExpression(LiteExpression source):base(source)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Creating this type here, and not in the base, keeps the subclass type on the copy;
			// CloneDataFrom then copies the inherited data.
			LiteAggregateMethodCallExpression literal = new LiteAggregateMethodCallExpression();
			literal.CloneDataFrom(this, options);
			return literal;
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.AggregateExpression;
			}
		}
	}
}
