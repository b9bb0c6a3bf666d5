/*
 * Represents a constant field as an initialized field that carries no data of its own. Cloning,
 * reading and writing defer to the base, so only IsConst and ElementType differ from the base
 * class.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[System.Serializable]
	class LiteConstFieldElement : LiteInitializedFieldElement, IConstElement {
		public LiteConstFieldElement()
			: base() {
		}
		public LiteConstFieldElement(string name, LiteTypeReferenceExpression type, LiteExpression expression)
			: base(name, type, expression) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Creating an empty instance and then copying into it keeps the clone's runtime type a
			// const field rather than the base type.
			LiteConstFieldElement result = new LiteConstFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override bool IsConst {
			get { return true; }
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ConstField; }
		}
	}
}
