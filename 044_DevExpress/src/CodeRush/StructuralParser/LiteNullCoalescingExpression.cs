/*
 * Models a null-coalescing binary expression whose two operands, storage and binary serialization
 * all come from the base binary-operator class, adding only its own cloning and element kind.
 */
using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
    [Serializable]
    class LiteNullCoalescingExpression : LiteBinaryOperatorExpression, INullCoalescingExpression {
        public LiteNullCoalescingExpression() { }
        public LiteNullCoalescingExpression(LiteExpression leftSide, LiteExpression rightSide) : base(leftSide, rightSide) {}
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            // Creating this concrete type before copying keeps the clone a null-coalescing
            // expression rather than a base instance.
            LiteNullCoalescingExpression clone = new LiteNullCoalescingExpression();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        /// <summary>
        /// Writes nothing beyond the base data, matching ReadData below.
        /// </summary>
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.NullCoalescingExpression; } }
    }
}
