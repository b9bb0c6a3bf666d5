using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.NuGet;
using JalbeRo;
using NuGet.VisualStudio;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	class Package : IVsPackageMetadata {
		public Package(string id, string version) { Id = id; VersionString = version; }
		public string Id { get; private set; }
		public string Title { get { return Id; } }
		public string Description { get { return ""; } }
		public IEnumerable<string> Authors { get { return new[] { "Author" }; } }
		public string InstallPath { get { return "packages/" + Id; } }
		public string VersionString { get; private set; }
	}

	/// <summary>The NuGet extension's services as the IDE's composition exports them.</summary>
	[Export(typeof(IVsPackageInstallerServices))]
	class InstalledPackages : IVsPackageInstallerServices {
		public static bool Fail;
		public IEnumerable<IVsPackageMetadata> GetInstalledPackages() {
			if (Fail)
				throw new InvalidOperationException("solution closing");
			return new[] { new Package("xunit", "2.9.3"), new Package("Moq", "4.0") };
		}
		public IEnumerable<IVsPackageMetadata> GetInstalledPackages(EnvDTE.Project project) {
			return new[] { new Package("xunit", "2.9.3") };
		}
	}
	[Export(typeof(IVsPackageInstaller))] class Installer : IVsPackageInstaller { }
	[Export(typeof(IVsPackageInstallerEvents))] class InstallerEvents : IVsPackageInstallerEvents { }
	[Export(typeof(IVsPackageUninstaller))] class Uninstaller : IVsPackageUninstaller { }

	public class NuGetEngineTests {
		static NuGetEngine ComposedEngine() {
			NuGetEngine engine = new NuGetEngine();
			// What Initialize hands the engine to: the IDE component model's composition service.
			CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(InstalledPackages), typeof(Installer), typeof(InstallerEvents), typeof(Uninstaller)));
			container.SatisfyImportsOnce(engine);
			return engine;
		}

		[Fact]
		public void RegisteredEngineListsTheSolutionsAndAProjectsPackages() {
			Core.Start();
			InstalledPackages.Fail = false;
			CodeRush.Interfaces.RegisterNuGetEngine(ComposedEngine());
			try {
				IPackageMetadata[] all = CodeRush.NuGet.GetInstalledPackages().ToArray();
				Assert.Equal(new[] { "xunit", "Moq" }, all.Select(p => p.Id));
				Assert.Equal("2.9.3", all[0].VersionString);
				Assert.Equal("packages/Moq", all[1].InstallPath);
				Assert.Equal("xunit", Assert.Single(CodeRush.NuGet.GetInstalledPackages((EnvDTE.Project)null)).Id);
			}
			finally {
				CodeRush.Interfaces.UnRegisterNuGetEngine();
			}
			Assert.Empty(CodeRush.NuGet.GetInstalledPackages());
		}

		[Fact]
		public void FailingOrUncomposedServicesGiveAnEmptyList() {
			InstalledPackages.Fail = true;
			Assert.Empty(ComposedEngine().GetInstalledPackages());
			Assert.Empty(new NuGetEngine().GetInstalledPackages());
			InstalledPackages.Fail = false;
		}
	}
}
