using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>Whether the element is a member of a type (method, property, event, field...).</summary>
		public static bool IsMember(LanguageElement element)
		{
			return element is Member;
		}
		/// <summary>Whether the element is a statement (a local declaration counts as one).</summary>
		public static bool IsStatement(LanguageElement element)
		{
			if (element == null)
				return false;
			if (element is Statement)
				return true;
			BaseVariable variable = element as BaseVariable;
			return variable != null && variable.IsLocal;
		}
		/// <summary>Of the outermost nodes below scope that range holds whole, the statements, in order.</summary>
		public static LanguageElement[] GetRootStatementsInsideRange(LanguageElement scope, SourceRange range)
		{
			List<LanguageElement> result = new List<LanguageElement>();
			foreach (LanguageElement node in GetRootNodesInsideRange(scope, range))
				if (IsStatement(node))
					result.Add(node);
			return result.ToArray();
		}
		/// <summary>Whether the declarations match; extensive also matches a member with the interface member it implements.</summary>
		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second, bool extensive)
		{
			return extensive ? LiteModelUtils.ExtensiveDeclarationsMatch(resolver, first, second) : DeclarationsMatch(resolver, first, second);
		}
		/// <summary>Of the nodes, those that none of the others holds (no ancestor among them), in order.</summary>
		public static LanguageElement[] GetTopLevelNodes(LanguageElement[] nodes)
		{
			List<LanguageElement> result = new List<LanguageElement>();
			if (nodes == null)
				return result.ToArray();
			HashSet<LanguageElement> all = new HashSet<LanguageElement>(nodes);
			foreach (LanguageElement node in nodes)
			{
				bool nested = false;
				for (LanguageElement parent = node.Parent; parent != null && !nested; parent = parent.Parent)
					nested = all.Contains(parent);
				if (!nested)
					result.Add(node);
			}
			return result.ToArray();
		}
	}
}
