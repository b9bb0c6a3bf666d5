using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser {
    /// <summary>
    /// Represents the "finally" part of the exception handling structure.
    /// </summary>
    [Serializable]
    class LiteFinallyStatement : LiteStatement, IFinallyStatement
    {
        IElementCollection _ChildrenList;

        ///<summary> Initializes a new instance of the LiteFinallyStatement class. </summary>
        public LiteFinallyStatement() : base() { }
        /// <summary>
        ///Accept method is used to implement the "Visitor" pattern.
        ///See "Design Patterns" by Gamma, Helm, Johnson, Vlissides - AddisonWesley.
        ///</summary>
        protected override void Accept(IElementVisitor visitor) {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        /// <summary>
        /// Returns all the children objects of the node.
        /// If a node has no children, it should return EmptyLiteElements.EmptyIEnumerable.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren() {
            if (_ChildrenList != null) {
                foreach (IElement element in _ChildrenList)
                    yield return element;
            }
        }

        /// <summary>
        ///Clones copies all the data from the source object into this object.
        ///The Clone() method calls this method.
        ///</summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteFinallyStatement))
                return;
            LiteFinallyStatement src = (LiteFinallyStatement)source;
            // With no source children, the clone's own list is left as it is rather than cleared.
            if (src._ChildrenList != null) {
                this._ChildrenList = src._ChildrenList.DeepClone(options);
                SetParent(this._ChildrenList);
            }
        }
        ///<summary>Adds an element child to an existing element.</summary>
        public override void AddChild(LiteElement element) {
            if (element == null)
                return;
            LiteElementHelper.AddElement<LiteElement>(this, ChildrenList, element);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            // The field may be null here because ChildrenList is not used; a replacement never
            // creates the collection.
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        /// <summary>
        /// Lazy creation: the collection exists only once a child is added, so an empty finally
        /// holds null.
        /// </summary>
        IElementCollection ChildrenList {
            get {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        #region IFinallyStatement implementations
        ///<summary>
        ///Clones an element, with its subtree.
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteFinallyStatement clone = new LiteFinallyStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        ///<summary>Reads the element's outline data from a Binary stream.</summary>
        public override void ReadData(BinaryReader reader) {
            // Children are the only data after the base block, matching WriteData.
            base.ReadData(reader);
            ReadElements(ref _ChildrenList, reader, FirstSourceFile);
        }
        ///<summary>Writes the element's outline data to a Binary stream.</summary>
        public override void WriteData(BinaryWriter writer) {
            // The cached layout is base data plus the child list; ReadData must read them in the
            // same order.
            base.WriteData(writer);
            Write(writer, _ChildrenList);
        }
        /// <summary>
        /// Returns code constructs that are contained within this element (children).
        /// </summary>
        public override IElementCollection CodeChildren {
            // Returns the shared empty collection instead of null; callers must not modify it.
            get { return this._ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
        }
        /// <summary>
        /// A LanguageElementType (kind) to which this element belongs.
        /// </summary>
        public override LanguageElementType ElementType { get { return LanguageElementType.FinallyStatement; } }
        /// <summary>
        /// May be used when an element has a default visualization.
        /// </summary>
        public override int ImageIndex { get { return 21; } }
        /// <summary>
        /// A finally always closes the block before it.
        /// </summary>
        public override bool CompletesPrevious { get { return true; } }
        #endregion
    }
}
