/*
 * Rule for the JSTypes dynamic list that writes Header\EntriesCount from the numbered Entry
 * sections.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsJSTypesRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Dynamic Lists_JSTypes"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
