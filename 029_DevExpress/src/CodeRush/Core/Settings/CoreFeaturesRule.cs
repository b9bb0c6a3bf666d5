/*
 * Counts the settings F0, F1, and so on inside the "Features" section and writes the total to
 * General\Count.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreFeaturesRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Features"; }
		}
		public override string SettingToChange {
			get { return @"General\Count"; }
		}
		public override string SettingToCount {
			get { return @"Features\F"; }
		}
	}
}
