/*
 * Describes a module type loaded from metadata, adding no state to its base type. Clone creates a
 * new module element and copies data into it through the inherited CloneDataFrom. Reading and
 * writing pass straight to the base, so the binary layout matches the base type's.
 */
using System;
using System.IO;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable] 
	class LiteMetaDataModuleElement : LiteMetaDataTypeElement, IModuleElement {
		public LiteMetaDataModuleElement() : base() { }
		public LiteMetaDataModuleElement(string name) : base(name) { }
		#region Cloning and serialization members
		[EditorBrowsable(EditorBrowsableState.Never)] public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataModuleElement result = new LiteMetaDataModuleElement();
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
		public override LanguageElementType ElementType { get { return LanguageElementType.Module; } }
		public override int ImageIndex { get { return 145; } }
		#endregion
	}
}
