using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel {
	/// <summary>
	/// The navigation path of a metadata item: its assembly's full name, a line break, and the
	/// item's navigation name (as the navigation links of the decompiled code hold them).
	/// </summary>
	public partial class NavigationPathBuilder : INavigationPathBuilder {
		public static string NavPath(IAssemblyItem assembly, string navName) {
			return assembly.FullName + System.Environment.NewLine + navName;
		}
		/// <summary>A row's path as the row gives it; a row that gives none, by its assembly and name.</summary>
		public string NavPath(IMetadataTreeListRow row) {
			var navigation = row as ISupportNavigation;
			return navigation != null ? navigation.NavigationPath(this) : NavPath(row.Owner, row.Name);
		}
	}
}
