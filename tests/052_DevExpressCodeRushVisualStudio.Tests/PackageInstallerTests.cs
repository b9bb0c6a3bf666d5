using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Services;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	public class PackageInstallerTests {
		// The part's own providers show WPF panels (IHasCustomPresenter), which Mono can't load: these give fixed folders.
		class Provider : IPackageInstallerProvider, IHasOrder {
			readonly string folder;
			public Provider(string name, int order, string folder) {
				Name = name;
				Order = order;
				this.folder = folder;
			}
			public string Name { get; }
			public int Order { get; }
			public string Description => string.Empty;
			public bool CanInstallPackage(string packageId) => true;
			public string GetPathToPackage(string packageId, string projectFilePath = null, string fileName = null) => packageId == "phantomjs" ? folder : null;
			public string InstallPackage(string packageId, string projectFullPath = null, OutputLogger outputLogger = null) => null;
		}

		// The IDE's services (its views, its dispatcher) are not asked for a folder.
		static CompositionContainer Compose() {
			var container = new CompositionContainer(new TypeCatalog(typeof(PackageInstaller)));
			container.ComposeExportedValue<IVsServices>(null);
			container.ComposeExportedValue<IDispatcherService>(null);
			return container;
		}

		[Fact]
		public void PackageInstallerTakesTheFirstProviderInOrderWhoseFolderExists() {
			string root = Path.Combine(Path.GetTempPath(), "packages-" + Guid.NewGuid().ToString("N"));
			string npm = Path.Combine(root, "npm"), nuget = Path.Combine(root, "nuget");
			Directory.CreateDirectory(npm);
			Directory.CreateDirectory(nuget);
			try {
				using (var container = Compose()) {
					var installer = container.GetExportedValue<IPackageInstaller>();
					Assert.Equal(string.Empty, installer.GetPathToPackage("phantomjs"));
				}
				using (var container = Compose()) {
					container.ComposeExportedValue<IPackageInstallerProvider>(new Provider("NuGet", 20, nuget));
					container.ComposeExportedValue<IPackageInstallerProvider>(new Provider("Missing", 0, Path.Combine(root, "missing")));
					container.ComposeExportedValue<IPackageInstallerProvider>(new Provider("npm", 10, npm));
					var installer = container.GetExportedValue<IPackageInstaller>();
					Assert.Equal(new[] { "Missing", "npm", "NuGet" }, System.Linq.Enumerable.Select(installer.OrderedProviders, p => p.Name));
					Assert.Equal(npm, installer.GetPathToPackage("phantomjs"));
					Assert.Equal(string.Empty, installer.GetPathToPackage("karma"));
				}
			}
			finally {
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void TheFolderOfAPackageIsKeptInTheOptions() {
			string settings = Path.Combine(Path.GetTempPath(), "package-settings-" + Guid.NewGuid().ToString("N"));
			try {
				var storage = new OptionsStorageService(settings);
				KnownPackages known = storage.LoadOptions<KnownPackages>("Neutral");
				Assert.Null(known.GetFolder("phantomjs"));
				known.SetFolder("phantomjs", @"C:\tools\phantom");
				known.SetFolder("PhantomJS", @"C:\tools\phantomjs");
				storage.SaveOptions(known, "Neutral");
				KnownPackages read = new OptionsStorageService(settings).LoadOptions<KnownPackages>("Neutral");
				Assert.Equal(@"C:\tools\phantomjs", read.GetFolder("phantomjs"));
				Assert.Single(read.Packages);
			}
			finally {
				if (Directory.Exists(settings))
					Directory.Delete(settings, true);
			}
		}
	}
}
