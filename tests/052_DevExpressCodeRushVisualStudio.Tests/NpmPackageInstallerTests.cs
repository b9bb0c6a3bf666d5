using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Services;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	public class NpmPackageInstallerTests {
		/// <summary>The npm provider as NpmService exports it (its WPF panel, which Mono can't load, aside).</summary>
		[Fact]
		public void PackageInstallerFindsAnNpmPackageInTheNodeModulesOfTheProjectOrAFolderAbove() {
			string root = Path.Combine(Path.GetTempPath(), "npm-packages-" + Guid.NewGuid().ToString("N"));
			string project = Path.Combine(root, "web", "app", "App.csproj");
			string phantom = Path.Combine(root, "node_modules", "phantomjs");
			Directory.CreateDirectory(Path.GetDirectoryName(project));
			Directory.CreateDirectory(phantom);
			File.WriteAllText(project, "<Project/>");
			try {
				using (var container = new CompositionContainer(new TypeCatalog(typeof(PackageInstaller)))) {
					container.ComposeExportedValue<IVsServices>(null);
					container.ComposeExportedValue<IDispatcherService>(null);
					container.ComposeExportedValue<IPackageInstallerProvider>(new NpmServiceBase());
					var installer = (PackageInstaller)container.GetExportedValue<IPackageInstaller>();
					Assert.Equal("npm", installer.NpmService.Name);
					Assert.Equal(phantom, installer.GetPathToPackage("phantomjs", project));
					Assert.Equal(phantom, installer.GetPathToPackage("phantomjs", null, Path.Combine(root, "web", "page.js")));
					// Not installed, or no folder to start from.
					Assert.Equal(string.Empty, installer.GetPathToPackage("karma", project));
					Assert.Equal(string.Empty, installer.GetPathToPackage("phantomjs"));
					Assert.Null(installer.NpmService.InstallPackage("karma", null));
				}
			}
			finally {
				Directory.Delete(root, true);
			}
		}
	}
}
