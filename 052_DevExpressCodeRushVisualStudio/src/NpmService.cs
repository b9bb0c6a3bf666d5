/*
 * A package installer provider that uses the base class behaviour and supplies a package manager
 * view bound back to this provider.
 */
using DevExpress.CodeRush.Services;
using System.ComponentModel.Composition;
using System.Windows;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.VisualStudio.PackageInstallerUI;
namespace DevExpress.CodeRush.VisualStudio
{
	[Export(typeof(IPackageInstallerProvider))]
	public class NpmService : NpmServiceBase, IHasCustomPresenter
	{
		public FrameworkElement GetPresenter()
		{
			PackageManagerPresenter packageManagerPresenter = new PackageManagerPresenter();
			packageManagerPresenter.ViewModel.Provider = this;
			return packageManagerPresenter;
		}
	}
}
