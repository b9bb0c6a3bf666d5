/*
 * XML node for an attribute-list declaration that holds a collection of attribute declarations.
 * AttributesDeclList creates the collection on first use when elements are added, while the public
 * AttributesDecl returns a shared empty collection when none exists. Visiting and child
 * enumeration cover the base node and then the collection members, and replacement tries the
 * collection before the base. Cloning deep-clones the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteXmlAttributeListDeclaration : LiteBaseXmlNode, IXmlAttributeListDeclaration {
		/// <summary>
		/// Stays null until a collection is passed in, added to or cloned, so reads go through null
		/// checks or the properties below.
		/// </summary>
		LiteXmlAttributeDeclarationCollection _AttributesDecl;
		internal LiteXmlAttributeListDeclaration() {
		}
		/// <summary>
		/// Stores the collection reference as given.
		/// </summary>
		public LiteXmlAttributeListDeclaration(LiteXmlAttributeDeclarationCollection coll) {
			_AttributesDecl = coll;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlAttributeListDeclaration result = new LiteXmlAttributeListDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteXmlAttributeListDeclaration))
				return;
			LiteXmlAttributeListDeclaration sourceAttribListDecl = (LiteXmlAttributeListDeclaration)source;
			// A null source collection leaves this node's collection null rather than empty.
			if (sourceAttribListDecl._AttributesDecl != null) {
				_AttributesDecl = sourceAttribListDecl._AttributesDecl.DeepClone(options) as LiteXmlAttributeDeclarationCollection;
				SetParent(_AttributesDecl);
			}
		}

		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_AttributesDecl != null)
				LiteModelUtils.VisitNodeList(_AttributesDecl, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in base.GetAllChildren())
				yield return child;
			if (_AttributesDecl != null) {
				foreach (IElement child in _AttributesDecl)
					yield return child;
			}
		}

		/// <summary>
		/// The collection is checked first; an oldElement not found there goes to the base, whose
		/// ReplaceChild does nothing.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_AttributesDecl != null && LiteElementHelper.Contains(_AttributesDecl, oldElement))
				LiteElementHelper.Replace(_AttributesDecl, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>
		/// Clears the existing collection, creating it if needed, and then adds the elements of
		/// coll; a null coll leaves the list empty.
		/// </summary>
		public void SetAttributesDecl(LiteElementCollection coll) {
			AttributesDeclList.Clear();
			AddAttributesDecl(coll);
		}
		public void AddAttributesDecl(LiteElementCollection coll) {
			if (coll == null)
				return;
			LiteElementHelper.AddElements(this, AttributesDeclList, coll);
		}
		/// <summary>
		/// A null element is ignored; otherwise it is added to the list, which is created on first
		/// use.
		/// </summary>
		public void AddAttributeDecl(LiteXmlAttributeDeclaration element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, AttributesDeclList, element);
		}
		/// <summary>
		/// Private accessor used by the methods that add elements; it creates the collection on
		/// first use so they never meet null.
		/// </summary>
		LiteXmlAttributeDeclarationCollection AttributesDeclList {
			get {
				if (_AttributesDecl == null)
					_AttributesDecl = new LiteXmlAttributeDeclarationCollection();
				return _AttributesDecl;
			}
		}
		#region IXmlAttributeListDeclaration Members
		/// <summary>
		/// Never returns null: when there is no collection, the shared empty instance is returned
		/// instead.
		/// </summary>
		public IXmlAttributeDeclarationCollection AttributesDecl {
			get {
				if (_AttributesDecl == null)
					return EmptyLiteElements.EmptyIXmlAttributeDeclarationCollection;
				else
					return _AttributesDecl;
			}
		}
		#endregion

		public override XmlNodeType XmlNodeType { get { return XmlNodeType.AttributeListDeclaration; } }
	}
}
