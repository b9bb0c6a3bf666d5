namespace CR_TemplateGoto {
	/// <summary>
	/// The section headers and footers a language starts with: a region named after the section in
	/// C# and Visual Basic, nothing in other languages.
	/// </summary>
	static class Defaults {
		static string GetHeader(string languageID, string section) {
			switch (languageID) {
				case "CSharp":
					return "#region " + section;
				case "Basic":
					return "#Region \"" + section + "\"";
				default:
					return string.Empty;
			}
		}
		static string GetFooter(string languageID) {
			switch (languageID) {
				case "CSharp":
					return "#endregion";
				case "Basic":
					return "#End Region";
				default:
					return string.Empty;
			}
		}
		public static string GetFieldHeader(string languageID) { return GetHeader(languageID, "Fields"); }
		public static string GetFieldFooter(string languageID) { return GetFooter(languageID); }
		public static string GetMethodHeader(string languageID) { return GetHeader(languageID, "Methods"); }
		public static string GetMethodFooter(string languageID) { return GetFooter(languageID); }
		public static string GetPropertyHeader(string languageID) { return GetHeader(languageID, "Properties"); }
		public static string GetPropertyFooter(string languageID) { return GetFooter(languageID); }
		public static string GetConstructorHeader(string languageID) { return GetHeader(languageID, "Constructors"); }
		public static string GetConstructorFooter(string languageID) { return GetFooter(languageID); }
	}
}
