/*
 * Represents an enumeration declaration as a type element that adds only an underlying-type name
 * string. That string is carried through cloning and is written to the binary stream after the
 * base type data.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteEnumerationElement : LiteTypeElement, IEnumerationElement {
		string _UnderlyingType;
		public LiteEnumerationElement() {
		}
		public LiteEnumerationElement(string name) : base(name) {
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteEnumerationElement))
				return;
			LiteEnumerationElement element = (LiteEnumerationElement)source;
			// A null value in the source leaves this element's own underlying type unchanged
			// instead of overwriting it.
			if (element._UnderlyingType != null)
				_UnderlyingType = element._UnderlyingType;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteEnumerationElement result = new LiteEnumerationElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// Null is written as an empty string, so after ReadData an element whose underlying
			// type was null holds an empty string instead.
			writer.Write(_UnderlyingType ?? String.Empty);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			_UnderlyingType = reader.ReadString();
		}
		#region IEnumerationElement Members
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Enumeration; }
		}
		public override int ImageIndex { get { return 16; } }
		#endregion
		public string UnderlyingType {
			get { return _UnderlyingType; }
			set { _UnderlyingType = value; }
		}
	}
}
