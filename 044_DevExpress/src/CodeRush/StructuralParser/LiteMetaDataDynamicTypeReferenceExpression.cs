/*
 * Marks a simple type reference as dynamic. It stores nothing of its own and overrides only Clone
 * and IsDynamic, so its data, serialization and resolution all come from
 * LiteMetaDataSimpleTypeReferenceExpression.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteMetaDataDynamicTypeReferenceExpression : LiteMetaDataSimpleTypeReferenceExpression
    {
        /// <summary>
        /// Clone uses this constructor, then fills the new node through the inherited
        /// CloneDataFrom.
        /// </summary>
        public LiteMetaDataDynamicTypeReferenceExpression()
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Must create this type so the clone still reports IsDynamic.
            LiteMetaDataDynamicTypeReferenceExpression result = new LiteMetaDataDynamicTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override bool IsDynamic
        {
            get { return true; }
        }
    }
}
