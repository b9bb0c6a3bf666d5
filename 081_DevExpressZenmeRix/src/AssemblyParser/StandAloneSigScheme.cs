/*
 * Describes one StandAloneSig metadata row, which holds a single blob heap index to a signature. A
 * null reader gives null; otherwise the index is read at the reader's current position.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class StandAloneSigScheme : BaseTableScheme {
        private uint _Signature;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            StandAloneSigScheme result = new StandAloneSigScheme();
            result._Signature = reader.ReadIndexForBlobHeap(heapSize);
            return result;
        }
        public uint Signature { get { return _Signature; } }
        internal override TableType TableType { get { return TableType.StandAloneSig; } }
    }
}
