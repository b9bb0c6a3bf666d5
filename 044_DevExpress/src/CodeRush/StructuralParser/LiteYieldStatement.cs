/*
 * Abstract base for yield statements that adds no state of its own: ReadData and WriteData only
 * delegate to the base class, and the protected constructor allows construction only through
 * subclasses.
 */
namespace DevExpress.CodeRush.StructuralParser {
    using System;
    using System.IO;

    [Serializable]
    abstract class LiteYieldStatement : LiteFlowBreakStatement, IYieldStatement {
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
        }
        protected LiteYieldStatement() { }
    }
}
