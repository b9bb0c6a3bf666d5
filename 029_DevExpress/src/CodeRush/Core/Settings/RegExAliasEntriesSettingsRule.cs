/*
 * Writes a real entry count into a setting of every section on one settings page whose name starts
 * with a given prefix, for each language on that page. Subclasses supply the section prefix and
 * the setting name. The base class supplies the page and category names and counts the entries of
 * each matching section.
 */
namespace DevExpress.CodeRush.Core.Settings {
	internal abstract class RegExAliasEntriesSettingsRule : BaseSettingsRule {
		public override string PagePath { get { return ""; } }
		public abstract string SectionToCountIn { get; }
		public override string SettingToCount { get { return ""; } }
		public abstract string SettingToChangeIn { get; }
		public override string SettingToChange { get { return ""; } }

		public override void Apply(Settings settings) {
			string pageName = GetPageName();
			string categoryName = GetCategoryName();
			string sectionToCountIn = SectionToCountIn;
			string settingToChange = SettingToChangeIn;
			// If any of the four names is null or empty, the rule does nothing, so a subclass that
			// leaves one blank is skipped rather than indexing the settings tree with an empty
			// key.
			if (string.IsNullOrEmpty(pageName) || string.IsNullOrEmpty(categoryName) || string.IsNullOrEmpty(sectionToCountIn) || string.IsNullOrEmpty(settingToChange))
				return;
			if (!HasPage(settings, categoryName, pageName))
				return;
			ISettingNodeList<Language> pageLanguages = settings.Categories[categoryName].Pages[pageName].Languages;
			foreach (Language language in pageLanguages) {
				foreach (Section section in language.Sections) {
					if (section.Name.StartsWith(sectionToCountIn)) {
						int realCount = GetRealCountInSection(settings, categoryName, pageName, language.Name, section.Name);
						// A count of zero or less leaves the stored value as it is, so an empty
						// section never overwrites an existing count.
						if (realCount > 0) settings.Categories[categoryName].Pages[pageName].Languages[language.Name].Sections[section.Name].Settings[settingToChange].Value = realCount;
					}
				}
			}
		}
	}
}
