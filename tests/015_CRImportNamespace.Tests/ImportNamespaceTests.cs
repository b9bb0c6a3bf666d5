using System;
using System.IO;
using System.Linq;
using CoreTests;
using CR_ImportNamespace;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	public partial class ImportNamespaceTests : IDisposable {
		readonly string _Home = Path.Combine(Path.GetTempPath(), "015tests-" + Guid.NewGuid().ToString("N"));

		public void Dispose() {
			ImportNamespace.FinalizeService();
			if (Directory.Exists(_Home))
				Directory.Delete(_Home, true);
		}

		/// <summary>
		/// Turns the service on with one custom symbols location (a folder holding one assembly)
		/// and the built-in locations off, as the options page would store them.
		/// </summary>
		void EnableWithCustomLocation(string assemblyPath) {
			string symbols = Path.Combine(_Home, "symbols");
			Directory.CreateDirectory(symbols);
			File.Copy(assemblyPath, Path.Combine(symbols, Path.GetFileName(assemblyPath)));
			ImportNamespaceOptions options = new ImportNamespaceOptions { Enabled = true, CacheLocation = Path.Combine(_Home, "cache") };
			foreach (SymbolsLocation location in options.SymbolsLocationList)
				location.Enabled = false;
			SymbolsLocation custom = SymbolsLocation.CreateCustom();
			custom.Description = symbols;
			options.AddSymbolsLocation(custom);
			ImportNamespaceOptions.Save(ImportNamespaceOptions.GetStorage(), options);
		}

		[Fact]
		public void LoadedPlugIn_GivesTheNamespaceOfAnUnresolvedTypeName_FromTheScannedAssemblies() {
			StartEditor();
			EnableWithCustomLocation(typeof(Assert).Assembly.Location);
			using (ImportNamespacePlugin plugIn = new ImportNamespacePlugin()) {
				// As the loader does: the plug-in is set up, then hears that loading is done.
				plugIn.InitializePlugIn();
				EventNexus.OnZenmeRixLoaded(new ZenmeRixLoadedEventArgs());
				try {
					((ImportNamespace)ImportNamespace.Instance).TaskService.WaitForAllTasksProcessed();

					// Asked through the core's service, as the code providers and the parser ask it.
					ImportNamespaceItem item = CodeRush.NamespaceImport.GetImportNamespaceItems("Assert").Single();
					Assert.Equal("Xunit", item.Namespace);
					Assert.Equal("Assert", item.TypeName);
					Assert.Equal(Path.GetFileName(typeof(Assert).Assembly.Location), item.ReferenceName);
					Assert.Empty(CodeRush.NamespaceImport.GetImportNamespaceItems("NoSuchTypeAnywhere"));
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}

		[Fact]
		public void RestartedService_FindsTheTypeFromItsCacheOnDisk() {
			StartEditor();
			EnableWithCustomLocation(typeof(Assert).Assembly.Location);
			ImportNamespace.InitializeService();
			((ImportNamespace)ImportNamespace.Instance).TaskService.WaitForAllTasksProcessed();
			ImportNamespace.FinalizeService();
			Assert.NotEmpty(Directory.GetFiles(Path.Combine(_Home, "cache"), "*.cache"));

			// The assembly is unchanged (same hash), so it is not scanned again: its names come
			// from the tables stored in the cache folder.
			ImportNamespace.InitializeService();
			((ImportNamespace)ImportNamespace.Instance).TaskService.WaitForAllTasksProcessed();
			ImportNamespaceItem item = ImportNamespace.Instance.GetImportNamespaceItems("Assert").Single();
			Assert.Equal("Xunit", item.Namespace);
		}
	}
}
