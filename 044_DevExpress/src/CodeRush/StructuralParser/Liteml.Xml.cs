/*
 * Represents a named XML element that carries no children of its own: Accept visits nothing,
 * GetAllChildren yields nothing and ReplaceChild is a no-op. Its only stored data is the name,
 * which is serialized right after the base node's data. HTML subclasses override these members to
 * add attributes and child lists.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteXmlElement : LiteXmlNode, IXmlElement {
		private string _Name;
		public LiteXmlElement() : this(string.Empty) {
		}
		public LiteXmlElement(string name) {
			this._Name = name;
		}
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlElement newInstance = new LiteXmlElement();
			newInstance.CloneDataFrom(this, options);
			return newInstance;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		/// <summary>
		/// With no child collections there is nothing to replace, so a ReplaceChild call passed up
		/// from a subclass ends here without effect.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The name is read after the base data, matching WriteData, which writes it after
			// base.WriteData.
			_Name = reader.ReadString();
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_Name);
		}
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.XmlElement;
			}
		}
		public override int ImageIndex {
			get {
				return 134;
			}
		}
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
	}
}
