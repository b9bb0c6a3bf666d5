namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A source file: the root of the tree parsed from one file.</summary>
	public partial interface ISourceFile : IElement
	{
		string FilePath { get; }
	}
}
