/*
 * Holds the fixed GUID strings that identify the package, its command sets and its UI contexts,
 * together with parsed Guid values for the ones compared at run time.
 */
using System;

namespace DevExpress.CodeRush.Package {
  public static class GuidList {
    public const string PackageGuidString = "0784ca5f-4712-4b94-9141-671d424ee6cc";
    public const string PackageCmdSetGuidString = "0bf2185b-7406-4693-80da-6da757ab0f45";

    public const string UICONTEXT_PlaceInDevExpressMenu = "B11F44C7-A45D-4ADA-BAA6-13C4ADBFD88E";
    public const string UICONTEXT_PlaceInTopLevelVSMenu = "C10EE0A4-1185-42F0-AAF2-CD38771B7EE7";
    public const string UICONTEXT_DecompilerAvailable = "FA15B834-2767-427C-A454-5723652A643A";
    public const string UICONTEXT_SolriNexLoaded = "6FFF10E6-9BA2-4BEE-AB61-B3002F7B4EEC";
    public const string UICONTEXT_TestRunnerActive = "DE1ACF1C-13C7-4E07-A445-DE52EEAACA42";
    /// <summary>
    /// Unlike its neighbours, this value is written in braced form.
    /// </summary>
    public const string UICONTEXT_IsNotCommunityEdition = "{2C0933AD-72A8-4B08-B89C-600C7883C6FD}";
    public const string UICONTEXT_RestoreToolWindows = "A0C0B023-FE47-416A-A084-E782C076B43F";
    public const string UICONTEXT_TestRunnerToolwindowVisibility = "99BD7731-AF90-46FD-88CE-651171207724";
  
    /// <summary>
    /// Const strings can appear in attribute arguments, which static readonly Guid values cannot.
    /// Parsing each Guid from its string keeps the two forms identical.
    /// </summary>
    public static readonly Guid PackageGuid = new Guid(PackageGuidString);
    public static readonly Guid PackageCmdSetGuid = new Guid(PackageCmdSetGuidString);

    public const string EmergencyCmdSetGuidString = "EAC8D5FA-C2C1-49B2-B36F-741E0C354AED";
    /// <summary>
    /// IsKnownCmdGroup compares against this value, and it also builds the command registration
    /// used to map emergency actions.
    /// </summary>
    public static readonly Guid EmergencyCmdSetGuid = new Guid(EmergencyCmdSetGuidString);

    public const string DevExpressMenuPackageString = "8b0d07e8-bd3d-4c9a-b065-5378b0bb7c7d";
    public static readonly Guid DevExpressMenuPackageGuid =
        new Guid(DevExpressMenuPackageString);
  }
}
