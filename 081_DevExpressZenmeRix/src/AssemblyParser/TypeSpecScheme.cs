/*
 * Describes one TypeSpec metadata row, which holds a single blob heap index to a type signature. A
 * null reader gives null; otherwise that one index is read.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class TypeSpecScheme : BaseTableScheme {
        private uint _Signature;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            TypeSpecScheme result = new TypeSpecScheme();
            result._Signature = reader.ReadIndexForBlobHeap(heapSize);
            return result;
        }
        public uint Signature { get { return _Signature; } }
        internal override TableType TableType { get { return TableType.TypeSpec; } }
    }
}
