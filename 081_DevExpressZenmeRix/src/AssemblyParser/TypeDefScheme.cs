/*
 * Describes one TypeDef metadata row: a 4-byte flags mask, name and namespace string indexes, an
 * Extends coded index, and the starting rows of the type's runs in the Field and MethodDef tables.
 * ReadScheme reads these six columns in row order, so each read starts where the previous one
 * ended.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class TypeDefScheme : BaseTableScheme {
        private uint _TypeAttributesMask;
        private uint _TypeNameIndex;
        private uint _TypeNamespaceIndex;
        private uint _Extends;
        private uint _FieldList;
        private uint _MethodList;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            TypeDefScheme result = new TypeDefScheme();
            result._TypeAttributesMask = reader.ReadUInt32();
            result._TypeNameIndex = reader.ReadIndexForStringHeap(heapSize);
            result._TypeNamespaceIndex = reader.ReadIndexForStringHeap(heapSize);
            // Extends is a TypeDefOrRef coded index whose width comes from rowsNumbers; in the
            // metadata format a zero value means no base type, as for interfaces.
            result._Extends = reader.ReadTypeDefOrRef(rowsNumbers);
            // FieldList and MethodList mark where the type's fields and methods begin, and each
            // run ends at the next TypeDef row's value.
            result._FieldList = reader.ReadTableIndex(TableType.Field, rowsNumbers);
            result._MethodList = reader.ReadTableIndex(TableType.MethodDef, rowsNumbers);
            return result;
        }
        public uint Extends { get { return _Extends; } }
        public uint FieldList { get { return _FieldList; } }
        public uint MethodList { get { return _MethodList; } }
        public uint TypeAttributesMask { get { return _TypeAttributesMask; } }
        public uint TypeNameIndex { get { return _TypeNameIndex; } }
        public uint TypeNamespaceIndex { get { return _TypeNamespaceIndex; } }
        internal override TableType TableType { get { return TableType.TypeDef; } }
    }
}
