/*
 * Describes one ModuleRef metadata row, which holds only a string heap index for the referenced
 * module's name. ReadScheme returns null for a null reader and otherwise reads that single index.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class ModuleRefScheme : BaseTableScheme {
        private uint _NameIndex;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            ModuleRefScheme result = new ModuleRefScheme();
            result._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            return result;
        }
        public uint NameIndex { get { return _NameIndex; } }
        internal override TableType TableType { get { return TableType.ModuleRef; } }
    }
}
