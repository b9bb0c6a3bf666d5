/*
 * Rule for the one-parameter XPO generic types dynamic list that sets Header\EntriesCount from the
 * count of numbered Entry sections.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsXPOGenericTypesOneParamRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Dynamic Lists_XPO generic types (one param)"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
