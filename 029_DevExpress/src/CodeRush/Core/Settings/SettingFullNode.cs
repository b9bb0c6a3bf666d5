/*
 * An immutable record of a setting together with the category, page, language and section names
 * that locate it. The fields start as empty strings, but the constructor replaces all of them with
 * whatever is passed in, null included.
 */
namespace DevExpress.CodeRush.Core.Settings {
	class SettingFullNode {
		private string _Category = string.Empty;
		private string _Page = string.Empty;
		private string _Language = string.Empty;
		private string _Section = string.Empty;
		private Setting _Setting;
		public SettingFullNode(string category, string page, string language, string section, Setting setting) {
			_Category = category;
			_Page = page;
			_Language = language;
			_Section = section;
			_Setting = setting;
		}
		public string Category { get { return _Category; } }
		public string Page { get { return _Page; } }
		public string Language { get { return _Language; } }
		public string Section { get { return _Section; } }
		public Setting Setting { get { return _Setting; } }
	}
}
