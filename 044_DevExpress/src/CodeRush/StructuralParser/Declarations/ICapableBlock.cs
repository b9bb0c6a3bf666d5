namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element that may have a delimited body, and how that body is closed (the structural highlighting's lines).</summary>
	public interface ICapableBlock : IHasBlock
	{
		bool HasDelimitedBlock { get; }
		DelimiterBlockType BlockType { get; }
	}

	public abstract partial class DelimiterCapableBlock : ICapableBlock
	{
	}
}
