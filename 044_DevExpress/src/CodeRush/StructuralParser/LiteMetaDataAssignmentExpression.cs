/*
 * Represents a plain assignment as a binary-operator node whose operator is fixed to Assign, and
 * inherits operand storage, cloning and serialization from the binary base. Clone builds an empty
 * instance and fills it through the inherited CloneDataFrom, so the copy takes its operands and
 * operator from the source.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteMetaDataAssignmentExpression : LiteMetaDataBinaryOperatorExpression, IAssignmentExpression
    {
        public LiteMetaDataAssignmentExpression()
        {
        }
        /// <summary>
        /// Passes BinaryOperatorType.Assign to the base, so BinaryOperator and the constant
        /// AssignmentOperatorType agree for nodes built here.
        /// </summary>
        public LiteMetaDataAssignmentExpression(LiteMetaDataExpression leftSide, LiteMetaDataExpression rightSide)
            : base(leftSide, rightSide, BinaryOperatorType.Assign)
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataAssignmentExpression result = new LiteMetaDataAssignmentExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            // The cast selects the resolver's assignment overload rather than the binary-operator
            // one the base would pick.
            return resolver.Resolve((IAssignmentExpression)this);
        }

        public override int ImageIndex
        {
            get { return (int)ElementImageIndex.AssignmentExpression; }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.AssignmentExpression; }
        }

        /// <summary>
        /// Always Assign, whatever operator byte was read or cloned into the base, so compound
        /// assignments cannot be expressed by this type.
        /// </summary>
        public AssignmentOperatorType AssignmentOperatorType { get { return AssignmentOperatorType.Assign; } }
    }
}
