/*
 * Abstract base for operator expression nodes that adds no state, so its serialization overrides
 * simply pass through to the base class.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	
	using System.IO;
	
	[Serializable]
	internal abstract class LiteOperatorExpression : LiteExpression, IOperatorExpression {
		public LiteOperatorExpression() : base() {
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
	}
}
