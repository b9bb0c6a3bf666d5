/*
 * Groups an ordered list of expressions under one structural node that has no operator of its own.
 * The constructor creates the list empty, and AddExpression grows it. ReplaceChild edits single
 * entries, cloning swaps the whole list for a deep copy, and ReadData fills it from a stream.
 * Visiting and child enumeration walk the list in its stored order.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteComplexExpression : LiteExpression, IComplexExpression
    {
        #region Fields
        /// <summary>
        /// Non-null after construction, though CloneDataFrom and ReadData can replace the instance.
        /// </summary>
        private LiteExpressionCollection _Expressions;
        #endregion
        #region Constructors
        public LiteComplexExpression()
            : base()
        {
            _Expressions = new LiteExpressionCollection();
        }
        #endregion
        #region Protected methods

        protected override void Accept(IElementVisitor visitor)
        {
            // Each element is visited through LiteModelUtils.VisitNodeList rather than one by one
            // here.
            if (_Expressions != null)
                LiteModelUtils.VisitNodeList(_Expressions, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Expressions == null)
                yield break;
            foreach (IElement liteMember in _Expressions)
                yield return liteMember;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteComplexExpression))
                return;
            LiteComplexExpression lite = (LiteComplexExpression)source;
            if (lite._Expressions != null)
            {
                // A deep clone gives the copy its own element instances, and the cloned collection
                // is then passed to SetParent. If the source list is null, the empty list from the
                // constructor stays.
                _Expressions = lite._Expressions.DeepClone(options) as LiteExpressionCollection;
                SetParent(_Expressions);
            }
        }
        #endregion
        #region Public Methods
        public void AddExpression(LiteExpression expression)
        {
            // Null is ignored, so this method never adds a null entry; adding goes through
            // LiteElementHelper.AddElement with this node passed as the owner.
            if (expression == null)
                return;
            LiteElementHelper.AddElement(this, _Expressions, expression);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Replacement happens only when the old element is in the list; otherwise the call
            // does nothing.
            if (LiteElementHelper.Contains(_Expressions, oldElement))
                LiteElementHelper.Replace(_Expressions, oldElement, newElement);
        }
        #endregion

        #region Serialization
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is for serialization only"), EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteComplexExpression result = new LiteComplexExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            // There's no way to resolve a complex expression as it is more of a structural node than a language relevant node.
            return null;
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Writes the whole collection after the base data, and ReadData mirrors that order.
            Write(writer, _Expressions);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The field is passed by ref so that ReadElements can fill or replace the list in
            // place.
            ReadElements<LiteExpressionCollection>(ref _Expressions, reader, FirstSourceFile);
        }
        #endregion
        #region Public properties

        public override LanguageElementType ElementType { get { return LanguageElementType.ComplexExpression; } }

        public override int ImageIndex
        {
            get
            {
                return (int)ElementImageIndex.ComplexExpression;
            }
        }

        /// <summary>
        /// Exposed as the interface type, and additions go through AddExpression.
        /// </summary>
        public IExpressionCollection Expressions
        {
            get { return _Expressions; }
        }
        #endregion
    }
}
