/*
 * Counts the numbered ProviderName settings in the CodeIssuesList section of the analysis catalog
 * and writes the total to General\Count.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class EditorCodeAnalysisCatalogRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Editor\Code Analysis\Catalog"; }
		}
		public override string SettingToChange {
			get { return @"General\Count"; }
		}
		public override string SettingToCount {
			get { return @"CodeIssuesList\ProviderName"; }
		}
	}
}
