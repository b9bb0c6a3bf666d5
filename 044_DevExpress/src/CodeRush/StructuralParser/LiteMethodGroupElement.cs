/*
 * Models a method group as a member element holding its own list of member elements, which is
 * created only when the first member is added or the list is cleared. Visitors, child enumeration,
 * cloning and binary serialization each handle the base element's data first and then this list.
 * Reading Elements before any member is added returns an empty collection from EmptyLiteElements
 * and does not create the list. ReadData and WriteData must keep the same order: base data, then
 * members.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteMethodGroupElement : LiteMemberElement, IMethodGroupElement {
		LiteMemberElementCollection _ElementsList;
		public LiteMethodGroupElement() { }
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_ElementsList != null)
				LiteModelUtils.VisitNodeList(_ElementsList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren() => base.GetAllChildren();
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_ElementsList != null)
				foreach (IElement child in _ElementsList)
					yield return child;
		}
		/// <summary>
		/// A null source changes nothing, and a source of another type copies only base data. A
		/// source without a list leaves this element's current list in place.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMethodGroupElement))
				return;
			LiteMethodGroupElement src = (LiteMethodGroupElement)source;
			if (src._ElementsList != null)
				_ElementsList = src._ElementsList.DeepClone(options) as LiteMemberElementCollection;
		}
		public void AddElement(IMemberElement element) {
			if (element == null)
				return;
			ElementsList.Add(element);
		}
		public void AddElements(LiteMemberElementCollection elements) {
			if (elements == null)
				return;
			foreach (IMemberElement element in elements)
				AddElement(element);
		}
		/// <summary>
		/// Items that are not IMemberElement are skipped without error.
		/// </summary>
		public void AddElements(IElementCollection elements) {
			if (elements == null)
				return;
			foreach (IElement element in elements) {
				IMemberElement member = element as IMemberElement;
				if (member != null)
					AddElement(member);
			}
		}
		public void SetElements(LiteMemberElementCollection elements) {
			// Clear runs before the null check in AddElements, so passing null empties the group.
			ElementsList.Clear();
			AddElements(elements);
		}
		/// <summary>
		/// With no list yet, there is nothing to remove, so no list is created.
		/// </summary>
		public void RemoveElement(IMemberElement element) {
			if (_ElementsList == null)
				return;
			_ElementsList.Remove(element);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadMemberElements<LiteMemberElementCollection>(ref _ElementsList, reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, (ISerializableCollection)_ElementsList);
		}
		/// <summary>
		/// Members that add or clear go through this property so the list exists before they use
		/// it.
		/// </summary>
		LiteMemberElementCollection ElementsList {
			get {
				if (_ElementsList == null)
					_ElementsList = new LiteMemberElementCollection();
				return _ElementsList;
			}
		}
		public override LanguageElementType ElementType => LanguageElementType.MethodGroup;
		public override int ImageIndex => 30;
		public IMemberElementCollection Elements {
			get {
				if (_ElementsList == null)
					return EmptyLiteElements.EmptyIMemberElementCollection;
				return _ElementsList;
			}
			set {
				// A value of any other collection type becomes null here and just clears the
				// members.
				SetElements(value as LiteMemberElementCollection);
			}
		}
	}
}
