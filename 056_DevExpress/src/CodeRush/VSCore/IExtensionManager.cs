/*
 * VsInstalledExtensionState lists four extension states, two of them pending. IExtensionManager
 * checks whether an extension is installed or enabled, by identifier alone or together with name
 * and author, and provides an IVsixPluginExtensionService.
 */
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.VSCore {
	public enum VsInstalledExtensionState {
		Disabled,
		Enabled,
		PendingDisable,
		PendingEnable,
	}
	public interface IExtensionManager {
		bool IsExtensionInstalled(string identifier);
		bool IsExtensionInstalled(string name, string identifier, string author);
		bool IsExtensionEnabled(string identifier);
		bool IsExtensionEnabled(string name, string identifier, string author);
		IVsixPluginExtensionService GetVsixPluginExtensionService();
	}
}
