namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The lite model's range helpers (LiteModelUtils) as the script searchers call them, on the element.</summary>
	public static class LiteModelExtensions
	{
		/// <summary>The element's descendants that the range touches (LiteModelUtils.GetNodesAffectedByRange).</summary>
		public static IElement[] GetNodesAffectedByRange(this IElement element, SourceRange range)
		{
			return LiteModelUtils.GetNodesAffectedByRange(element, range);
		}
		/// <summary>The outermost of the nodes that lie wholly inside the range (LiteModelUtils.GetRootNodesInsideRange).</summary>
		public static IElement[] GetRootNodesInsideRange(this IElement[] elements, SourceRange range)
		{
			return LiteModelUtils.GetRootNodesInsideRange(elements, range);
		}
	}
}
