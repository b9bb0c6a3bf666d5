/*
 * Rule for the Intelligent Paste page that writes Header\Count from the sections named Regex
 * followed by a number.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class EditorClipboardIntelligentPasteRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Editor\Clipboard\Intelligent Paste"; }
		}
		public override string SettingToChange {
			get { return @"Header\Count"; }
		}
		public override string SettingToCount {
			get { return @"Regex"; }
		}
	}
}
