/*
 * Extends the bare element reference with a qualifying source expression, as in a member reference
 * written Source.Name. The name stays in the base class and the source is added on top: each
 * operation calls the base first and then handles _Source, and every assignment goes through
 * SetSource so the source is parented to this node. Because the base has no children, the source
 * ends up as the only child visited, enumerated or replaced here. Serialization appends the source
 * after the base data, and ReadData reads it back in the same position.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteMetaDataQualifiedElementReferenceExpression : LiteMetaDataElementReferenceExpression, IQualifiedElementReferenceExpression
    {
        /// <summary>
        /// Null for an unqualified use; every consumer checks before use.
        /// </summary>
        private LiteMetaDataExpression _Source;
        public LiteMetaDataQualifiedElementReferenceExpression()
        {
        }
        public LiteMetaDataQualifiedElementReferenceExpression(LiteMetaDataExpression source, string name)
            : base(name)
        {
            SetSource(source);
        }
        /// <summary>
        /// Does not clear the parent of a source it replaces.
        /// </summary>
        protected void SetSource(LiteMetaDataExpression source)
        {
            _Source = source;
            if (_Source == null)
                return;
            _Source.SetParent(this);
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteMetaDataQualifiedElementReferenceExpression newSource = source as LiteMetaDataQualifiedElementReferenceExpression;
            if (newSource == null)
                return;
            // Leaves the source empty in the clone when the original has none.
            if (newSource._Source != null)
                SetSource(newSource._Source.Clone(options) as LiteMetaDataExpression);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_Source != null)
                visitor.Visit(_Source);
        }
        /// <summary>
        /// Lets the iterator below obtain the base children through an ordinary call instead of
        /// referring to base inside the iterator.
        /// </summary>
        IEnumerable<IElement> GetBaseAllChildren()
        {
        return base.GetAllChildren();
        }
        /// <summary>
        /// Base children come first, then the source; since the base yields nothing, the sequence
        /// is just the source, or empty when there is none.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement child in GetBaseAllChildren())
            {
                yield return child;
            }

        if (_Source != null)
          yield return _Source;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // A replacement that is not a LiteMetaDataExpression leaves the source null;
            // non-matching elements go to the base, where replacement does nothing.
            if (oldElement == _Source)
            {
                SetSource(newElement as LiteMetaDataExpression);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataQualifiedElementReferenceExpression result = new LiteMetaDataQualifiedElementReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Must stay after the base data, matching the read order in ReadData.
            Write(writer, _Source);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetSource(LiteMetaDataElement.Read(reader) as LiteMetaDataExpression);
        }
        /// <summary>
        /// Exposes the concrete node type, while the interface member below returns the same object
        /// as an IExpression.
        /// </summary>
        public LiteMetaDataExpression Source
        {
            get { return _Source; }
        }
        #region IWithSource Members
        /// <summary>
        /// Replaces the base class's null result, so callers using the interface see the qualifier.
        /// </summary>
        IExpression IWithSource.Source
        {
            get { return _Source; }
        }

        #endregion
    }
}
