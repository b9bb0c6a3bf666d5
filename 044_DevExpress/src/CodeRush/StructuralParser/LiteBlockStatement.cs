/*
 * Represents a block statement: a text range plus a lazily created list of child elements of any
 * kind. Children enter through AddChild, which passes them to LiteElementHelper with the block as
 * owner, and ReplaceChild swaps one only if it is already in the list. Clone builds a fresh
 * LiteBlockStatement and fills it with CloneDataFrom, which copies the range through its Clone
 * method and deep-clones the children. Serialization writes base data, the range, then the
 * children, and ReadData reads them back in that same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteBlockStatement : LiteStatement, IBlockStatement
    {
        #region Data
        private TextRange _Range;
        private IElementCollection _ChildrenList;
        #endregion

        #region Children
        /// <summary>
        /// Created on first use by AddChild; reading paths check the field for null instead, so
        /// they never allocate.
        /// </summary>
        IElementCollection ChildrenList { get { if (_ChildrenList == null) { _ChildrenList = new IElementCollection(); } return _ChildrenList; } }
        #endregion

        #region Public Properties
        public TextRange Range { get { return _Range; } set { _Range = value; } }
        #endregion

        #region Read / Write Data
        /// <summary>
        /// The order here, range before children, must match ReadData exactly or the stream will be
        /// misread.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            WriteRange(writer, _Range);
            Write(writer, _ChildrenList);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            _Range = ReadRange(reader);
            ReadElements(ref _ChildrenList, reader, FirstSourceFile);
        }
        #endregion

        #region Traversal
        /// <summary>
        /// Blocks with no children visit nothing.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        #endregion

        #region GetAllChildren
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (IElement element in _ChildrenList)
                    yield return element;
        }
        #endregion

        #region AddChild
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        #endregion

        #region ReplaceChild
        /// <summary>
        /// Does nothing when oldElement is not one of this block's children.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        #endregion

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // Other element types supply only the base data copied above.
            if (!(source is LiteBlockStatement))
                return;

            LiteBlockStatement block = (LiteBlockStatement)source;
            _Range = block._Range.Clone();
            if (block._ChildrenList != null)
            {
                // The children are deep-cloned with the caller's options and the copy is then
                // passed to SetParent with this block.
                _ChildrenList = block._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }

        /// <summary>
        /// Creates an empty instance of this exact type first, so CloneDataFrom's type check passes
        /// and the block-specific data is copied.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteBlockStatement result = new LiteBlockStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        #region Simple Properties
        public override LanguageElementType ElementType { get { return LanguageElementType.BlockStatement; } }
        public override int ImageIndex { get { return 7; } }
        #endregion
    }
}
