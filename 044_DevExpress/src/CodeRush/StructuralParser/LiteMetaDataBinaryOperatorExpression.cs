/*
 * Holds a binary operator expression made of two optional operand nodes and an operator code.
 * Every path that stores an operand (the constructor, cloning, replacement and deserialization)
 * goes through SetLeftSide or SetRightSide, so each stored operand is parented to this node.
 * Visiting and child enumeration walk left then right and skip null sides. Serialization writes
 * the base data, the left operand, the right operand and then the operator as one byte, and
 * ReadData must consume them in exactly that order.
 */
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteMetaDataBinaryOperatorExpression : LiteMetaDataExpression, IBinaryOperatorExpression
    {
        /// <summary>
        /// Either operand may be null; every consumer below checks for null before use.
        /// </summary>
        private LiteMetaDataExpression _LeftSide;
        private LiteMetaDataExpression _RightSide;
        private BinaryOperatorType _Operator;
        /// <summary>
        /// Leaves both operands null and the operator at its default value; Clone and ReadData fill
        /// them afterwards.
        /// </summary>
        public LiteMetaDataBinaryOperatorExpression()
        {
        }
        public LiteMetaDataBinaryOperatorExpression(LiteMetaDataExpression leftSide, LiteMetaDataExpression rightSide, BinaryOperatorType binaryOperator)
        {
            SetLeftSide(leftSide);
            SetRightSide(rightSide);
            _Operator = binaryOperator;
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_LeftSide != null)
          visitor.Visit((IElement)_LeftSide);
            if (_RightSide != null)
          visitor.Visit((IElement)_RightSide);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
        if (_LeftSide != null)
          yield return _LeftSide;
        if (_RightSide != null)
          yield return _RightSide;
        }
        /// <summary>
        /// Operands are cloned from the source, and SetLeftSide/SetRightSide parent the copies to
        /// this node, so the source's operands keep their own parent.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteMetaDataBinaryOperatorExpression newSource = source as LiteMetaDataBinaryOperatorExpression;
            if (newSource == null)
                return;
            // A clone that is not a LiteMetaDataExpression becomes null through the as cast,
            // leaving that side empty.
            SetLeftSide(newSource._LeftSide == null ? null : newSource._LeftSide.Clone(options) as LiteMetaDataExpression);
            SetRightSide(newSource._RightSide == null ? null : newSource._RightSide.Clone(options) as LiteMetaDataExpression);
            _Operator = newSource._Operator;
        }
        /// <summary>
        /// Re-parents the new operand but does not clear the parent of an operand it replaces.
        /// </summary>
        protected void SetLeftSide(LiteMetaDataExpression leftSide)
        {
            _LeftSide = leftSide;
            if (_LeftSide != null)
                _LeftSide.SetParent(this);
        }
        /// <summary>
        /// Same contract as SetLeftSide, for the right operand.
        /// </summary>
        protected void SetRightSide(LiteMetaDataExpression rightSide)
        {
            _RightSide = rightSide;
            if (_RightSide != null)
                _RightSide.SetParent(this);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataBinaryOperatorExpression result = new LiteMetaDataBinaryOperatorExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Matches by reference; the left side is checked first, so if both sides hold the same
        /// instance only the left is replaced. A replacement that is not a LiteMetaDataExpression
        /// leaves the matched side null, and an oldElement that is neither operand changes nothing.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_LeftSide == oldElement)
            {
                SetLeftSide(newElement as LiteMetaDataExpression);
                return;
            }
            if (_RightSide == oldElement)
                SetRightSide(newElement as LiteMetaDataExpression);
            return;
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Operand order here must match the order in ReadData.
            Write(writer, _LeftSide);
            Write(writer, _RightSide);
            // Stored as a single byte, so only operator values from 0 to 255 round-trip unchanged.
            writer.Write((byte)_Operator);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Reads the left operand, then the right, matching WriteData; an element that is not a
            // LiteMetaDataExpression becomes null.
            SetLeftSide(LiteMetaDataElement.Read(reader) as LiteMetaDataExpression);
            SetRightSide(LiteMetaDataElement.Read(reader) as LiteMetaDataExpression);
            _Operator = (BinaryOperatorType)reader.ReadByte();
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve((IBinaryOperatorExpression)this);
        }

        public override int ImageIndex
        {
            get { return (int)ElementImageIndex.BinaryOperatorExpression; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.BinaryOperatorExpression; }
        }

        public IExpression LeftSide
        {
            get { return _LeftSide; }
        }
        public IExpression RightSide
        {
            get { return _RightSide; }
        }
        public BinaryOperatorType BinaryOperator
        {
            get { return _Operator; }
        }
    }
}
