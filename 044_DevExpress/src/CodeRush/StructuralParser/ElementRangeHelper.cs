namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Finds the nodes that stand with an element: the comments, attributes and directives written just before it.</summary>
	public static class ElementRangeHelper
	{
		/// <summary>
		/// The first and last nodes of the element's full block: the earliest of the comments,
		/// attribute sections and directives standing just before it among its siblings (or the
		/// element), and the element. In this model each of them is a sibling that is no code.
		/// </summary>
		public static void GetFullBlockNodes(LanguageElement element, BlockElements blocks, out LanguageElement first, out LanguageElement last)
		{
			first = last = element;
			if (element == null || (blocks & (BlockElements.IncludeLeadingComments | BlockElements.IncludeLeadingAttributes | BlockElements.IncludeLeadingDirectives)) == 0)
				return;
			element.GetFullBlockNodes(out first, out last);
		}
	}
}
