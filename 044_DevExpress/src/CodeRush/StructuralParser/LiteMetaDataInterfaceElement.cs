/*
 * Describes an interface type loaded from metadata, with no state beyond its base type. Clone
 * makes a new instance and fills it through the inherited CloneDataFrom, reading and writing defer
 * to the base, and the element kind and image index are fixed.
 */
using System;
using System.IO;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable] 
	class LiteMetaDataInterfaceElement : LiteMetaDataTypeElement, IInterfaceElement {
		public LiteMetaDataInterfaceElement() : base() { }
		public LiteMetaDataInterfaceElement(string name) : base(name) { }
		#region Cloning and serialization members
		/// <summary>
		/// Creating the copy here keeps its runtime type an interface element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)] public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataInterfaceElement result = new LiteMetaDataInterfaceElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion

		#region IStructuralElement members
		public override LanguageElementType ElementType { get { return LanguageElementType.Interface; } }
		public override int ImageIndex { get { return 27; } }
		#endregion
	}
}
