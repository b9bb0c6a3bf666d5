/*
 * Models a return statement with an optional result expression, which it owns as its only child.
 * Every assignment goes through SetExpression, so a non-null expression gets this statement as
 * parent. Visiting and child enumeration yield at most that one expression, and the binary form is
 * the base data followed by the expression.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteReturnStatement : LiteReturnStatementBase
    {
        private LiteExpression _Expression;

        #region Constructors
        public LiteReturnStatement() { }
        public LiteReturnStatement(LiteExpression expression)
        {
            SetExpression(expression);
        }
        #endregion
        #region Methods
        protected void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression == null)
                return;
            _Expression.SetParent(this);
        }
        #endregion
        #region Public Overridden Methods
        /// <summary>
        /// The expression is cloned rather than shared; a source without one, such as a bare
        /// return, leaves the copy without an expression.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteReturnStatement))
                return;
            LiteReturnStatement src = (LiteReturnStatement)source;

            if (src._Expression != null)
                SetExpression(src._Expression.Clone(options) as LiteExpression);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Expression != null)
                visitor.Visit(_Expression);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Expression != null)
                yield return _Expression;
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteReturnStatement newElement = new LiteReturnStatement();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }
        /// <summary>
        /// Only the held expression is matched, and any other element leaves the statement
        /// unchanged. A newElement that is not a LiteExpression clears the expression through the
        /// as cast.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
        }

        /// <summary>
        /// Reads in the same order WriteData writes: the base fields, then the expression.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetExpression((LiteExpression)Read(reader, FirstSourceFile));
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Expression);
        }
        #endregion
        #region Public Overridden Properties
        public override IExpression Expression { get { return _Expression; } }
        #endregion
    }
}
