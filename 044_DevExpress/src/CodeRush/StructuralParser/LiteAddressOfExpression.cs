/*
 * Represents an address-of expression in the lite element tree as a wrapper around a single
 * operand expression. SetExpression stores the operand and makes this node its parent, and
 * construction, cloning and reading all assign the operand through it. Visiting and child
 * enumeration expose only the operand, and cloning deep-copies it with the given options. Binary
 * serialization writes base data and then the operand, and ReadData reads them back in that same
 * order. Resolve hands the node to the resolver's address-of overload.
 */
using DevExpress.CodeRush.Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteAddressOfExpression : LiteExpression, IAddressOfExpression
    {
        private LiteExpression _Expression;

        /// <summary>
        /// Leaves the operand null; Clone uses this constructor and then copies data in.
        /// </summary>
        public LiteAddressOfExpression()
        { }

        public LiteAddressOfExpression(LiteExpression expression)
        {
            SetExpression(expression);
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

        /// <summary>
        /// A null operand is stored as null and no parent is set.
        /// </summary>
        protected void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression == null)
                return;
            _Expression.SetParent(this);
        }

        /// <summary>
        /// Copies base data first. When the source is another LiteAddressOfExpression, its operand
        /// is cloned with the same options and reparented to this node. A null source operand
        /// leaves this node's operand as it was.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            if (!(source is LiteAddressOfExpression))
                return;
            LiteAddressOfExpression typedSource = (LiteAddressOfExpression)source;

            if (typedSource._Expression != null)
                SetExpression(typedSource._Expression.Clone(options) as LiteExpression);
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _Expression);
        }

        /// <summary>
        /// Must mirror WriteData: base data first, then the operand, read against FirstSourceFile.
        /// </summary>
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteAddressOfExpression clone = new LiteAddressOfExpression();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        /// <summary>
        /// The cast selects the resolver's address-of overload, and a null resolver gives null.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve((IAddressOfExpression)this);
        }

        public IExpression Expression { get { return _Expression; } }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.AddressOfExpression; }
        }

        public override int ImageIndex
        {
            get { return 102; }
        }
    }
}
