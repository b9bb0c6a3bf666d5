/*
 * Wraps a single inner expression in a checked-expression node. SetExpression is the one path that
 * stores the child and sets its parent, and the constructor, ReplaceChild, cloning and
 * deserialization all use it. Visiting and child enumeration yield the inner expression only when
 * it is non-null, and resolution goes to the resolver's ICheckedExpression overload.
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
    internal class LiteCheckedExpression : LiteExpression, ICheckedExpression
    {
        #region Fields
        /// <summary>
        /// The only child; it may be null after the parameterless constructor.
        /// </summary>
        LiteExpression _Expression;
        #endregion
        #region Constructors
        public LiteCheckedExpression() : base()
        {
        }

        public LiteCheckedExpression(LiteExpression expression)
            :base()
        {
            SetExpression(expression);
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Matches by reference; a replacement that is not a LiteExpression becomes null through
        /// the as cast.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
        }
        #endregion
        #region Protected methods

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

        protected void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            // A null child is stored without further work, which clears the slot.
            if (_Expression == null) return;
            _Expression.SetParent(this);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteCheckedExpression))
                return;
            LiteCheckedExpression lite = (LiteCheckedExpression)source;
            // The inner expression is deep-cloned so source and copy own separate children; a null
            // inner expression leaves the copy's slot unset.
            if (lite._Expression != null)
                SetExpression(lite._Expression.Clone(options) as LiteExpression);
        }
        #endregion
        #region Serialization
        /// <summary>
        /// Writes the base data and then the child, and ReadData reads them back in the same order.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Expression);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The element Read returns is cast to LiteExpression, and SetExpression re-parents it
            // to this node.
            SetExpression((LiteExpression)Read(reader, FirstSourceFile));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is for serialization only"), EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteCheckedExpression result = new LiteCheckedExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;

            return resolver.Resolve((ICheckedExpression)this);
        }
        #endregion
        #region Public properties

        /// <summary>
        /// A read-only view; the child changes only through the constructor, ReplaceChild, cloning
        /// or ReadData.
        /// </summary>
        public IExpression Expression
        {
            get { return _Expression; }
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.CheckedExpression; } }

        public override int ImageIndex
        {
            get
            {
                return (int)ElementImageIndex.CheckedExpression;
            }

        }
        #endregion
    }
}
