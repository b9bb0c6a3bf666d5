/*
 * Describes one Param metadata row: two 16-bit columns, Flags then Sequence, widened into uint
 * fields, followed by a string heap index for the parameter name.
 */
using System;

namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class ParamScheme : BaseTableScheme {
        private uint _Flags;
        private uint _Sequence;
        private uint _NameIndex;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            ParamScheme result = new ParamScheme();
            result._Flags = reader.ReadUInt16();
            // In the metadata format, Sequence 0 denotes the return value and parameters are
            // numbered from 1.
            result._Sequence = reader.ReadUInt16();
            result._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            return result;
        }
        public uint Flags { get { return _Flags; } }
        public uint NameIndex { get { return _NameIndex; } }
        public uint Sequence { get { return _Sequence; } }
        internal override TableType TableType { get { return TableType.Param; } }
    }
}
