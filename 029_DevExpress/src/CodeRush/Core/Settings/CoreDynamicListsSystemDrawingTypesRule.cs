/*
 * Rule for the System Drawing Types dynamic list that writes Header\EntriesCount from the numbered
 * Entry sections it finds.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreDynamicListsSystemDrawingTypesRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Dynamic Lists_System Drawing Types"; }
		}
		public override string SettingToChange {
			get { return @"Header\EntriesCount"; }
		}
		public override string SettingToCount {
			get { return @"Entry"; }
		}
	}
}
