/*
 * Models a variable declaration that carries an initializer expression, plus a volatile variant.
 * The statement owns the expression: the constructor, cloning, child replacement and
 * deserialization all store it through SetExpression, so its parent link is kept. Base data comes
 * first and the expression after it in visiting, child enumeration, cloning and binary
 * serialization alike, which keeps the read and write orders matched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    #region LiteInitializedVariableStatement
    [Serializable]
    class LiteInitializedVariableStatement : LiteVariableDeclarationStatement
    {
        private LiteExpression _Expression;

        public LiteInitializedVariableStatement() { }
        public LiteInitializedVariableStatement(string name, LiteTypeReferenceExpression type, LiteExpression expression)
            : base(name, type)
        {
            SetExpression(expression);
        }
        #region Methods
        /// <summary>
        /// Null is accepted and clears the expression; only a non-null expression has its parent
        /// set to this statement.
        /// </summary>
        protected void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression == null)
                return;
            _Expression.SetParent(this);
        }
        /// <summary>
        /// Base state is copied before the type check, so a source of another declaration type
        /// still passes on its base data. The expression is cloned with the same options rather
        /// than shared, so each node keeps a single parent. If the source has no expression, the
        /// current one is left as it is, which in Clone means null.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteInitializedVariableStatement))
                return;
            LiteInitializedVariableStatement src = (LiteInitializedVariableStatement)source;

            if (src._Expression != null)
                SetExpression(src._Expression.Clone(options) as LiteExpression);
        }
        #endregion
        #region Public Overridden Methods
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_Expression != null)
                visitor.Visit(_Expression);
        }
        /// <summary>
        /// Lets the iterator below reach the base implementation through an ordinary method rather
        /// than through a base call inside the iterator body.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement child in GetBaseAllChildren())
                yield return child;
            if (_Expression != null)
                yield return _Expression;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteInitializedVariableStatement newElement = new LiteInitializedVariableStatement();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }
        /// <summary>
        /// A newElement that is not a LiteExpression becomes null through the as cast, which clears
        /// the initializer.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
            else
                base.ReplaceChild(oldElement, newElement);
        }

        /// <summary>
        /// Must read in the order WriteData writes: the base fields first, then the expression.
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
        public override LanguageElementType ElementType { get { return LanguageElementType.InitializedVariableStatement; } }
        #endregion
    }
    #endregion
    #region LiteInitializedVolatileStatement
    [Serializable]
    class LiteInitializedVolatileStatement : LiteInitializedVariableStatement
    {
        public LiteInitializedVolatileStatement() { }
        public LiteInitializedVolatileStatement(string name, LiteTypeReferenceExpression type, LiteExpression expr) : base(name, type, expr) { }
        #region Public Overridden Methods
        /// <summary>
        /// Overridden so that a clone stays volatile; the inherited Clone would create a plain
        /// LiteInitializedVariableStatement.
        /// </summary>
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteInitializedVolatileStatement newElement = new LiteInitializedVolatileStatement();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }
        /// <summary>
        /// Adds no data of its own; volatility comes from the type itself, through IsVolatile and
        /// ElementType.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        #endregion
        #region Public Overridden Properties
        public override LanguageElementType ElementType { get { return LanguageElementType.InitializedVolatileStatement; } }
        public override bool IsVolatile { get { return true; } }
        #endregion
    }
    #endregion
}
