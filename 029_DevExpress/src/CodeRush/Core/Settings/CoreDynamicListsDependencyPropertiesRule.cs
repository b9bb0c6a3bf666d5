/*
 * Rule for the Dependency Properties dynamic list that writes Header\EntriesCount from the
 * numbered Entry sections it finds.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsDependencyPropertiesRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Dynamic Lists_Dependency Properties"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
