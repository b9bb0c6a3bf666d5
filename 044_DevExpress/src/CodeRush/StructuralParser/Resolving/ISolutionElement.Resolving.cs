namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface ISolutionElement
	{
		/// <summary>The solution-wide cache of resolved declarations, dropped whenever the solution's symbols change.</summary>
		IResolvingCache ResolvingCache { get; }
	}
}
