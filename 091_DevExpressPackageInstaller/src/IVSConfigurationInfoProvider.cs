/*
 * Contract for asking whether a configuration is installed and where it lives.
 */
using Microsoft.Win32;

namespace DevExpress.Package.Installer {
	public interface IVSConfigurationInfoProvider {
		bool IsInstalled(VSConfiguration config);
		string GetInstallDir(VSConfiguration config);
	}
}
