namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The solution: the root of the element model, holding the projects.</summary>
	public partial interface ISolutionElement : IElement
	{
		IProjectElementCollection Projects { get; }
	}
}
