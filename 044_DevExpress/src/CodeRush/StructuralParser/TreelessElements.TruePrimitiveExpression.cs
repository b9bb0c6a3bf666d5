/*
 * Represents the true literal: Value returns true and ignores assignment, and PrimitiveType is
 * Bool, so the base class's IsBooleanLiteral reports true. No state is added, so cloning and
 * serialization carry only what the base class carries.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	#region LiteTruePrimitiveExpression
	[
	Serializable
	]
	class LiteTruePrimitiveExpression : LitePrimitiveExpressionBase {
		public LiteTruePrimitiveExpression()
			: base() {
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteTruePrimitiveExpression result = new LiteTruePrimitiveExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		#region LiteElement methods
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion
		#region IPrimitiveExpression
		public override object Value {
			get { return true; }
			set { }
		}
		public override PrimitiveType PrimitiveType {
			get { return PrimitiveType.Bool; }
		}
		#endregion
	}
	#endregion
}
