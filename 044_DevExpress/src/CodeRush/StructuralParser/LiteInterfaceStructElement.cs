/*
 * Represents an interface struct as a LiteInterfaceElement that adds no data. Its write and read
 * overrides only call the base, and its one change is reporting InterfaceStruct as the element
 * type. Because it does not override the image index, the one from LiteInterfaceElement applies.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteInterfaceStructElement : LiteInterfaceElement, IInterfaceStructElement {
		public LiteInterfaceStructElement() {
		}
		public LiteInterfaceStructElement(string name) : base(name) {
		}
		/// <summary>
		/// Creates a blank instance of this exact type and fills it through CloneDataFrom, so a
		/// clone keeps its concrete type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteInterfaceStructElement result = new LiteInterfaceStructElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		#region IInterfaceStructElement Members
		public override LanguageElementType ElementType {
			get { return LanguageElementType.InterfaceStruct; }
		}
		#endregion
	}
}
