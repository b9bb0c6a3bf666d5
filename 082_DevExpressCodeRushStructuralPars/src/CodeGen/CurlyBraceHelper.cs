namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>Tells which elements are simple enough to stand on one line with their braces.</summary>
	public static class CurlyBraceHelper
	{
		/// <summary>
		/// A statement is simple when it has no body of its own; a member, accessor, anonymous
		/// method or other element with a body is simple when its body is at most one simple
		/// statement or expression.
		/// </summary>
		public static bool IsSimpleElement(LanguageElement element, CodeGenOptions options)
		{
			if (element == null)
				return false;
			if (element is Statement && !(element is Accessor))
				return !(element is ParentingStatement);
			if (element is Property || element is Event)
			{
				foreach (object accessor in element.Nodes)
					if (!IsSimpleElement(accessor as LanguageElement, options))
						return false;
				return true;
			}
			if (element.NodeCount > 1)
				return false;
			if (element.NodeCount == 0)
				return true;
			LanguageElement child = element.Nodes[0] as LanguageElement;
			return child is Expression || (child is Statement && IsSimpleElement(child, options));
		}
	}
}
