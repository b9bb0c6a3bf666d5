/*
 * Describes a metadata table whose rows are stepped over, not parsed: IsSkipped makes TablesReader
 * advance by rows times GetSkipSchemeSize, and ReadScheme builds nothing.
 */
namespace DevExpress.ZenmeRix.AssemblyParser
{
	internal class AssemblyOSScheme : BaseTableScheme
	{
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            // The per-row width uses neither heapSize nor rowsNumbers.
            uint res = 12;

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
		    get{ return TableType.AssemblyOS;}
		}
	}
}
