/*
 * Represents an ASP code embedding within an HTML element tree, keeping its own child list apart
 * from the attribute and child lists it inherits from LiteHtmlElement. Visiting, child enumeration
 * and ReplaceChild look at this list first. Cloning and binary serialization handle the inherited
 * data first and then this list. WriteData and ReadData must keep the same order so a written node
 * reads back intact.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteAspCodeEmbedding : LiteHtmlElement, IAspCodeEmbedding {
		/// <summary>
		/// Stays null until a child is added, cloned in or read, so every reader of the field
		/// checks for null or goes through ChildrenList or CodeChildren.
		/// </summary>
		private IElementCollection _ChildrenList;
		public LiteAspCodeEmbedding() {
		}
		/// <summary>
		/// Only this class's own list is visited; base.Accept is not called, so the inherited
		/// attributes and children are skipped here.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_ChildrenList != null)
				foreach(IElement element in _ChildrenList)
					yield return element;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type still has its base data copied, but no child list is taken
			// from it.
			if (!(source is LiteAspCodeEmbedding))
				return;
			LiteAspCodeEmbedding sourceAspCodeEmbedding = (LiteAspCodeEmbedding)source;
			if(sourceAspCodeEmbedding._ChildrenList != null) {
				_ChildrenList = sourceAspCodeEmbedding._ChildrenList.DeepClone(options);
				// The deep-cloned list is handed to SetParent with this node instead of keeping
				// the source's list.
				SetParent(_ChildrenList);
			}
		}
		public override void AddChild(LiteElement element) {
			if(element == null)
				return;
			// Goes through ChildrenList so the collection is created on the first added child.
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// If the old element is not in this list, LiteHtmlElement checks its children and then
			// its attributes, and finally LiteXmlElement, whose ReplaceChild does nothing.
			if(LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteAspCodeEmbedding newInstance = new LiteAspCodeEmbedding();
			newInstance.CloneDataFrom(this, options);
			return newInstance;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Runs after base.ReadData has read the name, attributes and inherited children,
			// matching the order WriteData uses.
			this.ReadElements(ref _ChildrenList, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _ChildrenList);
		}
		private IElementCollection ChildrenList {
			get{
				if(_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		public override IElementCollection CodeChildren {
			// Returns the shared empty collection when no child exists, so callers never get null.
			get { return _ChildrenList == null  ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AspCodeEmbedding; } }
		public override int ImageIndex { get { return 7; } }
	}
}
