/*
 * Declares the calls the UI makes into the host over COM. Through it the UI reads captions, locale
 * resources, product lists and EULAs. It also stores the user's choices, such as login,
 * destination and install type, and starts Install and Finish. ValidateLogin and
 * ValidateBeforeInstall return nothing; the matching results are declared on ITransferToUI as
 * ValidateLoginResult and ValidateBeforeInstallFinish.
 */
using System;
using System.Runtime.InteropServices;

namespace InstallerWPFUI {
	/// <summary>
	/// With ComImport and InterfaceIsIUnknown, members map to vtable slots in declaration order
	/// after the three IUnknown slots. Adding, removing or reordering a member therefore shifts
	/// every later slot and breaks calls into the host's implementation.
	/// </summary>
	[ComVisible(false), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("50BFB46A-4265-11E1-87EF-52EE4724019B")]
	public interface ITransferToCore {
		string GetInstallationCaption();
		string GetInstallationAnnotation();
		string GetVersion();
		string GetUpdateWebInstallerLink();
		string GetWhatsNewLink();
		Int32 GetLocale();
		Byte[] GetLocaleResources(int locale);
		Boolean IsRemoveInstallator();
		void SetInstallType(InstallType type);
		void Install();
		void Finish();
		/// <summary>
		/// Both strings come back as out parameters filled by the host; the call has no return
		/// value.
		/// </summary>
		void GetLogin(out string login, out string password);
		string GetDestination();
		void SetLogin(string eMail, string password);
		void SetDestination(string destination);
		Boolean IsNeedDestination();
		void ValidateLogin();
		void ValidateBeforeInstall();
		InstallState GetInstallState();
		String[] GetEulasNames(Boolean isTrial, String[] products, Boolean demos, Boolean sources);
		string GetEula(string eulaName);
		void SaveLog(string path);
		string GetRegistrationInformation();
		bool ValidateRegistrationCode(string code);
		/// <summary>
		/// The returned enum gives the verdict, and resultInfo carries any accompanying text from
		/// the host.
		/// </summary>
		InstallAvailability GetInstallAvailability(out string[] resultInfo);
		Boolean IsRegistered();
		Boolean IsDownloadFromWeb();
		Boolean IsCombinedInstallation();
		Boolean IsRegistrationOnly();
		Boolean IsNeedSubscribe();
		string GetOfflineInstallerLink();
		void GetDemos(out string[] names, out string[] paths);
		string GetTrialUserID();
		string GetProcessErrors();
		void LogError(string p);
		Boolean IsCanInstallRegistered();
		UserType ForSpecificUsersOnly();
		Boolean IsIDEToolsInstallation();
		Boolean HasToolboxProblems();
		Boolean IsFewMemory(out string gBytes);
		string[] GetProductNamesFree();
		string[] GetProductNames();
		/// <summary>
		/// One call returns a product's display name, disabled flag and registered flag for the
		/// given product name.
		/// </summary>
		void GetProduct(string productName, out string displayName, out bool isDisabled, out bool isRegistered);
		string GetDisabledItemMessage(string name);
		string GetShortName(string name);
		String GetInstallationSizeMb(String[] products);
		string GetProductDescription(String productName);
		String GetGetStartedLink();
		string[] GetProductIncludes(String productName);
		void SetSendInstallInfo(Boolean isSendInstallInfo);
		Boolean IsSendInstallInfoChecked();
		Boolean IsInstalled(String itemName);
		Boolean LicenseIncludeFree();
		void GetGetDemosSourcesSelected(out Boolean demos, out Boolean sources);
		void RiseProcessErrorResult(ProcessErrorResult result);
		Boolean TestCafe();
		void RunTestCafe(Boolean run);
	}
}
