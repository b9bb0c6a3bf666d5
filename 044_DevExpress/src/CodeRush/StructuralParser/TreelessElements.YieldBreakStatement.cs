/*
 * Represents a yield break statement as a leaf element. It has no children, so visiting, child
 * enumeration and child replacement do nothing. Serialization adds nothing to what
 * LiteYieldStatement writes and reads.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	#region LiteYieldBreakStatement
	[
	Serializable
	]
	class LiteYieldBreakStatement : LiteYieldStatement, IYieldBreakStatement {
		public LiteYieldBreakStatement()
			: base() {
		}

		#region Language Hierarchy

		#region ASTNode
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		#endregion

		#region LiteElement methods
		/// <summary>
		/// Builds a new instance and copies the inherited data into it through CloneDataFrom, since
		/// this type holds no fields of its own.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteYieldBreakStatement result = new LiteYieldBreakStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		#endregion

		#endregion
		#region LiteElement override methods
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		#endregion

		#region PublicProperties
		public override LanguageElementType ElementType {
			get { return LanguageElementType.YieldBreakStatement; }
		}
		public override int ImageIndex {
			get { return 143; }
		}
		#endregion
	}
	#endregion
}
