/*
 * Models a destructor from meta-data on top of the method element base, reporting the destructor
 * method kind and flag. Its read and write overrides only call the base, so the binary layout
 * equals that of a plain method element.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMetaDataDestructorElement : LiteMetaDataMethodElement, IMethodElement {
		public LiteMetaDataDestructorElement() {
		}
		public LiteMetaDataDestructorElement(string name)
			: base(name) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Cloning creates an empty destructor and copies data through the inherited
			// CloneDataFrom, so the runtime type survives.
			LiteMetaDataDestructorElement clone = new LiteMetaDataDestructorElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#region Serialization Support
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion
		public override bool IsDestructor { get { return true; } }
		public override MethodTypeEnum MethodType { get { return MethodTypeEnum.Destructor; } }
	}
}
