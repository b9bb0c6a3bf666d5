/*
 * Holds a copy of the context settings from one section, meaning the settings whose names start
 * with ContextSelected_ or ContextExcluded_, and compares two such copies. The constructor reads
 * one section and writes each context setting into the same category/page/language/section path of
 * a fresh Settings object. AreEqual calls Sort on clones of both trees and walks them level by
 * level, comparing counts and names by position. Setting values are compared through ToString.
 * HasContext tells whether a section holds any context setting at all.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class ContextNode {
		public const string STR_ContextSelected = "ContextSelected_";
		public const string STR_ContextExcluded = "ContextExcluded_";
		private Settings _Context;
		public ContextNode(Settings settings, string category, string page, string language, string section) {
			_Context = new Settings();
			// Section lookups go through ISettingNodeList indexers, so the page, language and
			// section are created in the source tree if absent.
			ISettingNodeList<Setting> settings2 = settings.Categories[category].Pages[page].Languages[language].Sections[section].Settings;
			foreach (Setting setting in settings2) {
				if (IsContext(setting.Name)) 
					_Context.Categories[category].Pages[page].Languages[language].Sections[section].Settings[setting.Name].Value = setting.Value;
			}
		}
		/// <summary>
		/// Two nulls are equal and exactly one null is unequal. Otherwise, the first differing
		/// count, name or value at any level returns false.
		/// </summary>
		public static bool AreEqual(ContextNode mainContext, ContextNode secondContext) {
			if (mainContext == null && secondContext == null)
				return true;
			if (mainContext == null)
				return false;
			if (secondContext == null)
				return false;
			if (mainContext.Context.Categories.Count != secondContext.Context.Categories.Count)
				return false;
			// The walk below pairs nodes by index, so equal contexts must end up in the same order
			// after Sort for them to match.
			Settings clone1 = mainContext.Context.Clone();
			Settings clone2 = secondContext.Context.Clone();
			clone1.Sort();
			clone2.Sort();
			for (int i = 0; i < clone1.Categories.Count; i++) {
				Category c1 = clone1.Categories[i];
				Category c2 = clone2.Categories[i];
				if (c1.Name != c2.Name)
					return false;
				if (c1.Pages.Count != c2.Pages.Count)
					return false;
				for (int j = 0; j < c1.Pages.Count; j++) {
					Page p1 = c1.Pages[j];
					Page p2 = c2.Pages[j];
					if (p1.Name != p2.Name)
						return false;
					if (p1.Languages.Count != p2.Languages.Count)
						return false;
					for (int k = 0; k < p1.Languages.Count; k++) {
						Language l1 = p1.Languages[k];
						Language l2 = p2.Languages[k];
						if (l1.Name != l2.Name)
							return false;
						if (l1.Sections.Count != l2.Sections.Count)
							return false;
						for (int l = 0; l < l1.Sections.Count; l++) {
							Section s1 = l1.Sections[l];
							Section s2 = l2.Sections[l];
							if (s1.Name != s2.Name)
								return false;
							if (s1.Settings.Count != s2.Settings.Count)
								return false;
							for (int m = 0; m < s1.Settings.Count; m++) {
								Setting sett1 = s1.Settings[m];
								Setting sett2 = s2.Settings[m];
								if (sett1.Name != sett2.Name)
									return false;
								object valu1 = sett1.Value;
								object valu2 = sett2.Value;
								// Both null counts as equal. Otherwise values match by ToString,
								// so the int 3 and the string "3" are treated as the same value.
								if (valu1 != null || valu2 != null) {
									if (valu1 == null || valu2 == null)
										return false;
									if (valu1.ToString() != valu2.ToString())
										return false;
								}
							}
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Case-sensitive prefix test on the setting name; a null name would throw here.
		/// </summary>
		public static bool IsContext(string name) {
			return name.StartsWith(STR_ContextSelected) || name.StartsWith(STR_ContextExcluded);
		}
		public static bool HasContext(Settings settings, string category, string page, string language, string section) {
			foreach (Setting setting in settings.Categories[category].Pages[page].Languages[language].Sections[section].Settings) {
				if (IsContext(setting.Name)) 
					return true;
			}
			return false;
		}
		/// <summary>
		/// Lazily creates an empty Settings, though the constructor always assigns one.
		/// </summary>
		public Settings Context { 
			get {
				if (_Context == null)
					_Context = new Settings();
				return _Context;
			}
		}
	}
}
