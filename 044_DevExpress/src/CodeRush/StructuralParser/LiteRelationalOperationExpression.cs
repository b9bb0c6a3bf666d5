/*
 * Represents a relational comparison. It stores the operator as the base class's general binary
 * operator and translates it through RelationalOperation on the way in and on the way out. It adds
 * no state of its own, so cloning and serialization leave all work to the base class.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteRelationalOperationExpression : LiteBinaryOperatorExpression, IRelationalOperationExpression
	{
		public LiteRelationalOperationExpression()
			: base()
		{
		}
		public LiteRelationalOperationExpression(LiteExpression leftSide, RelationalOperator op, LiteExpression rightSide)
			: base(leftSide, rightSide)
		{
			BinaryOperator = RelationalOperation.GetBinaryOperatorType(op);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteRelationalOperationExpression result = new LiteRelationalOperationExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// A null resolver gives null instead of an exception; otherwise resolution is left
			// entirely to the resolver.
			if (resolver == null)
				return null;
			else
				return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.RelationalOperationExpression; }
		}

		public RelationalOperator RelationalOperator
		{
			// Converted on each read, so it always matches the current BinaryOperator.
			get { return RelationalOperation.GetRelationalOperatorType(BinaryOperator); }
		}
	}
}
