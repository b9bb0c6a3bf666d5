/*
 * Reads the saved clipboard flag when the plug-in initializes and applies it, so monitoring
 * matches the saved option before the options page is ever opened.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace DX_SystemSettings {
	public class SystemSettingsPlugIn : StandardPlugIn {
		private System.ComponentModel.Container components;

		public SystemSettingsPlugIn() {
			InitializeComponent();
		}

		// ZenmeRix-generated code...
		#region InitializePlugIn
		private void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		public override void InitializePlugIn() {
			LoadSettings();
		}
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		public void LoadSettings() {

			using (DecoupledStorage storage = OptStartup.Storage) {
				// A missing key reads as false, so monitoring is enabled unless the user has
				// explicitly disabled it.
				bool disableClipboardMonitoring = storage.ReadBoolean("Settings", "DisableClipboardMonitoring", false);
				OptStartup.ToggleClipboardMonitoring(!disableClipboardMonitoring);
			}
		}
	}
}
