/*
 * Holds the identifier values that code working with the Visual Studio shell through COM uses to
 * name interfaces, services, classes, logical views, file-type categories, buffer properties and
 * project item kinds. Most values appear twice. The first form is a const string, usable wherever
 * C# demands a compile-time constant, such as an attribute argument. The second is a static
 * readonly Guid parsed from an identical literal when the type is initialized, for runtime
 * comparisons and lookups. Nothing in the code ties the two forms together, so a changed literal
 * has to be edited in both places by hand. The class keeps no mutable state and cannot be
 * instantiated or derived from.
 */
using System;

namespace DevExpress.CodeRush.Interop.VSIP
{
	/// <summary>
	/// Sealed and with only a private constructor, the class is reached purely through its type
	/// name. Reading a const never runs the type initializer, because the compiler copies const
	/// values into the calling code. The first read of a static readonly Guid requires every Guid
	/// initializer below to have run, in declaration order.
	/// </summary>
	public sealed class Guids
	{
		#region Category IDs
		/// <summary>
		/// The string constants here and in the following regions use the hyphenated 32-digit form
		/// without braces, which both the Guid(string) constructor and GuidAttribute accept. Being
		/// const, each value is compiled into every assembly that reads it, so a consumer only sees
		/// a changed value after it is rebuilt.
		/// </summary>
		public const string DEFAULT_FILE_TYPE = "8239BEC4-EE87-11d0-8C98-00C04FC2AB22";
		/// <summary>
		/// Holds the same literal as LSID_ALL_FILE_TYPES in the Guid section; the two declarations
		/// are independent, so an edit to one must be repeated on the other.
		/// </summary>
		public const string ALL_FILE_TYPES = "2149A66E-F261-11d0-8C9C-00C04FC2AB22";
		/// <summary>
		/// This constant and the next one repeat the literals of
		/// ID_EditPropCategory_View_MasterSettings and ID_EditPropCategory_TextMgr_Global; the Guid
		/// names add an ID_ prefix, so searching for one name does not find its partner.
		/// </summary>
		public const string EditPropCategory_View_MasterSettings = "D1756E7C-B7FD-49a8-B48E-87B14A55655A";
		public const string EditPropCategory_TextMgr_Global = "6BFB60A2-48D8-424e-81A2-040ACA0B1F68";
		#endregion
		#region Project VSITEMIDs
		/// <summary>
		/// The Guid counterparts of these two project constants are named
		/// CLSID_MiscellaneousFilesProject and CLSID_SolutionItemsProject, so a search by prefix
		/// pairs them wrongly; pair them by value instead.
		/// </summary>
		public const string MiscellaneousFilesProject = "A2FE74E1-B743-11d0-AE1A-00A0C90FFFC3";
		public const string SolutionItemsProject = "D1DCDB85-C5E8-11d2-BFCA-00C04F990235";
		#endregion
		#region Project Item Kind GUIDs
		/// <summary>
		/// The first three item kinds share the last four groups and differ only in the last two
		/// hex digits of the first group. A one-character slip while editing therefore turns one
		/// kind into another and still parses without error.
		/// </summary>
		public const string ItemType_PhysicalFile = "6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c";
		public const string ItemType_PhysicalFolder = "6bb5f8ef-4483-11d3-8bcf-00c04f8ec28c";
		public const string ItemType_VirtualFolder = "6bb5f8f0-4483-11d3-8bcf-00c04f8ec28c";
		/// <summary>
		/// Project is accessible through __VSHPROPID.VSHPROPID_ExtObject.
		/// </summary>
		public const string ItemType_SubProject = "EA6618E8-6E24-4528-94BE-6889FE16485C";
		#endregion
		#region Interfaces
		/// <summary>
		/// Interface IDs in this region are strings so they can serve as attribute arguments, such
		/// as the GuidAttribute on a ComImport interface declaration. The IID_-prefixed Guid fields
		/// further down carry the same values in matching order for runtime use, for example as the
		/// interface ID passed to a QueryInterface call.
		/// </summary>
		public const string IEnumFindTargets = "F8FCBB30-C06A-11d2-936C-D714766E8B50";
		public const string IEnumHierarchies = "BEC77711-2DF9-44d7-B478-A453C2E8A134";
		public const string IEnumPackages = "9673A35F-C03A-438d-BD7E-27D9E28AC184";
		public const string IEnumRunningDocuments = "D5C658C5-59A1-414f-AF5E-E72E83377EAE";
		public const string IEnumToolboxItems = "5303CCDE-D37A-445B-88A1-A71742F66345";
		public const string IEnumToolboxTabs = "CC81495D-3C2B-4B1E-82CE-965EA5FCA2A0";
		public const string IEnumWindowFrames = "8C453B03-8907-435b-96D7-573C40948F5C";
		/// <summary>
		/// ILocalRegistry carries the same literal as SLocalRegistry and SID_SLocalRegistry. A
		/// comparison on the value alone therefore cannot tell whether an interface ID or a service
		/// ID was meant; the calling context has to decide.
		/// </summary>
		public const string ILocalRegistry = "6D5140D3-7436-11CE-8034-00AA006009FA";
		public const string ILocalRegistry2 = "77BB19B0-0462-11D1-AAF6-00A0C9055A90";
		public const string ILocalRegistry3 = "1B01F13F-ABEE-4761-91AF-76CE6B4C9E7A";
		/// <summary>
		/// IProfferService and SProfferService hold one literal, so either name yields the same
		/// value.
		/// </summary>
		public const string IProfferService = "CB728B20-F786-11ce-92AD-00AA00A74CD0";
		public const string ISelectionContainer = "6d5140c6-7436-11ce-8034-00aa006009fa";
		/// <summary>
		/// IUIHostLocale and IUIHostLocale2 differ only in the last digit of the first group. They
		/// are separate IDs, so swapping them produces a valid but different value.
		/// </summary>
		public const string IUIHostLocale = "2C2EA031-02BE-11d1-8C85-00C04FC2AA89";
		public const string IUIHostLocale2 = "2C2EA032-02BE-11d1-8C85-00C04FC2AA89";
		/// <summary>
		/// Placed in the interface region but named with an S, this constant holds exactly the
		/// IUIHostLocale literal; its Guid form is SID_SUIHostLocale in the services section, not a
		/// field in the interface section.
		/// </summary>
		public const string SUIHostLocale = "2C2EA031-02BE-11d1-8C85-00C04FC2AA89";
		public const string IVsAction = "15D2C32A-0770-4872-BB5F-EC21B0FA2436";
		public const string IVsBroadcastMessageEvents = "FC5EF273-DCE3-4DBB-AEE3-F54F91F00286";
		public const string IVsButtonBar = "4C4095EC-0AF1-48B2-A900-DB496765EE9E";
		public const string IVsButtonBarClient = "B59AF843-E075-496E-A00D-E8EEB3C748EB";
		public const string IVsButtonBarManager = "B4D5B0A3-1945-4F5F-B5E1-4ADD352E78C1";
		public const string IVsCfg = "B8F932A5-5037-48C9-AB3A-A4ABBA79358B";
		public const string IVsChangeClusterEvents = "E55C4E80-A01C-47E8-9E94-D664B94DF6CF";
		public const string IVsChangeTrackingUndoManager = "E33C4DCF-F50C-4356-8CD8-87A7F213337B";
		public const string IVsCmdNameMapping = "6D10BA00-9465-4F93-8B1D-11E36EE1FF65";
		public const string IVsCodeWindow = "8560CECD-DFAC-4F7B-9D2A-E6D9810F3443";
		public const string IVsCodeWindowEvents = "26ACC7FD-C665-426B-B120-E96762C5DD1A";
		public const string IVsCodeWindowManager = "4758CB90-6110-4440-B577-2E3FC91E4B84";
		public const string IVsColorableItem = "56694A40-78D0-45DD-AB15-681BC207579C";
		public const string IVsColorizer = "6698EF11-FF17-441C-8C5D-BC24A339B37D";
		public const string IVsCommitGestureSink = "957970B0-71E1-11d3-AFF1-00105A9991EF";
		public const string IVsCompletionSet = "0EF79249-B0BF-4CD0-A966-C4713546C3A5";
		public const string IVsCompoundAction = "B414D071-87BA-411A-9780-33FC7D87D882";
		public const string IVsCompoundActionEvents = "29B88B8E-BC39-45AE-ACAB-0C670E49BCC2";
		public const string IVsCompoundViewChange = "B5C14FF1-8431-458c-BEBC-34C6925D1976";
		public const string IVsDefaultButtonBarImages = "73B7DC00-F498-4ABD-AB79-D07AFD52F395";
		/// <summary>
		/// The debugger interface shares its literal with SVsShellDebugger and SID_SVsShellDebugger
		/// and is written in lower case. Guid parsing ignores letter case, but an ordinal string
		/// comparison against an upper-case copy of the same ID fails, so compare parsed Guids
		/// rather than these strings.
		/// </summary>
		public const string IVsDebugger = "7d960b16-7af8-11d0-8e5e-00a0c911005a";
		public const string IVsDebugName = "0BCE4F72-5889-4733-8605-413C28F5899F";
		public const string IVsDocumentLockHolder = "685933F2-C1AD-4540-A15A-D3F977A81AF7";
		public const string IVsDropdownBar = "D7820968-4CF8-4760-B633-570282E5F66D";
		public const string IVsDropdownBarClient = "AEE77BDD-05C8-4DE1-B48E-1B003F49ACB7";
		public const string IVsDropdownBarManager = "5CCB1170-6527-4D88-BE3E-198F0EF5538D";
		public const string IVsDynamicTabProvider = "E82466CA-CF0E-4653-9E76-4D4C6C548DA2";
		public const string IVsEditorGoBackLocations = "714FFF37-5CDC-424a-BCB4-CA50800524F1";
		public const string IVsEnumBSTR = "A0A9C2B0-95A3-4819-ADA3-5BD9756BBD36";
		public const string IVsEnumDebugName = "9AD7EC03-4157-45B4-A999-403D6DB94578";
		public const string IVsEnumGUID = "C7A919CC-79C5-43D7-9B1E-B22E459F6557";
		public const string IVsEnumHiddenRegions = "681B0FFF-30B4-4578-A911-B67FB049DAFA";
		public const string IVsEnumIndependentViews = "B9040F95-DADB-443a-A3C3-1C442F1BDA72";
		public const string IVsEnumLayerMarkers = "8F591607-2A26-4A9D-A6C5-147C2E51E895";
		public const string IVsEnumLineMarkers = "35E981F1-77EF-4343-AAA1-8741F38627A2";
		public const string IVsEnumStreamMarkers = "06E27359-6FEE-4CCC-9E8B-AFC20C0F662A";
		public const string IVsEnumSyntheticRegions = "67D9795E-CEA4-45FF-A3DA-055CF78F139A";
		public const string IVsEnumTextBuffers = "74BBEE88-AB6E-4276-9BD2-27F566B8BBAF";
		public const string IVsEnumTextSpans = "0F343A75-968B-439E-81D6-0D066E53D28D";
		public const string IVsEnumTextViews = "DB685578-E6D4-4D5E-B714-FA344A509ABF";
		/// <summary>
		/// This lower-case literal is also the SVsExtensibility service value; the same remark
		/// about comparing parsed Guids instead of strings applies.
		/// </summary>
		public const string IVsExtensibility = "3c536122-57b1-46de-ab34-acc524140093";
		public const string IVsFileBackup = "7B32BDF9-89D3-4574-B6AC-F2EEE9DEAB18";
		public const string IVsFileChangeEvents = "F04C8816-7F77-450d-9527-14D0B93DA159";
		public const string IVsFileChangeEx = "9bc72973-194a-4ea8-b4d5-afb0b0d0dcb1";
		public const string IVsFinalTextChangeCommitEvents = "CE62717C-797D-445F-BC89-1D02C54CCF96";
		public const string IVsFinder = "D0C79C30-C06A-11d2-936C-D714766E8B50";
		public const string IVsFindHelper = "BB02E777-EC3E-479f-980E-8E36B9617DCA";
		public const string IVsFindScope = "0FE9496A-129C-40ee-99D8-7705A6283518";
		public const string IVsFindTarget = "DE89D360-C06A-11d2-936C-D714766E8B50";
		public const string IVsFontAndColorDefaults = "5FA2AC9A-3BEF-423A-8B5E-6645811BFB6B";
		public const string IVsFontAndColorDefaultsProvider = "3448FF72-B072-435E-9059-29D89C0A3CD0";
		public const string IVsFontAndColorEvents = "F73E1D1E-3D1B-44F0-B736-D59F960B7F9E";
		public const string IVsFontAndColorGroup = "1D42A4C9-57DE-4D3E-8010-485ADFC1E95B";
		public const string IVsFontAndColorStorage = "40BC7B1A-E625-4DA1-86B4-7660F3CCBB16";
		public const string IVsFormatFilterProvider = "181237A7-4861-4D6C-8CA1-8A004BEA2E8E";
		public const string IVsFullTextScanner = "BE93F7B1-F2FD-45B4-938D-1C66441CD421";
		public const string IVsHelp = "4A791148-19E4-11d3-B86B-00C04F79F802";
		public const string IVsHiddenRegion = "41E57382-63F9-48E6-9DBD-163D2B14D41B";
		public const string IVsHiddenTextClient = "CA3F0E7F-CFA6-444E-A3FE-7B3DFAD6E5E4";
		public const string IVsHiddenTextManager = "0E5B1E59-53A7-4636-ADBB-0B23C561E293";
		public const string IVsHiddenTextSession = "82B21BAE-664B-43E1-95B1-0302805FF7D3";
		/// <summary>
		/// IVsHierarchy and IVsUIHierarchy are different literals, so code that tests for one does
		/// not match the other.
		/// </summary>
		public const string IVsHierarchy = "59B2D1D0-5DB0-4f9f-9609-13F0168516D6";
		public const string IVsHierarchyEvents = "6DDD8DC3-32B2-4bf1-A1E1-B6DA40526D1E";
		public const string IVsHighlight = "22212CD2-83FF-11d2-92E6-005345000000";
		public const string IVsInstalledProduct = "098FCA58-5F42-11d3-8BDC-00C04F8EC28C";
		public const string IVsInvisibleEditor = "2EC892AF-9642-417f-B452-8AA1ACBFBA99";
		public const string IVsInvisibleEditorManager = "14439CDE-B6CF-4dd6-9615-67E8B3DF380D";
		public const string IVsLanguageBlock = "BA303DF5-6283-4961-A4CE-76D4F0662D11";
		public const string IVsLanguageClipboardOps = "2ED7B280-B372-415E-862D-D7D9AEAFCD10";
		public const string IVsLanguageContextProvider = "19404D57-F8E4-42F4-9255-B8F889B0C50C";
		public const string IVsLanguageDebugInfo = "F30A6A07-5340-4C0E-B312-5772558B0E63";
		public const string IVsLanguageInfo = "11DDB920-52C7-4237-8610-9FE8BB11656D";
		public const string IVsLanguageTextOps = "518020A6-8D59-4C80-9AAE-015AB9DCC3DE";
		public const string IVsLastChangeTimeProvider = "35E88F96-047C-443C-A336-91BB8E2B40EC";
		public const string IVsLayeredTextView = "60BD661B-133C-4B5C-A335-4B174C5A352F";
		public const string IVsLifetimeControlledObject = "B3B2E5D4-F03E-4BB9-85F9-61B5F45AC498";
		public const string IVsLineAttributes = "BBB6EAEA-4835-4263-BEDB-2705607803CA";
		public const string IVsLinkCapableUndoManager = "F747D466-83CA-41D6-A0E8-3F78283D01E7";
		public const string IVsLinkedUndoClient = "33452684-FAB0-4F76-B4E9-19EE0B96B4AD";
		public const string IVsLinkedUndoTransactionManager = "F65478CC-96F1-4BA9-9EF9-A575ACB96031";
		public const string IVsMergeableUIItem = "0AE3E015-2900-4DDF-87AF-CC522AE02284";
		public const string IVsMethodData = "69D2811C-682C-4290-B92E-5DFB823DF24C";
		public const string IVsMethodTipWindow = "794767F6-538A-4CD3-B29E-6C76C79A7C9C";
		public const string IVsMonitorSelection = "55AB9450-F9C7-4305-94E8-BEF12065338D";
		/// <summary>
		/// Only the string form of this ID is declared in this class; code that needs a Guid has to
		/// build one with new Guid(IVsMouseCursorProvider).
		/// </summary>
		public const string IVsMouseCursorProvider = "E32F08DB-6364-4276-8EA8-BAA6752F7807";
		public const string IVsMultiViewDocumentView = "0F4B629E-8C34-4b5e-A450-F9F8DCFE3009";
		public const string IVsMultiItemSelect = "96973FC6-C2E4-4CB9-8BAF-7F7CD6DBC604";
		public const string IVsNavigableLocationResolver = "82D04B51-1626-43AA-B57F-9B23D4280333";
		public const string IVsOutliningCapableLanguage = "B97D5C98-0507-40FA-BF89-CE4F73EBA651";
		public const string IVsOutliningSession = "9A436975-A86A-4459-A350-B05604B53309";
		public const string IVsPackage = "D4F3F4B1-E900-4e51-ADB3-D532348F83CB";
		public const string IVsPackageDefinedTextMarkerType = "C70F1528-1A66-403F-AD42-F60F9D413E05";
		public const string IVsParentProject = "79001CD1-69C6-45b8-8F7A-DCCCE0469E8D";
		public const string IVsPersistDocData = "D5D49C61-1C0B-4ea1-9ADB-A79FB1DBC7B5";
		public const string IVsPersistDocData2 = "9D71890D-090C-4b67-80C3-4CB55C600B60";
		public const string IVsPersistentTextImage = "C47FFD1E-D84E-43A5-8CBE-E4AD06BE795B";
		public const string IVsPreliminaryTextChangeCommitEvents = "7F57B996-148B-46DE-A261-B1A02E6D9DBA";
		public const string IVsProject = "CD4028ED-C4D8-44ba-890F-E7FB02A380C6";
		public const string IVsProject2 = "4AF886C3-7796-4c81-A174-4A87080DEE58";
		public const string IVsProject3 = "1C11116E-4FF2-4a80-82DC-69F95042E0A4";
		public const string IVsProvideColorableItems = "100B9A33-905C-4312-B2A2-452189F19AB9";
		public const string IVsQueryLineChangeCommit = "72E67329-8765-4586-8B15-0B445E6F3B57";
		public const string IVsRegisterFindScope = "08363D65-C178-4484-A293-D148173DD750";
		/// <summary>
		/// Shared with SVsRunningDocumentTable, so one literal serves as both the interface ID and
		/// the service ID.
		/// </summary>
		public const string IVsRunningDocumentTable = "A928AA21-EA77-47ac-8A07-355206C94BDD";
		public const string IVsRunningDocTableEvents = "BEA6BB4F-A905-49ca-A216-202DF370E07E";
		public const string IVsRunningDocTableEvents2 = "15C7826F-443C-406d-98F8-55F6260669EC";
		public const string IVsRunningDocTableEvents3 = "376ED667-F576-458f-B991-2CFD3EBC7B08";
		public const string IVsSaveOptionsDlg = "C3E2ED14-4E64-4c26-84D7-68CCD071A0C8";
		/// <summary>
		/// The tools-options interface ID here and the SVsSccToolsOptions service ID are different
		/// literals, unlike most interface and service pairs in this class, so one cannot stand in
		/// for the other.
		/// </summary>
		public const string IVsSccToolsOptions = "53544C4D-304B-4D82-AD93-074816C1A0E5";
		public const string IVsSelectionEvents = "82871589-D680-4D86-B969-9D1102B00F6F";
		/// <summary>
		/// Same literal as SVsShell and SID_SVsShell.
		/// </summary>
		public const string IVsShell = "FD9DC8E3-2FFC-446D-8C50-99CA4A3D2D1C";
		public const string IVsShellPropertyEvents = "7A54FEA1-E786-4A30-8F38-45B3703E50DD";
		public const string IVsShortcutManager = "78201465-554E-4A7B-998F-443156FD71D3";
		public const string IVsSimpleDocFactory = "9D0CA895-4F60-4de8-980D-06AAD61CE88C";
		/// <summary>
		/// IVsSolution's literal is reused by two service constants, SVsSolution and
		/// SVsSolutionObject, which makes all three equal.
		/// </summary>
		public const string IVsSolution = "7F7CD0DB-91EF-49dc-9FA9-02D128515DD4";
		public const string IVsSolution2 = "95C6A090-BB9E-4bf2-B0BE-F1D04F0ECEA3";
		public const string IVsSolutionBuildManager = "93E969D6-1AA0-455F-B208-6ED3C82B5C58";
		public const string IVsSolutionBuildManager2 = "80353F58-F2A3-47B8-B2DF-0475E07BB1C6";
		public const string IVsSolutionEvents = "A8516B56-7421-4dbd-AB87-57AF7A2E85DE";
		public const string IVsSolutionEvents2 = "A711DF67-B00A-4e82-A990-51B2B450EA0F";
		public const string IVsSolutionEvents3 = "F1DE2D75-3B95-4510-9B2B-565BC0E38877";
		public const string IVsSplitPane = "721D4D8E-E987-4712-B878-88A0E7DBA117";
		public const string IVsSplitRoot = "5486C948-AF82-4DA5-A968-97F3ADA66670";
		public const string IVsSplitter = "66280096-A495-48E9-8AF4-E758FDE1FCDC";
		/// <summary>
		/// IVsStatusbar and IVsStatusbarUser share their literals with SVsStatusbar and
		/// SVsStatusbarUser respectively.
		/// </summary>
		public const string IVsStatusbar = "DC0AF70E-5097-4DD3-9983-5A98C3A19942";
		public const string IVsStatusbarUser = "D388BD3B-4D50-4356-B09A-8917E706D196";
		public const string IVsSyntheticRegion = "B9C97AB2-2A37-4134-93E9-C3014F364AA8";
		public const string IVsSyntheticTextClient = "1A8FBF86-5949-4E08-B9B6-F528AFB2DF9C";
		public const string IVsSyntheticTextManager = "2AB20832-0942-42F9-974F-4E65B85DABF3";
		public const string IVsSyntheticTextSession = "0C71E351-5141-4B6F-B838-E212F0764875";
		public const string IVsTextBuffer = "C08E5275-0D26-4DE9-8892-994024C23750";
		public const string IVsTextBufferDataEvents = "B7515E7A-70F0-44ED-96B7-FB7EB6450C10";
		public const string IVsTextBufferEvents = "44B0CAB3-6DF8-4931-9064-8FD18AFBC88E";
		public const string IVsTextBufferProvider = "76A3B2C0-C743-11d0-A7A6-00A0C9110051";
		public const string IVsTextBufferTempInit = "F229A34E-5880-4C20-94C3-717CF4BE1FDA";
		public const string IVsTextColorState = "A7A64DE3-9B5C-47F0-ABAD-0AEDBD6CC057";
		public const string IVsTextEditorPropertyCategoryContainer = "A6078038-D578-4F32-B9B2-C83E1726454D";
		public const string IVsTextEditorPropertyContainer = "7669CC95-4640-461C-8158-16F65265D77C";
		public const string IVsTextFind = "0BF16544-9CEC-40E1-80B1-E467E21B97FE";
		public const string IVsTextHidingLayerModule = "1A705427-815C-4DB6-9B5C-6D45CDDDD0C4";
		public const string IVsTextImage = "67068DC0-C069-11d2-936C-D714766E8B50";
		public const string IVsTextImageEvents = "B1ADB4FC-562F-43E6-8A91-CD2CFFA2B377";
		public const string IVsTextImageUtilities = "C5557BAA-B685-46dc-AF46-C16BFDE8FAB7";
		public const string IVsTextLayer = "0E145D3F-BEFC-4FD9-8714-B01AE89F4396";
		public const string IVsTextLayerEvents = "CDE3413A-AD8E-495F-A74F-760547294A6F";
		public const string IVsTextLayerMarker = "28C149D2-8FCB-4AB3-8584-9A2747F3F8FC";
		public const string IVsTextLineMarker = "31E2DCA7-CCFF-4E09-B433-17C739CF69AD";
		public const string IVsTextLines = "ECF3E19D-149C-43AA-80C2-D0A46946DAA3";
		public const string IVsTextLinesEvents = "598D7074-DC17-4162-9A2F-97DD4540C2DD";
		public const string IVsTextMacroHelper = "CAF8109F-B74B-429F-A11A-4944AADE9AB2";
		/// <summary>
		/// This interface ID is not the value used for the text manager service. SVsTextManager
		/// holds the VsTextManager class ID, so passing this constant where the service ID is
		/// expected supplies a different GUID.
		/// </summary>
		public const string IVsTextManager = "909F83E3-B3FC-4BBF-8820-64378744B39B";
		public const string IVsTextManagerEvents = "B3175059-C6AA-4519-86C3-1FE594D26C35";
		public const string IVsTextMarker = "950122D9-1A51-43CA-8CED-B5D9E42DE1B5";
		public const string IVsTextMarkerClient = "B1938F1B-D7A9-42F8-9960-D009027B3D2E";
		public const string IVsTextMarkerColorSet = "93373F76-DF07-46DB-9415-1772069F60A4";
		public const string IVsTextMarkerContextProvider = "F1671B6B-1090-4DFF-BBFD-133EB428BB6C";
		public const string IVsTextMarkerGlyphDropHandler = "1E220776-3C20-46E9-A691-DE549C295E26";
		public const string IVsTextMarkerType = "8C4A2B6E-6377-4C71-9940-FBA1BE6EDD6F";
		/// <summary>
		/// Only the string form of this ID is declared in this class; build a Guid with new
		/// Guid(IVsTextMarkerTypeProvider) if one is needed.
		/// </summary>
		public const string IVsTextMarkerTypeProvider = "7EF86CFD-D561-4BA5-9F38-C1BFF588E3AC";
		public const string IVsTextOut = "2BD8D42F-5BC5-4B7F-AB50-FE9310F2FE53";
		public const string IVsTextReplaceEvents = "CF9928D9-65AE-4319-A446-94ED5C45ECDE";
		public const string IVsTextScanner = "EBD73923-C190-45C1-91C5-0BC61A8AAB14";
		public const string IVsTextSelectionAction = "CB49CF53-CCE9-4493-AD7A-3595F4C1CAF3";
		public const string IVsTextSpanSet = "E6BBDFD0-C06A-11d2-936C-D714766E8B50";
		public const string IVsTextStorage = "1ABAC269-8FB0-438E-8217-230AC6EB5766";
		public const string IVsTextStorageColorState = "1F027F1F-9696-4816-B345-3CD7D3122A48";
		public const string IVsTextStream = "D3AF020B-A862-4D22-B373-20F1B30B7D9E";
		public const string IVsTextStreamEvents = "96FC7D44-BCDD-4F00-AE4D-07E26B2C0E52";
		public const string IVsTextStreamMarker = "10D17872-91BA-4D65-80CC-E5FC3222AC82";
		public const string IVsTextTipData = "90609097-17C8-40E8-8128-67194C7384B1";
		public const string IVsTextTipWindow = "A6ACCB2F-1E0D-458B-A878-D40EB89C1DF4";
		public const string IVsTextTrackingPoint = "D6BF0A8A-3798-49C5-8806-648A635EACC8";
		public const string IVsTextView = "BB23A14B-7C61-469A-9890-A95648CED5E6";
		public const string IVsTextViewEvents = "E1965DA9-E791-49E2-9F9D-ED766D885967";
		/// <summary>
		/// IVsTextViewFilter has the same literal as SVsLanguageFilter, even though the names point
		/// to different roles.
		/// </summary>
		public const string IVsTextViewFilter = "6B6F0B32-B88B-40F8-A8FE-97438C5BDBEF";
		public const string IVsThreadSafeTextView = "FEC3BF2A-7833-4777-AE74-5FFF86D6794E";
		public const string IVsTipWindow = "64C7FFC4-B9EE-4599-B130-FF9D890ECFD4";
		public const string IVsToolbox = "70E643E2-1673-4764-8A39-63CB1AEE0DC9";
		public const string IVsToolbox2 = "08E728DC-9C45-4060-A243-B73443B7CA16";
		public const string IVsToolboxClipboardCycler = "6A2A1D82-C590-4AB1-8CC2-D95BACBBA9E0";
		public const string IVsToolboxDataProvider = "F925DA6B-3F43-4437-9E1E-4D4C1BBDAB3F";
		public const string IVsToolboxUser = "B5E12E94-6653-4A0D-9C42-5357F2654360";
		/// <summary>
		/// The document-tracking interface and its events interface share all groups but the first,
		/// and both differ from SVsTrackProjectDocuments in that first group. All three values are
		/// distinct.
		/// </summary>
		public const string IVsTrackProjectDocuments2 = "53544C4D-6639-11D3-A60D-005004775AB1";
		public const string IVsTrackProjectDocumentsEvents2 = "53544C4D-663D-11D3-A60D-005004775AB1";
		public const string IVsUIHierarchy = "E82609EA-5169-47f4-91D0-6957272CBE9F";
		public const string IVsUIShell = "B61FC35B-EEBF-4dec-BFF1-28A2DD43C38F";
		public const string IVsUIShellDocumentWindowMgr = "686C2AF1-A2E5-4f6c-B660-B63FD4F70C18";
		public const string IVsUIShellOpenDocument = "35299EEC-11EE-4518-9F08-401638D1D3BC";
		public const string IVsUndoRedoClusterWithCommitEvents = "F98298D9-53C4-43DB-90D6-D1A3CA4B1849";
		public const string IVsUndoTrackingEvents = "31024DD7-30E5-4C91-821D-218BDEADA18B";
		public const string IVsUndoUnit = "A8C3D107-7EDF-4B1B-8A81-080AC91590E9";
		public const string IVsUpdateSolutionEvents = "A9F86308-5EA7-485D-BAB8-E8989C3CFBDC";
		public const string IVsUpdateSolutionEvents2 = "F59DBC1A-91C3-45C9-9796-1CAB558502DD";
		/// <summary>
		/// IVsUserData has the same literal as GUID_VsBufferMoniker in the buffer section. A Guid
		/// with this value can mean either, depending on where it came from.
		/// </summary>
		public const string IVsUserData = "978A8E17-4DF8-432A-9623-D530A26452BC";
		public const string IVsUserDataEvents = "5E120D5E-9637-47D9-861C-92FA03683C6C";
		public const string IVsViewRangeClient = "30491A5B-A47E-4C9C-8204-18586648A277";
		public const string IVsWindowFrame = "11138F8A-38C0-4436-B5A6-2F5EF2C3E242";
		public const string IVsWindowFrameNotify = "FE46E1DF-E8A8-48d3-932E-B61BC092E681";
		public const string IVsWindowFrameNotify2 = "F4DE74E7-078A-430E-B0E1-8B131BDEF335";
		public const string IVsWindowPane = "B0834D0F-ACFF-4ea5-809B-97CBB5D3D26B";
		/// <summary>
		/// IVsSccManager2 and IVsQueryEditQuerySave2 differ from SVsSccManager and
		/// SVsQueryEditQuerySave only in the first digit of the second group. Mixing them up still
		/// parses but names a different ID.
		/// </summary>
		public const string IVsSccManager2 = "53544C4D-B927-4320-B9DA-13D2CB3EA93B";
		public const string IVsSccProject2 = "53544C4D-AC92-49AC-9172-603E01FA483A";
		public const string IVsQueryEditQuerySave2 = "53544C4D-5984-11d3-a606-005004775ab1";
		#endregion
		#region Services
		/// <summary>
		/// Service IDs, named with an S prefix, are the keys for service lookups. Most reuse the
		/// literal of the matching interface in the region above; the exceptions are noted on the
		/// individual constants. The SID_-prefixed Guid fields at the end repeat these values.
		/// </summary>
		public const string SLocalRegistry = "6D5140D3-7436-11CE-8034-00AA006009FA";
		public const string SProfferService = "CB728B20-F786-11ce-92AD-00AA00A74CD0";
		public const string SVsCmdNameMapping = "6D10BA00-9465-4F93-8B1D-11E36EE1FF65";
		public const string SVsCodeWindow = "8560CECD-DFAC-4F7B-9D2A-E6D9810F3443";
		public const string SVsCodeWindowManager = "4758CB90-6110-4440-B577-2E3FC91E4B84";
		public const string SVsExtensibility = "3c536122-57b1-46de-ab34-acc524140093";
		public const string SVsFileChangeEx = "9bc72973-194a-4ea8-b4d5-afb0b0d0dcb1";
		public const string SVsFontAndColorStorage = "40BC7B1A-E625-4DA1-86B4-7660F3CCBB16";
		/// <summary>
		/// The general output window pane value matches no interface constant in this class.
		/// </summary>
		public const string SVsGeneralOutputWindowPane = "65482c72-defa-41b7-902c-11c091889c83";
		public const string SVsHelp = "4A791148-19E4-11d3-B86B-00C04F79F802";
		public const string SVsInvisibleEditorManager = "14439CDE-B6CF-4dd6-9615-67E8B3DF380D";
		/// <summary>
		/// Holds the IVsTextViewFilter literal under a language-filter name.
		/// </summary>
		public const string SVsLanguageFilter = "6B6F0B32-B88B-40F8-A8FE-97438C5BDBEF";
		public const string SVsLinkedUndoTransactionManager = "F65478CC-96F1-4BA9-9EF9-A575ACB96031";
		public const string SVsRegisterFindScope = "08363D65-C178-4484-A293-D148173DD750";
		public const string SVsRunningDocumentTable = "A928AA21-EA77-47ac-8A07-355206C94BDD";
		/// <summary>
		/// Differs from the IVsSccToolsOptions literal, so the two are not interchangeable.
		/// </summary>
		public const string SVsSccToolsOptions = "53544C4D-104B-4D82-AD93-074816C1A0E5";
		public const string SVsShell = "FD9DC8E3-2FFC-446D-8C50-99CA4A3D2D1C";
		/// <summary>
		/// Same literal as IVsDebugger, written in lower case.
		/// </summary>
		public const string SVsShellDebugger = "7d960b16-7af8-11d0-8e5e-00a0c911005a";
		public const string SVsShellMonitorSelection = "55AB9450-F9C7-4305-94E8-BEF12065338D";
		public const string SVsSolution = "7F7CD0DB-91EF-49dc-9FA9-02D128515DD4";
		public const string SVsSolutionBuildManager = "93E969D6-1AA0-455F-B208-6ED3C82B5C58";
		/// <summary>
		/// SVsSolutionObject and SVsSolution hold one literal, so either name yields the same
		/// service ID. A switch statement that lists both as case labels does not compile, because
		/// the labels would be duplicate constant values.
		/// </summary>
		public const string SVsSolutionObject = "7F7CD0DB-91EF-49dc-9FA9-02D128515DD4";
		public const string SVsStatusbar = "DC0AF70E-5097-4DD3-9983-5A98C3A19942";
		/// <summary>
		/// The status bar user service appears in this class only as this string; build a Guid with
		/// new Guid(SVsStatusbarUser) when one is needed.
		/// </summary>
		public const string SVsStatusbarUser = "D388BD3B-4D50-4356-B09A-8917E706D196";
		public const string SVsTextImageUtilities = "C5557BAA-B685-46dc-AF46-C16BFDE8FAB7";
		public const string SVsTextOut = "2BD8D42F-5BC5-4B7F-AB50-FE9310F2FE53";
		/// <summary>
		/// Matches the VsTextManager class ID, not the IVsTextManager interface ID.
		/// </summary>
		public const string SVsTextManager = "F5E7E71D-1401-11d1-883B-0000F87579D2";
		public const string SVsTextSpanSet = "E6BBDFD0-C06A-11d2-936C-D714766E8B50";
		public const string SVsToolbox = "70E643E2-1673-4764-8A39-63CB1AEE0DC9";
		/// <summary>
		/// The ActiveX data provider service value matches no interface constant in this class.
		/// </summary>
		public const string SVsToolboxActiveXDataProvider = "35222106-bb44-11d0-8c46-00c04fc2aae2";
		/// <summary>
		/// The service value here differs in its first group from both IVsTrackProjectDocuments2
		/// and IVsTrackProjectDocumentsEvents2.
		/// </summary>
		public const string SVsTrackProjectDocuments = "53544C4D-1639-11D3-A60D-005004775AB1";
		/// <summary>
		/// The command dispatcher service value matches no interface constant in this class.
		/// </summary>
		public const string SUIHostCommandDispatcher = "e69cd190-1276-11d1-9f64-00a0c911004f";
		public const string SVsUIShell = "B61FC35B-EEBF-4dec-BFF1-28A2DD43C38F";
		public const string SVsUIShellDocumentWindowMgr = "686C2AF1-A2E5-4f6c-B660-B63FD4F70C18";
		public const string SVsUIShellOpenDocument = "35299EEC-11EE-4518-9F08-401638D1D3BC";
		public const string SVsWindowFrame = "11138F8A-38C0-4436-B5A6-2F5EF2C3E242";
		/// <summary>
		/// This service value and the next one differ from IVsSccManager2 and
		/// IVsQueryEditQuerySave2, so interface and service IDs for source control have to be
		/// picked separately.
		/// </summary>
		public const string SVsSccManager = "53544C4D-1927-4320-B9DA-13D2CB3EA93B";
		public const string SVsQueryEditQuerySave = "53544C4D-1984-11d3-a606-005004775ab1";
		#endregion
		#region Class IDs
		/// <summary>
		/// Class IDs; the CLSID_-prefixed Guid fields repeat them. VsUserData, VsCodeWindow,
		/// VsSplitRoot, VsTextManager, VsTextView and VsTextPackage share the last four groups and
		/// differ only at the end of the first group, so an edit that slips a digit still parses.
		/// </summary>
		public const string VsCodeWindow = "F5E7E719-1401-11d1-883B-0000F87579D2";
		public const string VsDefaultButtonBarImages = "B2715971-D02C-11d2-AFB4-00105A9991EF";
		/// <summary>
		/// VsDiffLayer and VsSyntheticTextLayer differ only in the last digit of the first group.
		/// </summary>
		public const string VsDiffLayer = "42469676-FCFF-11d2-AFC4-00105A9991EF";
		public const string VsDropdownBar = "452807CC-9BFA-11d0-8C3F-00C04FC2AAE2";
		public const string VsHiddenTextLayer = "9B6AB22E-916A-11d2-8914-0000F87579D2";
		public const string VsLocalUserData = "5130C7AB-85BB-11d3-B363-00C04F611E41";
		public const string VsMethodTipWindow = "261A5572-C649-11d0-A8DF-00A0C921A4D2";
		public const string VsSplitRoot = "F5E7E71A-1401-11d1-883B-0000F87579D2";
		public const string VsSyntheticTextLayer = "42469677-FCFF-11d2-AFC4-00105A9991EF";
		public const string VsTextBuffer = "8E7B96A8-E33D-11d0-A6D5-00C04FB67F6A";
		public const string VsTextLineStorage = "D6513A91-ACC8-11d2-8919-0000F87579D2";
		/// <summary>
		/// Same literal as SVsTextManager, so this class ID doubles as the text manager service ID.
		/// </summary>
		public const string VsTextManager = "F5E7E71D-1401-11d1-883B-0000F87579D2";
		public const string VsTextTipWindow = "05DD7650-130A-11d3-AFCB-00105A9991EF";
		public const string VsTextPackage = "F5E7E720-1401-11d1-883B-0000F87579D2";
		public const string VsTextView = "F5E7E71E-1401-11d1-883B-0000F87579D2";
		public const string VsUndoPackage = "1D76B2E0-F11B-11d2-AFC3-00105A9991EF";
		public const string VsUndoUnit = "9ADF33D9-8AAD-11d0-B606-00A0C922E851";
		public const string VsUserData = "F5E7E718-1401-11d1-883B-0000F87579D2";
		#endregion

