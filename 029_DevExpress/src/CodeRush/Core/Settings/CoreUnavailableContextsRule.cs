/*
 * Counts the numbered Name settings in the "Defaults" section of Unavailable Contexts and writes
 * the total to General\Count.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreUnavailableContextsRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Unavailable Contexts"; }
		}
		public override string SettingToChange {
			get { return @"General\Count"; }
		}
		public override string SettingToCount {
			get { return @"Defaults\Name"; }
		}
	}
}
