/*
 * Rule for the System aliases page that writes Header\Count from the sections named Alias followed
 * by a number.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreAliasesSystemRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Aliases\Regular Expressions\System"; }
		}
		public override string SettingToChange {
			get { return @"Header\Count"; }
		}
		public override string SettingToCount {
			get { return @"Alias"; }
		}
	}
}
