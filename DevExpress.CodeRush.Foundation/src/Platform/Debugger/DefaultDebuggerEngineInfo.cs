namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>
	/// The engine info of a language no known engine describes: no null value, type names kept as given.
	/// </summary>
	public class DefaultDebuggerEngineInfo : IDebuggerEngineInfo {
		public static readonly IDebuggerEngineInfo Instance = new DefaultDebuggerEngineInfo();
		DefaultDebuggerEngineInfo() { }
		public string Language => string.Empty;
		public string DebuggerLanguage => string.Empty;
		public bool IsNullValue(string value) => false;
		public string TranslateToClrTypeName(string type) => type;
		public char StringEnclosingCharacter => '"';
	}
}
