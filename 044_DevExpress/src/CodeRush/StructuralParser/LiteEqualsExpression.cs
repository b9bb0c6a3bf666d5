/*
 * Models an equality comparison between two operand expressions, relying on the binary-operator
 * base for operands and serialization and adding only its element type, image index and same-type
 * cloning.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteEqualsExpression : LiteBinaryOperatorExpression, IEqualsExpression {
		#region Construction
		public LiteEqualsExpression() {
		}
		public LiteEqualsExpression(LiteExpression leftSide, LiteExpression rightSide)
			: base(leftSide, rightSide) {
		}
		#endregion
		public override LiteElement Clone(ElementCloneOptions options) {
			// The empty instance is built first so the copy keeps this concrete type;
			// CloneDataFrom then fills it from this element under the given options.
			LiteEqualsExpression instance = new LiteEqualsExpression();
			instance.CloneDataFrom(this, options);
			return instance;
		}
		#region Serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		#endregion
		public override LanguageElementType ElementType { 
			get {
				return LanguageElementType.EqualsExpression;
			}
		}
		public override int ImageIndex {
			get {
				return 18;
			}
		}
	}
}
