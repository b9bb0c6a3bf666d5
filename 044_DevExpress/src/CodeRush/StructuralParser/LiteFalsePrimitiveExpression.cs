/*
 * Lightweight boolean literal node whose value is always false; cloning and binary reading and
 * writing add nothing to the base data.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable()]
    class LiteFalsePrimitiveExpression : LitePrimitiveExpressionBase
    {
        public LiteFalsePrimitiveExpression() { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteFalsePrimitiveExpression result = new LiteFalsePrimitiveExpression();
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
        /// The setter ignores its argument, so the value stays false after any assignment.
        /// </summary>
        public override object Value { get { return false; } set { } }
        public override PrimitiveType PrimitiveType { get { return PrimitiveType.Boolean; } }
    }



}
