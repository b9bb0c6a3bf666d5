/*
 * Same pattern for the folder-location control: XAML loaded in the constructor, DataContext
 * exposed typed, or null on mismatch.
 */
using System.Windows.Controls;
using System.Windows;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI {
	public partial class SetFolderLocationPresenter : UserControl {
		public SetFolderLocationPresenter() {
			this.InitializeComponent();
		}

		public SetFolderLocationPresenterViewModel ViewModel {
			get { return this.DataContext as SetFolderLocationPresenterViewModel; }
		}
	}
}
