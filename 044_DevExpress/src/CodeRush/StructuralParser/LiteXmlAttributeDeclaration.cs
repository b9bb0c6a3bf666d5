/*
 * Attribute-declaration XML node with no data or children of its own. It clones to its own type
 * and reports XmlNodeType.AttributeDeclaration.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteXmlAttributeDeclaration : LiteBaseXmlNode, IXmlAttributeDeclaration {
		public LiteXmlAttributeDeclaration() { }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlAttributeDeclaration result = new LiteXmlAttributeDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Returns on a null source; otherwise only inherited data is copied, because this class
		/// declares no fields.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteXmlAttributeDeclaration))
				return;
			LiteXmlAttributeDeclaration sourceAttributeDecl = (LiteXmlAttributeDeclaration)source;
		}
		/// <summary>
		/// Visits nothing because the node has no children; ReplaceChild below likewise does
		/// nothing.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.AttributeDeclaration; } }
	}
}
