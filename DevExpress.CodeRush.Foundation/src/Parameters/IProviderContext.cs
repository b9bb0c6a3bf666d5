namespace DevExpress.CodeRush.Foundation.Parameters {
	/// <summary>Where a provider (of a string, a context) is asked: handed through to it.</summary>
	public interface IProviderContext {
	}
}
