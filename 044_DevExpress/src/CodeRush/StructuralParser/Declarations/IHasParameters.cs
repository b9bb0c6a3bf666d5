namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element whose parameters are its own Param nodes (a method, a delegate, an anonymous
	/// method): they can be counted, read by index and added to.
	/// </summary>
	public interface IHasParameters
	{
		LanguageElementCollection Parameters { get; }
		int ParameterCount { get; }
	}
}
