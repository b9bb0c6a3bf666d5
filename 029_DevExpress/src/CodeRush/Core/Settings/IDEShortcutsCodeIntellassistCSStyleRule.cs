/*
 * Configures BaseSettingsRule for the C# Style Intallassist shortcut page, counting Command
 * against Header\Count, the page path spelled as given.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class IDEShortcutsCodeIntellassistCSStyleRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"IDE\Shortcuts_Code_Intallassist_C# Style"; }
		}
		public override string SettingToChange {
			get { return @"Header\Count"; }
		}
		public override string SettingToCount {
			get { return @"Command"; }
		}
	}
}
