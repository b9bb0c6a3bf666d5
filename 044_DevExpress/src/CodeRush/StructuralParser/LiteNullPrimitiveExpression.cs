/*
 * Lightweight null literal node: Value is always null and the type is PrimitiveType.Null, with no
 * data beyond the base's.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable()]
    class LiteNullPrimitiveExpression : LitePrimitiveExpressionBase
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteNullPrimitiveExpression result = new LiteNullPrimitiveExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void WriteData(System.IO.BinaryWriter writer) {
            base.WriteData(writer);
        }

        public override void ReadData(System.IO.BinaryReader reader) {
            base.ReadData(reader);
        }

        /// <summary>
        /// Assignments are discarded, so the value cannot stop being null.
        /// </summary>
        public override object Value { get { return null; } set { } }
        public override PrimitiveType PrimitiveType { get { return PrimitiveType.Null; } }
    }



}
