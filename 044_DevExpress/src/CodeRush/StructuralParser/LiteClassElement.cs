/*
 * Represents a class declaration as a lite type element that adds no fields. LiteTypeElement does
 * the data, cloning and stream work. This type only fixes the element type to Class, supplies an
 * image index, and provides a Clone that keeps the concrete type.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteClassElement : LiteTypeElement, IClassElement {
		public LiteClassElement() {
		}
		public LiteClassElement(string name) : base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteClassElement result = new LiteClassElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		#region IClassElement Members
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Class; }
		}
		public override int ImageIndex { get { return 5; } }
		#endregion
	}
}
