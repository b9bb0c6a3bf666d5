/*
 * Variable declaration element that always reports itself as volatile; it keeps the base class's
 * data and binary format and overrides only the element type and the volatile flag.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteVolatileStatement : LiteVariableDeclarationStatement
	{
		public LiteVolatileStatement()
			: base()
		{

		}

		public LiteVolatileStatement(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{

		}

		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Creating this subclass before copying data keeps the clone volatile.
			LiteVolatileStatement result = new LiteVolatileStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override void ReadData(BinaryReader reader)
		{
			// There are no extra fields, so reads match the base writes.
			base.ReadData(reader);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.Volatile;
			}
		}

		public override bool IsVolatile
		{
			get
			{
				return true;
			}
		}
	}
}
