/*
 * Models a namespace loaded from metadata as a lite element that keeps its children in one ordered
 * list, plus separate lists for nested namespaces, types and global members. AddChild sorts each
 * element by kind into the matching Add method. Each Add method puts the same instance into its
 * typed list and into the children list, and the Remove methods take it out of both, so the lists
 * stay consistent. All four lists are created lazily by private properties, while the public
 * getters return shared empty collections instead of allocating. Serialization writes only the
 * children list, and reading rebuilds the typed lists by passing every element back through
 * AddChild.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser {
	[ Serializable ]
	class LiteMetaDataNamespaceElement : LiteMetaDataElement, INamespaceElement {
		private string _Name;
		/// <summary>
		/// Holds every child in insertion order; the three lists below hold the same instances,
		/// split by kind.
		/// </summary>
		private IElementCollection _ChildrenList;
		private LiteTypeElementCollection _TypesList;
		private LiteNamespaceElementCollection _NamespacesList;
		private IElementCollection _GlobalsList;
		public LiteMetaDataNamespaceElement() {
		}
		public LiteMetaDataNamespaceElement(string name) {
			_Name = name;
		}
		/// <summary>
		/// Visits only the children list, which already contains every namespace, type and global,
		/// so the typed lists need no separate pass.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_ChildrenList != null)
				foreach (LiteMetaDataElement child in _ChildrenList)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type contributes only the base data copied above.
			if (!(source is LiteMetaDataNamespaceElement))
				return;
			LiteMetaDataNamespaceElement otherMetaData = (LiteMetaDataNamespaceElement)source;
			_Name = otherMetaData._Name;
			// Only the children list is cloned; each cloned child is routed through AddChild, so the
			// clone's typed lists and its children list hold the same element instances.
			if (otherMetaData._ChildrenList != null) {
				IElementCollection clonedChildren = otherMetaData._ChildrenList.DeepClone(options);
				foreach (LiteElement child in clonedChildren)
					AddChild(child);
			}
		}
		/// <summary>
		/// Reads an element count. When the count is nonzero, one collection-type byte follows and
		/// is consumed so the reader reaches the elements. Then that many elements are read, each
		/// through AddChild, so the typed lists are rebuilt from the children stream.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			Int32 count = reader.ReadInt32();
			if (count != 0)
			{
				Byte collectionType = reader.ReadByte();
			}
			for (Int32 i = 0; i < count; i++)
			{
				LiteElement element = LiteMetaDataElement.Read(reader);
				AddChild(element);
			}
		}
		/// <summary>
		/// The typed lists are not written, because ReadData rebuilds them from the children it
		/// reads back.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			LiteElement.Write(writer, _ChildrenList);
		}
		/// <summary>
		/// The children list is checked without returning, because an element there also sits in
		/// one typed list; the typed lists are then tried in turn, stopping at the first that holds
		/// the element.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_ChildrenList, oldElement)) LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
			if (LiteElementHelper.Contains(_TypesList, oldElement)) {
				LiteElementHelper.Replace(_TypesList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_NamespacesList, oldElement)) {
				LiteElementHelper.Replace(_NamespacesList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_GlobalsList, oldElement)) {
				LiteElementHelper.Replace(_GlobalsList, oldElement, newElement);
				return;
			}
		}
		/// <summary>
		/// A null type, or one that is not a LiteElement, is ignored; otherwise the same instance
		/// goes into both the types list and the children list.
		/// </summary>
		public void AddType(ITypeElement type) {
			if (type == null)
				return;
			LiteElement element = type as LiteElement;
			if (element != null) {
				LiteElementHelper.AddElement(this, TypesList, element);
				LiteElementHelper.AddElement(this, ChildrenList, element);
			}
		}
		public void RemoveType(ITypeElement type) {
			LiteElement element = type as LiteElement;
			if (element != null) {
				LiteElementHelper.RemoveElement(_TypesList, element);
				LiteElementHelper.RemoveElement(_ChildrenList, element);
			}
		}
		/// <summary>
		/// As with AddType, a namespace that is not a LiteElement, including null, is dropped
		/// without error.
		/// </summary>
		public void AddNamespace(INamespaceElement aNamespace) {
			LiteElement element = aNamespace as LiteElement;
			if (element != null) {
				LiteElementHelper.AddElement(this, NamespacesList, element);
				LiteElementHelper.AddElement(this, ChildrenList, element);
			}
		}
		public void RemoveNamespace(INamespaceElement aNamespace) {
			LiteElement element = aNamespace as LiteElement;
			if (element != null) {
				LiteElementHelper.RemoveElement(_NamespacesList, element);
				LiteElementHelper.RemoveElement(_ChildrenList, element);
			}
		}
		/// <summary>
		/// Unlike types and namespaces, a global is taken as a LiteElement directly, so any
		/// non-null element is accepted here even if it is not a member.
		/// </summary>
		public void AddGlobal(LiteElement global) {
			if(global == null)
				return;
			LiteElementHelper.AddElement(this, GlobalsList, global);
			LiteElementHelper.AddElement(this, ChildrenList, global);
		}
		public void RemoveGlobal(LiteElement global) {
			LiteElementHelper.RemoveElement(_GlobalsList, global);
			LiteElementHelper.RemoveElement(_ChildrenList, global);
		}
		/// <summary>
		/// Namespace is tested before type, so an element implementing both is filed as a
		/// namespace. An element that is none of namespace, type or member is not stored at all, so
		/// it is also absent from serialization and from clones.
		/// </summary>
		public override void AddChild(LiteElement element) {
			if (element is INamespaceElement)
				AddNamespace(element as INamespaceElement);
			else if (element is ITypeElement)
				AddType(element as ITypeElement);
			else if (element is IMemberElement)
				AddGlobal(element);
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataNamespaceElement clone = new LiteMetaDataNamespaceElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#region Private
		/// <summary>
		/// Creates the list on first use; the Add methods go through these properties, while
		/// read-only members use the fields directly to avoid allocating.
		/// </summary>
		IElementCollection ChildrenList {
			get {
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		LiteTypeElementCollection TypesList {
			get {
				if (_TypesList == null)
					_TypesList = new LiteTypeElementCollection();
				return _TypesList;
			}
		}
		LiteNamespaceElementCollection NamespacesList {
			get {
				if (_NamespacesList == null)
					_NamespacesList = new LiteNamespaceElementCollection();
				return _NamespacesList;
			}
		}
		IElementCollection GlobalsList {
			get {
				if (_GlobalsList == null)
					_GlobalsList = new IElementCollection();
				return _GlobalsList;
			}
		}
		#endregion
		#region Public
		/// <summary>
		/// Returns a shared empty collection until the first child is added, so reading never
		/// allocates the list.
		/// </summary>
		public override IElementCollection CodeChildren {
			get
			{
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}		
		}
		public override string Name { get { return _Name; } set { _Name = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Namespace; } }
		public override int ImageIndex { get { return 32; } }
		/// <summary>
		/// Like CodeChildren, Namespaces and Types fall back to shared empty collections while the
		/// backing list is still null.
		/// </summary>
		public INamespaceElementCollection Namespaces { get { return _NamespacesList == null ? (INamespaceElementCollection)EmptyLiteElements.EmptyINamespaceElementCollection : (INamespaceElementCollection)_NamespacesList; } }
		public ITypeElementCollection Types { get { return _TypesList == null ? (ITypeElementCollection)EmptyLiteElements.EmptyITypeElementCollection : (ITypeElementCollection)_TypesList; } }
		/// <summary>
		/// Yields nothing when no namespace has been added; as an iterator it reads the list only
		/// when enumerated, so it sees the list as it is at that moment.
		/// </summary>
		public IEnumerable<IElement> AllNamespaces {
			get
			{
				if (_NamespacesList != null)
					foreach (LiteMetaDataElement child in _NamespacesList)
						yield return child;
			}
		}
		public IEnumerable<IElement> AllTypes {
			get
			{
				if (_TypesList != null)
					foreach (LiteMetaDataElement child in _TypesList)
						yield return child;
			}
		}		
		public IElementCollection Globals {
			get {
				if (_GlobalsList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				else
					return _GlobalsList;
			}
		}
		#endregion
	}
}
