/*
 * Gives each row of a metadata table an object that knows its table, 1-based row id, scope and the
 * parsed TableContainer. It offers protected helpers that let subclasses fetch their scheme row
 * and read the strings, blob and GUID heaps. MetaDataTableRowFactory picks a row class in two
 * steps: its static constructor chooses one factory from the framework major version, then each
 * NewRow call chooses by table number. Table numbers with no case fall back to a row whose
 * LoadData reads nothing. Rows are constructed empty, and each subclass fills its fields in
 * LoadData.
 */
using System;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal
{
    #region MetaDataTableRow

    internal abstract class MetaDataTableRow : IMetaDataTableRow, IMetaDataScopeItem
    {
        MetaDataTable m_Table;
        int m_ID;
        MetaDataScope m_Scope;
        IMetaDataInfo m_ParentInfo;
        /// <summary>
        /// All scheme lookups go through this container, which the owning MetaDataTable passes in
        /// from the scope's table stream.
        /// </summary>
        protected TableContainer _TableContainer;

        #region Constructors
        /// <summary>
        /// Only table is checked; a null scope or container is stored as is and only matters once a
        /// helper dereferences it.
        /// </summary>
        public MetaDataTableRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            m_Table = table;
            m_ID = id;
            m_Scope = scope;
            _TableContainer = tableContainer;
        }
        #endregion

        #region Internals
        /// <summary>
        /// Puts the table number in the top byte as the token type and hands it to TokenFromRid
        /// together with the row id; for table 0x06 the type passed is 0x06000000.
        /// </summary>
        internal uint Token
        {
            get
            {
                return MetaDataToken.TokenFromRid((uint)ID, (uint)(Table.ID << 24));
            }
        }

        /// <summary>
        /// Exclusive end for the 1-based ids of the given table: a table of 10 rows gives 11.
        /// </summary>
        protected uint GetRowDataEndIndex(TableType type)
        {
            return (uint)(_TableContainer.GetNumberOfRows(type) + 1);
        }

        /// <summary>
        /// Reads this row's own scheme from the given table at zero-based slot ID - 1, so row 1 is
        /// slot 0.
        /// </summary>
        protected BaseTableScheme GetRowData(int type)
        {
            return _TableContainer.GetRowFast(type, OffsetIndex(ID));
        }

        /// <summary>
        /// Unlike GetRowData, this passes the 1-based ID straight to GetRow without the -1 offset.
        /// </summary>
        protected BaseTableScheme GetNextRowData(int type)
        {
            return _TableContainer.GetRow(type, ID);
        }

        /// <summary>
        /// Reads any row of the given table by its 1-based id, using the same -1 offset.
        /// </summary>
        protected BaseTableScheme GetRowData(int type, int id)
        {
            return _TableContainer.GetRowFast(type, OffsetIndex(id));
        }

        protected BaseTableScheme GetRowData(TableType type)
        {
            return GetRowData((int)type);
        }

        protected BaseTableScheme GetNextRowData(TableType type)
        {
            return GetNextRowData((int)type);
        }

        protected BaseTableScheme GetRowData(TableType type, int id)
        {
            return GetRowData((int)type, id);
        }

        /// <summary>
        /// Yields the whole target table as the half-open id range [1, rows + 1), whatever this row
        /// is; a target table with 4 rows gives start 1 and end 5.
        /// </summary>
        protected void GetListBounds(TableType targetType, out uint start, out uint end)
        {
            start = 1;
            end = 1;
            end = (uint)(_TableContainer.GetNumberOfRows(targetType) + 1);
        }

        /// <summary>
        /// Maps a 1-based metadata row id to the 0-based slot that GetRowFast takes.
        /// </summary>
        private int OffsetIndex(int id)
        {
            int index = id - 1;
            return index;
        }

        /// <summary>
        /// Heap strings are interned through the shared pool, so repeated names resolve to one
        /// string instance.
        /// </summary>
        protected string GetStringsHeapItem(uint index)
        {
            DevExpress.ZenmeRix.AssemblyParser.MetaData md = this.Scope.MetaData;
            return ScopeManager.Strings.InternString(md.GetStringsHeapRow(index));
        }

        /// <summary>
        /// Blobs and GUIDs are read straight from the scope's metadata heaps, without interning.
        /// </summary>
        protected byte[] GetBlobHeapItem(uint index)
        {
            DevExpress.ZenmeRix.AssemblyParser.MetaData md = this.Scope.MetaData;
            return md.GetBlobHeapRow(index);
        }

        protected Guid GetGuidHeapItem(uint index)
        {
            DevExpress.ZenmeRix.AssemblyParser.MetaData md = this.Scope.MetaData;
            return md.GetGuidHeapRow(index);
        }

        /// <summary>
        /// Each subclass reads its scheme row here and copies the values into its fields; until
        /// then its properties hold default values.
        /// </summary>
        internal abstract void LoadData();

        protected MetaDataTable Table
        {
            get
            {
                return m_Table;
            }
        }
        #endregion

        #region IMetaDataTableRow Members
        IMetaDataTable IMetaDataTableRow.Table
        {
            get
            {
                return m_Table;
            }
        }

        public int ID
        {
            get
            {
                return m_ID;
            }
        }

        /// <summary>
        /// ParentInfo can be attached only once. Assigning null is ignored and assigning the same
        /// instance again is allowed. Assigning a different instance after one is set throws
        /// ArgumentException, because the check compares references.
        /// </summary>
        public IMetaDataInfo ParentInfo
        {
            get
            {
                return m_ParentInfo;
            }
            set
            {
                if (value == null)
                    return;

                if (m_ParentInfo != null)
                {
                    if (m_ParentInfo != value)
                        throw new ArgumentException("Parent info is invalid.");
                }

                m_ParentInfo = value;
            }
        }

        internal MetaDataScope Scope
        {
            get
            {
                return m_Scope;
            }
        }
        #endregion

        #region IMetaDataScopeItem Members
        IMetaDataScope IMetaDataScopeItem.Scope
        {
            get
            {
                return m_Scope;
            }
        }
        #endregion
    }

    #endregion MetaDataTableRow

    #region MetaDataTableRowFactory

    internal abstract class MetaDataTableRowFactory
    {
        /// <summary>
        /// The single factory used for every NewRow call, set once by the static constructor.
        /// </summary>
        private static MetaDataTableRowFactory m_Factory;

        /// <summary>
        /// The private constructor means only the nested factory classes can derive from this one.
        /// </summary>
        private MetaDataTableRowFactory()
        {
        }

        static MetaDataTableRowFactory()
        {
            m_Factory = CreateFactory();
        }

        /// <summary>
        /// Framework major version 1 selects the first mapping; any other major version selects the
        /// second.
        /// </summary>
        private static MetaDataTableRowFactory CreateFactory()
        {
            switch (ScopeManager.FrameworkVersion.Major)
            {
                case 1:
                    return new MetaDataTableRowFactory1();
                default:
                    return new MetaDataTableRowFactory2();
            }
        }

        /// <summary>
        /// Rejects a null table before the factory sees it, because every row class needs its table
        /// for ID and Token.
        /// </summary>
        public static MetaDataTableRow NewRow(MetaDataTable table, int rowID, MetaDataScope scope, TableContainer tableContainer)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // Row construction is delegated to the factory chosen at type initialization.
            MetaDataTableRow row = m_Factory.CreateRow(table, rowID, scope, tableContainer);
            return row;
        }

        protected abstract MetaDataTableRow CreateRow(MetaDataTable table, int rowID, MetaDataScope scope, TableContainer tableContainer);

        #region MetaDataTableRowFactory1

        /// <summary>
        /// Mapping for major version 1. It uses the version-1 type def and method def rows and has
        /// no cases for tables 0x2A, 0x2B, 0x2C or 0x0F, so those tables get the default row.
        /// </summary>
        private class MetaDataTableRowFactory1 : MetaDataTableRowFactory
        {
            protected override MetaDataTableRow CreateRow(MetaDataTable table, int rowID, MetaDataScope scope, TableContainer tableContainer)
            {
                // The table number shifted into the top byte is the switch key; table ID 2 gives
                // 0x02000000 and so a MetaDataTypeDefRow1.
                switch ((uint)(table.ID << 24))
                {
                    case 0x00000000:
                        return new Rows.MetaDataModuleRow(table, rowID, scope, tableContainer);
                    case 0x01000000:
                        return new Rows.MetaDataTypeRefRow(table, rowID, scope, tableContainer);
                    case 0x02000000:
                        // This version-1 row's GenericArguments always returns an empty array, as
                        // MetaDataTypeDefRow1 shows.
                        return new Rows.MetaDataTypeDefRow1(table, rowID, scope, tableContainer);
                    case 0x04000000:
                        return new Rows.MetaDataFieldRow(table, rowID, scope, tableContainer);
                    case 0x06000000:
                        return new Rows.MetaDataMethodDefRow1(table, rowID, scope, tableContainer);
                    case 0x08000000:
                        return new Rows.MetaDataParamRow(table, rowID, scope, tableContainer);
                    case 0x09000000:
                        return new Rows.MetaDataInterfaceImplRow(table, rowID, scope, tableContainer);
                    case 0x0A000000:
                        return new Rows.MetaDataMemberRefRow(table, rowID, scope, tableContainer);
                    case 0x0B000000:
                        return new Rows.MetaDataConstantRow(table, rowID, scope, tableContainer);
                    case 0x0C000000:
                        return new Rows.MetaDataCustomAttributeRow(table, rowID, scope, tableContainer);
                    case 0x0E000000:
                        return new Rows.MetaDataPermissionRow(table, rowID, scope, tableContainer);
                    case 0x11000000:
                        return new Rows.MetaDataSignatureRow(table, rowID, scope, tableContainer);
                    case 0x14000000:
                        return new Rows.MetaDataEventRow(table, rowID, scope, tableContainer);
                    case 0x17000000:
                        return new Rows.MetaDataPropertyRow(table, rowID, scope, tableContainer);
                    case 0x1A000000:
                        return new Rows.MetaDataModuleRefRow(table, rowID, scope, tableContainer);
                    case 0x1B000000:
                        return new Rows.MetaDataTypeSpecRow(table, rowID, scope, tableContainer);
                    case 0x20000000:
                        return new Rows.MetaDataAssemblyRow(table, rowID, scope, tableContainer);
                    case 0x23000000:
                        return new Rows.MetaDataAssemblyRefRow(table, rowID, scope, tableContainer);
                    case 0x26000000:
                        return new Rows.MetaDataFileRow(table, rowID, scope, tableContainer);
                    case 0x27000000:
                        return new Rows.MetaDataExportedTypeRow(table, rowID, scope, tableContainer);
                    case 0x28000000:
                        return new Rows.MetaDataManifestResourceRow(table, rowID, scope, tableContainer);
                    case 0x1C000000:
                        return new Rows.MetaDataImplMapRow(table, rowID, scope, tableContainer);
                }

                // Any table number without a case gets a row that keeps its id and table but loads
                // no data.
                return new DefaultMetaDataTableRow(table, rowID, scope, tableContainer);
            }
        }

        #endregion MetaDataTableRowFactory1

        #region MetaDataTableRowFactory2

        /// <summary>
        /// Mapping for every other major version. It uses MetaDataTypeDefRow2 and
        /// MetaDataMethodDefRow2, and it adds the generic param (0x2A), method spec (0x2B), generic
        /// param constraint (0x2C) and class layout (0x0F) rows.
        /// </summary>
        private class MetaDataTableRowFactory2 : MetaDataTableRowFactory
        {
            protected override MetaDataTableRow CreateRow(MetaDataTable table, int rowID, MetaDataScope scope, TableContainer tableContainer)
            {
                switch ((uint)(table.ID << 24))
                {
                    case 0x00000000:
                        return new Rows.MetaDataModuleRow(table, rowID, scope, tableContainer);
                    case 0x01000000:
                        return new Rows.MetaDataTypeRefRow(table, rowID, scope, tableContainer);
                    case 0x02000000:
                        return new Rows.MetaDataTypeDefRow2(table, rowID, scope, tableContainer);
                    case 0x04000000:
                        return new Rows.MetaDataFieldRow(table, rowID, scope, tableContainer);
                    case 0x06000000:
                        return new Rows.MetaDataMethodDefRow2(table, rowID, scope, tableContainer);
                    case 0x08000000:
                        return new Rows.MetaDataParamRow(table, rowID, scope, tableContainer);
                    case 0x09000000:
                        return new Rows.MetaDataInterfaceImplRow(table, rowID, scope, tableContainer);
                    case 0x0A000000:
                        return new Rows.MetaDataMemberRefRow(table, rowID, scope, tableContainer);
                    case 0x0B000000:
                        return new Rows.MetaDataConstantRow(table, rowID, scope, tableContainer);
                    case 0x0C000000:
                        return new Rows.MetaDataCustomAttributeRow(table, rowID, scope, tableContainer);
                    case 0x0E000000:
                        return new Rows.MetaDataPermissionRow(table, rowID, scope, tableContainer);
                    case 0x11000000:
                        return new Rows.MetaDataSignatureRow(table, rowID, scope, tableContainer);
                    case 0x14000000:
                        return new Rows.MetaDataEventRow(table, rowID, scope, tableContainer);
                    case 0x17000000:
                        return new Rows.MetaDataPropertyRow(table, rowID, scope, tableContainer);
                    case 0x1A000000:
                        return new Rows.MetaDataModuleRefRow(table, rowID, scope, tableContainer);
                    case 0x1B000000:
                        return new Rows.MetaDataTypeSpecRow(table, rowID, scope, tableContainer);
                    case 0x20000000:
                        return new Rows.MetaDataAssemblyRow(table, rowID, scope, tableContainer);
                    case 0x23000000:
                        return new Rows.MetaDataAssemblyRefRow(table, rowID, scope, tableContainer);
                    case 0x26000000:
                        return new Rows.MetaDataFileRow(table, rowID, scope, tableContainer);
                    case 0x27000000:
                        return new Rows.MetaDataExportedTypeRow(table, rowID, scope, tableContainer);
                    case 0x28000000:
                        return new Rows.MetaDataManifestResourceRow(table, rowID, scope, tableContainer);
                    case 0x2A000000:
                        return new Rows.MetaDataGenericParamRow(table, rowID, scope, tableContainer);
                    case 0x2B000000:
                        return new Rows.MetaDataMethodSpecRow(table, rowID, scope, tableContainer);
                    case 0x2C000000:
                        return new Rows.MetaDataGenericParamConstraintRow(table, rowID, scope, tableContainer);
                    case 0x1C000000:
                        return new Rows.MetaDataImplMapRow(table, rowID, scope, tableContainer);
                    case 0x0F000000:
                        return new Rows.MetaDataClassLayoutRow(table, rowID, scope, tableContainer);
                }

                return new DefaultMetaDataTableRow(table, rowID, scope, tableContainer);
            }
        }

        #endregion MetaDataTableRowFactory2

        #region DefaultMetaDataTableRow

        /// <summary>
        /// Row for tables without a dedicated class; it still has an id, a table and a token.
        /// </summary>
        private class DefaultMetaDataTableRow : MetaDataTableRow
        {
            public DefaultMetaDataTableRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
                : base(table, id, scope, tableContainer)
            {
            }

            internal override void LoadData()
            {
                // do nothing
            }
        }

        #endregion DefaultMetaDataTableRow
    }

    #endregion MetaDataTableRowFactory
}
