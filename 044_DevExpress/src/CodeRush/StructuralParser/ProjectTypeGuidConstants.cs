/*
 * Named project type GUID strings, each written in braces with hyphenated groups, one constant per
 * project kind.
 */
namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Members are const, so their values are copied into each referencing assembly at compile
	/// time; a changed value reaches a caller only after that caller is rebuilt.
	/// </summary>
	public static class ProjectTypeGuidConstants {
		/// <summary>
		/// Guid.ToString() gives lower-case hex without braces, so plain string equality with these
		/// values fails; compare with StringComparison.OrdinalIgnoreCase against a braced form, or
		/// parse both sides with Guid.Parse, which accepts braces.
		/// </summary>
		public const string WindowsCSharp = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string WindowsVisualBasic = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		public const string WindowsVisualCPlusPlus = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public const string WebApplication = "{349C5851-65DF-11DA-9384-00065B846F21}";
		public const string WebSite = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";
		public const string DistributedSystem = "{F135691A-BF7E-435D-8960-F99683D2D49C}";
		public const string WindowsCommunicationFoundation = "{3D9AD99F-2412-4246-B90B-4EAA41C64699}";
		public const string WindowsPresentationFoundation = "{60DC8134-EBA5-43B8-BCC9-BB4BC16C2548}";
		public const string VisualDatabaseTools = "{C252FEB5-A946-4202-B1D4-9916A0590387}";
		public const string Database = "{A9ACE9BB-CECE-4E62-9AA4-C7E7C5BD2124}";
		public const string DatabaseOtherProjectTypes = "{4F174C21-8C12-11D0-8340-0000F80270F8}";
		public const string Test = "{3AC096D0-A1C2-E12C-1390-A8335801FDAB}";
		public const string Legacy2003SmartDeviceCSharp = "{20D4826A-C6FA-45DB-90F4-C717570B9F32}";
		public const string Legacy2003SmartDeviceVisualBasic = "{CB4CE8C6-1BDB-4DC7-A4D3-65A1999772F8}";
		public const string SmartDeviceCSharp = "{4D628B5B-2FBC-4AA6-8C16-197242AEB884}";
		public const string SmartDeviceVisualBasic = "{68B1623D-7FB9-47D8-8664-7ECEA3297D4F}";
		public const string WorkflowCSharp = "{14822709-B5A1-4724-98CA-57A101D1B079}";
		public const string WorkflowVisualBasic = "{D59BE175-2ED0-4C54-BE3D-CDAA9F3214C8}";
		public const string DeploymentMergeModule = "{06A35CCD-C46D-44D5-987B-CF40FF872267}";
		public const string DeploymentCab = "{3EA9E505-35AC-4774-B492-AD1749C4943A}";
		public const string DeploymentSetup = "{978C614F-708E-4E1A-B201-565925725DBA}";
		public const string DeploymentSmartDeviceCab = "{AB322303-2255-48EF-A496-5904EB18DA55}";
		public const string VisualStudioToolsForApplications = "{A860303F-1F3F-4691-B57E-529FC101A107}";
		public const string VisualStudioToolsForOffice = "{BAA0C2D2-18E2-41B9-852F-F413020CAA33}";
		public const string SharePointWorkflow = "{F8810EC1-6754-47FC-A15F-DFABD2E3FA90}";
		/// <summary>
		/// This value and the next three hold some lower-case hex digits while most others are
		/// upper case, so an ordinal case-sensitive match against text in the other case misses
		/// them.
		/// </summary>
		public const string XnaWindows = "{6D335F3A-9D43-41b4-9D22-F6F17C4BE596}";
		public const string XnaXBox = "{2DF5C3F4-5A5F-47a9-8E94-23B4456F55E2}";
		public const string XNAZune = "{D399B71A-8929-442a-A9AC-8BEC78BB2433}";
		public const string SharePointVisualBasic = "{EC05E597-79D4-47f3-ADA0-324C4F7C7484}";
		public const string SharePointCSharp = "{593B0543-81F6-4436-BA1E-4747859CAAE2}";
		public const string Silverlight = "{A1591282-1198-4647-A2B1-27E5FF5F6F3B}";
		/// <summary>
		/// Each MVC version has its own value, so a test for MVC projects of any version has to
		/// check all four constants.
		/// </summary>
		public const string Mvc1Application = "{603C0E0B-DB56-11DC-BE95-000D561079B0}";
		public const string Mvc2Application = "{F85E285D-A4E0-4152-9332-AB1D724D3325}";
		public const string Mvc3Application = "{E53F8FEA-EAE0-44A6-8774-FFD645390401}";
		public const string Mvc4Application = "{E3E379DF-F4C6-4180-9B81-6769533ABE47}";
		public const string MetroApplication = "{BC8A1FFA-BEE3-4634-8014-F334798102B3}";
		public const string LightSwitch4Application = "{DA98106F-DEFA-4A62-8804-0BD2F166A45D}";
		public const string LightSwitch4_5Application = "{8BB0C5E8-0616-4F60-8E55-A43933E57E9C}";
		public const string UniversalWindowsPlatformApplication = "{A5A43C5B-DE2A-4C0C-9213-0A381AF9435A}";
		public const string CPSProject = "{8BB2217D-0F2D-49D1-97BC-3654ED321F3B}";
	}
}
