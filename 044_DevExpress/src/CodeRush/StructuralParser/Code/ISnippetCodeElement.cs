namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element given as code text, which code generation writes as it is.</summary>
	public interface ISnippetCodeElement
	{
		string Code { get; }
	}
}
