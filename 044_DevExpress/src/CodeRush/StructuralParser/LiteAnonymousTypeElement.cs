/*
 * Anonymous types are modelled as a lightweight type element with a fixed placeholder name that
 * reports itself as a class. It stores nothing beyond the base type element, so reading and
 * writing defer entirely to the base.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteAnonymousTypeElement : LiteTypeElement, IAnonymousTypeElement {
		public LiteAnonymousTypeElement()
			: base("<$AnonymousTypeElement$>") {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// The clone starts as a fresh instance, and CloneDataFrom then copies the inherited
			// state according to the given options.
			LiteAnonymousTypeElement clone = new LiteAnonymousTypeElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Class; } }
		public override int ImageIndex { get { return 5; } }
	}
}
