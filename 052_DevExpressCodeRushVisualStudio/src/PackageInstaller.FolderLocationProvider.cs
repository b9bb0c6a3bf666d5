/*
 * A package installer provider that installs nothing and instead records, per package id, a folder
 * chosen by the user. The folders live in KnownPackages, which is loaded once from options storage
 * and saved back after each change. One package id gets a download page to browse; all others can
 * only have their folder set.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Foundation.Support;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.Wpf;
namespace DevExpress.CodeRush.VisualStudio
{
	[Export(typeof(IPackageInstallerProvider))]
	public class FolderLocationProvider : IPackageInstallerProvider, IHasOrder, IHasCustomPresenter, IFolderLocationProvider
	{
		public void Browse(string packageId)
		{
			if(IsPhantome(packageId))
				OpenBrowser(phantomDownloadsUrl);
		}
		public bool CanBrowsePackage(string packageId)
		{
			return IsPhantome(packageId);
		}
		public bool CanInstallPackage(string packageId)
		{
			return true;
		}
		[Import]
		internal IProcessLauncher ProcessLauncher { get; set; }
		/// <summary>
		/// Without a file name the stored folder is returned as is, possibly null. With one, the
		/// folder is returned only if a matching file exists directly in it. Null is returned
		/// otherwise, and also after a logged exception such as a missing folder.
		/// </summary>
		public string GetPathToPackage(string packageId, string projectFilePath = null, string fileName = null)
		{
			try
			{
				string folder = this.KnownPackages.GetFolder(packageId);
				if(string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(fileName))
					return folder;
				// fileName acts as a search pattern, so wildcards match too.
				string[] files = System.IO.Directory.GetFiles(folder, fileName, System.IO.SearchOption.TopDirectoryOnly);
				string file = files?.FirstOrDefault();
				if(!string.IsNullOrEmpty(file) && System.IO.File.Exists(file))
					return folder;
				return null;
			}
			catch(Exception ex)
			{
				Platform.Diagnostics.Log.SendException(ex);
				return null;
			}
		}
		public System.Windows.FrameworkElement GetPresenter()
		{
			VisualStudio.PackageInstallerUI.SetFolderLocationPresenter folderLocationPresenter = new VisualStudio.PackageInstallerUI.SetFolderLocationPresenter();
			folderLocationPresenter.ViewModel.Provider = this;
			return folderLocationPresenter;
		}
		public string GetUrl(string packageId)
		{
			if(IsPhantome(packageId))
				return phantomDownloadsUrl;
			return string.Empty;
		}
		public string InstallPackage(string packageId, string projectFullPath = null, OutputLogger outputLogger = null)
		{
			return string.Empty;
		}
		/// <summary>
		/// The folder is stored only if it is non-empty and exists, but the options are saved in
		/// either case.
		/// </summary>
		public void SavePackageFolder(string packageId, string folder)
		{
			if(!string.IsNullOrEmpty(folder) && FileSystem.DirectoryExists(folder))
				this.KnownPackages.SetFolder(packageId, folder);
			OptionsStorageService?.SaveOptions(this.KnownPackages, "Neutral");
		}
		const string phantomDownloadsUrl = @"https://bitbucket.org/ariya/phantomjs/downloads/";
		KnownPackages knownPackages;
		static bool IsPhantome(string packageId)
		{
			return string.Compare(packageId, "phantomjs", StringComparison.InvariantCultureIgnoreCase) == 0;
		}
		void OpenBrowser(string url)
		{
			try
			{
				if(string.IsNullOrEmpty(url))
					return;
				ProcessLauncher.StartProcess(url);
			}
			catch(Exception ex)
			{
				Platform.Diagnostics.Log.SendException(ex);
			}
		}
		/// <summary>
		/// Loaded lazily on first use and cached for the life of this provider; without a storage
		/// service, an empty in-memory set is used and never persisted.
		/// </summary>
		KnownPackages KnownPackages
		{
			get
			{
				if (knownPackages == null)
				{
					if(OptionsStorageService != null)
						knownPackages = OptionsStorageService.LoadOptions<KnownPackages>("Neutral");
					else
						knownPackages = new KnownPackages();
				}
				return knownPackages;
			}
		}
		[Import]
		public IOptionsStorageService OptionsStorageService { get; set; }
		public string Description => string.Empty;
		public string Name => "FolderLocation";
		public int Order => 0;
	}
	[OptionsContainer(CategoryName, PageName)]
	public class KnownPackages : OptionsContainer
	{
		public const string CategoryName = "TestRunner";
		public const string PageName = "Known Packages";
		/// <summary>
		/// Matches ids case-insensitively with the invariant culture; null for an empty id or when
		/// no list exists yet.
		/// </summary>
		PackageInfo GetExistingInfo(string packageId)
		{
			if(!string.IsNullOrEmpty(packageId) && Packages != null)
				return Packages.FirstOrDefault(x => string.Compare(packageId, x.PackageId, StringComparison.InvariantCultureIgnoreCase) == 0);
			return null;
		}
		[Option]
		public System.Collections.ObjectModel.ObservableCollection<PackageInfo> Packages
		{
			get { return GetProperty<System.Collections.ObjectModel.ObservableCollection<PackageInfo>>(() => Packages); }
			set { SetProperty(() => Packages, value); }
		}
		public string GetFolder(string packageId)
		{
			return GetExistingInfo(packageId)?.Folder;
		}
		/// <summary>
		/// Empty ids or folders are ignored; an existing entry is updated in place, otherwise a new
		/// entry is appended and the list is created on first use.
		/// </summary>
		public void SetFolder(string packageId, string folder)
		{
			if(string.IsNullOrEmpty(packageId)  || string.IsNullOrEmpty(folder))
				return;
			PackageInfo existing = GetExistingInfo(packageId);
			if(existing != null)
			{
				existing.Folder = folder;
				return;
			}
			PackageInfo Info = new PackageInfo(packageId, folder);
			if (Packages == null)
				Packages = new System.Collections.ObjectModel.ObservableCollection<PackageInfo>();
			Packages.Add(Info);
		}
	}
	[OptionsContainer("", "")]
	public class PackageInfo : OptionsContainer
	{
		public PackageInfo() : base() { }
		public PackageInfo(string packageId, string folder) : this()
		{
			PackageId = packageId;
			Folder = folder;
		}
		[Option]
		public string Folder { get; set; }
		[Option]
		public string PackageId { get; set; }
	}
}
