/*
 * Represents an else branch whose statements are kept in a lazily created element collection.
 * AddChild allocates the collection through ChildrenList, while CodeChildren, visiting and child
 * enumeration treat a missing collection as empty without allocating. Cloning deep-copies the
 * children, and serialization writes the base data followed by the collection, which ReadData
 * reads back in the same order. It always reports CompletesPrevious as true.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteElseStatement : LiteConditionalStatement, IElseStatement
    {
        private IElementCollection _ChildrenList;
        public LiteElseStatement()
            : base()
        {
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (IElement item in _ChildrenList)
                    yield return item;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);
            // A source of another type supplies only base data, leaving the children list null.
            if (!(source is LiteElseStatement))
                return;

            var src = source as LiteElseStatement;
            if (src._ChildrenList != null)
            {
                // The children are deep-cloned rather than shared with the source, then passed to
                // SetParent.
                _ChildrenList = src._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }
        public override void AddChild(LiteElement element)
        {
            // Null returns before ChildrenList is touched, so adding null never creates an empty
            // collection.
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Only an oldElement found in the collection is replaced; otherwise the call does
            // nothing.
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            var clone = new LiteElseStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Reads the collection through ref to match the single Write after the base data in
            // WriteData.
            ReadElements<IElementCollection>(ref _ChildrenList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _ChildrenList);
        }

        #region Helpers
        private IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        #endregion

        public override IElementCollection CodeChildren
        {
            get
            {
                // Returns a shared empty collection, so callers need no null check and reading
                // allocates nothing.
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ElseStatement; }
        }
        public override int ImageIndex
        {
            get { return 14; }
        }
        public override bool CompletesPrevious
        {
            get
            {
                return true;
            }
        }
    }
}
