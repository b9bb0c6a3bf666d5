/*
 * Represents a do loop as a lite syntax node made of an optional condition expression and a body
 * collection that is created lazily. Each part is attached to this node as parent whenever it is
 * set, cloned or read. Accept and GetAllChildren both cover the body before the condition.
 * ReadData and WriteData must handle the base data, then the condition, then the body, in the same
 * order on both sides.
 */
namespace DevExpress.CodeRush.StructuralParser {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;

    [Serializable]
    class LiteDoStatement : LiteStatement, IDoStatement {
        /// <summary>
        /// Null until SetCondition receives an expression, so every read of it is null-checked.
        /// </summary>
        LiteExpression _Condition;
        /// <summary>
        /// Stays null until AddChild, cloning or ReadData fills it, so an empty loop body needs no
        /// allocation.
        /// </summary>
        IElementCollection _ChildrenList;
        public LiteDoStatement() { }
        public LiteDoStatement(LiteExpression condition) { SetCondition(condition); }

        protected override void Accept(IElementVisitor visitor) {
            if(_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
            if(_Condition != null)
                visitor.Visit(_Condition);
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            if(_ChildrenList != null)
                foreach(IElement element in _ChildrenList)
                    yield return element;
            if(_Condition != null)
                yield return _Condition;
        }
        /// <summary>
        /// A null source copies nothing, and a source of another type copies only the base data.
        /// The cloned parts are reparented here, so the copy holds no child of the source.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is LiteDoStatement))
                return;
            LiteDoStatement liteSource = (LiteDoStatement)source;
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
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        /// <summary>
        /// A newElement that is not a LiteExpression sets the condition to null. An oldElement
        /// found in neither place changes nothing.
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
        /// <summary>
        /// EditorBrowsable Never hides Clone from IntelliSense. The method builds an empty instance
        /// and lets CloneDataFrom fill it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteDoStatement result = new LiteDoStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        IElementCollection ChildrenList {
            get {
                if(_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        /// <summary>
        /// Reads must follow WriteData's order: base data, then the condition, then the body.
        /// </summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            SetCondition((LiteExpression)Read(reader, FirstSourceFile));
            this.ReadElements(ref _ChildrenList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            Write(writer, _Condition);
            Write(writer, _ChildrenList);
        }

        public override IElementCollection CodeChildren {
            get {
                if(_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        #region IDoStatement Members
        public IExpression Condition { get { return _Condition; } }
        #endregion
        public override LanguageElementType ElementType { get { return LanguageElementType.DoStatement; } }
        public override int ImageIndex { get { return 13; } }
    }
}
