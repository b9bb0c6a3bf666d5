/*
 * Rule for the Native Types dynamic list that writes Header\EntriesCount from the numbered Entry
 * sections it finds.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsNativeTypesRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Dynamic Lists_Native Types"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
