namespace DevExpress.CodeRush.Platform.Text {
	/// <summary>One shared instance for each text kept by the engine's long-lived tables (names, paths); null stays null.</summary>
	public static class StringStorage {
		public static string Intern(string text) {
			return text == null ? null : string.Intern(text);
		}
	}
}
