/*
 * Builds every row object of one metadata table up front, asking MetaDataTableRowFactory for the
 * class that fits this table number. During that loop the static LoadMethodsOption.Load holds the
 * scope's LoadMethodBodies setting, so row constructors can read it. The previous value is put
 * back afterwards.
 */
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal
{
    #region MetaDataTable

    internal class MetaDataTable : MetaDataScopeItem, IMetaDataTable
    {
        int m_ID;
        MetaDataTableRow[] m_Rows;

        public MetaDataTable(MetaDataScope scope, int id, int rowsCount): base(scope)
        {
            m_ID = id;

            bool cachedLoad = LoadMethodsOption.Load;

            try
            {
                LoadMethodsOption.Load = scope.LoadMethodBodies;
                TableContainer tableContainer = scope.MetaData.TableStream.Tables;
                m_Rows = new MetaDataTableRow[rowsCount];

                // Row ids are 1-based while the array is 0-based: with rowsCount 3, rows 1, 2 and
                // 3 land in slots 0, 1 and 2.
                for (int i = 1; i <= rowsCount; i++)
                {
                    m_Rows[i - 1] = MetaDataTableRowFactory.NewRow(this, i, scope, tableContainer);
                }
            }
            finally
            {
                // Restored in finally, so the static flag reverts even if a row constructor
                // throws.
                LoadMethodsOption.Load = cachedLoad;
            }
        }

        internal MetaDataTableRow[] Rows
        {
            get
            {
                return m_Rows;
            }
            set
            {
                m_Rows = value;
            }
        }

        public int ID
        {
            get
            {
                return m_ID;
            }
        }

        IMetaDataTableRow[] IMetaDataTable.Rows
        {
            get
            {
                return this.Rows;
            }
        }
    }

    #endregion MetaDataTable
}
