/*
 * Turns a distinct clause placed directly after the first from into a Distinct extension call on
 * the from's first in expression. It removes the distinct clause from the query.
 */
namespace DevExpress.CodeRush.StructuralParser.Query
{
	public class DistinctRule : QueryTranslationRule
	{
		public DistinctRule(QueryExpressionTranslator translator)
			: base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			if (query == null || query.DetailNodeCount < 2)
				return false;
			FromExpression from = query.DetailNodes[0] as FromExpression;
			DistinctExpression distinct = query.DetailNodes[1] as DistinctExpression;
			return FromExpressionIsValid(from) && distinct != null;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			if (query == null || query.DetailNodeCount < 2)
				return element;
			FromExpression from = query.DetailNodes[0] as FromExpression;
			DistinctExpression distinct = query.DetailNodes[1] as DistinctExpression;
			// A from with no in expressions has nothing to wrap, so the query is returned
			// unchanged.
			if (from.InExpressions == null || from.InExpressions.Count == 0)
				return element;
			InExpression inExpression = from.InExpressions[0] as InExpression;
			MethodCallExpression newExpression = CreateExtensionMethodCallExpression(inExpression, "Distinct", SourceRange.Empty, new TypeReferenceExpression[0]);
			query.RemoveDetailNode(distinct);
			// If clauses remain after the from, the Distinct call replaces the in expression's
			// source so that the rest of the query runs over it. If only the from is left, for
			// example in "from x in xs distinct", the call itself is the whole result.
			if (query.DetailNodeCount > 1)
			{
				inExpression.Expression = newExpression;
				return query;
			}
			else
				return newExpression;
		}
	}
}
