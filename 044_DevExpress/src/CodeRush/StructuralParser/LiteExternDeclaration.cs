/*
 * Represents an extern declaration: a name, a flag read and written as HasBrackets, and a lazily
 * created list of child elements exposed as CodeChildren. Children are added with AddChild through
 * LiteElementHelper, with this declaration as owner, and ReplaceChild swaps one only if it is
 * present. Clone creates a new LiteExternDeclaration and fills it through CloneDataFrom, which
 * copies the name and flag and deep-clones the children. WriteData emits base data, then the
 * children, then the flag, and ReadData reads in that same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteExternDeclaration : LitePartialElement, IExternDeclaration
    {
        #region Data
        private string _Name;
        private bool _HasBrackets;
        private IElementCollection _ChildrenList;
        #endregion

        #region Children
        /// <summary>
        /// Allocates the list on first AddChild; other readers test the field for null instead.
        /// </summary>
        IElementCollection ChildrenList { get { if (_ChildrenList == null) { _ChildrenList = new IElementCollection(); } return _ChildrenList; } }
        /// <summary>
        /// Returns a shared empty collection rather than creating a list, so querying children
        /// never allocates.
        /// </summary>
        public override IElementCollection CodeChildren { get { if (_ChildrenList == null) { return EmptyLiteElements.EmptyIElementCollection; } return _ChildrenList; } }
        #endregion

        #region Constructors
        public LiteExternDeclaration()
        {
        }
        #endregion

        #region Traversal
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (IElement element in _ChildrenList)
                    yield return element;
        }
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            var result = new LiteExternDeclaration();
            result.CloneDataFrom(this, options);
            return result;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // Other element types supply only the base data copied above.
            if (!(source is LiteExternDeclaration))
                return;
            LiteExternDeclaration extern_declaration = (LiteExternDeclaration)source;
            if (extern_declaration == null)
                return;
            _Name = extern_declaration._Name;
            _HasBrackets = extern_declaration._HasBrackets;
            if (extern_declaration._ChildrenList != null)
            {
                // The children are deep-cloned with the given options and the copy is then passed
                // to SetParent with this declaration.
                _ChildrenList = extern_declaration._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }
        #endregion

        #region Change Management
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        #endregion

        #region Read/Write
        /// <summary>
        /// Children are written before the flag; ReadData must read in this exact order.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _ChildrenList);
            writer.Write(_HasBrackets);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // FirstFile is converted with as, so null is passed when it is not a SourceFile.
            ReadElements(ref _ChildrenList, reader, FirstFile as SourceFile);
            _HasBrackets = reader.ReadBoolean();
        }
        #endregion

        #region Simple Properties
        public override LanguageElementType ElementType { get { return LanguageElementType.ExternDeclaration; } }
        public override int ImageIndex { get { return 7; } }
        /// <summary>
        /// Name is held in this class's own field, and CloneDataFrom copies that field directly.
        /// </summary>
        public override string Name { get { return _Name; } set { _Name = value; } }
        public bool HasBrackets { get { return _HasBrackets; } set { _HasBrackets = value; } }
        #endregion
    }
}
