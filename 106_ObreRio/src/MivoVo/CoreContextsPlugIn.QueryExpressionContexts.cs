/*
 * Decides whether the caret stands after a query expression, even one that is still incomplete.
 * The handler tries a short chain of candidates in order: the active element, then the last
 * element at the caret, then that element's last detail, then its last node, then that node's last
 * detail. It stops satisfied at the first candidate that IsQueryOrFromExpression accepts.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using MivoVo.Metrics;

namespace MivoVo
{
	public partial class CoreContextsPlugIn : StandardPlugIn
	{
		#region Context Implementation

		private void ctxAfterIncompleteQueryExpression_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			// Starting from false means every early return below leaves the context unsatisfied.
			ea.Satisfied = false;

			LanguageElement element = CodeRush.Source.Active;
			if (element == null)
				return;
			
			if (IsQueryOrFromExpression(element))
			{
				ea.Satisfied = true;
				return;
			}

			element = GetLastElementByCaretPosition(element, CodeRush.Caret.SourcePoint);
			if (element == null)
				return;

			// DetailNodeCount is tested first so LastDetail is read only when the element has
			// detail nodes.
			if (element.DetailNodeCount > 0
			    && IsQueryOrFromExpression(element.LastDetail))
			{
				ea.Satisfied = true;
				return;
			}

			// With no nodes there is no last node to index, so the check ends unsatisfied.
			if (element.NodeCount == 0)
				return;

			// A blank last node cannot hold a query, so it ends the check unsatisfied.
			var queryExpressionElement = element.Nodes[element.NodeCount - 1] as LanguageElement;
			if (queryExpressionElement == null
			    || queryExpressionElement.ElementType == LanguageElementType.BlankExpression)
				return;

			if (IsQueryOrFromExpression(queryExpressionElement))
			{
				ea.Satisfied = true;
				return;
			}

			if (queryExpressionElement.DetailNodeCount > 0
			    && IsQueryOrFromExpression(queryExpressionElement.LastDetail))
			{
				ea.Satisfied = true;
				return;
			}
		}

		#endregion

	}
}
