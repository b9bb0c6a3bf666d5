/*
 * Describes one MethodSpec metadata row, which records a generic method instantiation. The row
 * holds a MethodDefOrRef coded index to the method and then a blob heap index to its instantiation
 * signature, read in that order from the reader's current position.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class MethodSpecScheme : BaseTableScheme {
        private uint _Method;
        private uint _Instantiation;
        /// <summary>
        /// Gives the row width without reading anything: the coded-index size derived from
        /// rowsNumbers plus the blob index width derived from heapSize. This matches the two reads
        /// in ReadScheme.
        /// </summary>
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            uint result = reader.GetMethodDefOrRefSize(rowsNumbers);
            result += reader.GetIndexForBlobHeapSize(heapSize);
            return result;
        }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            // A null reader yields null instead of a row.
            if(reader == null)
                return null;
            MethodSpecScheme result = new MethodSpecScheme();
            result._Method = reader.ReadMethodDefOrRef(rowsNumbers);
            result._Instantiation = reader.ReadIndexForBlobHeap(heapSize);
            return result;
        }
        public uint Instantiation { get { return _Instantiation; } }
        public uint Method { get { return _Method; } }
        internal override TableType TableType { get { return TableType.MethodSpec; } }
    }
}
