/*
 * XML attribute node that holds a name, a value and the text range of the value, with no child
 * elements. Cloning copies the value and its range. Binary serialization writes the name, the
 * value and the range in that order, and ReadData reads them back the same way. Resolution is
 * handed to an ISourceTreeResolver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteXmlAttribute : LiteXmlNode, IXmlAttribute, IXmlNode, IElement {
		string _Value;
		/// <summary>
		/// Set only through SetValueRange, cloning or ReadData; no constructor sets it.
		/// </summary>
		TextRange _ValueRange;
		string _Name;
		public LiteXmlAttribute() : this(String.Empty) {
		}
		public LiteXmlAttribute(string value) : this(String.Empty, value) {
		}
		/// <summary>
		/// Stores both strings as given, with no check for null.
		/// </summary>
		public LiteXmlAttribute(string name, string value) {
			_Name = name;
			_Value = value;
		}

		#region Overriden LiteElement methods
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		/// <summary>
		/// Any source that isn't a LiteXmlAttribute, including null, stops after the base copy;
		/// otherwise the value and its range are taken from the source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			base.CloneDataFrom(source, options);
			LiteXmlAttribute sourceAttribute = source as LiteXmlAttribute;
			if (sourceAttribute == null)
				return;
			_Value = sourceAttribute._Value;
			_ValueRange = sourceAttribute._ValueRange;
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlAttribute result = new LiteXmlAttribute();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			else
				return resolver.Resolve(this);
		}
		public void SetValueRange(TextRange valueRange) {
			_ValueRange = valueRange;
		}
		#region ILiteElement preservation
		/// <summary>
		/// Must match WriteData: base data, name, value, then the value range.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_Name = reader.ReadString();
			_Value = reader.ReadString();
			_ValueRange = ReadRange(reader);
		}
		/// <summary>
		/// The name and value must not be null, since BinaryWriter.Write(string) throws
		/// ArgumentNullException on null; each string is written with a length prefix.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_Name);
			writer.Write(_Value);
			WriteRange(writer, _ValueRange);
		}
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlAttribute; } }
		/// <summary>
		/// Same image index as LiteHtmlAttribute.
		/// </summary>
		public override int ImageIndex { get { return 71; } }
		#region IXmlAttribute Members

		public string Value { get { return _Value; } }
		public TextRange ValueRange { get { return _ValueRange; } }
		/// <summary>
		/// Overrides the inherited Name with a settable backing field.
		/// </summary>
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		#endregion
	}
}
