/*
 * Rule for the Scope dynamic list that writes Header\EntriesCount from the numbered Entry
 * sections.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsScopeRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Dynamic Lists_Scope"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
