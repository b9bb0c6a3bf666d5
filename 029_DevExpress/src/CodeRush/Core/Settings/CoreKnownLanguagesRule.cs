/*
 * Counts the Item settings inside the "Known Languages" section and writes the total to Count in
 * the "Known Language" section.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreKnownLanguagesRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\KnownLanguages"; }
		}
		public override string SettingToChange {
			get { return @"Known Language\Count"; }
		}
		public override string SettingToCount {
			get { return @"Known Languages\Item"; }
		}
	}
}
