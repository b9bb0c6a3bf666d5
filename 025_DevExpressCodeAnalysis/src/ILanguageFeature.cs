namespace DevExpress.CodeAnalysis {
	/// <summary>A feature of the engine that serves one language (Roslyn's name for it).</summary>
	public interface ILanguageFeature {
		string Language { get; }
	}
}
