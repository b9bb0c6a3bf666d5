namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element read from the metadata of a compiled assembly (it has no source file or range).</summary>
	public partial interface IMetaDataElement : IElement
	{
	}
}
