namespace DevExpress.CodeAnalysis.Workspaces.Formatting {
	/// <summary>A language's indentation: the width of one indent and how a column is filled (tabs or spaces).</summary>
	public interface ILanguageTabSettings {
		int IndentationSize { get; }
		/// <summary>The whitespace that reaches <paramref name="column"/> from the start of a line.</summary>
		string GetIndentationString(int column);
	}
}
