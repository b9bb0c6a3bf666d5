/*
 * Describes a metadata table whose rows are stepped over, not parsed: TablesReader advances past
 * them using GetSkipSchemeSize, and ReadScheme yields no row objects.
 */
namespace DevExpress.ZenmeRix.AssemblyParser
{
	internal class AssemblyRefProcessorScheme : BaseTableScheme
	{
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            // Per-row width is 4 fixed bytes plus one AssemblyRef table index, whose width the
            // reader derives from rowsNumbers.
            uint res = 4;

            res += reader.GetTableIndexSize(TableType.AssemblyRef, rowsNumbers);
            return res;
        }
        public override bool IsSkipped
        {
            get
            {
                return true;
            }
        }
		protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
			return null;
		}

		internal override TableType TableType
		{
		    get{ return TableType.AssemblyRefProcessor;}
		}
	}
}
