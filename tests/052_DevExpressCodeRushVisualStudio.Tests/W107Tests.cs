using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Win32;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	public class W107Tests {
		/// <summary>
		/// The keyboard hook's monitor as the engine composes it: one of the engine's startable parts (so the engine
		/// installs the hook when it starts its parts), the same instance as the exported monitor, with the engine's key
		/// events handed in. Its keys can't be followed here: each key's arguments read the keyboard's state from
		/// Windows (GetAsyncKeyState), which Mono lacks.
		/// </summary>
		[Fact]
		public void TheEngineStartsTheKeyboardHookMonitorAmongItsParts() {
			Assembly vs = typeof(HookMonitor).Assembly;
			var catalog = new TypeCatalog(typeof(HookMonitor), vs.GetType("DevExpress.CodeRush.VisualStudio.VSEvents"),
				vs.GetType("DevExpress.CodeRush.VisualStudio.Services.VSGlobalKeyboardEventsService"));
			using (var container = new CompositionContainer(catalog)) {
				container.ComposeExportedValue<IVsServices>(null);
				IStartable[] startables = container.GetExportedValues<IStartable>().ToArray();
				HookMonitor monitor = startables.OfType<HookMonitor>().Single();
				Assert.Same(monitor, container.GetExportedValue<IMonitor>());
				Assert.Same(container.GetExportedValue<IVSEvents>(), monitor.VSEvents);
				Assert.Same(container.GetExportedValue<IGlobalKeyboardEventsService>(), monitor.GlobalKeyboardEventsService);
				Assert.Equal("HookMonitor", monitor.Name);
			}
		}
	}
}
