using System;
using System.IO;
using System.Linq;
#pragma warning disable 618

namespace DevExpress.CodeRush.StructuralParser {
    ///<summary>
    /// Represents an abstract statement having an condition associated with it.
    ///</summary>
    [Serializable]
    abstract class LiteConditionalStatement : LiteStatement, IConditionalStatement
    {
        ///<summary>Reads the element's outline data from a Binary stream.</summary>
        public override void ReadData(BinaryReader reader) {
            // Adds no fields of its own, so the cached layout is exactly the base layout;
            // subclasses append their data after this call.
            base.ReadData(reader);
        }
        ///<summary>Writes the element's outline data to a Binary stream.</summary>
        public override void WriteData(BinaryWriter writer) {
            // Must stay symmetric with ReadData; anything written here shifts every subclass field
            // that follows.
            base.WriteData(writer);
        }
    }
}
