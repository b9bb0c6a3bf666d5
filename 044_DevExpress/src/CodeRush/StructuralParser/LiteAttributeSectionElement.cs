/*
 * Represents an attribute section in the lightweight syntax tree: a flag read and written as
 * HasTargetNode plus a list of attribute child elements that is created only when first written
 * to. Attributes are added through AddAttribute, AddAttributes or SetAttributes, which route them
 * through LiteElementHelper with this section as owner. Traversal, child enumeration and the
 * Attributes getter read the backing field directly, so they never allocate the list. Binary
 * ReadData and WriteData must keep the same field order: base data, then the flag, then the
 * attribute list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteAttributeSectionElement : LiteSolidElement, IAttributeSectionElement
    {
        #region Data
        private bool _HasTargetNode;
        private LiteAttributeElementCollection _AttributeList;
        #endregion

        #region Children
        /// <summary>
        /// Lazily creates the collection on first access; only the mutating methods use it, so a
        /// section that never receives attributes keeps a null field.
        /// </summary>
        LiteAttributeElementCollection AttributeList { get { if (_AttributeList == null) { _AttributeList = new LiteAttributeElementCollection(); } return _AttributeList; } }
        #endregion

        #region Clone
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of any other element type contributes only the base data copied above.
            if (!(source is LiteAttributeSectionElement))
                return;
            LiteAttributeSectionElement lite = (LiteAttributeSectionElement)source;
            _HasTargetNode = lite._HasTargetNode;
            if (lite._AttributeList != null)
            {
                // The source list is deep-cloned with the same options, and the copy is then
                // passed to SetParent with this section.
                _AttributeList = lite._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
                SetParent(_AttributeList);
            }
        }
        #endregion

        #region Traversal
        protected override void Accept(IElementVisitor visitor)
        {
            // Nothing is visited when no attribute was ever added.
            if (_AttributeList != null)
                LiteModelUtils.VisitNodeList(_AttributeList, visitor);
        }
        /// <summary>
        /// Lazy iterator; it yields nothing while the list is null.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_AttributeList != null)
                foreach (IElement element in _AttributeList)
                    yield return element;
        }
        #endregion

        #region Change Management
        public void AddAttribute(LiteAttributeElement attr)
        {
            if (attr == null)
                return;
            LiteElementHelper.AddElement(this, AttributeList, attr);
        }
        public void AddAttributes(LiteAttributeElementCollection attributes)
        {
            if (attributes == null)
                return;
            LiteElementHelper.AddElements(this, AttributeList, attributes);
        }
        /// <summary>
        /// Clearing goes through AttributeList, so it creates an empty list if none exists; passing
        /// null then leaves the section with no attributes, because AddAttributes returns early on
        /// null.
        /// </summary>
        public void SetAttributes(LiteAttributeElementCollection attributes)
        {
            AttributeList.Clear();
            AddAttributes(attributes);
        }

        /// <summary>
        /// Replacement happens only when oldElement is found in the attribute list; otherwise the
        /// call does nothing.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_AttributeList, oldElement))
                LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
        }
        #endregion

        #region Read/Write
        /// <summary>
        /// Must read in exactly the order WriteData writes: base data, the boolean flag, then the
        /// attribute elements.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            _HasTargetNode = reader.ReadBoolean();
            ReadElements(ref _AttributeList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write(_HasTargetNode);
            Write(writer, _AttributeList);
        }
        #endregion

        #region Public Properties
        public bool HasTargetNode { get { return _HasTargetNode; } set { _HasTargetNode = value; } }
        /// <summary>
        /// The getter returns a shared empty collection instead of null when no list exists; the
        /// setter casts with as, so a value of another collection type arrives as null and just
        /// clears the attributes.
        /// </summary>
        public IAttributeElementCollection Attributes 
        {
            get
            {
                if (_AttributeList == null)
                    return EmptyLiteElements.EmptyIAttributeElementCollection;
                return _AttributeList;
            }
            set
            {
                SetAttributes(value as LiteAttributeElementCollection);
            }
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.AttributeSection; } }
        #endregion

        #region Simple Properties
        public override int ImageIndex { get { return 71; } }
        #endregion

        #region Constructors
        public LiteAttributeSectionElement()
        {
        }
        #endregion
    }
}
