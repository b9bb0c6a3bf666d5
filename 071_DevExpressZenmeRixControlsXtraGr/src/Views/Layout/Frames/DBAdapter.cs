/*
 * Resolves a data source and member into a DataSet, a table name and the matching adapter from a
 * supplied list, then fills a caller's DataSet through that adapter. The constructor resolves
 * everything once, and the properties only expose the results.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Frames {
    using System;
    using System.Data;
    using DevExpress.ZenmeRix.Controls.Data.Native;
    public class DBAdapter {
        object adapter = null;
        DataSet dataSet = null;
        string tableName = string.Empty;
        public DBAdapter(System.Collections.IList dataAdapters, object dataSource, string dataMember) {
            this.dataSet = BindingHelper.ConvertToDataSet(dataSource);
            this.tableName = BindingHelper.ConvertToTableName(dataSource, dataMember);
            // The table name must be resolved before matching, since it is the key.
            this.adapter = SpecifyDataAdapter(dataAdapters, tableName);
        }
        public object Adapter { get { return adapter; } }
        public DataSet DataSet { get { return dataSet; } }
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Does nothing when the adapter is not usable as an IDataAdapter, and any exception from
        /// conversion or filling is discarded.
        /// </summary>
        public void Fill(DataSet ds) {
            try {
                IDataAdapter da = BindingHelper.ConvertToIDataAdapter(adapter);
                if(da != null) da.Fill(ds);
            }
            catch { }
        }
        /// <summary>
        /// Returns the first item whose table mappings name tableName as the DataSet table, using a
        /// case-sensitive comparison and skipping items that are not adapters.
        /// </summary>
        protected object SpecifyDataAdapter(System.Collections.IList dataAdapters, string tableName) {
            // A null name yields no adapter.
            if(tableName == null) return null;
            foreach(object item in dataAdapters) {
                IDataAdapter ida = BindingHelper.ConvertToIDataAdapter(item);
                if(ida == null) continue;
                foreach(System.Data.Common.DataTableMapping mapping in ida.TableMappings) {
                    if(tableName.Equals(mapping.DataSetTable)) return item;
                }
            }
            return null;
        }
    }
}
