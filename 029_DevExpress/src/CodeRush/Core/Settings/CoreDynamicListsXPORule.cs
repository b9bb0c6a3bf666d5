/*
 * Rule for the XPO dynamic list that writes Header\EntriesCount from the numbered Entry sections.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsXPORule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Dynamic Lists_XPO"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
