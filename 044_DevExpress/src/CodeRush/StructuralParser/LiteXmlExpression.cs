/*
 * Represents an XML expression whose content is a list of child elements. AddChild creates the
 * list on first use and attaches each element to this node. CodeChildren exposes the list, or a
 * shared empty collection when nothing was added. Visiting, child enumeration, replacement,
 * cloning and binary reading and writing all work on that same list. Resolve defers to the
 * resolver passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteXmlExpression : LiteExpression, IXmlExpression
    {
        /// <summary>
        /// Null until the first AddChild, and every method checks for null before using it.
        /// </summary>
        IElementCollection _ChildrenList;
        public LiteXmlExpression()
        {
        }
        /// <summary>
        /// Deep-clones the child list and attaches it to this element, so the copy owns separate
        /// children; when the source has no list, this element's list is left as it was.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteXmlExpression))
                return;
            LiteXmlExpression sourceExpression = (LiteXmlExpression)source;
            if (sourceExpression._ChildrenList != null)
            {
                _ChildrenList = sourceExpression._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (IElement node in _ChildrenList)
                    yield return node;
        }
        /// <summary>
        /// Null elements are ignored; others are appended in call order, which visiting and
        /// enumeration later follow.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        /// <summary>
        /// Only elements found in the child list are replaced; otherwise nothing changes.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        /// <summary>
        /// A null resolver gives null; otherwise the resolver decides the result for this element.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteXmlExpression result = new LiteXmlExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Reads the child list right after the base data, the same order WriteData uses.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            ReadElements(ref _ChildrenList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _ChildrenList);
        }
        private IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        #region Properties
        /// <summary>
        /// Returns the live list once it exists, so callers see later additions; before any
        /// AddChild it returns the shared empty collection.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ObjectInitializerExpression; }
        }
        public override int ImageIndex
        {
            get { return 18; }
        }
        #endregion
    }
}
