/*
 * Rule for the Duplicate Line auto-complete page that writes Header\Count from the sections named
 * Regex followed by a number.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class EditorAutoCompleteDuplicateLineRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Editor\Auto Complete\Duplicate Line"; }
		}
		public override string SettingToChange {
			get { return @"Header\Count"; }
		}
		public override string SettingToCount {
			get { return @"Regex"; }
		}
	}
}
