/*
 * Represents a lambda expression by reusing all anonymous method data and behavior of its base
 * class, changing only the reported element type and the omitted-parameter-list flag.
 */
using System;
using System.IO;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteLambdaExpression : LiteAnonymousMethodExpression, ILambdaExpression
    {
        public LiteLambdaExpression()
        {
        }
        /// <summary>
        /// Creating a LiteLambdaExpression here keeps the copy a lambda rather than a plain
        /// anonymous method.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteLambdaExpression result = new LiteLambdaExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Adds no fields of its own, so the stream format equals the base format.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        #region Properties
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.LambdaExpression; }
        }
        /// <summary>
        /// Always false; the setter discards its value.
        /// </summary>
        public override bool ParameterListOmitted
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        #endregion
    }
}