		/// <summary>
		/// The private, empty constructor keeps callers from creating instances; there is no
		/// instance state to set up.
		/// </summary>
		private Guids()
		{
		}

		#region Class IDs
		/// <summary>
		/// Each Guid field in this section is parsed from its literal once, during type
		/// initialization. A malformed literal would throw there and surface as a
		/// TypeInitializationException on the first use of any Guid field in the class, not only
		/// the broken one. The const strings would keep working because reading them does not run
		/// the type initializer.
		/// </summary>
		public static readonly Guid CLSID_VsCodeWindow = new Guid("F5E7E719-1401-11d1-883B-0000F87579D2");
		public static readonly Guid CLSID_VsDefaultButtonBarImages = new Guid("B2715971-D02C-11d2-AFB4-00105A9991EF");
		public static readonly Guid CLSID_VsDiffLayer = new Guid("42469676-FCFF-11d2-AFC4-00105A9991EF");
		public static readonly Guid CLSID_VsDropdownBar = new Guid("452807CC-9BFA-11d0-8C3F-00C04FC2AAE2");
		public static readonly Guid CLSID_VsHiddenTextLayer = new Guid("9B6AB22E-916A-11d2-8914-0000F87579D2");
		public static readonly Guid CLSID_VsLocalUserData = new Guid("5130C7AB-85BB-11d3-B363-00C04F611E41");
		public static readonly Guid CLSID_VsMethodTipWindow = new Guid("261A5572-C649-11d0-A8DF-00A0C921A4D2");
		public static readonly Guid CLSID_VsSplitRoot = new Guid("F5E7E71A-1401-11d1-883B-0000F87579D2");
		public static readonly Guid CLSID_VsSyntheticTextLayer = new Guid("42469677-FCFF-11d2-AFC4-00105A9991EF");
		public static readonly Guid CLSID_VsTextBuffer = new Guid("8E7B96A8-E33D-11d0-A6D5-00C04FB67F6A");
		public static readonly Guid CLSID_VsTextLineStorage = new Guid("D6513A91-ACC8-11d2-8919-0000F87579D2");
		/// <summary>
		/// CLSID_VsTextManager and SID_SVsTextManager compare equal.
		/// </summary>
		public static readonly Guid CLSID_VsTextManager = new Guid("F5E7E71D-1401-11d1-883B-0000F87579D2");
		public static readonly Guid CLSID_VsTextPackage = new Guid("F5E7E720-1401-11d1-883B-0000F87579D2");
		public static readonly Guid CLSID_VsTextTipWindow = new Guid("05DD7650-130A-11d3-AFCB-00105A9991EF");
		public static readonly Guid CLSID_VsTextView = new Guid("F5E7E71E-1401-11d1-883B-0000F87579D2");
		public static readonly Guid CLSID_VsUndoPackage = new Guid("1D76B2E0-F11B-11d2-AFC3-00105A9991EF");
		public static readonly Guid CLSID_VsUndoUnit = new Guid("9ADF33D9-8AAD-11d0-B606-00A0C922E851");
		public static readonly Guid CLSID_VsUserData = new Guid("F5E7E718-1401-11d1-883B-0000F87579D2");
		#endregion
		#region LOGVIEWID
		/// <summary>
		/// This is the only field in the class not parsed from a literal; it is assigned Guid.Empty
		/// directly, so its initialization cannot throw.
		/// </summary>
		public static readonly Guid LOGVIEWID_Primary = Guid.Empty;
		/// <summary>
		/// The remaining logical view IDs share the last four groups and differ only in the final
		/// digit of the first group, in the order Debugging, Code, Designer, TextView,
		/// UserChooseView. No string forms are declared for them, so they cannot be used as
		/// attribute arguments.
		/// </summary>
		public static readonly Guid LOGVIEWID_Debugging = new Guid("7651A700-06E5-11D1-8EBD-00A0C90F26EA");
		public static readonly Guid LOGVIEWID_Code = new Guid("7651A701-06E5-11D1-8EBD-00A0C90F26EA");
		public static readonly Guid LOGVIEWID_Designer = new Guid("7651A702-06E5-11D1-8EBD-00A0C90F26EA");
		public static readonly Guid LOGVIEWID_TextView = new Guid("7651A703-06E5-11D1-8EBD-00A0C90F26EA");
		public static readonly Guid LOGVIEWID_UserChooseView = new Guid("7651A704-06E5-11D1-8EBD-00A0C90F26EA");
		#endregion
		#region Category IDs
		/// <summary>
		/// The LSID_ and ID_ fields in this region repeat the string constants at the top of the
		/// class. Each pair consists of two separate literals that must be kept equal by hand.
		/// </summary>
		public static readonly Guid LSID_DEFAULT_FILE_TYPE = new Guid("8239BEC4-EE87-11d0-8C98-00C04FC2AB22");
		public static readonly Guid LSID_ALL_FILE_TYPES = new Guid("2149A66E-F261-11d0-8C9C-00C04FC2AB22");
		public static readonly Guid ID_EditPropCategory_View_MasterSettings = new Guid("D1756E7C-B7FD-49a8-B48E-87B14A55655A");
		public static readonly Guid ID_EditPropCategory_TextMgr_Global = new Guid("6BFB60A2-48D8-424e-81A2-040ACA0B1F68");
		#endregion
		#region Project VSITEMIDs
		/// <summary>
		/// Guid forms of the MiscellaneousFilesProject and SolutionItemsProject string constants.
		/// </summary>
		public static readonly Guid CLSID_MiscellaneousFilesProject = new Guid("A2FE74E1-B743-11d0-AE1A-00A0C90FFFC3");
		public static readonly Guid CLSID_SolutionItemsProject = new Guid("D1DCDB85-C5E8-11d2-BFCA-00C04F990235");
		#endregion
		#region Project Item Kind GUIDs
		/// <summary>
		/// For item-kind checks, parse the incoming string with new Guid(...) and compare it to
		/// these fields. Guid parsing ignores letter case and accepts the braced form, so the
		/// result matches where an ordinal string comparison against these lower-case literals
		/// would not.
		/// </summary>
		public static readonly Guid GUID_ItemType_PhysicalFile = new Guid("6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c");
		public static readonly Guid GUID_ItemType_PhysicalFolder = new Guid("6bb5f8ef-4483-11d3-8bcf-00c04f8ec28c");
		public static readonly Guid GUID_ItemType_VirtualFolder = new Guid("6bb5f8f0-4483-11d3-8bcf-00c04f8ec28c");
		/// <summary>
		/// Project is accessible through __VSHPROPID.VSHPROPID_ExtObject.
		/// </summary>
		public static readonly Guid GUID_ItemType_SubProject = new Guid("EA6618E8-6E24-4528-94BE-6889FE16485C");
		#endregion
		#region These are values you can place in pInputObjects from IVsFileChangeEx::SyncFile.
		/// <summary>
		/// The buffer GUIDs in this region exist only as Guid fields, with no string form.
		/// GUID_VsBufferMoniker carries the same literal as IID_IVsUserData, so equal values do not
		/// by themselves reveal which role was intended.
		/// </summary>
		public static readonly Guid GUID_VsBufferMoniker = new Guid("978A8E17-4DF8-432A-9623-D530A26452BC");
		public static readonly Guid GUID_VsBufferIsDiskFile = new Guid("D9126592-1473-11d3-BEC6-0080C747D9A0");
		/// <summary>
		/// GUID_VsBufferEncoding and the two encoding-related fields after it are three distinct
		/// values; each must be passed on its own.
		/// </summary>
		public static readonly Guid GUID_VsBufferEncoding = new Guid("212729AC-D6BB-11d0-AE75-00C04FB68006");
		/// <summary>
		/// Input/output bool indicating to save using VSTFF.
		/// </summary>
		public static readonly Guid GUID_VsBufferEncodingVSTFF = new Guid("16417F39-A6B7-4c90-89FA-770D2C60440B");
		/// <summary>
		/// Input/output bool indicating to prompt for encoding on load.
		/// </summary>
		public static readonly Guid GUID_VsBufferEncodingPromptOnLoad = new Guid("99EC03F0-C843-4c09-BE74-CDCA5158D36C");
		/// <summary>
		/// GUID_VsBufferDetectCharSet and GUID_VsBufferDetectLangSID are distinct values and are
		/// not interchangeable with each other.
		/// </summary>
		public static readonly Guid GUID_VsBufferDetectCharSet = new Guid("36358D1F-BF7E-11d1-B03A-00C04FB68006");
		public static readonly Guid GUID_VsBufferDetectLangSID = new Guid("17F375AC-C814-11d1-88AD-0000F87579D2");
		#endregion
		#region Interfaces
		/// <summary>
		/// IID_-prefixed fields hold the same values as the interface strings of the same name in
		/// the string section, in matching order. Comparing them with == or Equals works by value,
		/// so two fields built from the same literal compare equal.
		/// </summary>
		public static readonly Guid IID_IEnumFindTargets = new Guid("F8FCBB30-C06A-11d2-936C-D714766E8B50");
		public static readonly Guid IID_IEnumHierarchies = new Guid("BEC77711-2DF9-44d7-B478-A453C2E8A134");
		public static readonly Guid IID_IEnumPackages = new Guid("9673A35F-C03A-438d-BD7E-27D9E28AC184");
		public static readonly Guid IID_IEnumRunningDocuments = new Guid("D5C658C5-59A1-414f-AF5E-E72E83377EAE");
		public static readonly Guid IID_IEnumToolboxItems = new Guid("5303CCDE-D37A-445B-88A1-A71742F66345");
		public static readonly Guid IID_IEnumToolboxTabs = new Guid("CC81495D-3C2B-4B1E-82CE-965EA5FCA2A0");
		public static readonly Guid IID_IEnumWindowFrames = new Guid("8C453B03-8907-435b-96D7-573C40948F5C");
		/// <summary>
		/// IID_ILocalRegistry and SID_SLocalRegistry compare equal.
		/// </summary>
		public static readonly Guid IID_ILocalRegistry = new Guid("6D5140D3-7436-11CE-8034-00AA006009FA");
		public static readonly Guid IID_ILocalRegistry2 = new Guid("77BB19B0-0462-11D1-AAF6-00A0C9055A90");
		public static readonly Guid IID_ILocalRegistry3 = new Guid("1B01F13F-ABEE-4761-91AF-76CE6B4C9E7A");
		public static readonly Guid IID_IProfferService = new Guid("CB728B20-F786-11ce-92AD-00AA00A74CD0");
		public static readonly Guid IID_ISelectionContainer = new Guid("6d5140c6-7436-11ce-8034-00aa006009fa");
		/// <summary>
		/// IID_IUIHostLocale and SID_SUIHostLocale compare equal.
		/// </summary>
		public static readonly Guid IID_IUIHostLocale = new Guid("2C2EA031-02BE-11d1-8C85-00C04FC2AA89");
		public static readonly Guid IID_IUIHostLocale2 = new Guid("2C2EA032-02BE-11d1-8C85-00C04FC2AA89");
		public static readonly Guid IID_IVsAction = new Guid("15D2C32A-0770-4872-BB5F-EC21B0FA2436");
		public static readonly Guid IID_IVsBroadcastMessageEvents = new Guid("FC5EF273-DCE3-4DBB-AEE3-F54F91F00286");
		public static readonly Guid IID_IVsButtonBar = new Guid("4C4095EC-0AF1-48B2-A900-DB496765EE9E");
		public static readonly Guid IID_IVsButtonBarClient = new Guid("B59AF843-E075-496E-A00D-E8EEB3C748EB");
		public static readonly Guid IID_IVsButtonBarManager = new Guid("B4D5B0A3-1945-4F5F-B5E1-4ADD352E78C1");
		public static readonly Guid IID_IVsCfg = new Guid("B8F932A5-5037-48C9-AB3A-A4ABBA79358B");
		public static readonly Guid IID_IVsChangeClusterEvents = new Guid("E55C4E80-A01C-47E8-9E94-D664B94DF6CF");
		public static readonly Guid IID_IVsChangeTrackingUndoManager = new Guid("E33C4DCF-F50C-4356-8CD8-87A7F213337B");
		public static readonly Guid IID_IVsCmdNameMapping = new Guid("6D10BA00-9465-4F93-8B1D-11E36EE1FF65");
		public static readonly Guid IID_IVsCodeWindow = new Guid("8560CECD-DFAC-4F7B-9D2A-E6D9810F3443");
		public static readonly Guid IID_IVsCodeWindowEvents = new Guid("26ACC7FD-C665-426B-B120-E96762C5DD1A");
		public static readonly Guid IID_IVsCodeWindowManager = new Guid("4758CB90-6110-4440-B577-2E3FC91E4B84");
		public static readonly Guid IID_IVsColorableItem = new Guid("56694A40-78D0-45DD-AB15-681BC207579C");
		public static readonly Guid IID_IVsColorizer = new Guid("6698EF11-FF17-441C-8C5D-BC24A339B37D");
		public static readonly Guid IID_IVsCommitGestureSink = new Guid("957970B0-71E1-11d3-AFF1-00105A9991EF");
		public static readonly Guid IID_IVsCompletionSet = new Guid("0EF79249-B0BF-4CD0-A966-C4713546C3A5");
		public static readonly Guid IID_IVsCompoundAction = new Guid("B414D071-87BA-411A-9780-33FC7D87D882");
		public static readonly Guid IID_IVsCompoundActionEvents = new Guid("29B88B8E-BC39-45AE-ACAB-0C670E49BCC2");
		public static readonly Guid IID_IVsCompoundViewChange = new Guid("B5C14FF1-8431-458c-BEBC-34C6925D1976");
		public static readonly Guid IID_IVsDefaultButtonBarImages = new Guid("73B7DC00-F498-4ABD-AB79-D07AFD52F395");
		/// <summary>
		/// Parsed from a lower-case literal; the resulting Guid equals one parsed from the
		/// upper-case spelling, and it also equals SID_SVsShellDebugger.
		/// </summary>
		public static readonly Guid IID_IVsDebugger = new Guid("7d960b16-7af8-11d0-8e5e-00a0c911005a");
		public static readonly Guid IID_IVsDebugName = new Guid("0BCE4F72-5889-4733-8605-413C28F5899F");
		public static readonly Guid IID_IVsDocumentLockHolder = new Guid("685933F2-C1AD-4540-A15A-D3F977A81AF7");
		public static readonly Guid IID_IVsDropdownBar = new Guid("D7820968-4CF8-4760-B633-570282E5F66D");
		public static readonly Guid IID_IVsDropdownBarClient = new Guid("AEE77BDD-05C8-4DE1-B48E-1B003F49ACB7");
		public static readonly Guid IID_IVsDropdownBarManager = new Guid("5CCB1170-6527-4D88-BE3E-198F0EF5538D");
		public static readonly Guid IID_IVsDynamicTabProvider = new Guid("E82466CA-CF0E-4653-9E76-4D4C6C548DA2");
		public static readonly Guid IID_IVsEditorGoBackLocations = new Guid("714FFF37-5CDC-424a-BCB4-CA50800524F1");
		public static readonly Guid IID_IVsEnumBSTR = new Guid("A0A9C2B0-95A3-4819-ADA3-5BD9756BBD36");
		public static readonly Guid IID_IVsEnumDebugName = new Guid("9AD7EC03-4157-45B4-A999-403D6DB94578");
		public static readonly Guid IID_IVsEnumGUID = new Guid("C7A919CC-79C5-43D7-9B1E-B22E459F6557");
		public static readonly Guid IID_IVsEnumHiddenRegions = new Guid("681B0FFF-30B4-4578-A911-B67FB049DAFA");
		public static readonly Guid IID_IVsEnumIndependentViews = new Guid("B9040F95-DADB-443a-A3C3-1C442F1BDA72");
		public static readonly Guid IID_IVsEnumLayerMarkers = new Guid("8F591607-2A26-4A9D-A6C5-147C2E51E895");
		public static readonly Guid IID_IVsEnumLineMarkers = new Guid("35E981F1-77EF-4343-AAA1-8741F38627A2");
		public static readonly Guid IID_IVsEnumStreamMarkers = new Guid("06E27359-6FEE-4CCC-9E8B-AFC20C0F662A");
		public static readonly Guid IID_IVsEnumSyntheticRegions = new Guid("67D9795E-CEA4-45FF-A3DA-055CF78F139A");
		public static readonly Guid IID_IVsEnumTextBuffers = new Guid("74BBEE88-AB6E-4276-9BD2-27F566B8BBAF");
		public static readonly Guid IID_IVsEnumTextSpans = new Guid("0F343A75-968B-439E-81D6-0D066E53D28D");
		public static readonly Guid IID_IVsEnumTextViews = new Guid("DB685578-E6D4-4D5E-B714-FA344A509ABF");
		public static readonly Guid IID_IVsExtensibility = new Guid("3c536122-57b1-46de-ab34-acc524140093");
		public static readonly Guid IID_IVsFileBackup = new Guid("7B32BDF9-89D3-4574-B6AC-F2EEE9DEAB18");
		public static readonly Guid IID_IVsFileChangeEvents = new Guid("F04C8816-7F77-450d-9527-14D0B93DA159");
		public static readonly Guid IID_IVsFileChangeEx = new Guid("9bc72973-194a-4ea8-b4d5-afb0b0d0dcb1");
		public static readonly Guid IID_IVsFinalTextChangeCommitEvents = new Guid("CE62717C-797D-445F-BC89-1D02C54CCF96");
		public static readonly Guid IID_IVsFinder = new Guid("D0C79C30-C06A-11d2-936C-D714766E8B50");
		public static readonly Guid IID_IVsFindHelper = new Guid("BB02E777-EC3E-479f-980E-8E36B9617DCA");
		public static readonly Guid IID_IVsFindScope = new Guid("0FE9496A-129C-40ee-99D8-7705A6283518");
		public static readonly Guid IID_IVsFindTarget = new Guid("DE89D360-C06A-11d2-936C-D714766E8B50");
		public static readonly Guid IID_IVsFontAndColorDefaults = new Guid("5FA2AC9A-3BEF-423A-8B5E-6645811BFB6B");
		public static readonly Guid IID_IVsFontAndColorDefaultsProvider = new Guid("3448FF72-B072-435E-9059-29D89C0A3CD0");
		public static readonly Guid IID_IVsFontAndColorEvents = new Guid("F73E1D1E-3D1B-44F0-B736-D59F960B7F9E");
		public static readonly Guid IID_IVsFontAndColorGroup = new Guid("1D42A4C9-57DE-4D3E-8010-485ADFC1E95B");
		public static readonly Guid IID_IVsFontAndColorStorage = new Guid("40BC7B1A-E625-4DA1-86B4-7660F3CCBB16");
		public static readonly Guid IID_IVsFormatFilterProvider = new Guid("181237A7-4861-4D6C-8CA1-8A004BEA2E8E");
		public static readonly Guid IID_IVsFullTextScanner = new Guid("BE93F7B1-F2FD-45B4-938D-1C66441CD421");
		public static readonly Guid IID_IVsHelp = new Guid("4A791148-19E4-11d3-B86B-00C04F79F802");
		public static readonly Guid IID_IVsHiddenRegion = new Guid("41E57382-63F9-48E6-9DBD-163D2B14D41B");
		public static readonly Guid IID_IVsHiddenTextClient = new Guid("CA3F0E7F-CFA6-444E-A3FE-7B3DFAD6E5E4");
		public static readonly Guid IID_IVsHiddenTextManager = new Guid("0E5B1E59-53A7-4636-ADBB-0B23C561E293");
		public static readonly Guid IID_IVsHiddenTextSession = new Guid("82B21BAE-664B-43E1-95B1-0302805FF7D3");
		/// <summary>
		/// IID_IVsHierarchy and IID_IVsUIHierarchy are different values.
		/// </summary>
		public static readonly Guid IID_IVsHierarchy = new Guid("59B2D1D0-5DB0-4f9f-9609-13F0168516D6");
		public static readonly Guid IID_IVsHierarchyEvents = new Guid("6DDD8DC3-32B2-4bf1-A1E1-B6DA40526D1E");
		public static readonly Guid IID_IVsHighlight = new Guid("22212CD2-83FF-11d2-92E6-005345000000");
		public static readonly Guid IID_IVsInstalledProduct = new Guid("098FCA58-5F42-11d3-8BDC-00C04F8EC28C");
		public static readonly Guid IID_IVsInvisibleEditor = new Guid("2EC892AF-9642-417f-B452-8AA1ACBFBA99");
		public static readonly Guid IID_IVsInvisibleEditorManager = new Guid("14439CDE-B6CF-4dd6-9615-67E8B3DF380D");
		public static readonly Guid IID_IVsLanguageBlock = new Guid("BA303DF5-6283-4961-A4CE-76D4F0662D11");
		public static readonly Guid IID_IVsLanguageClipboardOps = new Guid("2ED7B280-B372-415E-862D-D7D9AEAFCD10");
		public static readonly Guid IID_IVsLanguageContextProvider = new Guid("19404D57-F8E4-42F4-9255-B8F889B0C50C");
		public static readonly Guid IID_IVsLanguageDebugInfo = new Guid("F30A6A07-5340-4C0E-B312-5772558B0E63");
		public static readonly Guid IID_IVsLanguageInfo = new Guid("11DDB920-52C7-4237-8610-9FE8BB11656D");
		public static readonly Guid IID_IVsLanguageTextOps = new Guid("518020A6-8D59-4C80-9AAE-015AB9DCC3DE");
		public static readonly Guid IID_IVsLastChangeTimeProvider = new Guid("35E88F96-047C-443C-A336-91BB8E2B40EC");
		public static readonly Guid IID_IVsLayeredTextView = new Guid("60BD661B-133C-4B5C-A335-4B174C5A352F");
		public static readonly Guid IID_IVsLifetimeControlledObject = new Guid("B3B2E5D4-F03E-4BB9-85F9-61B5F45AC498");
		public static readonly Guid IID_IVsLineAttributes = new Guid("BBB6EAEA-4835-4263-BEDB-2705607803CA");
		public static readonly Guid IID_IVsLinkCapableUndoManager = new Guid("F747D466-83CA-41D6-A0E8-3F78283D01E7");
		public static readonly Guid IID_IVsLinkedUndoClient = new Guid("33452684-FAB0-4F76-B4E9-19EE0B96B4AD");
		public static readonly Guid IID_IVsLinkedUndoTransactionManager = new Guid("F65478CC-96F1-4BA9-9EF9-A575ACB96031");
		public static readonly Guid IID_IVsMergeableUIItem = new Guid("0AE3E015-2900-4DDF-87AF-CC522AE02284");
		public static readonly Guid IID_IVsMethodData = new Guid("69D2811C-682C-4290-B92E-5DFB823DF24C");
		public static readonly Guid IID_IVsMethodTipWindow = new Guid("794767F6-538A-4CD3-B29E-6C76C79A7C9C");
		public static readonly Guid IID_IVsMonitorSelection = new Guid("55AB9450-F9C7-4305-94E8-BEF12065338D");
		public static readonly Guid IID_IVsMultiViewDocumentView = new Guid("0F4B629E-8C34-4b5e-A450-F9F8DCFE3009");
		public static readonly Guid IID_IVsMultiItemSelect = new Guid("96973FC6-C2E4-4CB9-8BAF-7F7CD6DBC604");
		public static readonly Guid IID_IVsNavigableLocationResolver = new Guid("82D04B51-1626-43AA-B57F-9B23D4280333");
		public static readonly Guid IID_IVsOutliningCapableLanguage = new Guid("B97D5C98-0507-40FA-BF89-CE4F73EBA651");
		public static readonly Guid IID_IVsOutliningSession = new Guid("9A436975-A86A-4459-A350-B05604B53309");
		public static readonly Guid IID_IVsPackage = new Guid("D4F3F4B1-E900-4e51-ADB3-D532348F83CB");
		public static readonly Guid IID_IVsPackageDefinedTextMarkerType = new Guid("C70F1528-1A66-403F-AD42-F60F9D413E05");
		public static readonly Guid IID_IVsParentProject = new Guid("79001CD1-69C6-45b8-8F7A-DCCCE0469E8D");
		public static readonly Guid IID_IVsPersistDocData = new Guid("D5D49C61-1C0B-4ea1-9ADB-A79FB1DBC7B5");
		public static readonly Guid IID_IVsPersistDocData2 = new Guid("9D71890D-090C-4b67-80C3-4CB55C600B60");
		public static readonly Guid IID_IVsPersistentTextImage = new Guid("C47FFD1E-D84E-43A5-8CBE-E4AD06BE795B");
		public static readonly Guid IID_IVsPreliminaryTextChangeCommitEvents = new Guid("7F57B996-148B-46DE-A261-B1A02E6D9DBA");
		public static readonly Guid IID_IVsProject = new Guid("CD4028ED-C4D8-44ba-890F-E7FB02A380C6");
		public static readonly Guid IID_IVsProject2 = new Guid("4AF886C3-7796-4c81-A174-4A87080DEE58");
		public static readonly Guid IID_IVsProject3 = new Guid("1C11116E-4FF2-4a80-82DC-69F95042E0A4");
		public static readonly Guid IID_IVsProvideColorableItems = new Guid("100B9A33-905C-4312-B2A2-452189F19AB9");
		public static readonly Guid IID_IVsQueryLineChangeCommit = new Guid("72E67329-8765-4586-8B15-0B445E6F3B57");
		public static readonly Guid IID_IVsRegisterFindScope = new Guid("08363D65-C178-4484-A293-D148173DD750");
		public static readonly Guid IID_IVsRunningDocumentTable = new Guid("A928AA21-EA77-47ac-8A07-355206C94BDD");
		public static readonly Guid IID_IVsRunningDocTableEvents = new Guid("BEA6BB4F-A905-49ca-A216-202DF370E07E");
		public static readonly Guid IID_IVsRunningDocTableEvents2 = new Guid("15C7826F-443C-406d-98F8-55F6260669EC");
		public static readonly Guid IID_IVsRunningDocTableEvents3 = new Guid("376ED667-F576-458f-B991-2CFD3EBC7B08");
		public static readonly Guid IID_IVsSaveOptionsDlg = new Guid("C3E2ED14-4E64-4c26-84D7-68CCD071A0C8");
		/// <summary>
		/// IID_IVsSccToolsOptions and SID_SVsSccToolsOptions are different values.
		/// </summary>
		public static readonly Guid IID_IVsSccToolsOptions = new Guid("53544C4D-304B-4D82-AD93-074816C1A0E5");
		public static readonly Guid IID_IVsSelectionEvents = new Guid("82871589-D680-4D86-B969-9D1102B00F6F");
		public static readonly Guid IID_IVsShell = new Guid("FD9DC8E3-2FFC-446D-8C50-99CA4A3D2D1C");
		public static readonly Guid IID_IVsShellPropertyEvents = new Guid("7A54FEA1-E786-4A30-8F38-45B3703E50DD");
		public static readonly Guid IID_IVsShortcutManager = new Guid("78201465-554E-4A7B-998F-443156FD71D3");
		public static readonly Guid IID_IVsSimpleDocFactory = new Guid("9D0CA895-4F60-4de8-980D-06AAD61CE88C");
		/// <summary>
		/// IID_IVsSolution, SID_SVsSolution and SID_SVsSolutionObject all compare equal.
		/// </summary>
		public static readonly Guid IID_IVsSolution = new Guid("7F7CD0DB-91EF-49dc-9FA9-02D128515DD4");
		public static readonly Guid IID_IVsSolution2 = new Guid("95C6A090-BB9E-4bf2-B0BE-F1D04F0ECEA3");
		public static readonly Guid IID_IVsSolutionBuildManager = new Guid("93E969D6-1AA0-455F-B208-6ED3C82B5C58");
		public static readonly Guid IID_IVsSolutionBuildManager2 = new Guid("80353F58-F2A3-47B8-B2DF-0475E07BB1C6");
		public static readonly Guid IID_IVsSolutionEvents = new Guid("A8516B56-7421-4dbd-AB87-57AF7A2E85DE");
		public static readonly Guid IID_IVsSolutionEvents2 = new Guid("A711DF67-B00A-4e82-A990-51B2B450EA0F");
		public static readonly Guid IID_IVsSolutionEvents3 = new Guid("F1DE2D75-3B95-4510-9B2B-565BC0E38877");
		public static readonly Guid IID_IVsSplitPane = new Guid("721D4D8E-E987-4712-B878-88A0E7DBA117");
		public static readonly Guid IID_IVsSplitRoot = new Guid("5486C948-AF82-4DA5-A968-97F3ADA66670");
		public static readonly Guid IID_IVsSplitter = new Guid("66280096-A495-48E9-8AF4-E758FDE1FCDC");
		public static readonly Guid IID_IVsStatusbar = new Guid("DC0AF70E-5097-4DD3-9983-5A98C3A19942");
		/// <summary>
		/// Referenced as iID_IVsStatusbarUser; it holds the IVsStatusbarUser literal and has no
		/// SID_ counterpart among the Guid fields.
		/// </summary>
		public static readonly Guid iID_IVsStatusbarUser = new Guid("D388BD3B-4D50-4356-B09A-8917E706D196");
		public static readonly Guid IID_IVsSyntheticRegion = new Guid("B9C97AB2-2A37-4134-93E9-C3014F364AA8");
		public static readonly Guid IID_IVsSyntheticTextClient = new Guid("1A8FBF86-5949-4E08-B9B6-F528AFB2DF9C");
		public static readonly Guid IID_IVsSyntheticTextManager = new Guid("2AB20832-0942-42F9-974F-4E65B85DABF3");
		public static readonly Guid IID_IVsSyntheticTextSession = new Guid("0C71E351-5141-4B6F-B838-E212F0764875");
		public static readonly Guid IID_IVsTextBuffer = new Guid("C08E5275-0D26-4DE9-8892-994024C23750");
		public static readonly Guid IID_IVsTextBufferDataEvents = new Guid("B7515E7A-70F0-44ED-96B7-FB7EB6450C10");
		public static readonly Guid IID_IVsTextBufferEvents = new Guid("44B0CAB3-6DF8-4931-9064-8FD18AFBC88E");
		public static readonly Guid IID_IVsTextBufferProvider = new Guid("76A3B2C0-C743-11d0-A7A6-00A0C9110051");
		public static readonly Guid IID_IVsTextBufferTempInit = new Guid("F229A34E-5880-4C20-94C3-717CF4BE1FDA");
		public static readonly Guid IID_IVsTextColorState = new Guid("A7A64DE3-9B5C-47F0-ABAD-0AEDBD6CC057");
		public static readonly Guid IID_IVsTextEditorPropertyCategoryContainer = new Guid("A6078038-D578-4F32-B9B2-C83E1726454D");
		public static readonly Guid IID_IVsTextEditorPropertyContainer = new Guid("7669CC95-4640-461C-8158-16F65265D77C");
		public static readonly Guid IID_IVsTextFind = new Guid("0BF16544-9CEC-40E1-80B1-E467E21B97FE");
		public static readonly Guid IID_IVsTextHidingLayerModule = new Guid("1A705427-815C-4DB6-9B5C-6D45CDDDD0C4");
		public static readonly Guid IID_IVsTextImage = new Guid("67068DC0-C069-11d2-936C-D714766E8B50");
		public static readonly Guid IID_IVsTextImageEvents = new Guid("B1ADB4FC-562F-43E6-8A91-CD2CFFA2B377");
		public static readonly Guid IID_IVsTextImageUtilities = new Guid("C5557BAA-B685-46dc-AF46-C16BFDE8FAB7");
		public static readonly Guid IID_IVsTextLayer = new Guid("0E145D3F-BEFC-4FD9-8714-B01AE89F4396");
		public static readonly Guid IID_IVsTextLayerEvents = new Guid("CDE3413A-AD8E-495F-A74F-760547294A6F");
		public static readonly Guid IID_IVsTextLayerMarker = new Guid("28C149D2-8FCB-4AB3-8584-9A2747F3F8FC");
		public static readonly Guid IID_IVsTextLineMarker = new Guid("31E2DCA7-CCFF-4E09-B433-17C739CF69AD");
		public static readonly Guid IID_IVsTextLines = new Guid("ECF3E19D-149C-43AA-80C2-D0A46946DAA3");
		public static readonly Guid IID_IVsTextLinesEvents = new Guid("598D7074-DC17-4162-9A2F-97DD4540C2DD");
		public static readonly Guid IID_IVsTextMacroHelper = new Guid("CAF8109F-B74B-429F-A11A-4944AADE9AB2");
		/// <summary>
		/// IID_IVsTextManager differs from SID_SVsTextManager and CLSID_VsTextManager, which equal
		/// each other.
		/// </summary>
		public static readonly Guid IID_IVsTextManager = new Guid("909F83E3-B3FC-4BBF-8820-64378744B39B");
		public static readonly Guid IID_IVsTextManagerEvents = new Guid("B3175059-C6AA-4519-86C3-1FE594D26C35");
		public static readonly Guid IID_IVsTextMarker = new Guid("950122D9-1A51-43CA-8CED-B5D9E42DE1B5");
		public static readonly Guid IID_IVsTextMarkerClient = new Guid("B1938F1B-D7A9-42F8-9960-D009027B3D2E");
		public static readonly Guid IID_IVsTextMarkerColorSet = new Guid("93373F76-DF07-46DB-9415-1772069F60A4");
		public static readonly Guid IID_IVsTextMarkerContextProvider = new Guid("F1671B6B-1090-4DFF-BBFD-133EB428BB6C");
		public static readonly Guid IID_IVsTextMarkerGlyphDropHandler = new Guid("1E220776-3C20-46E9-A691-DE549C295E26");
		public static readonly Guid IID_IVsTextMarkerType = new Guid("8C4A2B6E-6377-4C71-9940-FBA1BE6EDD6F");
		public static readonly Guid IID_IVsTextOut = new Guid("2BD8D42F-5BC5-4B7F-AB50-FE9310F2FE53");
		public static readonly Guid IID_IVsTextReplaceEvents = new Guid("CF9928D9-65AE-4319-A446-94ED5C45ECDE");
		public static readonly Guid IID_IVsTextScanner = new Guid("EBD73923-C190-45C1-91C5-0BC61A8AAB14");
		public static readonly Guid IID_IVsTextSelectionAction = new Guid("CB49CF53-CCE9-4493-AD7A-3595F4C1CAF3");
		public static readonly Guid IID_IVsTextSpanSet = new Guid("E6BBDFD0-C06A-11d2-936C-D714766E8B50");
		public static readonly Guid IID_IVsTextStorage = new Guid("1ABAC269-8FB0-438E-8217-230AC6EB5766");
		public static readonly Guid IID_IVsTextStorageColorState = new Guid("1F027F1F-9696-4816-B345-3CD7D3122A48");
		public static readonly Guid IID_IVsTextStream = new Guid("D3AF020B-A862-4D22-B373-20F1B30B7D9E");
		public static readonly Guid IID_IVsTextStreamEvents = new Guid("96FC7D44-BCDD-4F00-AE4D-07E26B2C0E52");
		public static readonly Guid IID_IVsTextStreamMarker = new Guid("10D17872-91BA-4D65-80CC-E5FC3222AC82");
		public static readonly Guid IID_IVsTextTipData = new Guid("90609097-17C8-40E8-8128-67194C7384B1");
		public static readonly Guid IID_IVsTextTipWindow = new Guid("A6ACCB2F-1E0D-458B-A878-D40EB89C1DF4");
		public static readonly Guid IID_IVsTextTrackingPoint = new Guid("D6BF0A8A-3798-49C5-8806-648A635EACC8");
		public static readonly Guid IID_IVsTextView = new Guid("BB23A14B-7C61-469A-9890-A95648CED5E6");
		public static readonly Guid IID_IVsTextViewEvents = new Guid("E1965DA9-E791-49E2-9F9D-ED766D885967");
		/// <summary>
		/// Equal to SID_SVsLanguageFilter.
		/// </summary>
		public static readonly Guid IID_IVsTextViewFilter = new Guid("6B6F0B32-B88B-40F8-A8FE-97438C5BDBEF");
		public static readonly Guid IID_IVsThreadSafeTextView = new Guid("FEC3BF2A-7833-4777-AE74-5FFF86D6794E");
		public static readonly Guid IID_IVsTipWindow = new Guid("64C7FFC4-B9EE-4599-B130-FF9D890ECFD4");
		public static readonly Guid IID_IVsToolbox = new Guid("70E643E2-1673-4764-8A39-63CB1AEE0DC9");
		public static readonly Guid IID_IVsToolbox2 = new Guid("08E728DC-9C45-4060-A243-B73443B7CA16");
		public static readonly Guid IID_IVsToolboxClipboardCycler = new Guid("6A2A1D82-C590-4AB1-8CC2-D95BACBBA9E0");
		public static readonly Guid IID_IVsToolboxDataProvider = new Guid("F925DA6B-3F43-4437-9E1E-4D4C1BBDAB3F");
		public static readonly Guid IID_IVsToolboxUser = new Guid("B5E12E94-6653-4A0D-9C42-5357F2654360");
		/// <summary>
		/// IID_IVsTrackProjectDocuments2 and IID_IVsTrackProjectDocumentsEvents2 both differ from
		/// SID_SVsTrackProjectDocuments.
		/// </summary>
		public static readonly Guid IID_IVsTrackProjectDocuments2 = new Guid("53544C4D-6639-11D3-A60D-005004775AB1");
		public static readonly Guid IID_IVsTrackProjectDocumentsEvents2 = new Guid("53544C4D-663D-11D3-A60D-005004775AB1");
		public static readonly Guid IID_IVsUIHierarchy = new Guid("E82609EA-5169-47f4-91D0-6957272CBE9F");
		public static readonly Guid IID_IVsUIShell = new Guid("B61FC35B-EEBF-4dec-BFF1-28A2DD43C38F");
		public static readonly Guid IID_IVsUIShellDocumentWindowMgr = new Guid("686C2AF1-A2E5-4f6c-B660-B63FD4F70C18");
		public static readonly Guid IID_IVsUIShellOpenDocument = new Guid("35299EEC-11EE-4518-9F08-401638D1D3BC");
		public static readonly Guid IID_IVsUndoRedoClusterWithCommitEvents = new Guid("F98298D9-53C4-43DB-90D6-D1A3CA4B1849");
		public static readonly Guid IID_IVsUndoTrackingEvents = new Guid("31024DD7-30E5-4C91-821D-218BDEADA18B");
		public static readonly Guid IID_IVsUndoUnit = new Guid("A8C3D107-7EDF-4B1B-8A81-080AC91590E9");
		public static readonly Guid IID_IVsUpdateSolutionEvents = new Guid("A9F86308-5EA7-485D-BAB8-E8989C3CFBDC");
		public static readonly Guid IID_IVsUpdateSolutionEvents2 = new Guid("F59DBC1A-91C3-45C9-9796-1CAB558502DD");
		/// <summary>
		/// Equal to GUID_VsBufferMoniker.
		/// </summary>
		public static readonly Guid IID_IVsUserData = new Guid("978A8E17-4DF8-432A-9623-D530A26452BC");
		public static readonly Guid IID_IVsUserDataEvents = new Guid("5E120D5E-9637-47D9-861C-92FA03683C6C");
		public static readonly Guid IID_IVsViewRangeClient = new Guid("30491A5B-A47E-4C9C-8204-18586648A277");
		public static readonly Guid IID_IVsWindowFrame = new Guid("11138F8A-38C0-4436-B5A6-2F5EF2C3E242");
		public static readonly Guid IID_IVsWindowFrameNotify = new Guid("FE46E1DF-E8A8-48d3-932E-B61BC092E681");
		public static readonly Guid IID_IVsWindowFrameNotify2 = new Guid("F4DE74E7-078A-430E-B0E1-8B131BDEF335");
		public static readonly Guid IID_IVsWindowPane = new Guid("B0834D0F-ACFF-4ea5-809B-97CBB5D3D26B");
		/// <summary>
		/// IID_IVsSccManager2 differs from SID_SVsSccManager.
		/// </summary>
		public static readonly Guid IID_IVsSccManager2 = new Guid("53544C4D-B927-4320-B9DA-13D2CB3EA93B");
		public static readonly Guid IID_IVsSccProject2 = new Guid("53544C4D-AC92-49AC-9172-603E01FA483A");
		/// <summary>
		/// IID_IVsQueryEditQuerySave2 differs from SID_SVsQueryEditQuerySave.
		/// </summary>
		public static readonly Guid IID_IVsQueryEditQuerySave2 = new Guid("53544C4D-5984-11d3-a606-005004775ab1");
		#endregion
		#region Services
		/// <summary>
		/// SID_-prefixed fields are the Guid forms of the service strings. Use these, not the IID_
		/// fields, wherever a service ID is expected, because a few service IDs differ from the
		/// interface IDs with similar names.
		/// </summary>
		public static readonly Guid SID_SLocalRegistry = new Guid("6D5140D3-7436-11CE-8034-00AA006009FA");
		public static readonly Guid SID_SProfferService = new Guid("CB728B20-F786-11ce-92AD-00AA00A74CD0");
		/// <summary>
		/// The string form of SID_SUIHostLocale is the SUIHostLocale constant in the interface
		/// region of the string section.
		/// </summary>
		public static readonly Guid SID_SUIHostLocale = new Guid("2C2EA031-02BE-11d1-8C85-00C04FC2AA89");
		public static readonly Guid SID_SVsCmdNameMapping = new Guid("6D10BA00-9465-4F93-8B1D-11E36EE1FF65");
		public static readonly Guid SID_SVsCodeWindow = new Guid("8560CECD-DFAC-4F7B-9D2A-E6D9810F3443");
		public static readonly Guid SID_SVsCodeWindowManager = new Guid("4758CB90-6110-4440-B577-2E3FC91E4B84");
		public static readonly Guid SID_SVsExtensibility = new Guid("3c536122-57b1-46de-ab34-acc524140093");
		public static readonly Guid SID_SVsFileChangeEx = new Guid("9bc72973-194a-4ea8-b4d5-afb0b0d0dcb1");
		public static readonly Guid SID_SVsFontAndColorStorage = new Guid("40BC7B1A-E625-4DA1-86B4-7660F3CCBB16");
		/// <summary>
		/// Matches no IID_ field in this class.
		/// </summary>
		public static readonly Guid SID_SVsGeneralOutputWindowPane = new Guid("65482c72-defa-41b7-902c-11c091889c83");
		public static readonly Guid SID_SVsHelp = new Guid("4A791148-19E4-11d3-B86B-00C04F79F802");
		public static readonly Guid SID_SVsInvisibleEditorManager = new Guid("14439CDE-B6CF-4dd6-9615-67E8B3DF380D");
		/// <summary>
		/// Equal to IID_IVsTextViewFilter.
		/// </summary>
		public static readonly Guid SID_SVsLanguageFilter = new Guid("6B6F0B32-B88B-40F8-A8FE-97438C5BDBEF");
		public static readonly Guid SID_SVsLinkedUndoTransactionManager = new Guid("F65478CC-96F1-4BA9-9EF9-A575ACB96031");
		public static readonly Guid SID_SVsRegisterFindScope = new Guid("08363D65-C178-4484-A293-D148173DD750");
		public static readonly Guid SID_SVsRunningDocumentTable = new Guid("A928AA21-EA77-47ac-8A07-355206C94BDD");
		/// <summary>
		/// Differs from IID_IVsSccToolsOptions.
		/// </summary>
		public static readonly Guid SID_SVsSccToolsOptions = new Guid("53544C4D-104B-4D82-AD93-074816C1A0E5");
		public static readonly Guid SID_SVsShell = new Guid("FD9DC8E3-2FFC-446D-8C50-99CA4A3D2D1C");
		/// <summary>
		/// Equal to IID_IVsDebugger.
		/// </summary>
		public static readonly Guid SID_SVsShellDebugger = new Guid("7d960b16-7af8-11d0-8e5e-00a0c911005a");
		public static readonly Guid SID_SVsShellMonitorSelection = new Guid("55AB9450-F9C7-4305-94E8-BEF12065338D");
		public static readonly Guid SID_SVsSolution = new Guid("7F7CD0DB-91EF-49dc-9FA9-02D128515DD4");
		public static readonly Guid SID_SVsSolutionBuildManager = new Guid("93E969D6-1AA0-455F-B208-6ED3C82B5C58");
		/// <summary>
		/// Equal to SID_SVsSolution. Guid fields are not constants, so neither can be a case label;
		/// compare with == or Equals, and both names match the same service ID.
		/// </summary>
		public static readonly Guid SID_SVsSolutionObject = new Guid("7F7CD0DB-91EF-49dc-9FA9-02D128515DD4");
		public static readonly Guid SID_SVsStatusbar = new Guid("DC0AF70E-5097-4DD3-9983-5A98C3A19942");
		public static readonly Guid SID_SVsTextImageUtilities = new Guid("C5557BAA-B685-46dc-AF46-C16BFDE8FAB7");
		public static readonly Guid SID_SVsTextOut = new Guid("2BD8D42F-5BC5-4B7F-AB50-FE9310F2FE53");
		/// <summary>
		/// Equal to CLSID_VsTextManager, not to IID_IVsTextManager.
		/// </summary>
		public static readonly Guid SID_SVsTextManager = new Guid("F5E7E71D-1401-11d1-883B-0000F87579D2");
		public static readonly Guid SID_SVsTextSpanSet = new Guid("E6BBDFD0-C06A-11d2-936C-D714766E8B50");
		public static readonly Guid SID_SVsToolbox = new Guid("70E643E2-1673-4764-8A39-63CB1AEE0DC9");
		public static readonly Guid SID_SVsToolboxActiveXDataProvider = new Guid("35222106-bb44-11d0-8c46-00c04fc2aae2");
		/// <summary>
		/// Differs from IID_IVsTrackProjectDocuments2 and IID_IVsTrackProjectDocumentsEvents2.
		/// </summary>
		public static readonly Guid SID_SVsTrackProjectDocuments = new Guid("53544C4D-1639-11D3-A60D-005004775AB1");
		/// <summary>
		/// Matches no IID_ field in this class.
		/// </summary>
		public static readonly Guid SID_SUIHostCommandDispatcher = new Guid("e69cd190-1276-11d1-9f64-00a0c911004f");
		public static readonly Guid SID_SVsUIShell = new Guid("B61FC35B-EEBF-4dec-BFF1-28A2DD43C38F");
		public static readonly Guid SID_SVsUIShellDocumentWindowMgr = new Guid("686C2AF1-A2E5-4f6c-B660-B63FD4F70C18");
		public static readonly Guid SID_SVsUIShellOpenDocument = new Guid("35299EEC-11EE-4518-9F08-401638D1D3BC");
		public static readonly Guid SID_SVsWindowFrame = new Guid("11138F8A-38C0-4436-B5A6-2F5EF2C3E242");
		/// <summary>
		/// Differs from IID_IVsSccManager2.
		/// </summary>
		public static readonly Guid SID_SVsSccManager = new Guid("53544C4D-1927-4320-B9DA-13D2CB3EA93B");
		/// <summary>
		/// Differs from IID_IVsQueryEditQuerySave2.
		/// </summary>
		public static readonly Guid SID_SVsQueryEditQuerySave = new Guid("53544C4D-1984-11d3-a606-005004775ab1");
		#endregion
	}
}
