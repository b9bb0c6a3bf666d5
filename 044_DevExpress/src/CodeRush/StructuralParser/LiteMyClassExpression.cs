/*
 * A MyClass expression is a this-reference expression with no data of its own; it changes only the
 * element type and the type that Clone creates.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteMyClassExpression : LiteThisReferenceExpression, IMyClassExpression
	{
		public LiteMyClassExpression() : base()
		{
		}

		/// <summary>
		/// Copies the base element data from the source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			// Everything is copied by the base class, since this type adds no fields.
			base.CloneDataFrom(source, options);
			if (source == null)
				return;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMyClassExpression literal = new LiteMyClassExpression();
			literal.CloneDataFrom(this, options);
			return literal;
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.MyClassExpression;
			}
		}
	}
}
