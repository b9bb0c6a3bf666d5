namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// Tells where the product is installed; Valid is false when it can't tell.
	/// </summary>
	public interface IDXInfoProvider {
		bool Valid { get; }
		string[] GetAutoLoadContexts();
	}
}
