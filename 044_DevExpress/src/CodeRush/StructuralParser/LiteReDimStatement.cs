/*
 * Models a ReDim statement as a flat list of expressions with no other children. The list is
 * allocated only when AddExpression is first called. Until then Expressions returns a shared empty
 * collection, and visiting, child enumeration, cloning and writing all skip the null field.
 * Serialization writes the list after the base data, and ReadData reads it back in that order
 * through a ref to the field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    #region LiteReDimStatement
    [Serializable]
    class LiteReDimStatement : LiteStatement, IReDimStatement
    {
        private LiteExpressionCollection expressions;

        #region LiteReDimStatement Helpers
        /// <summary>
        /// Accessor that allocates the list on demand and is used only by AddExpression, so readers
        /// never create an empty list as a side effect.
        /// </summary>
        private LiteExpressionCollection ExpressionsList
        {
            get
            {
                if (expressions == null)
                    expressions = new LiteExpressionCollection();
                return expressions;
            }
        }
        #endregion
        #region Public Overridden Methods

        protected override void Accept(IElementVisitor visitor)
        {
            if (expressions != null)
                LiteModelUtils.VisitNodeList(expressions, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (expressions != null)
                foreach (IElement child in expressions)
                    yield return child;
        }
        /// <summary>
        /// Base state is copied first. The list is deep-cloned so that the copy owns its expression
        /// nodes, and a source with no list leaves this one unallocated.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteReDimStatement))
                return;
            LiteReDimStatement src = (LiteReDimStatement)source;

            if (src.expressions != null)
            {
                expressions = src.expressions.DeepClone(options) as LiteExpressionCollection;
                SetParent(expressions);
            }
        }
        public void AddExpression(LiteExpression expression)
        {
            LiteElementHelper.AddElement(this, ExpressionsList, expression);
        }
        /// <summary>
        /// Acts only when Contains reports the old element as one of the listed expressions.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(expressions, oldElement))
                LiteElementHelper.Replace(expressions, oldElement, newElement);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteReDimStatement result = new LiteReDimStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Mirrors WriteData: base fields first, then the expression list, read into the field
        /// through the ref argument.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            ReadElements<LiteExpressionCollection>(ref expressions, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, expressions);
        }
        #endregion
        #region Public Overridden Properties
        public override LanguageElementType ElementType { get { return LanguageElementType.ReDimStatement; } }
        public override int ImageIndex { get { return (int)ElementImageIndex.UNDEFINED; } }
        #endregion
        #region IReDim Members

        /// <summary>
        /// Returns the shared empty placeholder when no expression was added, so callers get a
        /// collection rather than null.
        /// </summary>
        public IExpressionCollection Expressions
        {
            get
            {
                if (expressions == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return expressions;
            }
        }
        #endregion
        #region Constructors
        public LiteReDimStatement() { }
        #endregion
    }
    #endregion
}
