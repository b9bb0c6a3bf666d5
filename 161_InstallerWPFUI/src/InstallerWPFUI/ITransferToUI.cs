using System;
using System.Runtime.InteropServices;

namespace InstallerWPFUI {
	#region Enums
	/// <summary>
	/// Crosses COM as an integer: Download = 0, Install = 1.
	/// </summary>
	public enum ProgressAction {
		Download,
		Install,
	}
	
	public enum UserType {
		Registered,
		Trial,
		None,
	}
	public enum InstallAvailability {
		Available,
		PreventProcesses
	}

	#endregion

	/// <summary>
	/// As with ITransferToCore, calls are bound by vtable position. Keep the member order and the
	/// GUID in step with the host.
	/// </summary>
	[ComVisible(false), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("49463056-4265-11E1-B927-4EEE4724019B")]
	public interface ITransferToUI {
		/// <summary>
		/// Call from host to UI to show it after processing ITransferToCore interface initialization.
		/// </summary>
		/// <param name="transferToCore">A COM object implementing ITransferToCore interface that host passes to UI.</param>
		IntPtr Show(ITransferToCore transferToCore);
		/// <summary>
		/// Called by host to update installation progress indicator.
		/// </summary>

		void SetProgressInstall(Int32 value, Int32 maxValue);

		void SetProgressDownload(Int32 value, Int32 maxValue);

		void SetProgress(ProgressAction action, Int32 value, Int32 maxValue);

		void SetBanner(Byte[] banner);

		void ValidateLoginResult(LoginResult result);

		void ValidateBeforeInstallFinish();

		void Finish();

		void RiseCriticalError(string text);

		void RiseProcessError(ProcessErrorType error);
	}
}
