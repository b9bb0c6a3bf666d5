/*
 * Install, login and error enums, several of which cross ITransferToCore and ITransferToUI. Their
 * values count from 0 in declaration order, so reordering members changes what the other side
 * receives.
 */
namespace InstallerWPFUI {
	public enum InstallType {
		Register,
		Modify,
		Remove,
		Repair,
		Update,
		Install
	}

	public enum LoginResult {
		Ok,
		AccountDisabled,
		InvalidCredentials,
		NoLicenses,
		GeneralError,
		ServerNotResponse
	}

	public enum ProcessErrorResult {
		Continue,
		Abort
	}

	public enum ProcessErrorType {
		None,
		Connection,
		LocalFile
	}

	public enum InstallState {
		InstalledCurrent,
		NotInstalled,
		InstalledOld
	}

	public enum InstallationState {
		RegisterOnly,
		TrialAndRegister,
		Fragment
	}
}
