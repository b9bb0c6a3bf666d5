/*
 * Describes one Property metadata row, keeping its name string index and the blob heap index of
 * its signature.
 */
using System;
using System.Linq;

namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class PropertyScheme : BaseTableScheme {
        private uint _NameIndex;
        private uint _Type;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            PropertyScheme result = new PropertyScheme();
            // The 2-byte Flags column is stepped over without being kept, so the name index is
            // read from the right offset.
            reader.Skip(sizeof(short));
            result._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            result._Type = reader.ReadIndexForBlobHeap(heapSize);
            return result;
        }
        public uint NameIndex { get { return _NameIndex; } }
        public uint Type { get { return _Type; } }
        internal override TableType TableType { get { return TableType.Property; } } 
    }
}
