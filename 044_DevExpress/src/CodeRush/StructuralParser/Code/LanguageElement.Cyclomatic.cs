namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// The number of paths through the code within this element: one, plus one for each place
		/// where the path divides (if, else if, loops, case, catch, a conditional expression, and the
		/// short-circuit operators).
		/// </summary>
		public int GetCyclomaticComplexity()
		{
			return 1 + CountDecisions(this);
		}
		static int CountDecisions(LanguageElement element)
		{
			int result = 0;
			foreach (NodeList list in new NodeList[] { element.DetailNodeCount > 0 ? element.DetailNodes : null, element.NodeCount > 0 ? element.Nodes : null })
			{
				if (list == null)
					continue;
				for (int i = 0; i < list.Count; i++)
				{
					LanguageElement child = list[i] as LanguageElement;
					if (child == null)
						continue;
					if (IsDecision(child))
						result++;
					result += CountDecisions(child);
				}
			}
			return result;
		}
		static bool IsDecision(LanguageElement element)
		{
			if (element is If || element is While || element is Do || element is For || element is ForEach || element is Case && !((Case)element).IsDefault || element is Catch || element is ConditionalExpression)
				return true;
			LogicalOperation operation = element as LogicalOperation;
			return operation != null && (operation.LogicalOperator == LogicalOperator.ShortCircuitAnd || operation.LogicalOperator == LogicalOperator.ShortCircuitOr);
		}
	}
}
