/*
 * An array type is described by its element type and its rank. Serialization appends only the rank
 * after the base data, and ReadData reads the rank back at the same point.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteArrayTypeElement : LiteTypeElement, IArrayTypeElement {
		ITypeElement _BaseType;
		int _Rank;
		public LiteArrayTypeElement() {
		}
		public LiteArrayTypeElement(ITypeElement baseType, int rank) {
			_BaseType = baseType;
			_Rank = rank;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// The rank must stay after the base data, because ReadData reads it back in exactly
			// this position.
			writer.Write(_Rank);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			_Rank = reader.ReadInt32();
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayTypeElement; } }
		public override int ImageIndex { get { return 5; } }
		public ITypeElement BaseType { get { return _BaseType; } }
		public int Rank { get { return _Rank; } }
	}
}
