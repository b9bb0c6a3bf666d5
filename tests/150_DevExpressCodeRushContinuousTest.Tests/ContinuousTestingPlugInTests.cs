using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using DevExpress.CodeRush.ContinuousTesting.Core;
using DevExpress.CodeRush.ContinuousTesting.Options;
using DevExpress.CodeRush.ContinuousTesting.PlugIn;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform.Profiling;
using Xunit;
using CodeRushEngineServices = DevExpress.CodeRush.Engine.CodeRush;

namespace DevExpress.CodeRush.ContinuousTesting.PlugIn.Tests {
	[Export(typeof(ICodeRushPackage))]
	public class TestPackage : ICodeRushPackage {
		public Guid GetPackageGuid() { return new Guid("0B6C2D61-7E43-4A0C-9E0B-1F3E5C6A7D21"); }
		public Guid GetCommandGroupGuid() { return Guid.Empty; }
	}

	// The engines the plug-in imports, handed in by the test: they record what the plug-in asks of them.
	class Engines : IContinuousTestingEngine, ICodeCoverageWindowEngine, IProfilingEngine {
		public readonly List<string> Calls = new List<string>();
		public bool Enabled { get; set; }
		public IContinuousTestingService ContinuousTestingService { get { return null; } }
		public INavigationService NavigationService { get { return null; } }
		public IActionServices ActionServices { get { return null; } }
		public ContinuousTestingOptions Options { get { return null; } }
		public void ShouldNotShowWindowHint() { }
		void IContinuousTestingEngine.Start() { Calls.Add("testing started"); }
		void IContinuousTestingEngine.Stop() { Calls.Add("testing stopped"); }
		public void ShowCodeCoverageWindow() { Calls.Add("window shown"); }
		public Task LocateActive() { Calls.Add("located"); return Task.CompletedTask; }
		void ICodeCoverageWindowEngine.Start() { }
		void ICodeCoverageWindowEngine.Stop() { }
	}

	public class ContinuousTestingPlugInTests {
		[Fact]
		public void ThePlugInStartsContinuousTesting_AndItsActionsShowTheCoverage_AtTheCursorOnlyWhileProfiling() {
			var catalog = new AggregateCatalog(
				new TypeCatalog(typeof(DefaultActionServices), typeof(TestPackage)),
				new AssemblyCatalog(typeof(CodeRushEngine).Assembly),
				new AssemblyCatalog(typeof(ContinuousTestingPlugIn).Assembly));
			var engines = new Engines();
			using (var container = new CompositionContainer(catalog)) {
				container.ComposeExportedValue<IContinuousTestingEngine>(engines);
				container.ComposeExportedValue<ICodeCoverageWindowEngine>(engines);
				container.ComposeExportedValue<IProfilingEngine>(engines);
				ICodeRushEngine engine = container.GetExportedValue<ICodeRushEngine>();
				engine.Start(container.GetExportedValue<ICodeRushPackage>());
				try {
					Assert.Equal(new[] { "testing started" }, engines.Calls);

					CodeRushEngineServices.Actions.Get("ShowCodeCoverage").DoExecute(new ActionExecuteInfo());
					Assert.Equal("window shown", engines.Calls[1]);

					IExecutableAction atCursor = CodeRushEngineServices.Actions.Get("ShowCoverageAtCursor");
					var status = new ActionQueryStatusInfo();
					atCursor.DoQueryStatus(status);
					Assert.True(status.Flags.HasFlag(ActionQueryStatusFlags.Hidden));
					engines.Enabled = true;
					atCursor.DoQueryStatus(status);
					Assert.False(status.Flags.HasFlag(ActionQueryStatusFlags.Hidden));
					Assert.True(status.Flags.HasFlag(ActionQueryStatusFlags.Enabled));
					var info = new ActionExecuteInfo();
					atCursor.DoExecute(info);
					Assert.True(info.Handled);
					Assert.Equal("located", engines.Calls[2]);
				}
				finally {
					engine.Stop();
				}
				Assert.Equal("testing stopped", engines.Calls[engines.Calls.Count - 1]);
			}
		}
	}
}
