/*
 * Its page path has no backslash, so the category resolves to "*Root*"; it writes
 * Header\EntriesCount from the Entry sections.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsWCFBindingsRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Dynamic Lists_WCF Bindings"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
