using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser {
    /// <summary>
    /// Represents the handler for specific exception.
    /// </summary>
    [Serializable]
    class LiteCatchStatement : LiteConditionalStatement, ICatchStatement
    {
        LiteElement _ExceptionVariable;

        LiteElement _Condition;

        IElementCollection _ChildrenList;
        ///<summary> Initializes a new instance of the LiteCatchStatement class. </summary>
        public LiteCatchStatement() : base() { }

        ///<summary> Initializes a new instance of the LiteCatchStatement class. </summary>
        public LiteCatchStatement(LiteElement exceptionVariable)
            : this() {
            SetExceptionVariable(exceptionVariable);
        }

        /// <summary>
        ///Accept method is used to implement the "Visitor" pattern.
        ///See "Design Patterns" by Gamma, Helm, Johnson, Vlissides - AddisonWesley.
        ///</summary>
        protected override void Accept(IElementVisitor visitor) {
            if (_ExceptionVariable != null)
                visitor.Visit(_ExceptionVariable);
            if(_Condition != null)
				visitor.Visit(_Condition);
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        /// <summary>
        /// Returns all the children objects of the node.
        /// If a node has no children, it should return EmptyLiteElements.EmptyIEnumerable.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren() {
            if (this._ExceptionVariable != null)
                yield return _ExceptionVariable;
            // The condition comes after the variable and before the body, matching the visit order
            // in Accept.
            if (this._Condition != null)
                yield return _Condition;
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
            // Any other source type gives only the base data; the variable, condition and children
            // are left untouched.
            if (!(source is LiteCatchStatement))
                return;
            LiteCatchStatement src = (LiteCatchStatement)source;
            // Each part is cloned only when present; a missing part in the source leaves this
            // node's own value in place.
            if (src._ExceptionVariable != null)
                SetExceptionVariable(src._ExceptionVariable.Clone(options));
            if (src._Condition != null)
                SetCondition(src._Condition.Clone(options));
            if (src._ChildrenList != null) {
                // Deep clone plus reparenting keeps the copied statements owned by the clone
                // rather than the source.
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
            // Execution continues after this match, so the same element is also compared with the
            // condition and the children; only a condition match returns early.
            if (_ExceptionVariable == oldElement)
                SetExceptionVariable(newElement);
            if (_Condition == oldElement) {
                SetCondition(newElement);
                return;
            }
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        /// <summary>
        /// Built lazily by AddChild; the field stays null until then, and the null checks in this
        /// class rely on that.
        /// </summary>
        IElementCollection ChildrenList {
            get {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        ///<summary> Sets the exception variable associated with this block. </summary>
        public void SetExceptionVariable(LiteElement variable) {
            _ExceptionVariable = variable;
            if (_ExceptionVariable != null)
                _ExceptionVariable.SetParent(this);
        }
        ///<summary> Sets the condition associated with this block. </summary>
        public void SetCondition(LiteElement condition) {
            // Passing null removes the condition; a non-null value is made a child of this node.
            _Condition = condition;
            if (_Condition != null)
                _Condition.SetParent(this);
        }
        #region ICatchStatement implementations
        public IElement ExceptionVariable { get { return this._ExceptionVariable; } }
        public IElement Condition { get { return this._Condition; } }
        ///<summary>
        ///Clones an element, with its subtree.
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteCatchStatement clone = new LiteCatchStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        ///<summary>Reads the element's outline data from a Binary stream.</summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            // Must read in the same order WriteData writes: variable, condition, then children;
            // base data comes first on both sides.
            SetExceptionVariable(Read(reader, FirstSourceFile));
            SetCondition(Read(reader, FirstSourceFile));
            ReadElements(ref _ChildrenList, reader, FirstSourceFile);
        }
        ///<summary>Writes the element's outline data to a Binary stream.</summary>
        public override void WriteData(BinaryWriter writer) {
            // This order is the cache layout and must stay in step with ReadData.
            base.WriteData(writer);
            Write(writer, _ExceptionVariable);
            Write(writer, _Condition);
            Write(writer, _ChildrenList);
        }

        /// <summary>
        /// Returns code constructs that are contained within this element (children).
        /// </summary>
        public override IElementCollection CodeChildren {
            get { return this._ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
        }
        /// <summary>
        /// A LanguageElementType (kind) to which this element belongs.
        /// </summary>
        public override LanguageElementType ElementType { get { return LanguageElementType.CatchStatement; } }
        /// <summary>
        /// May be used when an element has a default visualization.
        /// </summary>
        public override int ImageIndex { get { return 23; } }
        /// <summary>
        /// A catch always closes the block before it, so it is never a standalone statement.
        /// </summary>
        public override bool CompletesPrevious { get { return true; } }
        #endregion
    }
}
