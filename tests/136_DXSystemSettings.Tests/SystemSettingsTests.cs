using DevExpress.CodeRush.Core;
using DX_SystemSettings;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class SystemSettingsTests {
		static void StartWith(bool disableClipboardMonitoring) {
			using (DecoupledStorage storage = OptStartup.Storage)
				storage.WriteBoolean("Settings", "DisableClipboardMonitoring", disableClipboardMonitoring);
			// The designer's EndInit initializes the plug-in, which applies the stored setting.
			new SystemSettingsPlugIn().Dispose();
		}

		[Fact]
		public void PlugInAppliesTheStoredClipboardSettingAtStart() {
			Core.Start();
			StartWith(true);
			Assert.False(CodeRush.Clipboard.MonitoringEnabled);
			StartWith(false);
			Assert.True(CodeRush.Clipboard.MonitoringEnabled);
		}
	}
}
