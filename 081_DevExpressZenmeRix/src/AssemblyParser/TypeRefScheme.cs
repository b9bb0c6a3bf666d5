/*
 * Describes one TypeRef metadata row: a ResolutionScope coded index naming where the type is
 * found, then name and namespace string indexes, read in that order.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class TypeRefScheme : BaseTableScheme {
        private uint _ResolutionScope;
        private uint _TypeNameIndex;
        private uint _TypeNamespaceIndex;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            TypeRefScheme result = new TypeRefScheme();
            // The coded index width depends on the row counts in rowsNumbers, and it comes first
            // in the row, so it must be read before the two string indexes for their offsets to be
            // right.
            result._ResolutionScope = reader.ReadResolutionScope(rowsNumbers);
            result._TypeNameIndex = reader.ReadIndexForStringHeap(heapSize);
            result._TypeNamespaceIndex = reader.ReadIndexForStringHeap(heapSize);
            return result;
        }
        public uint ResolutionScope { get { return _ResolutionScope; } }
        public uint TypeNameIndex { get { return _TypeNameIndex; } }
        public uint TypeNamespaceIndex { get { return _TypeNamespaceIndex; } }
        internal override TableType TableType { get { return TableType.TypeRef; } }
    }
}
