/*
 * Recomputes a count setting on a settings page from the numbered entries that exist there.
 * Subclasses supply three backslash paths: PagePath (category, then page), SettingToChange
 * (section, then the setting to write) and SettingToCount (a section-name prefix, or a section,
 * then a setting-name prefix). Apply splits these paths and checks that the page exists. For each
 * language it then calls GetRealCount and writes the result into the target setting when the
 * result is positive. A count is the largest integer suffix among the matching names, plus one
 * when a zero suffix is present.
 */
namespace DevExpress.CodeRush.Core.Settings {
	abstract class BaseSettingsRule {
		public abstract string PagePath { get; }
		public abstract string SettingToChange { get; }
		public abstract string SettingToCount { get; }
		/// <summary>
		/// Takes the text after the last backslash, so "Core\Features" gives "Features"; a path
		/// without a backslash is itself the page name.
		/// </summary>
		protected string GetPageName() {
			if (string.IsNullOrEmpty(PagePath))
				return string.Empty;
			int i = PagePath.LastIndexOf('\\');
			if (i < 0)
				return PagePath;
			return PagePath.Substring(i + 1);	
		}
		/// <summary>
		/// Takes everything before the last backslash, so "Core\Aliases\Regular Expressions\System"
		/// gives "Core\Aliases\Regular Expressions"; a path without a backslash maps to the
		/// category "*Root*".
		/// </summary>
		protected string GetCategoryName() {
			if (string.IsNullOrEmpty(PagePath))
				return string.Empty;
			int i = PagePath.LastIndexOf('\\');
			if (i < 0)
				return "*Root*";
			return PagePath.Substring(0, i);
		}
		/// <summary>
		/// Scans by name instead of using the string indexers, because ISettingNodeList indexers
		/// add a missing node (and Page.Get may load it from disk) as a side effect.
		/// </summary>
		protected bool HasPage(Settings settings, string category, string page) {
			if(settings == null || string.IsNullOrEmpty(category) || string.IsNullOrEmpty(page))
				return false;
			foreach(Category c in settings.Categories) {
				if(c.Name == category) {
					foreach(Page p in c.Pages) {
						if(p.Name == page)
							return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Plain scan for the same reason as HasPage: looking up a missing language or section
		/// through the indexer would create it.
		/// </summary>
		protected bool HasSection(ISettingNodeList<Language> languages, string language, string section) {
			if(languages == null || string.IsNullOrEmpty(language) || string.IsNullOrEmpty(section))
				return false;
			foreach(Language l in languages) {
				if(l.Name == language) {
					foreach(Section s in l.Sections) {
						if(s.Name == section)
							return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Variant of GetRealCount that always treats the whole SettingToCount as a setting-name
		/// prefix inside the given section, e.g. prefix "Alias" over Alias0..Alias4 gives 5.
		/// </summary>
		protected int GetRealCountInSection(Settings settings, string category, string page, string language, string section) {
			int result = -1;
			bool startsWithZero = false;
			string searchStr = SettingToCount;
			// Pages[page] goes through the ISettingNodeList indexer, which creates the page if it
			// is absent.
			Page p = settings.Categories[category].Pages[page];
			if(!HasSection(p.Languages, language, section))
				return -1;
			foreach(Setting setting in p.Languages[language].Sections[section].Settings) {
				string settingName = setting.Name;
				if(settingName.StartsWith(searchStr)) {
					string countStr = settingName.Substring(searchStr.Length);
					ChangeResultIfPossible(countStr, ref result, ref startsWithZero);
				}
			}
			if(!startsWithZero)
				return result;
			return result + 1;
		}
		/// <summary>
		/// With no backslash in SettingToCount, counts sections of the language by name prefix;
		/// otherwise counts settings inside one named section. Either way it returns -1 when
		/// nothing numeric matches.
		/// </summary>
		protected int GetRealCount(Settings settings, string category, string page, string language, string section) {
			int result = -1;
			int index = SettingToCount.LastIndexOf('\\');
			bool startsWithZero = false;
			// For example, "Entry" searches section names such as Entry0, Entry1, while
			// "Features\F" searches section "Features" for settings F0, F1.
			bool isSearchInSection = index < 0;
			string name = isSearchInSection ? SettingToCount : SettingToCount.Substring(0, index);
			string subName = isSearchInSection ? SettingToCount : SettingToCount.Substring(index + 1);
			Page p = settings.Categories[category].Pages[page];
			// This checks the section being written (e.g. "Header"), not the one being counted; -1
			// makes Apply leave the language untouched.
			if(!HasSection(p.Languages, language, section))
				return -1;
			if(isSearchInSection) {
				foreach(Section s in p.Languages[language].Sections) {
					string sectionName = s.Name;
					if(sectionName.StartsWith(name)) {
						string countStr = sectionName.Substring(name.Length);
						ChangeResultIfPossible(countStr, ref result, ref startsWithZero);
					}
				}
			}
			else {
				// Sections[name] adds an empty section if it is missing, which then yields no
				// matches and a result of -1.
				foreach(Setting s in p.Languages[language].Sections[name].Settings) {
					string settingName = s.Name;
					if(settingName.StartsWith(subName)) {
						string countStr = settingName.Substring(subName.Length);
						ChangeResultIfPossible(countStr, ref result, ref startsWithZero);
					}
				}
			}
			// Trace: Entry0, Entry1, Entry2 give max 2 with a zero seen, so 3; Entry1..Entry3 give
			// 3 as is. A result of 0 cannot come back, since a 0 suffix always sets
			// startsWithZero.
			if(!startsWithZero)
				return result;
			return result + 1;
		}
		/// <summary>
		/// "Header\Count" gives "Header"; a value without a backslash gives an empty string, which
		/// makes Apply return early.
		/// </summary>
		private string GetSectionName() {
			if(string.IsNullOrEmpty(SettingToChange))
				return string.Empty;
			int i = SettingToChange.LastIndexOf('\\');
			if(i < 0)
				return string.Empty;
			return SettingToChange.Substring(0, i);
		}
		/// <summary>
		/// "Header\Count" gives "Count"; it is empty under the same conditions as GetSectionName.
		/// </summary>
		private string GetSettingToChange() {
			if(string.IsNullOrEmpty(SettingToChange))
				return string.Empty;
			int i = SettingToChange.LastIndexOf('\\');
			if(i < 0)
				return string.Empty;
			return SettingToChange.Substring(i + 1);
		}

		/// <summary>
		/// Keeps a running maximum in result, which starts at -1; unparsable suffixes map to -1 and
		/// so never raise it.
		/// </summary>
		private void ChangeResultIfPossible(string countStr, ref int result, ref bool startsWithZero) {
			int currValue = GetValueFromString(countStr);
			if(currValue == 0)
				startsWithZero = true;
			if(currValue > result)
				result = currValue;
		}
		/// <summary>
		/// Empty suffixes (the name equals the prefix exactly) and non-numeric ones such as "Name"
		/// after "Entry" return -1.
		/// </summary>
		private int GetValueFromString(string countStr) {
			if(string.IsNullOrEmpty(countStr))
				return -1;
			int result;
			if(int.TryParse(countStr, out result))
				return result;
			return -1;
		}

		public virtual void Apply(Settings settings) {
			string pageName = GetPageName();
			string category = GetCategoryName();
			string sectionName = GetSectionName();
			string settingName = GetSettingToChange();
			// All four parts must be present; for example, a rule whose SettingToChange has no
			// backslash never writes anything.
			if(string.IsNullOrEmpty(pageName) || string.IsNullOrEmpty(category) || string.IsNullOrEmpty(sectionName) || string.IsNullOrEmpty(settingName))
				return;
			// Checked before the indexer chain below, so a missing page is not created or loaded
			// just to be counted.
			if (!HasPage(settings, category, pageName))
				return;
			ISettingNodeList<Language> languages = settings.Categories[category].Pages[pageName].Languages;
			foreach(Language language in languages) {
				int realCount = GetRealCount(settings, category, pageName, language.Name, sectionName);
				// realCount is either -1 (no target section or no numbered names) or at least 1,
				// so only real counts overwrite the stored value.
				if(realCount > 0) {
					// The count is stored as a boxed int; Setting.Store later writes it through
					// Convert.ToString.
					settings.Categories[category].Pages[pageName].Languages[language.Name].Sections[sectionName].Settings[settingName].Value = realCount;
				}
			}
		}
	}
}
