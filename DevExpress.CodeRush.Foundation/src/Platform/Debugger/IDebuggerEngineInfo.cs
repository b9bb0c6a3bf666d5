namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>
	/// What the debugger's engine for a language writes: its names for the language, its null value, its type names as
	/// CLR names and the quotes around its strings.
	/// </summary>
	public interface IDebuggerEngineInfo {
		/// <summary>The language's name in the editor ("C#", "Visual Basic").</summary>
		string Language { get; }
		/// <summary>The language's name in the debugger's frames ("C#", "Basic").</summary>
		string DebuggerLanguage { get; }
		bool IsNullValue(string value);
		string TranslateToClrTypeName(string type);
		char StringEnclosingCharacter { get; }
	}
}
