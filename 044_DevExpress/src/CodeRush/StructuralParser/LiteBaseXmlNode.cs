/*
 * Base node for the XML elements of the structural parser. It has no children, visits nothing,
 * ignores ReplaceChild and reports XmlNodeType.None, so each subclass overrides only what differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteBaseXmlNode : LiteXmlNode, IBaseXmlNode {
		public LiteBaseXmlNode() {
		}
		#region Overriden LiteElement methods
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		/// <summary>
		/// A null source is ignored. Otherwise the inherited data is copied, and this class
		/// declares no fields of its own to add.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteBaseXmlNode))
				return;
			LiteBaseXmlNode sourceBasicXmlDeclaration = (LiteBaseXmlNode)source;
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteBaseXmlNode result = new LiteBaseXmlNode();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		public override int ImageIndex { get { return 58; } }
		/// <summary>
		/// Virtual so each subclass can report its own kind; None is the value for a node with no
		/// more specific kind.
		/// </summary>
		public virtual XmlNodeType XmlNodeType { get { return XmlNodeType.None; } }
	}
}
