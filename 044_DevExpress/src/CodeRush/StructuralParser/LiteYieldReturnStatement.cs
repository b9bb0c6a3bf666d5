/*
 * Models a yield return statement that holds one optional expression, which is its only child for
 * visiting, enumeration and replacement. SetExpression keeps the expression's parent set to this
 * node, and both cloning and reading go through it. Serialization appends the expression after the
 * base yield statement's data, so ReadData and WriteData must stay in step.
 */
namespace DevExpress.CodeRush.StructuralParser {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    [Serializable]
    class LiteYieldReturnStatement : LiteYieldStatement, IYieldReturnStatement {
        LiteExpression _Expression;

        public LiteYieldReturnStatement() { }
        public LiteYieldReturnStatement(LiteExpression expression) { SetExpression(expression); }

        /// <summary>
        /// A null expression clears the field and skips parenting.
        /// </summary>
        protected void SetExpression(LiteExpression expression) {
            _Expression = expression;
            if(_Expression == null) return;
            _Expression.SetParent(this);
        }

        /// <summary>
        /// A null source copies nothing, and a source of another type copies only the base data. A
        /// null source expression leaves this node's expression unchanged.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is LiteYieldReturnStatement))
                return;
            LiteYieldReturnStatement liteSource = (LiteYieldReturnStatement)source;
            if(liteSource._Expression != null)
                SetExpression(liteSource._Expression.Clone(options) as LiteExpression);
        }
        protected override void Accept(IElementVisitor visitor) {
            if(_Expression != null)
                visitor.Visit(_Expression);
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            if(_Expression != null)
                yield return _Expression;
        }
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteYieldReturnStatement result = new LiteYieldReturnStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Any element other than the current expression is ignored, and a replacement that is not
        /// an expression clears it.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if(_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
        }
        /// <summary>
        /// Expects the expression right after the base data, as WriteData writes it.
        /// </summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            SetExpression((LiteExpression)Read(reader, FirstSourceFile));
        }
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            Write(writer, _Expression);
        }
        #region IYieldReturnStatement Interface
        public IExpression Expression { get { return _Expression; } }
        #endregion
        public override LanguageElementType ElementType { get { return LanguageElementType.YieldReturnStatement; } }
        public override int ImageIndex { get { return 144; } }
    }
}
