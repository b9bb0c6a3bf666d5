using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>The element's parents from the root down; with includeElement the element itself ends the list.</summary>
		public static List<IElement> GetParents(IElement element, bool includeElement)
		{
			List<IElement> result = GetParents(element);
			if (!includeElement && result.Count > 0)
				result.RemoveAt(result.Count - 1);
			return result;
		}
		/// <summary>The code element a page's code embedding holds (its first node); null when it holds none.</summary>
		public static LanguageElement GetCodeActiveElement(AspCodeEmbedding embedding)
		{
			if (embedding == null || embedding.NodeCount == 0)
				return null;
			return embedding.Nodes[0] as LanguageElement;
		}
	}
}
