/*
 * Character-reference XML node that adds no data to LiteBaseXmlNode. It differs only in reporting
 * XmlNodeType.CharReference and in cloning to its own type.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteCharReference : LiteBaseXmlNode, IXmlCharReference {
		public LiteCharReference() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCharReference result = new LiteCharReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteCharReference))
				return;
			LiteCharReference sourceCharReference = (LiteCharReference)source;
		}

		public override XmlNodeType XmlNodeType { get { return XmlNodeType.CharReference; } }
	}
}
