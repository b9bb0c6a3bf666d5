/*
 * Configures BaseSettingsRule for the Visual Basic Style Intallassist shortcut page, with
 * Header\Count to change and Command to count.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class IDEShortcutsCodeIntellassistVBStyleRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"IDE\Shortcuts_Code_Intallassist_Visual Basic Style"; }
		}
		public override string SettingToChange {
			get { return @"Header\Count"; }
		}
		public override string SettingToCount {
			get { return @"Command"; }
		}
	}
}
