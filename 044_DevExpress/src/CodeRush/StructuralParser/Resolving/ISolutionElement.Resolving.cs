namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface ISolutionElement
	{
		/// <summary>The solution-wide cache of resolved declarations, dropped whenever the solution's symbols change.</summary>
		IResolvingCache ResolvingCache { get; }
	}

	public partial interface ISourceTreeResolver
	{
		/// <summary>The cache the resolver was given, else the active solution's; null when there is neither.</summary>
		IResolvingCache GetResolvingCache();
	}
}
