/*
 * Rule for the User aliases page that writes Header\Count from the sections named Alias followed
 * by a number.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class CoreAliasesUserRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Aliases\Regular Expressions\User"; }
		}
		public override string SettingToChange {
			get { return @"Header\Count"; }
		}
		public override string SettingToCount {
			get { return @"Alias"; }
		}
	}
}
