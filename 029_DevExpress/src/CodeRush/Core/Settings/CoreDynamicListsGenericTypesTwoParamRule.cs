/*
 * Rule for the two-parameter Generic Types dynamic list that sets Header\EntriesCount from the
 * count of numbered Entry sections.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsGenericTypesTwoParamRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Dynamic Lists_Generic Types (two param)"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
