namespace DevExpress.CodeRush.Platform {
	/// <summary>A provider that a service chooses by its name and the language it serves (null for any language).</summary>
	public interface IProvider {
		string Name { get; }
		string Language { get; }
	}
}
