/*
 * External-ID system link node. It is a childless XML node that clones to its own type and reports
 * XmlNodeType.ExternalIDLink.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteNewExternalIDSystemLink : LiteBaseXmlNode, INewExternalIDSystemLink {
		public LiteNewExternalIDSystemLink() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteNewExternalIDSystemLink result = new LiteNewExternalIDSystemLink();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void Accept(IElementVisitor visitor) {
		}
		/// <summary>
		/// A null source is ignored. The inherited copy does all the work, because this class adds
		/// no fields.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteNewExternalIDSystemLink))
				return;
			LiteNewExternalIDSystemLink sourceElement = (LiteNewExternalIDSystemLink)source;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.ExternalIDLink; } }
	}
}
