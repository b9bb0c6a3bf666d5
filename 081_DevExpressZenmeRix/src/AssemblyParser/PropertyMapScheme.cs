/*
 * Describes one PropertyMap metadata row, which links a TypeDef index to the first row of that
 * type's run in the Property table.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class PropertyMapScheme : BaseTableScheme, IMappingScheme {
        private uint _Parent;
        private uint _PropertyList;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            PropertyMapScheme result = new PropertyMapScheme();
            result._Parent = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            result._PropertyList = reader.ReadTableIndex(TableType.Property, rowsNumbers);
            return result;
        }
        public uint Parent { get { return _Parent; } }
        public uint PropertyList { get { return _PropertyList; } }
        /// <summary>
        /// Through IMappingScheme, Start is the PropertyList value. In the metadata format a type's
        /// properties run from this row up to the next PropertyMap row's PropertyList, so a row
        /// with 5 followed by one with 9 owns properties 5 to 8.
        /// </summary>
        uint IMappingScheme.Parent { get { return Parent; } }
        uint IMappingScheme.Start { get { return _PropertyList; } }
        internal override TableType TableType { get { return TableType.PropertyMap; } }
    }
}
