/*
 * Describes one NestedClass metadata row, which pairs two TypeDef table indexes whose width
 * follows the TypeDef row count in rowsNumbers.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class NestedClassScheme : BaseTableScheme {
        private uint _NestedClass;
        private uint _EnclosingClass;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            NestedClassScheme result = new NestedClassScheme();
            // The nested type is read first and its enclosing type second, matching the row
            // layout; swapping the reads would invert the relation.
            result._NestedClass = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            result._EnclosingClass = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            return result;
        }
        public uint EnclosingClass { get { return _EnclosingClass; } }
        public uint NestedClass { get { return _NestedClass; } }
        internal override TableType TableType { get { return TableType.NestedClass; } }
    }
}
