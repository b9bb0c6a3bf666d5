namespace DevExpress.CodeRush.Platform.Collections {
	/// <summary>Values an editor object (a buffer, a view) keeps for the engine's parts, by key.</summary>
	public partial interface IPropertyCollection {
		bool TryGetProperty<T>(object key, out T property);
	}
}
