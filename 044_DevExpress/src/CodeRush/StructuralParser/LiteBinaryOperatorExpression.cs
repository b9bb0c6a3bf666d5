/*
 * Models a binary operator expression as a lite tree node holding a left operand, a right operand,
 * an operator code and an optional name range. The constructor, the properties, ReplaceChild,
 * cloning and deserialization all store operands through SetLeftSide or SetRightSide, so each
 * child's parent points back at this node. Visiting and child enumeration walk left then right and
 * skip a null side. WriteData and ReadData share a fixed field order that must stay aligned.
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
    internal class LiteBinaryOperatorExpression : LiteOperatorExpression, IBinaryOperatorExpression
    {
        #region Fields
        private LiteExpression _LeftSide;
        private LiteExpression _RightSide;
        private BinaryOperatorType _Operator;
        /// <summary>
        /// Starts as TextRange.Empty, which FirstNameRange treats as unset and answers with the
        /// base range instead.
        /// </summary>
        private TextRange _FirstNameRange = TextRange.Empty;
        #endregion
        #region Constructors
        public LiteBinaryOperatorExpression()
            : base()
        {
        }
        public LiteBinaryOperatorExpression(LiteExpression leftSide, LiteExpression rightSide)
            : base()
        {
            SetLeftSide(leftSide);
            SetRightSide(rightSide);
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Only the first matching side is replaced, so if the same instance sits on both sides,
        /// the right one is left alone. A replacement that is not a LiteExpression becomes null
        /// through the as cast.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_LeftSide == oldElement)
            {
                SetLeftSide(newElement as LiteExpression);
                return;
            }
            if (_RightSide == oldElement)
            {
                SetRightSide(newElement as LiteExpression);
            }
        }
        #endregion
        #region Protected methods

        protected override void Accept(IElementVisitor visitor)
        {
            if (_LeftSide != null)
                visitor.Visit(_LeftSide);
            if (_RightSide != null)
                visitor.Visit(_RightSide);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_LeftSide != null)
                yield return _LeftSide;
            if (_RightSide != null)
                yield return _RightSide;
        }

        /// <summary>
        /// Assigns the new child and re-parents it; the previous child is not detached here.
        /// </summary>
        protected void SetLeftSide(LiteExpression left)
        {
            _LeftSide = left;
            if (_LeftSide != null)
                _LeftSide.SetParent(this);
        }

        protected void SetRightSide(LiteExpression right)
        {
            _RightSide = right;
            if (_RightSide != null)
                _RightSide.SetParent(this);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteBinaryOperatorExpression))
                return;
            // Operands are deep-cloned through their own Clone, so the copy shares no child nodes
            // with the source. A null side in the source leaves this side as it was, which is null
            // for a fresh instance from Clone.
            LiteBinaryOperatorExpression liteMethodCall = (LiteBinaryOperatorExpression)source;
            _Operator = liteMethodCall.BinaryOperator;
            // Reads the source through the property, so the copied value is the source's own
            // range, or the base range if the source's field was Empty.
            _FirstNameRange = liteMethodCall.FirstNameRange;
            if (liteMethodCall._LeftSide != null)
                SetLeftSide(liteMethodCall._LeftSide.Clone(options) as LiteExpression);
            if (liteMethodCall._RightSide != null)
                SetRightSide(liteMethodCall._RightSide.Clone(options) as LiteExpression);
        }
        #endregion
        #region Serialization
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is for serialization only"), EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteBinaryOperatorExpression result = new LiteBinaryOperatorExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;

            return resolver.Resolve((IBinaryOperatorExpression)this);
        }

        /// <summary>
        /// The field order here is base data, left, right, operator byte and name range, and it
        /// must match ReadData exactly.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _LeftSide);
            Write(writer, _RightSide);
            // The operator code is stored as a single byte, so ReadData reads one byte back at
            // this position.
            writer.Write((byte)_Operator);
            WriteRange(writer, _FirstNameRange);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // FirstSourceFile is passed to Read for each operand, and the casts expect the stored
            // elements to be expressions.
            SetLeftSide((LiteExpression)Read(reader, FirstSourceFile));
            SetRightSide((LiteExpression)Read(reader, FirstSourceFile));
            _Operator = (BinaryOperatorType)reader.ReadByte();
            // Goes through SetFirstNameRange, which simply assigns the field.
            SetFirstNameRange(ReadRange(reader));
        }
        #endregion
        #region Public properties

        public override LanguageElementType ElementType { get { return LanguageElementType.BinaryOperatorExpression; } }

        public override int ImageIndex
        {
            get
            {
                return (int)ElementImageIndex.BinaryOperatorExpression;
            }

        }

        public BinaryOperatorType BinaryOperator
        {
            get { return _Operator; }
            set { _Operator = value; }
        }

        public LiteExpression LeftSide
        {
            get { return _LeftSide; }
            set { SetLeftSide(value); }
        }
        public LiteExpression RightSide
        {
            get { return _RightSide; }
            set { SetRightSide(value); }
        }
        public void SetFirstNameRange(TextRange range)
        {
            _FirstNameRange = range;
        }
        public override TextRange FirstNameRange
        {
            get
            {
                // For example, a stored range that equals TextRange.Empty yields
                // base.FirstNameRange instead.
                if (_FirstNameRange != TextRange.Empty) return _FirstNameRange;
                return base.FirstNameRange;
            }
        }
        #endregion

        #region IBinaryOperatorExpression Members

        /// <summary>
        /// The explicit interface members expose the operands as IExpression, while the public
        /// properties keep the LiteExpression type.
        /// </summary>
        IExpression IBinaryOperatorExpression.LeftSide
        {
            get { return LeftSide; }
        }

        IExpression IBinaryOperatorExpression.RightSide
        {
            get { return RightSide; }
        }

        #endregion
    }
}
