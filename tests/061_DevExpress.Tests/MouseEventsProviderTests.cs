using System;
using System.Reflection;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Win32.Hooks;
using DevExpress.CodeRush.Win32.Structs;
using Xunit;

namespace DevExpress.CodeRush.VSIntelliRush.Tests {
	public class MouseEventsProviderTests {
		[Fact]
		public void AWheelTurnDownReachesTheListAsANegativeDelta() {
			var provider = new VSMouseEventsProvider();
			int delta = 0;
			provider.PreprocessMouseWheel += (sender, e) => delta = e.Delta;
			// WM_MOUSEWHEEL with one notch towards the user: -120 in mouseData's high word.
			var message = new MouseHookEventArgs(0x020A, new MSLLHOOKSTRUCT { mouseData = unchecked((uint)(-120 << 16)) });
			// The low-level mouse hook's handler (Windows' hook can't be set here).
			typeof(VSMouseEventsProvider).GetMethod("ehHook", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(provider, new object[] { null, message });
			Assert.Equal(-120, delta);
		}
	}
}
