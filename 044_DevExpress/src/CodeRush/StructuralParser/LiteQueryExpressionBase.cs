/*
 * Abstract base shared by the query expression nodes; its serialization overrides only delegate to
 * LiteExpression and add no data.
 */
using System;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal abstract class LiteQueryExpressionBase : LiteExpression, IQueryExpressionBase, IExpression, IElement
	{
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
	}
}
