/*
 * Describes an enumeration type loaded from metadata. It keeps no state beyond its base type, so
 * cloning and binary reading and writing all defer to the base, and only the element kind and
 * image index are fixed here.
 */
using System;
using System.IO;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable] 
	class LiteMetaDataEnumerationElement : LiteMetaDataTypeElement, IEnumerationElement {
		public LiteMetaDataEnumerationElement() : base() { }
		public LiteMetaDataEnumerationElement(string name) : base(name) { }
		#region Cloning and serialization members

		/// <summary>
		/// A null source leaves this instance untouched. Otherwise the base copies everything,
		/// because no fields are added here.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
		}
		[EditorBrowsable(EditorBrowsableState.Never)] public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataEnumerationElement result = new LiteMetaDataEnumerationElement();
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
		public override LanguageElementType ElementType { get { return LanguageElementType.Enumeration; } }
		public override int ImageIndex { get { return 16; } }
		#endregion

		#region IEnumerationElement members
		/// <summary>
		/// Returns String.Empty for every instance, whatever data was copied or read.
		/// </summary>
		public string UnderlyingType { get { return String.Empty; } }
		#endregion

	}
}
