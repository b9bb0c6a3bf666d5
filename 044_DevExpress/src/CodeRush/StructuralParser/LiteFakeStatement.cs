/*
 * A placeholder statement whose only content is a lazily created list of child elements. Children
 * enter through AddChild or InsertChild, which both go through the ChildList property so the list
 * exists once a child arrives, and each accepted child gets this statement as its parent.
 * Visiting, enumeration and CodeChildren read the backing field directly, so a statement with no
 * children never allocates a list and reports a shared empty collection. WriteData emits the base
 * data and then the child list, and ReadData reads them back in that order.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteFakeStatement : LiteStatement, IFakeStatement {
		IElementCollection _ChildList;
		public LiteFakeStatement() {
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_ChildList != null)
				LiteModelUtils.VisitNodeList(_ChildList, visitor);
		}
		/// <summary>
		/// Like AddChild, this creates the list for the first child; a child that is not a
		/// LiteElement is silently dropped.
		/// </summary>
		protected override void InsertChild(int index, IElement child) {
			LiteElement element = child as LiteElement;
			if (element == null)
				return;
			ChildList.Insert(index, element);
			element.SetParent(this);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_ChildList != null)
				foreach (IElement child in _ChildList)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// If the source is another kind of element, only the base data is copied.
			if (!(source is LiteFakeStatement))
				return;
			LiteFakeStatement sourceFake = (LiteFakeStatement)source;
			if (sourceFake._ChildList != null) {
				_ChildList = sourceFake._ChildList.DeepClone(options);
				// The cloned list is passed to SetParent so that its elements belong to this
				// statement rather than to the source.
				SetParent(_ChildList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// A replacement happens only when oldElement is already one of the children.
			if (LiteElementHelper.Contains(_ChildList, oldElement))
				LiteElementHelper.Replace(_ChildList, oldElement, newElement);
		}
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildList, element);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteFakeStatement clone = new LiteFakeStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			ReadElements(ref _ChildList, reader, FirstSourceFile);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _ChildList);
		}
		IElementCollection ChildList {
			get {
				// Creating the list only when it is first needed keeps childless statements free
				// of an allocation.
				if (_ChildList == null)
					_ChildList = new IElementCollection();
				return _ChildList;
			}
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.FakeStatement; } }
		public override int ImageIndex { get { return 86; } }
		public override IElementCollection CodeChildren {
			get {
				// Returning the shared empty collection avoids allocating a list merely to report
				// that there are no children.
				if (_ChildList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildList;
			}
		}
	}
}
