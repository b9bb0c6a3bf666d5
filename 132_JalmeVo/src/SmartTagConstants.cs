/*
 * Holds the package GUID strings, menu command IDs and menu names that the smart tag manager
 * passes to the IDE when it builds the smart tag menu.
 */
using DevExpress.ZenmeRix.Win32;
using DevExpress.CodeRush.Core;

namespace JalmeVo
{
	public sealed class SmartTagConstants
	{
		const string PKG_Refactor = "02BD4ECB-C032-4ced-B3C1-51AD29309225";
		const int IDM_ST_REFACTOR = 0x0101;

		public const string guidZenmeRixPkg = "8A876EF1-D6CA-45f1-9F2A-8E26153BDB37";
		public const int IDM_ST_ZENMERIX = 0x0120;

		public const string SmartTagMenuName = "ZenmeRixSmartTag";
		public const string ContextMenuName = "ZenmeRixContextMenu";
		public const string ContextMenuCaption = "ZenmeRix";

		/// <summary>
		/// The private constructor and sealed class keep this a holder of constants only, with no
		/// instances.
		/// </summary>
		private SmartTagConstants()
		{
		}
	}
}
