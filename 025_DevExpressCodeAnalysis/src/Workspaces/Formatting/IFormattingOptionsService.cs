namespace DevExpress.CodeAnalysis.Workspaces.Formatting {
	/// <summary>The editor's formatting settings per language (the IDE's tab settings).</summary>
	public interface IFormattingOptionsService {
		ILanguageTabSettings GetLanguageTabSettings(string language);
	}
}
