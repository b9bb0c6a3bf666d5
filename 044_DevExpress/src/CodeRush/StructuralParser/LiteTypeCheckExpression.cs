/*
 * Represents a type-check expression as a binary operator node, with the tested expression and the
 * type reference as its two operands; cloning, resolution and serialization reuse base behavior or
 * the resolver.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteTypeCheckExpression : LiteBinaryOperatorExpression, ITypeCheckExpression
	{
		public LiteTypeCheckExpression()
		: base()
		{
		}
		public LiteTypeCheckExpression(LiteExpression expression, LiteExpression typeReference)
			: base(expression, typeReference)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteTypeCheckExpression clone = new LiteTypeCheckExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			// The cast selects the resolver's type-check overload; a null resolver yields null.
			return resolver.Resolve((ITypeCheckExpression)this);
		}
		public override void WriteData(System.IO.BinaryWriter writer)
		{
			// No extra fields are written, so the stream layout equals the base class's.
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeCheckExpression; } }
	}
}
