/*
 * WPF user control code-behind: the constructor loads its XAML markup, and ViewModel exposes
 * whatever DataContext holds as a package manager view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using DevExpress.CodeRush.VisualStudio.PackageInstallerUI;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI {
	public partial class PackageManagerPresenter : UserControl {
		public PackageManagerPresenter() {
			this.InitializeComponent();
		}

		public PackageManagerViewModel ViewModel {
			// The "as" cast yields null when DataContext is unset or holds another type.
			get { return this.DataContext as PackageManagerViewModel; }
		}
	}
}
