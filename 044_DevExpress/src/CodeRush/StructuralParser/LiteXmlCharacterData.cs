/*
 * Character-data XML node that adds no fields to LiteBaseXmlNode. It overrides only cloning and
 * the XmlNodeType it reports.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteXmlCharacterData : LiteBaseXmlNode, IXmlCharacterData {
		public LiteXmlCharacterData() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlCharacterData result = new LiteXmlCharacterData();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteXmlCharacterData))
				return;
			LiteXmlCharacterData sourceAttributeCharData = (LiteXmlCharacterData)source;
		}

		public override XmlNodeType XmlNodeType { get { return XmlNodeType.CharacterData; } }
	}
}
