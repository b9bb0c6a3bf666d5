/*
 * A simple type reference whose IsDynamic is always true; its name, cloned data and all other
 * behavior come from the base type reference.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteDynamicTypeReferenceExpression : LiteSimpleTypeReferenceExpression
	{
		public LiteDynamicTypeReferenceExpression() : base()
		{
		}

		public LiteDynamicTypeReferenceExpression(string name) : base(name)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Creating this type keeps the flag on clones, because IsDynamic comes from the type,
			// not from copied data.
			LiteDynamicTypeReferenceExpression literal = new LiteDynamicTypeReferenceExpression();
			literal.CloneDataFrom(this, options);
			return literal;
		}

		public override Boolean IsDynamic
		{
			get
			{
				return true;
			}
		}
	}
}
