using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser {
    /// <summary>
    /// Represents a case entry in a switch.
    /// </summary>
    /// <remarks>
    /// <para>This class represents a case entry in a switch such as the VB Case Part or the C#
    /// case statement. It is only used with switch like structures.
    /// </para>
    /// </remarks>
    [Serializable]
    class LiteCaseStatement : LiteStatement, ICaseStatement
    {
        bool _IsDefault;

        LiteExpression _Expression;

        LiteCaseClausesList _CaseClausesList;

        IElementCollection _ChildrenList;

        ///<summary> Initializes a new instance of the LiteCaseStatement class. </summary>
        public LiteCaseStatement() : base() { }

        ///<summary> Initializes a new instance of the LiteCaseStatement class. </summary>
        ///<param name="expression">An <see cref="LiteExpression"/> that should be evaluated in this block.</param>
        public LiteCaseStatement(LiteExpression expression)
            : this() {
            SetExpression(expression);
        }

        ///<summary> Initializes a new instance of the LiteCaseStatement class. </summary>
        ///<param name="clausesList">An <see cref="LiteCaseClausesList"/> that represents a collection of clauses that can trigger this block.</param>
        public LiteCaseStatement(LiteCaseClausesList clausesList)
            : this() {
            SetCaseClauses(clausesList);
        }

        /// <summary>
        ///Accept method is used to implement the "Visitor" pattern.
        ///See "Design Patterns" by Gamma, Helm, Johnson, Vlissides - AddisonWesley.
        ///</summary>
        protected override void Accept(IElementVisitor visitor) {
            if (_Expression != null)
                visitor.Visit(_Expression);
            if (_CaseClausesList != null)
                visitor.Visit(_CaseClausesList);
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        /// <summary>
        /// Returns all the children objects of the node.
        /// If a node has no children, it should return EmptyLiteElements.EmptyIEnumerable.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren() {
            if (_Expression != null)
                yield return _Expression;
            // Clauses are yielded one by one, not as the list itself, so callers see each clause
            // as a direct child, while Accept visits the list as one node.
            if (_CaseClausesList != null)
                if (_CaseClausesList.Clauses != null)
                    foreach (IElement element in _CaseClausesList.Clauses)
                        yield return element;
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
            // A source of another statement type contributes only the base data; the case-specific
            // fields keep their current values.
            if (!(source is LiteCaseStatement))
                return;
            LiteCaseStatement src = (LiteCaseStatement)source;
            // The default flag is copied before the expression and clauses; it is plain data and
            // needs no parent fix-up.
            this._IsDefault = src._IsDefault;
            if (src._Expression != null)
                SetExpression(src._Expression.Clone(options) as LiteExpression);
            if (src._CaseClausesList != null)
                SetCaseClauses(src._CaseClausesList.Clone(options) as LiteCaseClausesList);
            if (src._ChildrenList != null) {
                // The children are deep-cloned and reparented to this node, so edits to the clone
                // never reach the source tree.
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
            // No return after this branch, so the same element is also checked against the clauses
            // and the children; only a clause match stops the search.
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
            if (_CaseClausesList == oldElement) {
                SetCaseClauses(newElement as LiteCaseClausesList);
                return;
            }
            // Contains and Replace receive the raw field, which is null when no child was ever
            // added.
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        /// <summary>
        /// Created on first use so nodes without statements carry no empty collection; readers
        /// elsewhere test the field for null instead.
        /// </summary>
        IElementCollection ChildrenList {
            get {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        ///<summary> Sets the expression associated with this block. </summary>
        public void SetExpression(LiteExpression expression) {
            // Null is accepted and clears the expression; only a non-null value is reparented.
            _Expression = expression;
            if (_Expression != null)
                _Expression.SetParent(this);
        }
        ///<summary> Sets a collection of clauses associated with this block. </summary>
        public void SetCaseClauses(LiteCaseClausesList clausesList) {
            _CaseClausesList = clausesList;
            if (_CaseClausesList != null)
                _CaseClausesList.SetParent(this);
        }
        #region ICaseStatement implementations
        ///<summary>
        ///Clones an element, with its subtree.
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteCaseStatement clone = new LiteCaseStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        ///<summary>Reads the element's outline data from a Binary stream.</summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            _IsDefault = reader.ReadBoolean();
            // The read order must mirror WriteData exactly: flag, expression, clauses, then
            // children; reordering either side corrupts every cached outline that follows.
            SetExpression((LiteExpression)Read(reader, FirstSourceFile));
            SetCaseClauses((LiteCaseClausesList)Read(reader, FirstSourceFile));
            ReadElements(ref _ChildrenList, reader, FirstSourceFile);
        }
        ///<summary>Writes the element's outline data to a Binary stream.</summary>
        public override void WriteData(BinaryWriter writer) {
            // Field order here is the cache format; any change must be matched in ReadData, and
            // existing caches written in the old order become unreadable.
            base.WriteData(writer);
            writer.Write(_IsDefault);
            Write(writer, _Expression);
            Write(writer, _CaseClausesList);
            Write(writer, _ChildrenList);
        }
        /// <summary>
        /// Returns code constructs that are contained within this element (children).
        /// </summary>
        public override IElementCollection CodeChildren {
            // Returns the shared empty collection when no children exist, so callers never get
            // null but must not add to the result.
            get { return this._ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
        }
        /// <summary>
        /// A LanguageElementType (kind) to which this element belongs.
        /// </summary>
        public override LanguageElementType ElementType { get { return LanguageElementType.CaseStatement; } }
        /// <summary>
        /// May be used when an element has a default visualization.
        /// </summary>
        public override int ImageIndex { get { return 3; } }
        /// <summary>
        /// The flag is stored, cloned and cached, but nothing here ties it to whether an expression
        /// or clauses are present.
        /// </summary>
        public bool IsDefault {
            get { return _IsDefault; }
            set { _IsDefault = value; }
        }

        public IExpression Expression { get { return this._Expression; } }
        public ICaseClausesList CaseClauses { get { return this._CaseClausesList; } }
        #endregion
    }
}
