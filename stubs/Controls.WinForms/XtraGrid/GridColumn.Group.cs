// Stand-in for the control suite's grid columns (no registry serves the suite): grouping by a
// column. The stand-in's grid keeps the grouping but shows no group rows.
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Columns {
	partial class GridColumn {
		/// <summary>The column's place among the view's grouping columns; -1 while it groups none.</summary>
		public int GroupIndex { get; set; } = -1;

		/// <summary>Groups the view's rows by this column, after the columns that group them already.</summary>
		public void Group() {
			if (GroupIndex >= 0)
				return;
			int count = 0;
			if (View != null)
				foreach (GridColumn column in View.Columns)
					if (column.GroupIndex >= 0)
						count++;
			GroupIndex = count;
		}
	}
}
