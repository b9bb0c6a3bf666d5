/*
 * Describes a struct type loaded from metadata, with no fields of its own. Cloning builds a new
 * struct element and copies into it through the inherited CloneDataFrom, while serialization
 * passes to the base.
 */
using System;
using System.IO;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable] 
	class LiteMetaDataStructElement : LiteMetaDataTypeElement, IStructElement {
		static LiteMetaDataStructElement() { }
		public LiteMetaDataStructElement() : base() { }
		public LiteMetaDataStructElement(string name) : base(name) { }
		#region Cloning and serialization members
		[EditorBrowsable(EditorBrowsableState.Never)] public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataStructElement result = new LiteMetaDataStructElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		/// <summary>
		/// ReadData must consume exactly what WriteData wrote, and both defer to the base, so they
		/// stay in step.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion

		#region IStructuralElement members
		public override LanguageElementType ElementType { get { return LanguageElementType.Struct; } }
		public override int ImageIndex { get { return 49; } }
		#endregion
	}
}
