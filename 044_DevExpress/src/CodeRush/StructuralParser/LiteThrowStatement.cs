/*
 * Four statement node types for a lightweight syntax tree: a throw statement with an optional
 * expression, built on an abort statement that has no children, plus an empty return statement and
 * an abstract base for return statements. LiteAbortStatement and LiteEmptyReturnStatement do
 * nothing for visitors, child enumeration and replacement. LiteThrowStatement overrides these
 * three to expose its single expression. Each concrete Clone creates a fresh instance of its own
 * type and copies state through CloneDataFrom. ReadData and WriteData call the base first, so
 * derived fields follow base data in the stream.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
    [Serializable]
    class LiteThrowStatement : LiteAbortStatement, IThrowStatement {
        LiteExpression _Expression;
        public LiteThrowStatement() { }
        public LiteThrowStatement(LiteExpression expression) {
            SetExpression(expression);
        }
        /// <summary>
        /// Null is accepted and simply clears the expression. A non-null expression is reparented
        /// to this throw statement.
        /// </summary>
        protected void SetExpression(LiteExpression expression) {
            _Expression = expression;
            if (_Expression == null)
                return;
            _Expression.SetParent(this);
        }

        /// <summary>
        /// Base data is copied first. A source that is not a throw statement contributes nothing
        /// more, and a source without an expression leaves this node's current expression in place.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteThrowStatement))
                return;
            LiteThrowStatement statement = (LiteThrowStatement)source;
            if (statement._Expression != null)
                SetExpression(statement._Expression.Clone(options) as LiteExpression);
        }

        /// <summary>
        /// Replaces the empty Accept inherited from LiteAbortStatement so that visitors reach the
        /// thrown expression.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
            if (_Expression != null)
                visitor.Visit(_Expression);
        }

        protected override IEnumerable<IElement> GetAllChildren() {
            if (_Expression != null)
                yield return _Expression;
        }

        public override LiteElement Clone(ElementCloneOptions options) {
            LiteThrowStatement retval = new LiteThrowStatement();
            retval.CloneDataFrom(this, options);
            return retval;
        }

        public override void ReadData(System.IO.BinaryReader reader) {
            base.ReadData(reader);
            // The expression is read after the base data, matching the order used by WriteData.
            SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
        }
        public override void WriteData(System.IO.BinaryWriter writer) {
            base.WriteData(writer);
            LiteElement.Write(writer, _Expression);
        }

        /// <summary>
        /// A replacement that is not a LiteExpression becomes null through the cast, which removes
        /// the thrown expression.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
        }

        #region IThrowStatement Members
        public IExpression Expression {
            get { return _Expression; }
        }
        #endregion

        public override LanguageElementType ElementType {
            get { return LanguageElementType.ThrowStatement; }
        }
    }

    [Serializable]
    class LiteAbortStatement : LiteFlowBreakStatement, IAbortStatement {

        /// <summary>
        /// An abort statement has no children, so visitors are given nothing.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
        }

        protected override IEnumerable<IElement> GetAllChildren() {
            yield break;
        }

        /// <summary>
        /// There are no children to replace, so every call does nothing.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
        }
        
        public override LiteElement Clone(ElementCloneOptions options) {
      // Creates an abort statement even when called through a derived type that does not override
      // Clone.
      LiteAbortStatement retval = new LiteAbortStatement();
            retval.CloneDataFrom(this, options);
            return retval;
        }
        /// <summary>
        /// There are no extra fields, so the stream layout is the same as the base layout.
        /// </summary>
        public override void ReadData(System.IO.BinaryReader reader) {
            base.ReadData(reader);
        }
        public override void WriteData(System.IO.BinaryWriter writer) {
            base.WriteData(writer);
        }

        public override LanguageElementType ElementType {
            get { return LanguageElementType.AbortStatement; }
        }

        public override int ImageIndex {
            get { return 79; }
        }
    }

    [Serializable]
    class LiteEmptyReturnStatement : LiteReturnStatementBase {

        /// <summary>
        /// An empty return has no children to visit, enumerate or replace.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
        }

        protected override IEnumerable<IElement> GetAllChildren() {
            yield break;
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
        }
        
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteEmptyReturnStatement retval = new LiteEmptyReturnStatement();
            retval.CloneDataFrom(this, options);
            return retval;
        }
        public override void ReadData(System.IO.BinaryReader reader) {
            base.ReadData(reader);
        }
        public override void WriteData(System.IO.BinaryWriter writer) {
            base.WriteData(writer);
        }

        #region IReturnStatement Members

        /// <summary>
        /// Always null. A return without a value reports no expression.
        /// </summary>
        public override IExpression Expression {
            get { return null; }
        }
        #endregion
    }
    /// <summary>
    /// Fixes ElementType and ImageIndex for every return statement subclass. Subclasses decide only
    /// what Expression returns.
    /// </summary>
    [Serializable]
    abstract class LiteReturnStatementBase : LiteFlowBreakStatement, IReturnStatement {
        #region IReturnStatement Members
        public abstract IExpression Expression {get;}
        #endregion

        public override void ReadData(System.IO.BinaryReader reader) {
            base.ReadData(reader);
        }
        public override void WriteData(System.IO.BinaryWriter writer) {
            base.WriteData(writer);
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.ReturnStatement; }
        }
        public override int ImageIndex {
            get { return 81; }
        }
    }
}
