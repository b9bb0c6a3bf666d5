/*
 * Presents one package installer provider in a dialog, with the dialog view model set as its
 * parent. When the provider offers a custom presenter, it is created on first access, cached, and
 * its data context gets this view model as parent.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.Wpf;
using DevExpress.Mvvm;
using System.Windows;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI
{
	public class ProviderViewModel : ViewModelBase
	{
		FrameworkElement customPresenter;
		DialogViewModel dialogViewModel;
		IPackageInstallerProvider provider;

		public ProviderViewModel(IPackageInstallerProvider provider, DialogViewModel dialogViewModel)
		{
			this.provider = provider;
			this.dialogViewModel = dialogViewModel;
			((ISupportParentViewModel)this).ParentViewModel = dialogViewModel;
		}

		public FrameworkElement CustomPresenter
		{
			get
			{
				// A null presenter is not cached, so GetPresenter runs again on each access until
				// one is returned; an exception is logged and reported as null.
				if (customPresenter != null)
					return customPresenter;

				var hasCustomPresenter = provider as IHasCustomPresenter;
				if (hasCustomPresenter == null)
					return null;

				try
				{
					customPresenter = hasCustomPresenter.GetPresenter();
					if (customPresenter != null)
					{
						var supportParentViewModel = customPresenter.DataContext as ISupportParentViewModel;
						if (supportParentViewModel != null)
							supportParentViewModel.ParentViewModel = this;
					}
				}
				catch (System.Exception ex)
				{
					Log.SendException(ex);
					return null;
				}
				return customPresenter;
			}
		}
		public bool HasCustomPresenter => CustomPresenter != null;
		public string Name => provider.Name;

		internal IPackageInstallerProvider Provider => provider;
	}
}
