using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>The builder's members the feature advisor's code providers call (reverse for loop, implement property).</summary>
	public partial class ElementBuilder {
		/// <summary>for (; condition; ): a loop with the condition (an expression, or code) alone; the caller adds its initializers and incrementors.</summary>
		public virtual For BuildFor(object condition) {
			For result = new For();
			result.Condition = GetExpressionOrSnippet(condition);
			return result;
		}
		/// <summary>Adds each of the nodes to the parent (or, without a parent, to the top-level elements).</summary>
		public void AddNodes(LanguageElement parent, ICollection nodes) {
			if (nodes == null)
				return;
			foreach (LanguageElement node in nodes)
				AddNode(parent, node);
		}
		/// <summary>Forgets the elements built without a parent, so the next GenerateCode writes only what is added after.</summary>
		public void ClearTopLevelElements() {
			TopLevelElements.Clear();
		}
	}
}
