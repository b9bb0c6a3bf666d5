/*
 * One name and value row listed on the final summary page.
 */
namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public class WizardResultItem {
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
