/*
 * Represents a try statement whose children all live in one list that is created only when first
 * needed. Adding, replacing, visiting and enumerating children all work on that list. Cloning
 * deep-copies the list, and serialization writes it after the base data and reads it back in the
 * same order. CodeChildren hands out a shared empty collection while no list exists, so reading
 * children never allocates one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteTryStatement : LiteStatement, ITryStatement
    {
        #region Runtime Data
        /// <summary>
        /// Stays null until a child is added, a clone copies a list, or ReadData fills it.
        /// </summary>
        private IElementCollection _ChildrenList;
        #endregion
        public LiteTryStatement()
            : base()
        {
        }
        protected override void Accept(IElementVisitor visitor)
        {
            // Only the children are visited; base.Accept is not called here.
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        #region Overriden LiteElement Methods
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
            {
                foreach (IElement element in (NodeList)_ChildrenList)
                    yield return element;
            }
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteTryStatement))
                return;
            LiteTryStatement sourceObj = (LiteTryStatement)source;

            if (sourceObj._ChildrenList != null)
            {
                // The list is deep-cloned with the same options and then passed to SetParent, so
                // the copies are attached to this statement.
                _ChildrenList = sourceObj._ChildrenList.DeepClone(options);
                SetParent((NodeList)_ChildrenList);
            }
        }
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            // Goes through the ChildrenList property so the list is created on the first add.
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // An old element that is not in the list leaves the statement unchanged.
            if (LiteElementHelper.Contains((NodeList)_ChildrenList, oldElement))
                LiteElementHelper.Replace((NodeList)_ChildrenList, oldElement, newElement);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteTryStatement newObject = new LiteTryStatement();
            newObject.CloneDataFrom(this, options);
            return newObject;
        }
        #endregion
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Passes the field by ref so ReadElements can assign the list it reads.
            ReadElements(ref _ChildrenList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _ChildrenList);
        }
        #region Logical Children
        IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null) _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        #endregion
       #region Properties
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.TryStatement; } }
        public override int ImageIndex { get { return 52; } }
        #endregion
    }
}
