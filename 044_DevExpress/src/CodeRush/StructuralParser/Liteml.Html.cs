/*
 * Models an HTML element as an XML element with a name, an attribute collection and a child
 * collection; both collections are created only when first needed. Visiting and child enumeration
 * cover attributes before children. Cloning deep-copies both collections onto the new node. Binary
 * serialization writes the base data, then the attributes, then the children, and ReadData must
 * read them back in that same order.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteHtmlElement : LiteXmlElement, IHtmlElement {
		/// <summary>
		/// Null until the first attribute is added, cloned in or read; HtmlAttributes and
		/// Attributes hide the null from callers.
		/// </summary>
		private LiteHtmlAttributeCollection _Attributes;
		private IElementCollection _ChildrenList;
		public LiteHtmlElement() : this(string.Empty) {
		}
		public LiteHtmlElement(string name) : base(name) {
		}
		/// <summary>
		/// Attributes are visited before children, the same order GetAllChildren yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(_Attributes != null)
				LiteModelUtils.VisitNodeList(_Attributes, visitor);
			if(_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Attributes != null)
				foreach(IElement element in _Attributes)
					yield return element;
			if(_ChildrenList != null)
				foreach(IElement element in _ChildrenList)
					yield return element;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteHtmlElement))
				return;
			LiteHtmlElement sourceHtmlElement = (LiteHtmlElement)source;
			if(sourceHtmlElement._Attributes != null) {
				// The clone is cast with as, so a DeepClone result of another collection type
				// leaves _Attributes null.
				_Attributes = sourceHtmlElement._Attributes.DeepClone(options) as LiteHtmlAttributeCollection;
				SetParent(_Attributes);
			}
			if(sourceHtmlElement._ChildrenList != null) {
				_ChildrenList = sourceHtmlElement._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		/// <summary>
		/// Children are searched first, then attributes; if neither holds the element, the call
		/// reaches LiteXmlElement, where it does nothing.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
			else if(LiteElementHelper.Contains(_Attributes, oldElement))
				LiteElementHelper.Replace(_Attributes, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		public override void AddChild(LiteElement element) {
			if(element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		public void AddAttribute(IHtmlAttribute attribute) {
			// An attribute that is not a LiteHtmlAttribute becomes null through the cast and is
			// dropped by the null check in the other overload.
			AddAttribute(attribute as LiteHtmlAttribute);
		}
		public void AddAttribute(LiteHtmlAttribute attribute) {
			if(attribute == null)
				return;
			// Uses HtmlAttributes so the collection is created on the first attribute.
			LiteElementHelper.AddElement(this, HtmlAttributes, attribute);
		}
		public void RemoveAttribute(LiteHtmlAttribute attribute) {
			// Passes the field itself, so no collection is created just to remove an attribute.
			LiteElementHelper.RemoveElement(_Attributes, attribute);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteHtmlElement newInstance = new LiteHtmlElement();
			newInstance.CloneDataFrom(this, options);
			return newInstance;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Attributes are read before children because WriteData writes them in that order;
			// swapping either side would misread the stream.
			this.ReadElements(ref _Attributes, reader, FirstSourceFile);
			this.ReadElements(ref _ChildrenList, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Attributes);
			Write(writer, _ChildrenList);
		}
		private LiteHtmlAttributeCollection HtmlAttributes {
			get{
				if(_Attributes == null)
					_Attributes = new LiteHtmlAttributeCollection();
				return _Attributes;
			}
		}
		private IElementCollection ChildrenList {
			get{
				if(_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		public override IElementCollection CodeChildren {
			// Hands out the shared empty collection while no child exists, so callers need no null
			// check.
			get { return _ChildrenList == null  ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
		}
		public IHtmlAttributeCollection Attributes {
			// Returns the shared empty attribute collection when no attribute has been set.
			get { return _Attributes ?? EmptyLiteElements.EmptyIHtmlAttributeCollection; }
		}
	}
}
