/*
 * Stands for the ParamPtr table as a null scheme: it is flagged as skipped and reports a row size
 * of zero. Its ReadScheme ignores the reader and returns null, so no row data is consumed.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class ParamPtrScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return 0;
        }
        public override bool IsSkipped { get { return true; } }
        public override bool IsNullSheme { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return null;
        }
        internal override TableType TableType { get { return TableType.ParamPtr; } }
    }
}
