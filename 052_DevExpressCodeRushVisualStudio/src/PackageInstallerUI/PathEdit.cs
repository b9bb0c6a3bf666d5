using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI {
	/// <summary>The folder panel's path box: edits the folder path of its data context (SetFolderLocationPresenterViewModel.FolderPath).</summary>
	public class PathEdit : TextBox {
		public PathEdit() {
			MinWidth = 300;
			SetBinding(TextProperty, new Binding(nameof(SetFolderLocationPresenterViewModel.FolderPath)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
		}
	}
}
