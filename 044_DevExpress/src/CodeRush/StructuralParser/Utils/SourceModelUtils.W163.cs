using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>Each element with its parents from the root down (without the element itself).</summary>
		public static Dictionary<IElement, List<IElement>> GetParents(List<IElement> elements)
		{
			return GetParents(elements, false);
		}
		/// <summary>Each element with its parents from the root down; with includeElements the element itself ends its list.</summary>
		public static Dictionary<IElement, List<IElement>> GetParents(List<IElement> elements, bool includeElements)
		{
			Dictionary<IElement, List<IElement>> result = new Dictionary<IElement, List<IElement>>();
			if (elements == null)
				return result;
			foreach (IElement element in elements)
			{
				if (element == null || result.ContainsKey(element))
					continue;
				List<IElement> parents = GetParents(element);
				if (!includeElements)
					parents.RemoveAt(parents.Count - 1);
				result.Add(element, parents);
			}
			return result;
		}
		/// <summary>The deepest element that every list (root first) holds at one place; index is that place, -1 with none.</summary>
		public static IElement GetCommonParent(Dictionary<IElement, List<IElement>> parents, out int index)
		{
			index = -1;
			IElement result = null;
			if (parents == null || parents.Count == 0)
				return null;
			for (int i = 0; ; i++)
			{
				IElement candidate = null;
				foreach (List<IElement> list in parents.Values)
				{
					if (i >= list.Count || (candidate != null && list[i] != candidate))
						return result;
					candidate = list[i];
				}
				result = candidate;
				index = i;
			}
		}
		/// <summary>Logs an element met twice in a walk of the tree (a loop in the parse tree).</summary>
		public static void LogParseTreeLoopError(IElement element)
		{
			Log.SendError("Parse tree loop at " + (element == null ? "null" : element.ElementType + " " + element.Name + " " + element.FirstRange));
		}
		/// <summary>The nodes under scope (at any depth) whose ranges lie in range, outermost first, in order.</summary>
		public static List<LanguageElement> GetNodesInRange(LanguageElement scope, SourceRange range)
		{
			List<LanguageElement> result = new List<LanguageElement>();
			if (scope != null)
				CollectNodesInRange(scope, range, result);
			return result;
		}
		static void CollectNodesInRange(LanguageElement scope, SourceRange range, List<LanguageElement> result)
		{
			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement node = scope.Nodes[i] as LanguageElement;
				if (node == null)
					continue;
				if (range.Contains(node.Range))
					result.Add(node);
				else if (node.Range.IntersectsWith(range))
					CollectNodesInRange(node, range, result);
			}
		}
		/// <summary>The code embedding the element is in, else the method call it is in (the outermost one), else null.</summary>
		public static LanguageElement GetParentCallOrEmbedding(this LanguageElement element)
		{
			LanguageElement call = null;
			for (LanguageElement current = element; current != null; current = current.Parent)
			{
				if (current is AspCodeEmbedding)
					return current;
				if (current is MethodCall || current is MethodCallExpression)
					call = current;
			}
			return call;
		}
	}

	/// <summary>The source model's helpers as the markup extractions call them, on the file or element.</summary>
	public static class SourceModelExtensions
	{
		/// <summary>The model type of a view (SourceModelUtils.GetModel).</summary>
		public static string GetModel(this SourceFile file)
		{
			return SourceModelUtils.GetModel(file);
		}
		public static TypeReferenceExpression CreateTypeReferenceExpression(this IElement type, bool useFullName)
		{
			return SourceModelUtils.CreateTypeReferenceExpression(type, useFullName);
		}
	}
}
