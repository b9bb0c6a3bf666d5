/*
 * Represents an interface declaration as a lite type element that adds no fields. LiteTypeElement
 * does the cloning and stream work, and this class fixes the element type and the image index.
 * Both LiteInterfaceClassElement and LiteInterfaceStructElement derive from it.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteInterfaceElement : LiteTypeElement, IInterfaceElement {
		public LiteInterfaceElement() {
		}
		public LiteInterfaceElement(string name) : base(name) {
		}
		/// <summary>
		/// Creates a blank instance of this exact type and fills it through CloneDataFrom, so a
		/// clone keeps its concrete type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteInterfaceElement result = new LiteInterfaceElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		#region IInterfaceElement Members
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Interface; }
		}
		public override int ImageIndex { get { return 27; } }
		#endregion
	}
}
