// Stand-in for the Windows Forms control suite that can't be had (no registry serves it): the
// vertical grid's row-width parameters, its scroll-style controller and the arguments of its
// events and of the serialization check, with only the members the suite fragments (071, 074) call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	/// <summary>The width parameters of the cells a RectScaler lays out, in order.</summary>
	public class ParamCollection : List<ParamCollection.ScaleParams> {
		/// <summary>A cell's weight (Width), its least width, and the fixed gap that follows it.</summary>
		public class ScaleParams {
			public int Width;
			public int MinWidth;
			public int FixedWidth;
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	/// <summary>The controller of the vertical grid's scroll styles, handed to its listeners.</summary>
	public class VGridScrollStylesController {
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public class RecordIndexEventArgs : EventArgs {
	}
	public class PopupMenuShowingEventArgs : EventArgs {
	}
	public class CustomDataEventArgs : EventArgs {
	}
	public class CustomPropertyDescriptorsEventArgs : EventArgs {
	}
	public class CustomizationFormCreatingCategoryEventArgs : EventArgs {
	}
	public class CustomizationFormDeletingCategoryEventArgs : EventArgs {
	}
}

namespace DevExpress.ZenmeRix.Controls {
	/// <summary>Asks whether an entry of a style table is written out; it is unless a handler says no.</summary>
	public class CheckSerializeEventArgs : EventArgs {
		public CheckSerializeEventArgs(DictionaryEntry entry) {
			Entry = entry;
			NeedSerialize = true;
		}
		public DictionaryEntry Entry { get; private set; }
		public bool NeedSerialize { get; set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Blending {
	public delegate void CheckSerializeEventHandler(object sender, DevExpress.ZenmeRix.Controls.CheckSerializeEventArgs e);
}

namespace DevExpress.ZenmeRix.Controls.Data.Native {
	using System.Data;

	/// <summary>Reads a bound data source (a data set, table or view) as a data set and a table name.</summary>
	public static class BindingHelper {
		public static DataSet ConvertToDataSet(object dataSource) {
			DataSet dataSet = dataSource as DataSet;
			if(dataSet != null) return dataSet;
			DataTable table = ConvertToTable(dataSource);
			return table == null ? null : table.DataSet;
		}
		/// <summary>The member names the table of a data set; else the source's own table is named.</summary>
		public static string ConvertToTableName(object dataSource, string dataMember) {
			if(!string.IsNullOrEmpty(dataMember)) return dataMember;
			DataTable table = ConvertToTable(dataSource);
			return table == null ? null : table.TableName;
		}
		public static IDataAdapter ConvertToIDataAdapter(object adapter) {
			return adapter as IDataAdapter;
		}
		static DataTable ConvertToTable(object dataSource) {
			DataView view = dataSource as DataView;
			return view != null ? view.Table : dataSource as DataTable;
		}
	}
}
