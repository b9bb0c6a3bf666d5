/*
 * Central table of identifiers: GUIDs for the package, command groups, UI contexts, the marker
 * services and marker types, plus resource IDs, command IDs and product name text. The sealed
 * modifier and private constructor leave it a static holder. Most GUIDs appear twice: as const
 * strings, which C# accepts as attribute arguments, and as static readonly Guid fields, since a
 * Guid cannot be const.
 */
using System;

namespace DevExpress.ZenmeRix.Shell {
	public sealed class Constants {
		// ZenmeRix
		public const string GuidZenmeRixPkg = "BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79";

		/// <summary>
		/// These private strings and IDs are reachable outside the class only through the public
		/// aliases and Guid fields below.
		/// </summary>
		const string guidZenmeRixCmd = "8A876EF1-D6CA-45f1-9F2A-8E26153BDB37";
		const string guidZenmeRixMenuCmd = "415900F4-4739-4d93-A9C4-9BBA7C65ED3C";
		// UI contexts
		const string UICONTEXT_ZenmeRixLoaded = "62D848BD-D2B1-4dca-A92B-8E15762B6F02";
		const string UICONTEXT_ZenmeRixUnloaded = "8BFCCBD5-4911-4ec2-A934-09628034F483";

		const int IDB_LOGO = 0x0065;
		const int IDI_LOGO = 0x0066;

		const int cmdidLoad = 0x0105;
		const int cmdidToolsLoad = 0x0106;
		const int cmdidSchemesComboBox = 0x0107;
		const int cmdidSchemesComboBoxGetItems = 0x0108;

		public const int IdBmpSplash = IDB_LOGO;
		public const int IdIcoLogoForAboutBox = IDI_LOGO;

		public const int LoadCmdId = cmdidLoad;
		public const int ToolsLoadCmdId = cmdidToolsLoad;
		public const int SchemesComboBoxItemSelectedCmdId = cmdidSchemesComboBox;
		public const int SchemesComboBoxGetListCmdId = cmdidSchemesComboBoxGetItems;

		/// <summary>
		/// Public const values are copied into every assembly compiled against them, so changing
		/// one takes effect there only after a rebuild.
		/// </summary>
		public const string ProjectId = "2.0";
		public const string OfficialName = "ZenmeRix for Visual Studio";
		public const string ProductDetails = "ZenmeRix for Visual Studio";

		/// <summary>
		/// Parsed from the private strings during type initialization, which reading a const field
		/// does not trigger. A malformed string would throw at that point, and first use of a
		/// static field would then fail with a TypeInitializationException.
		/// </summary>
		public static readonly Guid CommandGroup = new Guid(guidZenmeRixCmd);
		public static readonly Guid MenuCommandGroup = new Guid(guidZenmeRixMenuCmd);

		public static readonly Guid ZenmeRixLoadedContext = new Guid(UICONTEXT_ZenmeRixLoaded);
		public static readonly Guid ZenmeRixUnloadedContext = new Guid(UICONTEXT_ZenmeRixUnloaded);

		/// <summary>
		/// Each IID_ field is built from the string constant it names, so editing a string changes
		/// its Guid as well.
		/// </summary>
		public const string MarkerServiceId = "B3752AD7-A9A6-41ec-A9C2-CB0607BA1A49";
		public const string OnTheFlyErrorMarkerId = "44B08A0F-A4C5-43ba-81B9-39EAC1ECB1BC";
		public const string OnTheFlyWarningMarkerId = "44B08A0F-A4C5-43ba-8F39-90474DE6EFA5";
		public const string OnTheFlyHintMarkerId = "44B08A0F-A4C5-43ba-B148-EAB4B36CBC42";
		public const string CodeSmellLightMarkerId = "44B08A0F-A4C5-43ba-A84C-7CC8F597E15E";
		public const string CodeSmellModerateMarkerId = "44B08A0F-A4C5-43ba-B75B-378EAEA4AC52";
		public const string CodeSmellSevereMarkerId = "44B08A0F-A4C5-43ba-8288-98B6FEB52FC6";
		public static readonly Guid IID_MarkerServiceId = new Guid(MarkerServiceId);
		public static readonly Guid IID_OnTheFlyErrorMarkerId = new Guid(OnTheFlyErrorMarkerId);
		public static readonly Guid IID_OnTheFlyWarningMarkerId = new Guid(OnTheFlyWarningMarkerId);
		public static readonly Guid IID_OnTheFlyHintMarkerId = new Guid(OnTheFlyHintMarkerId);
		public static readonly Guid IID_CodeSmellLightMarkerId = new Guid(CodeSmellLightMarkerId);
		public static readonly Guid IID_CodeSmellModerateMarkerId = new Guid(CodeSmellModerateMarkerId);
		public static readonly Guid IID_CodeSmellSevereMarkerId = new Guid(CodeSmellSevereMarkerId);

		public const string DeadCodeMarkerId = "44B08A0F-A4C5-43ba-BF7C-FD0DC4F82247";
		public static readonly Guid IID_DeadCodeMarkerId = new Guid(DeadCodeMarkerId);

		public const string DuplicateCodeMarkerId = "0CA33EA0-A6D2-46ce-B67E-21EFEDBB9B13";
		public static readonly Guid IID_DuplicateCodeMarkerId = new Guid(DuplicateCodeMarkerId);

		public const string guidToolTipHidingMarkerType = "7988F4EF-2A99-4ec1-8245-757338A8B6AF";
		public static readonly Guid IID_ToolTipHidingMarkerType = new Guid(guidToolTipHidingMarkerType);

		public const string guidRefactorMarkerServiceId = "EA826A48-AC0E-45f3-B28E-4E872F6C6E28";
		public static readonly Guid IID_RefactorMarkerService = new Guid(guidRefactorMarkerServiceId);

		Constants() { }
	}
}
