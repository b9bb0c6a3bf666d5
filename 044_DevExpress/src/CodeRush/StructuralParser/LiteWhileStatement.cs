/*
 * Models a while loop as a lite syntax node holding an optional condition expression and a body
 * collection that exists only once something is added, cloned or read. Accept and GetAllChildren
 * yield the condition before the body, which is the reverse of the do statement. SetCondition and
 * SetParent keep every held part pointing back to this node. ReadData must consume fields in
 * exactly the order WriteData emits them.
 */
namespace DevExpress.CodeRush.StructuralParser {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;

    [Serializable]
    class LiteWhileStatement : LiteStatement, IWhileStatement {
        LiteExpression _Condition;
        IElementCollection _ChildrenList;
        public LiteWhileStatement() { }
        /// <summary>
        /// Going through SetCondition sets the expression's parent, which assigning the field
        /// directly would not do.
        /// </summary>
        public LiteWhileStatement(LiteExpression condition) { SetCondition(condition); }

        protected override void Accept(IElementVisitor visitor) {
            if(_Condition != null)
                visitor.Visit(_Condition);
            if(_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            if(_Condition != null)
                yield return _Condition;
            if(_ChildrenList != null)
                foreach(IElement element in _ChildrenList)
                    yield return element;
        }
        /// <summary>
        /// Exits before base.CloneDataFrom when source is null, and copies only the base data for a
        /// source that is not a while statement. The condition is cloned and the body deep-cloned,
        /// then both are parented to this copy.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is LiteWhileStatement))
                return;
            LiteWhileStatement liteSource = (LiteWhileStatement)source;
            if(liteSource._Condition != null)
                SetCondition(liteSource._Condition.Clone(options) as LiteExpression);
            if(liteSource._ChildrenList != null) {
                _ChildrenList = liteSource._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }
        public override void AddChild(LiteElement element) {
            if(element == null)
                return;
            // ChildrenList creates the collection on first use, and AddElement also receives this
            // node as the owner.
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        /// <summary>
        /// The condition is checked first. A replacement that fails the LiteExpression cast leaves
        /// the condition null, and an element found in neither place leaves the node unchanged.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if(_Condition == oldElement) {
                SetCondition(newElement as LiteExpression);
                return;
            }
            if(LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        public void SetCondition(LiteExpression expression) {
            _Condition = expression;
            if(_Condition != null)
                _Condition.SetParent(this);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteWhileStatement result = new LiteWhileStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            SetCondition((LiteExpression)Read(reader, FirstSourceFile));
            this.ReadElements(ref _ChildrenList, reader, FirstSourceFile);
        }
        /// <summary>
        /// Writes the condition and then the body after the base data, which is the sequence
        /// ReadData expects.
        /// </summary>
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            Write(writer, _Condition);
            Write(writer, _ChildrenList);
        }

        IElementCollection ChildrenList {
            get {
                if(_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        /// <summary>
        /// Returns the empty collection instead of allocating one when there is no body.
        /// </summary>
        public override IElementCollection CodeChildren {
            get {
                if(_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }

        public IExpression Condition { get { return _Condition; } }
        public override LanguageElementType ElementType { get { return LanguageElementType.WhileStatement; } }
        public override int ImageIndex { get { return 55; } }
    }
}
