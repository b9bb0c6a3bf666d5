/*
 * Abstract flow-break base with no data of its own. Its serialization only forwards to
 * LiteStatement, and its constructor is protected.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
   [Serializable]
   abstract class LiteFlowBreakStatement : LiteStatement, IFlowBreakStatement {
      public override void ReadData(BinaryReader reader) {
         base.ReadData(reader);
      }
      public override void WriteData(BinaryWriter writer) {
         base.WriteData(writer);
      }
      protected LiteFlowBreakStatement() { }
   }
}
